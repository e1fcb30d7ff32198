/*
 * Shows a registered dialog view and view model inside a host window, modal or modeless, and
 * reports how the dialog ended through an optional callback. Names map to view and view-model
 * types, and to host window types, in static tables, so every service instance shares them.
 * ShowDialogCore resolves both types from the container, sets the view model as DataContext, wires
 * the close listener and the window's Closing and Closed events, and then posts the open call and
 * the show to the UI thread. The caller receives the result only through the callback, after the
 * window has closed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Prism.Dialogs
{
    public sealed class DialogService : IDialogService
    {
        /// <summary>
        /// Static and last-write-wins: registering a name again replaces its types for every
        /// DialogService instance.
        /// </summary>
        private static readonly Dictionary<string, (Type View, Type ViewModel)> _dialogs = new();
        private static readonly Dictionary<string, Type> _windows = new();

        public static void RegisterDialog(string name, Type view, Type viewModel)
            => _dialogs[name] = (view, viewModel);

        public static void RegisterDialogWindow(string name, Type window)
            => _windows[name] = window;

        internal static IReadOnlyDictionary<string, Type> Windows => _windows;
        internal static IReadOnlyDictionary<string, (Type View, Type ViewModel)> Dialogs => _dialogs;

        /// <summary>
        /// The ShowDialog overloads are modal and the Show overloads are modeless; each of them
        /// ends in ShowDialogCore.
        /// </summary>
        public void ShowDialog(string name)
            => ShowDialog(name, new DialogParameters(), null, "");
        public void ShowDialog(string name, Action<IDialogResult>? callback)
            => ShowDialog(name, new DialogParameters(), callback, "");
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult>? callback)
            => ShowDialog(name, parameters, callback, "");
        public void Show(string name) => ShowDialogCore(name, new DialogParameters(), null, "", false);
        public void Show(string name, Action<IDialogResult>? callback) => ShowDialogCore(name, new DialogParameters(), callback, "", false);
        public void Show(string name, IDialogParameters parameters, Action<IDialogResult>? callback)
            => ShowDialogCore(name, parameters, callback, "", false);
        public void Show(string name, IDialogParameters parameters, Action<IDialogResult>? callback, string windowName)
            => ShowDialogCore(name, parameters, callback, windowName, false);

        public void ShowDialog(string name, IDialogParameters parameters,
            Action<IDialogResult>? callback, string windowName)
            => ShowDialogCore(name, parameters, callback, windowName, true);

        private void ShowDialogCore(string name, IDialogParameters parameters,
            Action<IDialogResult>? callback, string windowName, bool modal)
        {
            // An unknown name fails before any window is created or anything is resolved from the
            // container.
            if (!_dialogs.TryGetValue(name, out var entry))
                throw new InvalidOperationException($"Dialog '{name}' not registered.");

            // A non-blank windowName argument wins; otherwise a non-blank string stored under
            // "WindowName" in the parameters picks the host, and a value there that is not a
            // string is ignored.
            if (string.IsNullOrWhiteSpace(windowName) &&
                parameters.TryGetValue<string>("WindowName", out var wn) &&
                !string.IsNullOrWhiteSpace(wn))
                windowName = wn;

            // An empty or unregistered window name gives a plain 400 by 300 window centered on its
            // owner.
            var host = ResolveWindowHost(windowName);

            var view = ContainerLocator.Container.Resolve(entry.View) as Control
                       ?? throw new InvalidOperationException(
                           $"Dialog view '{entry.View.Name}' could not be resolved.");
            // The view model must implement IDialogAware; a type that does not throws here, after
            // the host window already exists.
            var vm = ContainerLocator.Container.Resolve(entry.ViewModel) as IDialogAware
                     ?? throw new InvalidOperationException(
                         $"Dialog VM '{entry.ViewModel.Name}' must implement IDialogAware.");

            view.DataContext = vm;
            host.Content = view;

            // Captured by both closures: it is set when the view model requests a close and read
            // once the window has closed.
            IDialogResult? finalResult = null;
            // A close request only asks the window to close, so CanCloseDialog can still veto it;
            // the requested result stays recorded even then and is what a later close reports.
            vm.RequestClose.Subscribe(result => { finalResult = result; host.Close(); });

            host.Closing += (_, e) =>
            {
                // Runs on every close attempt, whether the user closes the window or the view
                // model requests it.
                if (!vm.CanCloseDialog()) e.Cancel = true;
            };

            // Unsubscribing first makes later Invoke calls on the listener do nothing; an
            // exception from OnDialogClosed is swallowed so the callback still runs.
            host.Closed += (_, _) =>
            {
                vm.RequestClose.Unsubscribe();
                try { vm.OnDialogClosed(); } catch { }
                // A window closed without a request, for example by its close button, reports
                // Cancel.
                finalResult ??= new DialogResult(ButtonResult.Cancel);
                callback?.Invoke(finalResult);
            };

            // Posting defers the opening to a later UI-thread turn, so ShowDialogCore returns
            // before the view model receives its parameters; OnDialogOpened runs before the window
            // appears.
            Dispatcher.UIThread.Post(() =>
            {
                vm.OnDialogOpened(parameters);
                ShowOnTopLevel(host, modal);
            });
        }

        private static Window ResolveWindowHost(string windowName)
        {
            // The registered window type is resolved from the container and cast to Window, so a
            // type that is not a Window throws an InvalidCastException here.
            if (!string.IsNullOrEmpty(windowName) && _windows.TryGetValue(windowName, out var wt))
                return (Window)ContainerLocator.Container.Resolve(wt);
            return new Window { Width = 400, Height = 300, WindowStartupLocation = WindowStartupLocation.CenterOwner };
        }

        /// <summary>
        /// The Task returned by Window.ShowDialog is not awaited, so even a modal dialog does not
        /// block this call; the outcome arrives through the Closed handler.
        /// </summary>
        private static void ShowOnTopLevel(Window host, bool modal)
        {
            // When modal is requested it is shown modal to the main window when there is one; if
            // modal is not requested, the host is the main window itself, or none exists, it is
            // shown modeless.
            if (modal && Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime d
                && d.MainWindow is { } owner && !ReferenceEquals(host, owner))
                host.ShowDialog(owner);
            else host.Show();
        }
    }

    public static class DialogServiceExtensions
    {
        /// <summary>
        /// Without a name, the entry is keyed by the view's simple type name, so two views with the
        /// same name in different namespaces replace each other's entry.
        /// </summary>
        public static Ioc.IContainerRegistry RegisterDialog<TView, TViewModel>(
            this Ioc.IContainerRegistry containerRegistry, string? name = null)
            where TView : class where TViewModel : class
        {
            name ??= typeof(TView).Name;
            containerRegistry.Register<TView>();
            containerRegistry.Register<TViewModel>();
            Dialogs.DialogService.RegisterDialog(name, typeof(TView), typeof(TViewModel));
            return containerRegistry;
        }

        /// <summary>
        /// The window type is registered in the container, which ResolveWindowHost resolves it
        /// from, and is keyed by its simple type name unless a name is given.
        /// </summary>
        public static Ioc.IContainerRegistry RegisterDialogWindow<TWindow>(
            this Ioc.IContainerRegistry containerRegistry, string? name = null)
            where TWindow : Avalonia.Controls.Window
        {
            name ??= typeof(TWindow).Name;
            containerRegistry.Register<TWindow>();
            Dialogs.DialogService.RegisterDialogWindow(name, typeof(TWindow));
            return containerRegistry;
        }
    }
}
