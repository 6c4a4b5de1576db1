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
        Helpers.WaitUntil(() => seller.TimerText.Text?.StartsWith("Осталось: 04:5") == true);

        seller.Click("Назад");
        Assert.False(seller.IsVisible);
        main.Click("AUTH");
        Helpers.WaitUntil(() => main.Owned<SellerWindow>().TimerText.Text?.StartsWith("Осталось: 19:5") == true);
        main.Close();
    }

    [AvaloniaFact]
    public void WhenTheCountdownRunsOutTheWindowClosesAndALoginWindowOpens()
    {
        var opened = new List<Window>();
        var subscription = Window.WindowOpenedEvent.AddClassHandler<Window>((window, _) => opened.Add(window));
        var main = Helpers.LogIn("admin", "admin");
        var admin = main.Owned<AdminWindow>();

        Helpers.SetTimeRemaining(TimeSpan.FromSeconds(1));
        Helpers.WaitUntil(() => !admin.IsVisible);
        Assert.IsType<MainWindow>(opened.Last());
        Assert.True(opened.Last().IsVisible);

        subscription.Dispose();
        TimerService.Instance.Reset();
        opened.Last().Close();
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
