/*
 * On construction, subscribes to vCard events and handles each one on the UI thread. The base64
 * photo is decoded and the JID's resource is stripped. The first contact whose XmppJid matches
 * case-insensitively gets the photo as its image and is saved. A differing full name is split into
 * first and last name and saved again, and the matched contact is then published as a
 * contacts-refresh event. Failures are logged and never rethrown.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using welvorix.core;
using welvorix.services.interfaces;

namespace welvorix.avalonia.Services;

/// <summary>
/// Handles incoming XEP-0054 vCard IQ responses from the XMPP module.
/// Extracts the profile photo (base64) and saves it as the contact's avatar.
/// </summary>
public class XmppVcardService : IXmppVcardService
{
    private readonly IContactsService    _contactsService;
    private readonly IEventAggregator   _ea;
    private readonly ILogger<XmppVcardService> _log;

    public XmppVcardService(
        IContactsService contactsService,
        IEventAggregator ea,
        ILogger<XmppVcardService> log)
    {
        _contactsService = contactsService;
        _ea              = ea;
        _log             = log;

        ea.GetEvent<XmppVcardEvent>()
          .Subscribe(HandleVcard, ThreadOption.UIThread);
    }

    private void HandleVcard(XmppVcardInfo info)
    {
        try
        {
            // A vCard without a photo is ignored as a whole, so a name change alone never updates
            // a contact.
            if (string.IsNullOrEmpty(info.PhotoBase64)) return;

            // Bare JID without resource for matching
            var jid = StripResource(info.Jid);
            _log.LogInformation($"XmppVcardService: processing vCard photo for {jid}");

            byte[] imageBytes;
            try
            {
                imageBytes = Convert.FromBase64String(info.PhotoBase64);
            }
            catch (FormatException)
            {
                _log.LogWarning($"XmppVcardService: invalid Base64 photo for {jid}");
                return;
            }

            if (imageBytes.Length == 0) return;

            // Find the matching contact (by XmppJid = bare JID)
            List<PersonModel>? contacts;
            try
            {
                // ToList takes a copy so the loop does not walk the live collection; if
                // enumeration throws, the copy is tried once more, and a second failure falls
                // through to the outer catch.
                contacts = _contactsService?.Contacts?.ToList();
            }
            catch (InvalidOperationException) { contacts = _contactsService?.Contacts?.ToList(); }

            if (contacts == null) return;

            PersonModel? found = null;
            foreach (var contact in contacts)
            {
                if (string.IsNullOrEmpty(contact.XmppJid)) continue;
                if (!contact.XmppJid.Equals(jid, StringComparison.OrdinalIgnoreCase)) continue;

                // Save avatar
                contact.Image = imageBytes;
                _contactsService!.UpdateContact(contact);
                _log.LogInformation($"XmppVcardService: updated avatar for {jid} ({imageBytes.Length} bytes)");

                // Also update name if provided
                if (!string.IsNullOrEmpty(info.FullName) && info.FullName != contact.FullName)
                {
                    var firstName = info.FullName;
                    var lastName  = string.Empty;
                    // The name is split at the first space: "Ana Maria Lopez" gives "Ana" and
                    // "Maria Lopez". With no space, or a leading space at index 0, the whole name
                    // becomes the first name.
                    var space     = info.FullName.IndexOf(' ');
                    if (space > 0)
                    {
                        firstName = info.FullName[..space];
                        lastName  = info.FullName[(space + 1)..];
                    }
                    contact.FirstName = firstName;
                    contact.LastName  = lastName;
                    _contactsService.UpdateContact(contact);
                }

                found = contact;
                break;
            }

            if (found != null)
                _ea.GetEvent<RefreshContactsAdd>().Publish(found);
        }
        catch (Exception ex)
        {
            _log.LogError($"XmppVcardService.HandleVcard error: {ex.Message}");
        }
    }

    private static string StripResource(string jid)
    {
        var slash = jid.IndexOf('/');
        // "user@host/phone" becomes "user@host"; with no slash, or a slash at index 0, the JID is
        // returned unchanged.
        return slash > 0 ? jid[..slash] : jid;
    }
}
