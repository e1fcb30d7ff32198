using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Prism.Unity;
using Serilog;
using WelvoRix.Services;
using WelvoRix.Services.Interfaces;
using WelvoRix.Windows.ViewModels;
using WelvoRix.Windows.Views;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System.Threading;

namespace WelvoRix.Windows
{
    public partial class App : PrismApplication
    {
        public const int SW_RESTORE = 9;

        /// <summary>
        /// The first process to create this named mutex owns it from the start. Later launches get
        /// the existing one without owning it.
        /// </summary>
        private static Mutex mutex = new Mutex(true, "{2E9C0AC5-B3A1-45fd-A8CF-91346A7BEE8F}");

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        /// <summary>
        /// Standard App constructor.
        /// </summary>
        private App()
        {
        }

        protected override Window CreateShell()
        {
            // A zero timeout returns at once. The first process already owns the mutex, so this
            // succeeds recursively. A second process fails and takes the else branch.
            if (mutex.WaitOne(TimeSpan.Zero, true))
            {
                SplashScreen splashScreen = new SplashScreen("Images/splashscreen.png");
                splashScreen.Show(true);

                // This releases only the WaitOne acquisition. Ownership from construction remains,
                // so later launches still find the mutex held.
                mutex.ReleaseMutex();

                return Container.Resolve<MainWindow>();
            }
            else
            {
                // notify other instances
                try
                {
                    string[] args = Environment.GetCommandLineArgs();
                    // The pipe name must match the one the running instance listens on.
                    NamedPipeManager pipeManager = new NamedPipeManager("DorriNix");

                    // args[0] is the executable path, so only the first real argument is
                    // forwarded. With none, null is written.
                    if (args.Length > 1)
                    {
                        pipeManager.Write(args[1], 300); 
                    }
                    else
                    {
                        pipeManager.Write(null, 300);
                    }
                } catch (Exception) 
                {
                }

                // Returning null shows no window, and the shutdown ends this second process.
                App.Current.Shutdown();
                return null;
            }
        }

        protected override void OnStartup(StartupEventArgs e) 
        {
            base.OnStartup(e);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        /// <summary>
        /// Creates and configures the logger to use.
        /// </summary>
        /// <returns>A LoggerFactory instance.</returns>
        private ILoggerFactory CreateSeriLogger()
        {
            var factory = new LoggerFactory();
            // The log lives under the user's application data folder. Shared mode lets several
            // processes write to it.
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"WelvoRix\siplog.txt");

            // logging.json is read from the executable's folder, not the working directory. Build
            // throws if it is missing.
            var baseDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var configuration = new ConfigurationBuilder()
                .SetBasePath(baseDir)
                .AddJsonFile("logging.json")
                .Build();

            // Information is the floor unless the configuration sets its own minimum level.
            var Log = new LoggerConfiguration()
                .MinimumLevel.Information()
                .ReadFrom.Configuration(configuration)
                .Enrich.FromLogContext()
                .WriteTo.File(file, shared: true)
                .CreateLogger();

            factory.AddSerilog(Log);
            return factory;
        }
    }
}
