/*
 * Exercises the login window end to end: the password toggle, a successful login for each role, a
 * missing photo, and failed logins. Seeded users have a password equal to their login. Each test
 * checks the users row afterwards through a fresh context.
 */
using System;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using dmeo040225.Models;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace dmeo040225.Tests;

public class LoginTests
{
    [AvaloniaFact]
    public void ShowHideSwitchesPasswordBetweenHiddenAndPlain()
    {
        var main = new MainWindow();
        main.Show();
        // The box starts masked with '*', turns masking off with a null character after Show, and
        // is masked with '•' after Hide, with the button reading Show again.
        Assert.Equal('*', main.PasswordName.PasswordChar);
        main.Click("Show");
        Assert.Equal('\0', main.PasswordName.PasswordChar);
        main.Click("Hide");
        Assert.Equal('•', main.PasswordName.PasswordChar);
        Assert.Equal("Show", main.TogglePasswordVisibility.Content);
        main.Close();
    }

    [AvaloniaTheory]
    [InlineData("client", typeof(ClientWindow), null)]
    [InlineData("seller", typeof(SellerWindow), "Продавец")]
    [InlineData("senior", typeof(OlderWindow), "Старший смены")]
    [InlineData("admin", typeof(AdminWindow), "Администратор")]
    public void RightPasswordSavesAccessAndOpensTheRoleWindow(string login, Type windowType, string? roleName)
    {
        // Starting one second early keeps the Lastlogin comparison from failing on a timestamp
        // equal to the start.
        var started = DateTime.Now.AddSeconds(-1);
        var main = Helpers.LogIn(login, login);

        var user = Helpers.UserOf(login);
        // The stored password must not equal the plain text that was typed.
        Assert.NotEqual(login, user.Password);
        Assert.True(user.Logorno);
        Assert.True(user.Lastlogin > started);
        var window = Assert.Single(main.OwnedWindows);
        Assert.IsType(windowType, window);
        // The client window is only checked for its type; staff windows must also show a photo,
        // name, role and a running countdown.
        if (roleName != null)
        {
            Assert.NotNull(window.FindControl<Image>("Image")!.Source);
            Assert.Equal(user.Fio, window.FindControl<TextBlock>("FioName")!.Text);
            Assert.Equal(roleName, window.FindControl<TextBlock>("RoleName")!.Text);
            Helpers.WaitUntil(() => window.FindControl<TextBlock>("TimerText")!.Text?.StartsWith("Осталось: ") == true);
        }
        main.Close();
    }

    [AvaloniaFact]
    public void AMissingPhotoLeavesTheImageEmptyAndStillOpensTheRoleWindow()
    {
        var photopath = Helpers.UserOf("admin").Photopath;
        using var db = new DatabaseContext();
        // Points admin at a photo path that is expected not to exist; it is restored in finally so
        // later tests see the original row.
        db.Users.Where(u => u.Login == "admin").ExecuteUpdate(u => u.SetProperty(it => it.Photopath, "photos/admin.png"));
        try
        {
            var main = Helpers.LogIn("admin", "admin");
            Assert.Null(main.Owned<AdminWindow>().Image.Source);
            main.Close();
        }
        finally
        {
            db.Users.Where(u => u.Login == "admin").ExecuteUpdate(u => u.SetProperty(it => it.Photopath, photopath));
        }
    }

    [AvaloniaFact]
    public void WrongPasswordSavesDenialAndUnknownOrEmptyLoginSavesNothing()
    {
        var started = DateTime.Now.AddSeconds(-1);
        var output = Helpers.CaptureConsole(() => Assert.Empty(Helpers.LogIn("senior", "wrong").OwnedWindows));
        Assert.Contains("nah", output);
        var senior = Helpers.UserOf("senior");
        Assert.False(senior.Logorno);
        // A wrong password still counts as an attempt: access is saved as false and the time is
        // updated.
        Assert.True(senior.Lastlogin > started);

        string Snapshot()
        {
            using var db = new DatabaseContext();
            // The round-trip format keeps full timestamp precision, so any write to any user
            // changes the snapshot.
            return string.Join(";", db.Users.OrderBy(u => u.Id).Select(u => $"{u.Lastlogin:O}{u.Logorno}"));
        }
        var before = Snapshot();
        foreach (var login in new[] { "nobody", "" })
        {
            output = Helpers.CaptureConsole(() => Assert.Empty(Helpers.LogIn(login, "senior").OwnedWindows));
            // For an unknown or empty login, the only console output is the denial message.
            Assert.Equal("nah", output.Trim());
        }
        Assert.Equal(before, Snapshot());
    }
}
