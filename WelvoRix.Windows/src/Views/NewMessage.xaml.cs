/*
 * Code-behind for composing a message: on load it sizes the host window to 450 by 600, and it
 * forwards list and chip clicks to the NewMessageViewModel held in DataContext. Pressing Enter in
 * the message box publishes the text through the event aggregator, but only when at least one
 * contact chip is present and the text is neither empty nor a lone line break.
 */
using MaterialDesignThemes.Wpf;
using Prism.Events;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelvoRix.Windows.Views
{
    /// <summary>
    /// Interaction logic for NewMessage.xaml
    /// </summary>
    public partial class NewMessage : UserControl
    {
        /// <summary>
        /// Kept from the constructor so that Enter in the message box can publish EnterSendMessage.
        /// </summary>
        IEventAggregator _ea;

        public Preferences UserPreferences { get; set; }
        public NewMessage(ISettingsService settingsService, IEventAggregator ea)
        {
            InitializeComponent();
            Loaded += DialogWindow_Loaded;
            _ea = ea;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            window.Height = 600;
            window.Width = 450;
        }

        private void ListViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBoxItem item)
            {
                // The clicked item's DataContext is cast to PersonModel, so every list entry must
                // carry one; any other type throws.
                PersonModel thing = (PersonModel)item.DataContext;
                ((ViewModels.NewMessageViewModel)DataContext).ContactSelectedCommand.Execute(thing);
            }
        }

        private void MessageText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Checked in the preview phase, before the text box acts on the key; a box holding
            // only a line break counts as empty.
            if (e.Key == Key.Enter
                && ContactChips.ItemsSource != null
                && ContactChips.ItemsSource.OfType<object>().Count() != 0
                && MessageText.Text != ""
                && MessageText.Text != "\r\n")
            {
                _ea.GetEvent<EnterSendMessage>().Publish(MessageText.Text);
            }
        }

        private void Chip_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is Chip item)
            {
                // Chips carry TextMessageNumberDetail items as their DataContext; the delete
                // handler below makes the same cast.
                TextMessageNumberDetail thing = (TextMessageNumberDetail)item.DataContext;
                ((ViewModels.NewMessageViewModel)DataContext).ChipSelectedCommand.Execute(thing);
            }
        }

        private void Chip_OnDeleteClick(object sender, RoutedEventArgs e)
        {
            if (sender is Chip item)
            {
                TextMessageNumberDetail thing = (TextMessageNumberDetail)item.DataContext;
                ((ViewModels.NewMessageViewModel)DataContext).DeletedChipCommand.Execute(thing);
            }
        }

        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ((ViewModels.NewMessageViewModel)DataContext).KeyDownEnterCommand.Execute();
                // Marking Enter as handled stops it from reaching later handlers on the route once
                // the command has run.
                e.Handled = true;
            }
        }
    }
}
