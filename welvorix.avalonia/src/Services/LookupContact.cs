/*
 * Finds contacts in the contacts service's current list, either by phone number or SIP address, or
 * by the busy-lamp flag. Both queries return null when the service has no list. Otherwise they are
 * deferred, so the filter runs each time the result is enumerated.
 */
using welvorix.core;
using welvorix.services.interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace welvorix.avalonia.Services
{
    public class LookupContact : ILookupContact
    {
        private readonly IContactsService _contactsService;
        private readonly IPhoneNumberUtils _phoneNumberUtils;

        public LookupContact(IContactsService contactsService, IPhoneNumberUtils phoneNumberUtils)
        {
            _contactsService = contactsService;
            _phoneNumberUtils = phoneNumberUtils;
        }
        public IEnumerable<PersonModel> MatchPhoneNumber(string phoneNumber, string aor)
        {
            var contacts = _contactsService.Contacts;

            if (contacts is null)
                return null;

            // A contact matches if any of its details matches: a phone-number detail whose
            // normalised form equals phoneNumber, or a SIP-address detail exactly equal to aor.
            // phoneNumber itself is not normalised, so callers pass it already stripped. For
            // example, a detail "+44 (20) 7946" matches "+44207946".
            return contacts.Where(
                        c => c.ContactDetails.Any(
                            pd =>
                            {
                                string strippedDetail = "";
                                try
                                {
                                    // Details containing any ASCII letter are kept as written,
                                    // because stripping them to diallable characters would drop
                                    // the letters.
                                    if (_phoneNumberUtils.containsAlpha(pd.Detail))
                                        strippedDetail = pd.Detail;
                                    else
                                        strippedDetail = _phoneNumberUtils.StripNumberDiallableCharsOnly(pd.Detail);
                                }
                                catch ( Exception )
                                {
                                    // If normalising throws, the detail is compared as written.
                                    strippedDetail = pd.Detail;
                                }

                                return ( pd.DetailType == PersonDetailType.PhoneNumber && strippedDetail == phoneNumber ||
                                         pd.DetailType == PersonDetailType.SipAddress && pd.Detail == aor   );
                            }      )      );

        }

        public IEnumerable<PersonModel> BLFContacts()
        {
            var contacts = _contactsService.Contacts;

            if (contacts is null)
                return null;

            // Only contacts whose BusyLamp equals true are returned.
            return contacts.Where(c => (c.BusyLamp == true));
        }
    }
}
