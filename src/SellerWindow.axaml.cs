/*
 * Shows the logged-in user's photo, name and role, and opens the new-order and order-history
 * dialogs. The window subscribes to the shared countdown singleton. Each tick writes the remaining
 * time to the screen. Expiry resets the countdown, closes this window and opens the login window.
 * The handlers are removed in OnClosed, so a closed window stops receiving ticks.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using dmeo040225.Models;
using dmeo040225.Services;

namespace dmeo040225;

public partial class SellerWindow : Window
{
    public SellerWindow(Models.User user)
    {
        InitializeComponent();
        _currentUser = user;
        using var db = new DatabaseContext();

        // The role name is looked up by the user's RoleId through a database context that is
        // disposed when the constructor ends.
        var userRole = db.Roles.FirstOrDefault(it => it.Id == user.RoleId).Name;
        
        // The photo is loaded only when the path names an existing file; otherwise the image keeps
        // its default source.
        if (System.IO.File.Exists(user.Photopath))
        {
            Image.Source = new Bitmap(user.Photopath);
        }
        FioName.Text = user.Fio;
        RoleName.Text = userRole;
        
        TimerService.Instance.TimeUpdated += UpdateTimerText;
        TimerService.Instance.TimerExpired += LogoutUser;
        
        // Only RoleId 2 starts the countdown. Other users still subscribe, but they get ticks only
        // if the singleton is already running.
        if (_currentUser.RoleId == 2)
        {
            TimerService.Instance.Start();
        }
    }
    
    private void UpdateTimerText(TimeSpan time)
    {
        // The mm\:ss format turns 19 minutes 59 seconds into "19:59".
        TimerText.Text = $"Осталось: {time:mm\\:ss}";
    }

    private void LogoutUser()
    {
        TimerService.Instance.Reset();
        Close();
        var loginWindow = new MainWindow();
        loginWindow.Show();
    }

    private readonly Models.User _currentUser;
    private void NewOrder_OnClick(object? sender, RoutedEventArgs e)
    {
        var newOrder = new NewOrder();
        newOrder.ShowDialog(this); //открываем, оверлэй, нет доступа к предедуещему окну
    }
    private void HistoryOrder_OnClick(object? sender, RoutedEventArgs e)
    {
        var historyOrders = new HistoryOrdersWindow();
        historyOrders.ShowDialog(this); //открываем, оверлэй, нет доступа к предедуещему окну
    }
    private void Back_OnClick(object? sender, RoutedEventArgs e)
    {
        // This restores the full 20 minutes before closing, without opening another window.
        TimerService.Instance.Reset();
        Close();
    }
    protected override void OnClosed(EventArgs e)
    {
        TimerService.Instance.TimeUpdated -= UpdateTimerText;
        TimerService.Instance.TimerExpired -= LogoutUser;
        base.OnClosed(e);
    }
}
