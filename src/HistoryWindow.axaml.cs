/*
 * Shows a login history. All user rows are copied once into presenter objects that add an
 * accessed/denied label. The bound list is then rebuilt whenever the sort or filter selection
 * changes. A shared timer's events drive a countdown label and close the window when the timer
 * expires; the handlers are removed again when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using dmeo040225.Models;
using dmeo040225.Services;

namespace dmeo040225
{
    public partial class HistoryWindow : Window
    {
        public class UserPresenter : User
        {
            /// <summary>
            /// Gives Logorno as display text: true reads "accessed", false reads "denied".
            /// </summary>
            public string logOrNoText => Logorno ? "accessed" : "denied";
        }
        /// <summary>
        /// The ListBox is bound to this collection once, and DisplayUsers refills it in place, so
        /// the binding never has to be reset.
        /// </summary>
        private ObservableCollection<User> Users = new ObservableCollection<User>();
        private List<UserPresenter> dataSourceUsers;
        public HistoryWindow()
        {
            InitializeComponent();

            using (var context = new DatabaseContext())
            {
                // Users are copied into UserPresenter objects while the context is open, so the
                // list is still usable after the context is disposed.
                dataSourceUsers = context.Users.Select(user => new UserPresenter()
                {
                    Id = user.Id,
                    RoleId = user.RoleId,
                    Login = user.Login,
                    Password = user.Password,
                    Lastlogin = user.Lastlogin,
                    Logorno = user.Logorno
                }).ToList();
                
                ListBoxHistory.ItemsSource = Users;
                FilterCombobox.ItemsSource = dataSourceUsers.Select(user => user.Login).ToList();
                DisplayUsers();
                TimerService.Instance.TimeUpdated += UpdateTimerText;
                TimerService.Instance.TimerExpired += LogoutUser;
            }
        }
        public void DisplayUsers()
        {
            var displaydata = dataSourceUsers;

            Users.Clear();
            // Index 1 sorts oldest Lastlogin first and index 0 newest first; any other index, such
            // as -1 with nothing selected, keeps load order.
            switch (SortComboBox.SelectedIndex)
            {
                case 1:
                    displaydata = displaydata.OrderBy(it => it.Lastlogin).ToList();
                    break;
          
                case 0:
                    displaydata = displaydata.OrderByDescending(it => it.Lastlogin).ToList();
                    break;
            }

            // Filtering runs after sorting and keeps only rows whose Login equals the shown item
            // exactly, so picking one login leaves just that user's entries.
            if (FilterCombobox.SelectionBoxItem !=null)
            {
                displaydata = displaydata.Where(u => u.Login == FilterCombobox.SelectionBoxItem.ToString()).ToList();
            }

            foreach (var user in displaydata)
            {
                Users.Add(user);
            }
        }

        private void SortComboBox_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            DisplayUsers();
        }

        private void FilterCombobox_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            DisplayUsers();
        }

        private void Back_OnClick(object? sender, RoutedEventArgs e)
        {
            Close();
        }

        private void UpdateTimerText(TimeSpan time)
        {
            // Formats as minutes:seconds with an escaped colon, so 90 seconds shows as 01:30.
            TimerText.Text = $"Осталось: {time:mm\\:ss}";
        }

        private void LogoutUser()
        {
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The timer instance is shared, so both handlers are detached here; otherwise it would
            // keep calling into this closed window.
            TimerService.Instance.TimeUpdated -= UpdateTimerText;
            TimerService.Instance.TimerExpired -= LogoutUser;
            base.OnClosed(e);
        }
    }
}
