/*
 * Shows the signed-in user's photo, full name and role name, with the role looked up in the
 * database by the user's role id. It hooks the window to the shared timer service. Each tick
 * updates a countdown label, and expiry resets the timer, closes the window and opens a new main
 * window. The handlers are detached when the window closes.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;
using dmeo040225.Services;

namespace dmeo040225;

using Models;

public partial class AdminWindow : Window
{
    public AdminWindow(User user)
    {
        InitializeComponent();
        using var db = new DatabaseContext();
        var role = db.Roles.FirstOrDefault(it => it.Id == user.RoleId).Name;
        if (System.IO.File.Exists(user.Photopath))
        {
            Image.Source = new Bitmap(user.Photopath);
        }
        FioName.Text = user.Fio;
        RoleName.Text = role;
        TimerService.Instance.TimeUpdated += UpdateTimerText;
        TimerService.Instance.TimerExpired += LogoutUser;
        TimerService.Instance.Start();
    }
    private void Back_OnClick(object? sender, RoutedEventArgs e)
    {
        TimerService.Instance.Reset();
        Close();
    }

    private void History_OnClick(object? sender, RoutedEventArgs e)
    {
        var his = new HistoryWindow();
        his.ShowDialog(this);
    }
    private void UpdateTimerText(TimeSpan time)
    {
        // The colon is escaped for the custom TimeSpan format, so 90 seconds shows as 01:30.
        TimerText.Text = $"Осталось: {time:mm\\:ss}";
    }

    private void LogoutUser()
    {
        TimerService.Instance.Reset();
        Close();
        var main = new MainWindow();
        main.Show();
    }

    protected override void OnClosed(EventArgs e)
    {
        // Detaching from the shared singleton stops it calling into this closed window.
        TimerService.Instance.TimeUpdated -= UpdateTimerText;
        TimerService.Instance.TimerExpired -= LogoutUser;
        base.OnClosed(e);
    }
}
