using Prism.Commands;

namespace welvorix.avalonia
{
    /// <summary>
    /// One shared composite command per screen switch (as the desktop app's TabScreenCommands).
    /// </summary>
    public interface ITabScreenCommands
    {
        CompositeCommand ShowProvisioningViewCompositeCommand { get; }
        CompositeCommand ShowSplashScreenCompositeCommand { get; }
        CompositeCommand ShowIncomingCallCompositeCommand { get; }
        CompositeCommand ShowCallScreenCompositeCommand { get; }
        CompositeCommand ShowMainScreenCompositeCommand { get; }
        CompositeCommand CloseCallScreenCompositeCommand { get; }
    }
}
