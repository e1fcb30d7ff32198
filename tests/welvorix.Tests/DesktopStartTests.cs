using System.Reflection;
using System.Runtime.Loader;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Threading;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using welvorix.avalonia;
using welvorix.core;
using Xunit;

namespace welvorix.Tests;

/// <summary>
/// The desktop program's own start: Program.BuildAvaloniaApp (its host container with the Windows
/// services) on the headless platform instead of the detected one. The program is built for a Windows
/// target, so its assembly is loaded from its own output folder (see the test project).
/// </summary>
public static class DesktopStartApp
{
    /// <summary>The program's Program class, loaded from its output folder.</summary>
    public static Type Program;

    public static AppBuilder BuildAvaloniaApp()
    {
        Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("welvorix-home").FullName);
        var dir = typeof(DesktopStartApp).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
            .Single(a => a.Key == "DesktopProgram").Value;
        AssemblyLoadContext.Default.Resolving += (context, name) =>
        {
            var path = Path.Combine(dir, name.Name + ".dll");
            return File.Exists(path) ? context.LoadFromAssemblyPath(path) : null;
        };
        var program = Program = AssemblyLoadContext.Default.LoadFromAssemblyPath(Path.Combine(dir, "welvorix.avalonia.Desktop.dll"))
            .GetType("welvorix.avalonia.Desktop.Program", throwOnError: true);
        var builder = (AppBuilder)program.GetMethod("BuildAvaloniaApp", Type.EmptyTypes).Invoke(null, null);
        return builder.UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }
}

/// <summary>
/// Runs in a headless session of its own (the other headless tests run under AppShellTestApp).
/// </summary>
public class DesktopStartTests
{
    /// <summary>
    /// One start of the program for both (a second app of the program in this process disturbs the
    /// other headless session's renderer).
    /// </summary>
    [Fact]
    public async Task TheProgramsStartShowsTheSignInScreenAndDialsATelLinkHandedOnByASecondStart()
    {
        var session = HeadlessUnitTestSession.StartNew(typeof(DesktopStartApp));
        var (firstScreen, dialled) = await session.Dispatch(() =>
        {
            var window = ContainerLocator.Container.Resolve<MainWindow>();
            // The lifetime holds the main window, as StartWithClassicDesktopLifetime makes it (the headless
            // session set up the app with none, and a set-up app takes no lifetime through its setter).
            typeof(Application).GetField("_applicationLifetime", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(Application.Current, new ClassicDesktopStyleApplicationLifetime { MainWindow = window });
            window.Show();
            for (var i = 0; i < 5; i++)
                Dispatcher.UIThread.RunJobs();
            var view = ContainerLocator.Container.Resolve<IRegionManager>().Regions["MainView"].ActiveViews.FirstOrDefault();
            var numbers = new List<string>();
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<TeluriNotification>().Subscribe(numbers.Add, true);

            // What SingleInstance's pipe server calls with a second start's link.
            DesktopStartApp.Program.GetMethod("HandleForwardedUri", BindingFlags.NonPublic | BindingFlags.Static)!
                .Invoke(null, new object[] { "tel:1001" });
            for (var i = 0; i < 5; i++)
                Dispatcher.UIThread.RunJobs();
            // The background service runs a foreground thread until it is stopped, as the program does on exit.
            ContainerLocator.Container.Resolve<IBackgroundService>().StopThread();
            return (view, numbers);
        }, TestContext.Current.CancellationToken);

        // Stopped away from the test's own context, which the session's end waits on otherwise.
        await Task.Run(session.Dispose, TestContext.Current.CancellationToken);

        Assert.IsType<LoginScreenTablet>(firstScreen);
        Assert.Equal(new[] { "1001" }, dialled);
    }
}
