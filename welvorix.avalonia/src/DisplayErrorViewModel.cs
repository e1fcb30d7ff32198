using System;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Mvvm;
using welvorix.core;

namespace welvorix.avalonia
{
    /// <summary>
    /// The error message box (DisplayError). On the desktop it is a dialog that gets the text as the
    /// "message" parameter; on mobile it is an overlay that gets the text through DisplayErrorEvent
    /// and hides by publishing false on the same event.
    /// </summary>
    public class DisplayErrorViewModel : BindableBase, IDialogAware
    {
        private readonly IEventAggregator _ea;
        private string _errorMessage = string.Empty;
        private bool _isMobile;

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public bool IsMobile
        {
            get => _isMobile;
            set => SetProperty(ref _isMobile, value);
        }

        public DelegateCommand OkCommand { get; private set; }

        public DialogCloseListener RequestClose { get; } = new DialogCloseListener();

        public DisplayErrorViewModel(IEventAggregator ea)
        {
            _ea = ea;
            IsMobile = !(OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux());
            OkCommand = new DelegateCommand(Ok);
            _ea.GetEvent<DisplayErrorEvent>().Subscribe(obj =>
            {
                if (obj is string s)
                    ErrorMessage = s;
            }, ThreadOption.UIThread);
        }

        private void Ok()
        {
            if (IsMobile)
                _ea.GetEvent<DisplayErrorEvent>().Publish(false);
            else
                RequestClose.Invoke(new DialogResult(ButtonResult.OK));
        }

        public bool CanCloseDialog() => true;

        public void OnDialogClosed() { }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters.TryGetValue<string>("message", out var message))
                ErrorMessage = message;
        }
    }
}
