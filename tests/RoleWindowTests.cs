/*
 * Tests the session countdown that role windows share through TimerService.Instance, whose private
 * remaining time is set by reflection. Back must hide the window, and a later login must restart
 * the countdown near twenty minutes. Expiry must close the role window and any dialog it opened,
 * and show exactly one new login window. Admin history is checked for sorting by last login and
 * for filtering by login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using dmeo040225.Models;
using dmeo040225.Services;
using Xunit;

namespace dmeo040225.Tests;

public class RoleWindowTests
{
    [AvaloniaFact]
    public void BackResetsTheCountdownAndClosesTheWindow()
    {
        var main = Helpers.LogIn("seller", "seller");
        var seller = main.Owned<SellerWindow>();
        Helpers.SetTimeRemaining(TimeSpan.FromMinutes(5));
        // The text shows the minutes and seconds left, so a value starting 04:5 proves the count
        // went on from five minutes.
        Helpers.WaitUntil(() => seller.TimerText.Text?.StartsWith("Осталось: 04:5") == true);

        seller.Click("Назад");
        Assert.False(seller.IsVisible);
        main.Click("AUTH");
        Helpers.WaitUntil(() => main.Owned<SellerWindow>().TimerText.Text?.StartsWith("Осталось: 19:5") == true);
        main.Close();
    }

    [AvaloniaTheory]
    [InlineData("admin", null)]
    [InlineData("seller", "Сформировать заказ")]
    public void WhenTheCountdownRunsOutTheWindowAndItsDialogCloseAndOneLoginWindowOpensForANewSession(string login, string? dialogButton)
    {
        var opened = new List<Window>();
        // A class handler records every window opened from here on, including the login window
        // that expiry creates.
        var subscription = Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => opened.Add(window));
        var main = Helpers.LogIn(login, login);
        var window = Assert.Single(main.OwnedWindows);
        if (dialogButton != null)
            window.Click(dialogButton);

        Helpers.SetTimeRemaining(TimeSpan.FromSeconds(1));
        Helpers.WaitUntil(() => !window.IsVisible);
        // Apart from login windows, no window opened during the test may stay visible.
        Assert.DoesNotContain(opened, w => w.IsVisible && w is not MainWindow);
        var loginWindow = Assert.Single(opened.OfType<MainWindow>(), w => w != main);
        Assert.True(loginWindow.IsVisible);

        subscription.Dispose();
        loginWindow.LoginName.Text = login;
        loginWindow.PasswordName.Text = login;
        loginWindow.Click("AUTH");
        var again = Assert.Single(loginWindow.OwnedWindows);
        Helpers.WaitUntil(() => again.FindControl<TextBlock>("TimerText")!.Text?.StartsWith("Осталось: 19:5") == true);
        Assert.True(again.IsVisible);
        // The timer is a shared singleton, so it is reset before the next test runs.
        TimerService.Instance.Reset();
        loginWindow.Close();
        main.Close();
    }

    [AvaloniaFact]
    public void AdminHistorySortsByLastLoginAndFiltersOneLogin()
    {
        var main = Helpers.LogIn("admin", "admin");
        main.Owned<AdminWindow>().Click("История");
        var history = main.Owned<AdminWindow>().Owned<HistoryWindow>();
        List<HistoryWindow.UserPresenter> Shown() => history.ListBoxHistory.Items.Cast<HistoryWindow.UserPresenter>().ToList();
        using (var db = new DatabaseContext())
            Assert.Equal(db.Users.Count(), Shown().Count);

        history.SortComboBox.SelectedIndex = 0;
        // Index 0 sorts the newest login first and index 1 the oldest first; null times sort
        // lowest, so after the descending sort the first entry is a user who has logged in, such
        // as admin just now.
        Assert.Equal(Shown().OrderByDescending(u => u.Lastlogin).Select(u => u.Login), Shown().Select(u => u.Login));
        Assert.NotNull(Shown().First().Lastlogin);
        history.SortComboBox.SelectedIndex = 1;
        Assert.Equal(Shown().OrderBy(u => u.Lastlogin).Select(u => u.Login), Shown().Select(u => u.Login));

        history.FilterCombobox.SelectedItem = "admin";
        var admin = Assert.Single(Shown());
        Assert.Equal("admin", admin.Login);
        Assert.Equal("accessed", admin.logOrNoText);
        main.Close();
    }
}
