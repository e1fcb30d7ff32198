/*
 * Turns three button presses into navigation of the MasterDetailView region: create a room, browse
 * existing rooms to join one, or return to messaging. Each command picks between a tablet view
 * name and a phone view name at the moment it runs.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Navigation.Regions;
using System;

namespace welvorix.avalonia
{
    public class RoomActionPickerViewModel : ViewModelBase
    {
        readonly IRegionManager _regionManager;

        public DelegateCommand CreateRoomCommand { get; }
        public DelegateCommand JoinRoomCommand { get; }
        public DelegateCommand BackCommand { get; }

        public RoomActionPickerViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            CreateRoomCommand = new DelegateCommand(NavigateToCreateRoom);
            JoinRoomCommand = new DelegateCommand(NavigateToJoinRoom);
            BackCommand = new DelegateCommand(GoBack);
        }

        void NavigateToCreateRoom()
        {
            // The check is true on Windows, macOS and Linux, so those desktop platforms get the
            // Tablet view names and every other platform gets the plain ones.
            var isTablet = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();
            _regionManager.RequestNavigate("MasterDetailView", isTablet ? "CreateRoomTablet" : "CreateRoom");
        }

        void NavigateToJoinRoom()
        {
            var isTablet = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();
            _regionManager.RequestNavigate("MasterDetailView", isTablet ? "ChatRoomsTablet" : "ChatRooms");
        }

        void GoBack()
        {
            var isTablet = OperatingSystem.IsWindows() || OperatingSystem.IsMacOS() || OperatingSystem.IsLinux();
            _regionManager.RequestNavigate("MasterDetailView", isTablet ? "MessagingTablet" : "Messaging");
        }
    }
}
