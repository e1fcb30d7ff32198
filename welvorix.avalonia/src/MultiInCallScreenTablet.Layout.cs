/*
 * Builds the tablet in-call screen in code as a scrolling list of call-group cards bound to the
 * view model's Calls, and passes DTMF key presses and releases to the view model's commands.
 * Shortcut keys are set on load and again whenever UpdateShortcutEvent is published.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using welvorix.services.interfaces;
using Avalonia.Input;
using Avalonia.Interactivity;
using Prism.Ioc;
using Prism.Events;
using welvorix.core;

namespace welvorix.avalonia;

public partial class MultiInCallScreenTablet : UserControl
{
    public MultiInCallScreenTablet()
    {
        InitializeComponent();
        Loaded += MultiInCallScreenTablet_Loaded;
    }

    private ItemsControl CallList = null!;

    /// <summary>
    /// The screen is built in code: one card per call group in Calls, drawn by BuildCallGroupItem.
    /// </summary>
    private void InitializeComponent()
    {
        Resources = CreateViewResources();
        CallList = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<CallCollection>((_, scope) => BuildCallGroupItem(scope))
        };
        CallList.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding("Calls"));
        Content = new ScrollViewer { Content = CallList };
    }

    private void MultiInCallScreenTablet_Loaded(object? sender, EventArgs e)
    {
        var eventAggregator = Prism.Ioc.ContainerLocator.Container.Resolve<IEventAggregator>();
        var shortCutEvent = eventAggregator.GetEvent<UpdateShortcutEvent>();
        // ThreadOption.UIThread runs the refresh on the UI thread, whichever thread publishes the
        // event.
        shortCutEvent.Subscribe(() => SetShortcutKeys(), ThreadOption.UIThread);

        SetShortcutKeys();
    }

    private void SetShortcutKeys()
    {
    }

    private void DTMF_KeyDown(object? sender, KeyEventArgs e)
    {
        CallDisplayInfo di = (CallDisplayInfo)((TextBox)e.Source)!.DataContext!;
        InCallScreenViewModel vm = (InCallScreenViewModel)DataContext!;

        // A space from TranslateKey means the key has no DTMF character, so nothing is sent.
        char k = KeyHelper.TranslateKey(e);

        if (k != ' ')
        {
            // The command gets a two-element array: the typing box's call first, then the
            // character.
            vm.DTMFKeyCommand.Execute(new object[] { di, k });
        }
    }

    private void DTMF_KeyReleased(object? sender, KeyEventArgs e)
    {
        InCallScreenViewModel vm = (InCallScreenViewModel)DataContext!;
        vm.DTMFKeyReleasedCommand.Execute();
    }
}
