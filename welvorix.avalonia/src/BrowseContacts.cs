using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CsvHelper;
using Prism.Events;
using vCardLib.Collections;
using welvorix.core;
using static welvorix.core.Events;
using welvorix.services.interfaces;

namespace welvorix.avalonia;

/// <summary>
/// Picks a contacts file and imports it: a .vcf file as vCards, any other file as CSV. Imported
/// contacts go into a group named after the format ("CSV" or "VCF"); Erase removes every contact
/// first.
/// </summary>
public class BrowseContacts
{
    private readonly IFilePickerService _filePickerService;
    private readonly IContactsService _contactsService;
    private readonly ICSVStringResource _csvstringResource;
    private readonly IErrorMessageResource _errorResource;
    private readonly IEventAggregator _ea;

    public BrowseContacts(IFilePickerService filePickerService, IContactsService contactsService, ICSVStringResource csvstringResource,
        IErrorMessageResource errorResource, IEventAggregator ea)
    {
        _filePickerService = filePickerService;
        _contactsService = contactsService;
        _csvstringResource = csvstringResource;
        _errorResource = errorResource;
        _ea = ea;
    }

    public Task<string> BrowseContactsLocation()
        => _filePickerService.PickFileAsync("Contacts", new List<string> { "csv", "vcf" });

    /// <summary>
    /// Imports the file at location. Nothing happens without a location; a file that cannot be read
    /// publishes the import error.
    /// </summary>
    public void ImportContacts(string location, DisplayImportOptions option, AppendContactsOption append)
    {
        if (string.IsNullOrEmpty(location))
            return;
        bool vcf = Path.GetExtension(location).Equals(".vcf", StringComparison.OrdinalIgnoreCase);
        try
        {
            var group = GroupCheck(vcf ? "VCF" : "CSV", append);
            if (vcf)
                ImportVCF(location, group);
            else
                ImportCsv(location, group);
        }
        catch (Exception)
        {
            _ea.GetEvent<ShowBasicErrorMessageEvent>().Publish(_errorResource.GetString("ImportContactsError"));
        }
    }

    /// <summary>
    /// With Erase every contact is removed first. The group of that name is reused, or created.
    /// </summary>
    private Group GroupCheck(string groupname, AppendContactsOption append)
    {
        if (append == AppendContactsOption.Erase)
        {
            foreach (var person in _contactsService.Contacts.ToList())
            {
                _contactsService.RemoveContact(person);
                _ea.GetEvent<RefreshContactsDelete>().Publish(person);
            }
        }
        var group = _contactsService.Groups?.FirstOrDefault(x => x.Name == groupname);
        if (group == null)
        {
            group = new Group { Name = groupname };
            _contactsService.UpdateGroup(group);
            _contactsService.ClearGroupsCache();
            _ea.GetEvent<RefreshGroupsEvent>().Publish();
        }
        return group;
    }

    private void SaveContact(PersonModel contact, Group group)
    {
        if (!contact.Groups.Any(x => x.GroupIdentifier == group.GroupIdentifier))
            contact.Groups.Add(new PersonGroup(group.GroupIdentifier));
        _contactsService.UpdateContact(contact);
        _ea.GetEvent<RefreshContactsAdd>().Publish(contact);
    }

    /// <summary>
    /// Each field maps to localised header aliases; a header belongs to a field when it contains one
    /// of its aliases, ignoring case, punctuation and spaces ("Last Name" holds "lastname"), so one
    /// header can match several fields.
    /// </summary>
    private Dictionary<string, List<string>> SearchHeaders() => new Dictionary<string, List<string>>
    {
        { "firstname", new List<string> { "firstname", "givenname", "forename", "fullname", "name" } },
        { "lastname", new List<string> { "familyname", "surname", "lastname" } },
        { "email", new List<string> { "email" } },
        { "phone", new List<string> { "phone" } },
        { "address", new List<string> { "address", "city", "location", "postcode", "street" } },
        { "mobile", new List<string> { "mobile" } }
    }.ToDictionary(h => h.Key, h => h.Value.Select(k => _csvstringResource.GetString(k)).Where(v => !string.IsNullOrEmpty(v)).ToList());

