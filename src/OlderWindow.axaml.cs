/*
 * Shows the signed-in user's photo, name and role, opens the order dialogs, and ties the window to
 * the shared TimerService countdown. The constructor subscribes to the timer's tick and expiry
 * events and starts it. Expiry or Back resets the timer and closes the window, and OnClosed
 * detaches both handlers.
 */
using System;
using System.Linq;

using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media.Imaging;

using dmeo040225.Models;
using dmeo040225.Services;

namespace dmeo040225;

public partial class OlderWindow : Window
{
    public OlderWindow(User user)
    {
        InitializeComponent();

        using var dbContext = new DatabaseContext();
        var role = dbContext
            .Roles
            .FirstOrDefault(it => it.Id == user.RoleId)
            .Name;

        // If the file does not exist, no image source is set here.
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
    
    private void NewOrder_OnClick(object? sender, RoutedEventArgs e)
    {
        var newOrder = new NewOrder();
        newOrder.ShowDialog(this);
    }

    private void GetOrder_OnClick(object? sender, RoutedEventArgs e)
    {
        var getOrder = new GetOrderWindow();  
        getOrder.ShowDialog(this);  
    }
    
    private void Back_OnClick(object? sender, RoutedEventArgs e)
    {
        TimerService.Instance.Reset();
        Close();
    }

    private void UpdateTimerText(TimeSpan time)
    {
        // Custom TimeSpan formats need the colon escaped to print it as a literal; 4 minutes 7
        // seconds shows as 04:07.
        TimerText.Text = $"Осталось: {time:mm\\:ss}";
    }

    private void LogoutUser()
    {
        TimerService.Instance.Reset();
        Close();
        var mainWindow = new MainWindow();
        mainWindow.Show();
    }

    protected override void OnClosed(EventArgs e)
    {
        // The timer is a shared instance, so without this it would keep calling into this closed
        // window.
        TimerService.Instance.TimeUpdated -= UpdateTimerText;
        TimerService.Instance.TimerExpired -= LogoutUser;
        base.OnClosed(e);
    }
    
    
}
