/*
 * Builds an Avalonia app for App with platform detection, the Inter font and trace logging, then
 * runs it with the classic desktop lifetime.
 */
using System;
using Avalonia;

namespace dmeo040225;

internal class Program
{
    [STAThread]
    public static void Main(string[] args) =>
        BuildAvaloniaApp()
            .StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
