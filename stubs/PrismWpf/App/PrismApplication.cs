// Stands in for Prism.Unity's PrismApplication (Prism for WPF): builds the container, registers Prism's own
// services and the app's types, creates the shell window with its view model, then shows it.
using System.Windows;
using System.Windows.Markup;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Services.Dialogs")]
[assembly: XmlnsPrefix("http://prismlibrary.com/", "prism")]

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        private IContainerExtension _containerExtension;

        public IContainerProvider Container => _containerExtension;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Initialize();
        }

        protected virtual void Initialize()
        {
            ContainerLocator.SetContainerExtension(CreateContainerExtension);
            _containerExtension = (IContainerExtension)ContainerLocator.Container;
            ViewModelLocationProvider.SetDefaultViewModelFactory(type => _containerExtension.Resolve(type));

            RegisterRequiredTypes(_containerExtension);
            RegisterTypes(_containerExtension);

            var shell = CreateShell();
            if (shell != null)
            {
                MvvmHelpers.AutowireViewModel(shell);
                RegionManager.SetRegionManager(shell, _containerExtension.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell(shell);
            }
            // Prism initializes modules before this point; this stub has no module catalog or
            // module manager.
            OnInitialized();
        }

        protected virtual IContainerExtension CreateContainerExtension() => new global::Unity.UnityContainer();

        /// <summary>
        /// Far fewer services are registered here than in Prism, which also registers the module
        /// catalog and manager, region adapter mappings, and the region navigation services and
        /// journal, among others.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerExtension>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IRegionManager, RegionManager>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
            containerRegistry.Register<IDialogWindow, DialogWindow>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        protected virtual void InitializeShell(Window shell)
        {
            MainWindow = shell;
        }

        protected virtual void OnInitialized()
        {
            MainWindow?.Show();
        }
    }
}