    /// <summary>
    /// The first row is the header. With no known header nothing is imported and the import error is
    /// published. A row that cannot be read is skipped; the rows after it are still imported.
    /// </summary>
    private void ImportCsv(string location, Group group)
    {
        using var reader = new StreamReader(location);
        using var csv = new CsvReader(reader, CultureInfo.InvariantCulture);
        csv.Read();
        csv.ReadHeader();
        var foundHeaders = new Dictionary<string, List<string>>();
        foreach (var header in csv.HeaderRecord!)
        {
            var lowerCaseHeader = header.StripPunctuation().Replace(" ", "");
            foreach (var h in SearchHeaders())
            {
                if (h.Value.Any(value => lowerCaseHeader.Contains(value, StringComparison.OrdinalIgnoreCase)))
                {
                    if (!foundHeaders.ContainsKey(h.Key))
                        foundHeaders[h.Key] = new List<string>();
                    foundHeaders[h.Key].Add(header);
                }
            }
        }
        if (foundHeaders.Count == 0)
        {
            _ea.GetEvent<ShowBasicErrorMessageEvent>().Publish(_errorResource.GetString("ImportContactsError"));
            return;
        }
        while (csv.Read())
        {
            PersonModel contact = PersonModel.CreatePerson();
            try
            {
                foreach (var (key, columns) in foundHeaders)
                {
                    var values = columns.Select(c => csv.GetField(c) ?? "").ToList();
                    switch (key)
                    {
                        case "firstname": contact.FirstName = values[0]; break;
                        case "lastname": contact.LastName = values[0]; break;
                        case "email":
                            foreach (var v in values.Where(v => v.Contains('@')))
                                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Email, v, PersonDetailType.Email));
                            break;
                        case "phone":
                            foreach (var v in values.Where(v => v != ""))
                                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, v, PersonDetailType.PhoneNumber));
                            break;
                        case "address":
                            foreach (var v in values.Where(v => v != "" && !v.Contains('@')))
                                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, v, PersonDetailType.Address));
                            break;
                        case "mobile":
                            foreach (var v in values.Where(v => v != ""))
                                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Mobile, v, PersonDetailType.PhoneNumber));
                            break;
                    }
                }
            }
            catch (CsvHelperException)
            {
                continue;
            }
            SetPrimary(contact);
            SaveContact(contact, group);
        }
    }

    /// <summary>
    /// The formatted name is read only when the card has no given or family name: "Ann Marie Lee" gives
    /// first name "Ann" and last name "Lee".
    /// </summary>
    private void ImportVCF(string location, Group group)
    {
        vCardCollection vcards = vCardLib.Deserializers.Deserializer.FromFile(location);
        foreach (vCardLib.vCard card in vcards)
        {
            PersonModel contact = PersonModel.CreatePerson();
            contact.FirstName = card.GivenName ?? "";
            contact.LastName = card.FamilyName ?? "";
            if (card.FormattedName != null && card.GivenName == null && card.FamilyName == null)
            {
                string[] names = card.FormattedName.Split(" ");
                contact.FirstName = names[0];
                if (names.Length > 1)
                    contact.LastName = names[names.Length - 1];
            }
            foreach (var email in card.EmailAddresses ?? new EmailAddressCollection())
                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Email, email.Email.Address, PersonDetailType.Email));
            foreach (var number in card.PhoneNumbers ?? new PhoneNumberCollection())
                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Home, number.Number, PersonDetailType.PhoneNumber));
            foreach (var address in card.Addresses ?? new AddressCollection())
                contact.ContactDetails.Add(new PersonDetail(ContactDetail.Address, address.Location, PersonDetailType.Address));
            SetPrimary(contact);
            SaveContact(contact, group);
        }
    }

    /// <summary>The first phone number becomes the primary detail.</summary>
    private static void SetPrimary(PersonModel contact)
    {
        var primary = contact.ContactDetails.FirstOrDefault(x => x.DetailType == PersonDetailType.PhoneNumber);
        if (primary != null)
            primary.PrimaryDetail = true;
    }
}
