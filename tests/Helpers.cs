/*
 * Shared plumbing for the UI tests: Avalonia runs headless with the real App, buttons are clicked
 * by caption, and the dispatcher is polled until a condition holds. State is read back from the
 * database, the console and generated PDFs. Parallel runs are off because the tests share one
 * database, Console.Out and the TimerService singleton.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using dmeo040225.Models;
using dmeo040225.Services;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(dmeo040225.Tests.Helpers))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dmeo040225.Tests;

public static class Helpers
{
    /// <summary>
    /// Headless platform with Skia and UseHeadlessDrawing off, so controls are measured and
    /// rendered as in a real run.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    /// <summary>
    /// Takes the first button whose content equals the text and raises Click on it; First throws
    /// when no button matches.
    /// </summary>
    public static void Click(this Control root, string content) =>
        root.GetLogicalDescendants().OfType<Button>().First(b => Equals(b.Content, content))
            .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    public static T Owned<T>(this Window owner) where T : Window => owner.OwnedWindows.OfType<T>().Single();

    public static void WaitUntil(Func<bool> condition, int seconds = 5)
    {
        // Polls every 50 ms and runs queued dispatcher jobs so timers and UI updates progress;
        // five seconds means up to 100 tries, and the final Assert fails if the condition never
        // held.
        for (var i = 0; i < seconds * 20 && !condition(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(50);
        }
        Assert.True(condition());
    }

    // Logs in through the login window as the program does and returns that window.
    public static MainWindow LogIn(string login, string password)
    {
        var main = new MainWindow();
        main.Show();
        main.LoginName.Text = login;
        main.PasswordName.Text = password;
        main.Click("AUTH");
        return main;
    }

    public static User UserOf(string login)
    {
        using var db = new DatabaseContext();
        return db.Users.Single(u => u.Login == login);
    }

    public static string CaptureConsole(Action action)
    {
        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        // Restoring in finally keeps a failing action from leaving output redirected for later
        // tests.
        try { action(); }
        finally { Console.SetOut(previous); }
        return output.ToString();
    }

    // Stands for the minutes that have passed: the countdown goes on from this value.
    public static void SetTimeRemaining(TimeSpan time) =>
        typeof(TimerService).GetField("_timeRemaining", BindingFlags.NonPublic | BindingFlags.Instance)!
            .SetValue(TimerService.Instance, time);

    // Reads the text of Order_<id>.pdf, where the program writes it, and deletes the file.
    public static string ReadOrderPdf(int id)
    {
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), $"Order_{id}.pdf");
        // The trailing dash makes pdftotext print the text to standard output instead of writing a
        // file.
        var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"\"{path}\" -") { RedirectStandardOutput = true })!;
        var text = pdftotext.StandardOutput.ReadToEnd();
        pdftotext.WaitForExit();
        File.Delete(path);
        return text;
    }
}
