/*
 * Backs a presence picker by holding the selected presence, seeded from the first saved config
 * entry and kept current by PresenceChangedEvent on the UI thread. Choosing a status maps the
 * command's string to a PresenceState, publishes the raw string in a SetPresenceEvent, then
 * publishes ShowPresenceScreenEvent with false, as the back command does.
 */
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

public class PresenceStatusViewModel : ViewModelBase
{
    private readonly IEventAggregator _ea;
    private readonly IRegionManager _regionManager;
    private readonly ISettingsService _settingsService;

    private PresenceState _selectedStatus;
    public PresenceState SelectedStatus
    {
        get => _selectedStatus;
        set => SetProperty(ref _selectedStatus, value);
    }

    public DelegateCommand<string> SelectStatusCommand { get; }
    public DelegateCommand GoBackCommand { get; }

    public PresenceStatusViewModel(
        IEventAggregator ea,
        IRegionManager regionManager,
        ISettingsService settingsService)
    {
        _ea = ea;
        _regionManager = regionManager;
        _settingsService = settingsService;

        SelectStatusCommand = new DelegateCommand<string>(SelectStatus);
        GoBackCommand = new DelegateCommand(GoBack);

        // Keep the selection in sync when presence changes externally
        _ea.GetEvent<PresenceChangedEvent>().Subscribe(OnPresenceChanged, ThreadOption.UIThread);
        
        var config = _settingsService.Config?.FirstOrDefault();
        // A stored zero counts as nothing saved, and Offline or Unknown are skipped, so in those
        // cases SelectedStatus keeps its default.
        if (config != null && config.lastPresenceState != 0)
        {
            var presence = (PresenceState)config.lastPresenceState;
            switch (presence)
            {
                case PresenceState.Offline:
                case PresenceState.Unknown:
                    break;
                default:
                    SelectedStatus = presence;
                    break;
            }
        }
    }

    private void OnPresenceChanged(PresenceState state)
    {
        SelectedStatus = state;
    }

    private void SelectStatus(string statusStr)
    {
        // Unrecognised strings, null included, fall back to Online: "Away" gives Away, but "Idle"
        // gives Online.
        SelectedStatus = statusStr switch
        {
            "Available" => PresenceState.Online,
            "Away" => PresenceState.Away,
            "Busy" => PresenceState.Busy,
            "DoNotDisturb" => PresenceState.DoNotDisturb,
            "OnThePhone" => PresenceState.OnThePhone,
            "Offline" => PresenceState.Offline,
            _ => PresenceState.Online
        };
        // The event carries the original string, not the mapped value, so "Available" is sent
        // while the selection becomes Online.
        _ea.GetEvent<SetPresenceEvent>().Publish(new SetPresenceInfo { Status = statusStr });
        GoBack();
    }

    private void GoBack()
    {
        _ea.GetEvent<ShowPresenceScreenEvent>().Publish(false);
    }

    public override void OnNavigatedTo(NavigationContext navigationContext) { }
    /// <summary>
    /// Returning true lets Prism reuse this one instance for every navigation to the view.
    /// </summary>
    public override bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public override void OnNavigatedFrom(NavigationContext navigationContext) { }
}
