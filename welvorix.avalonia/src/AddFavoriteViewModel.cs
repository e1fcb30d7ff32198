using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Navigation.Regions;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Adds a favourite (a name and a number or SIP address, picked from the contacts or typed) or edits
/// one opened from its detail view. A favourite is a contact with Favorite set.
/// </summary>
public class AddFavoriteViewModel : ViewModelBase
{
    private readonly IContactsService _contactsService;
    private readonly IRegionManager _regionManager;
    private readonly IEventAggregator _ea;
    private readonly IFilePickerService _filePickerService;
    private readonly IStringResource _stringResource;
    private PersonModel? _contact;
    private string _title = "";
    private bool _isEditMode;
    private string _displayName = "";
    private string _sipAddress = "";
    private bool _isBlfEnabled;
    private byte[]? _avatar;

    public AddFavoriteViewModel(IContactsService contactsService, IRegionManager regionManager, IEventAggregator ea,
        IFilePickerService filePickerService, IStringResource stringResource)
    {
        _contactsService = contactsService;
        _regionManager = regionManager;
        _ea = ea;
        _filePickerService = filePickerService;
        _stringResource = stringResource;
        GoBackCommand = new DelegateCommand(GoBack);
        SaveCommand = new DelegateCommand(Save);
        DeleteCommand = new DelegateCommand(Delete);
        PickContactCommand = new DelegateCommand(() => _regionManager.RequestNavigate("MasterDetailView", "ContactPickerView"));
        PickImageCommand = new DelegateCommand(PickImage);
        RemoveImageCommand = new DelegateCommand(() => Avatar = null);
    }

    public string Title { get => _title; set => SetProperty(ref _title, value); }
    public bool IsEditMode { get => _isEditMode; set => SetProperty(ref _isEditMode, value); }
    public string DisplayName { get => _displayName; set => SetProperty(ref _displayName, value); }
    public string SipAddress { get => _sipAddress; set => SetProperty(ref _sipAddress, value); }
    public bool IsBlfEnabled { get => _isBlfEnabled; set => SetProperty(ref _isBlfEnabled, value); }
    public byte[]? Avatar { get => _avatar; set => SetProperty(ref _avatar, value); }

    public DelegateCommand GoBackCommand { get; }
    public DelegateCommand SaveCommand { get; }
    public DelegateCommand DeleteCommand { get; }
    public DelegateCommand PickContactCommand { get; }
    public DelegateCommand PickImageCommand { get; }
    public DelegateCommand RemoveImageCommand { get; }

    /// <summary>Back to the favourites list: the desktop's is FavoritesScreenTablet.</summary>
    private void GoBack() => _regionManager.RequestNavigate("MasterDetailView",
        OperatingSystem.IsAndroid() || OperatingSystem.IsIOS() ? "FavoritesScreen" : "FavoritesScreenTablet");

    /// <summary>
    /// Nothing is saved without a number. The first word of the name becomes the first name, the
    /// rest the last name; the number becomes the primary phone detail.
    /// </summary>
    private void Save()
    {
        if (string.IsNullOrWhiteSpace(SipAddress))
            return;
        var contact = _contact ?? PersonModel.CreatePerson();
        var names = (DisplayName ?? "").Trim().Split(' ', 2);
        contact.FirstName = names[0];
        contact.LastName = names.Length > 1 ? names[1] : "";
        var detail = contact.ContactDetails.FirstOrDefault(x => x.PrimaryDetail && x.DetailType == PersonDetailType.PhoneNumber)
                     ?? contact.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber);
        if (detail == null)
        {
            detail = new PersonDetail(ContactDetail.Softphone, SipAddress, PersonDetailType.PhoneNumber);
            contact.ContactDetails.Add(detail);
        }
        detail.Detail = SipAddress;
        detail.PrimaryDetail = true;
        contact.BusyLamp = IsBlfEnabled;
        contact.Image = Avatar;
        contact.Favorite = true;
        _contactsService.UpdateContact(contact);
        _ea.GetEvent<RefreshContactsAdd>().Publish(contact);
        GoBack();
    }

    /// <summary>Removing a favourite clears the flag; the contact stays.</summary>
    private void Delete()
    {
        if (_contact != null)
        {
            _contact.Favorite = false;
            _contactsService.UpdateContact(_contact);
        }
        GoBack();
    }

    private async void PickImage()
    {
        var fileName = await _filePickerService.PickFileAsync(_stringResource.GetString("SelectImage") ?? "Select Image", new List<string> { "png", "jpg", "jpeg" });
        if (!string.IsNullOrEmpty(fileName))
            Avatar = File.ReadAllBytes(fileName);
    }

    /// <summary>
    /// "Contact" opens an existing favourite for editing; "PickedName" and "PickedNumber" come back
    /// from the contact picker for a new one; neither opens an empty form.
    /// </summary>
    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        var p = navigationContext.Parameters;
        if (p.ContainsKey("Contact"))
        {
            _contact = p.GetValue<PersonModel>("Contact");
            DisplayName = _contact.FullName;
            SipAddress = (_contact.ContactDetails.FirstOrDefault(x => x.PrimaryDetail) ?? _contact.ContactDetails.FirstOrDefault())?.Detail ?? "";
            IsBlfEnabled = _contact.BusyLamp;
            Avatar = _contact.Image;
        }
        else if (p.ContainsKey("PickedNumber"))
        {
            DisplayName = p.GetValue<string>("PickedName");
            SipAddress = p.GetValue<string>("PickedNumber");
        }
        else
        {
            // The view is kept between visits: a "+" starts an empty form for a new favourite
            // rather than the last one shown (whose save would overwrite a favourite edited before).
            _contact = null;
            DisplayName = SipAddress = "";
            IsBlfEnabled = false;
            Avatar = null;
        }
        IsEditMode = _contact != null;
        Title = IsEditMode ? _stringResource.GetString("EditContact") ?? "Edit" : _stringResource.GetString("AddToFavorites") ?? "Add to favourites";
    }
}
