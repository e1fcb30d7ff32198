/*
 * Code-behind for an in-call keypad control that links keyboard input and application events to
 * the bound InCallScreenViewModel. Once the control has loaded, it resolves the Prism event
 * aggregator and subscribes to shortcut updates and end-call notifications, both delivered on the
 * UI thread. Key presses are translated and sent to the view model's DTMF command, and key
 * releases trigger its release command.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Prism.Events;
using Prism.Ioc;
using welvorix.core;
using System;

namespace welvorix.avalonia
{
    public partial class SingleCallTablet : UserControl
    {
        public SingleCallTablet()
        {
            BuildLayout();

            this.Loaded += SingleCallTablet_Loaded;

        }

        private void SingleCallTablet_Loaded(object? sender, EventArgs e)
        {

            var ea = ContainerLocator.Container.Resolve<IEventAggregator>();

            ea.GetEvent<UpdateShortcutEvent>().Subscribe(() => SetShortcutKeys(), ThreadOption.UIThread);
            ea.GetEvent<EndCallNotification>().Subscribe(this.EndCall, ThreadOption.UIThread);
           
            this.SetShortcutKeys();


        }



        /// <summary>
        /// Clears the DTMF string of the first call only, and does nothing when the DataContext is
        /// not an InCallScreenViewModel or Calls is null or empty.
        /// </summary>
        void EndCall(CallDisplayInfo info)
        {
            var viewmodel = this.DataContext as InCallScreenViewModel;
            if (viewmodel != null)
            {
                if (viewmodel.Calls != null && viewmodel.Calls.Count > 0)
                {
                    viewmodel.Calls[0].DTMFString = "";
                }
            }


        }

        private void SetShortcutKeys()
        {
            _ = (InCallScreenViewModel)this.DataContext;
        }

        private void DTMF_KeyDown(object sender, KeyEventArgs e)
        {

            try
            {
                var vm = (InCallScreenViewModel)this.DataContext;

                // A key that translates to a space sends nothing.
                if (KeyHelper.TranslateKey(e) == ' ')
                    return;


                // The parameter holds two items, the first entry of the first call's CallList and
                // then the key character. If either list is empty, the indexing throws and the
                // empty catch swallows the error.
                object[] param = new object[]{
                    vm.Calls[0].CallList[0],
                    KeyHelper.TranslateKey(e)
                };
                vm.DTMFKeyCommand.Execute(param);
            }
            catch (Exception)
            {
            }
        }


        private void DTMF_KeyReleased(object sender, KeyEventArgs e)
        {

            var vm = (InCallScreenViewModel)this.DataContext;

            // No parameter is passed, and unlike KeyDown this handler has no catch.
            vm.DTMFKeyReleasedCommand.Execute();

        }
    }
}
