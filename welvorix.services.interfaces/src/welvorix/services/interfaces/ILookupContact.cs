/*
 * Matches contacts to a phone number and AOR, and lists the contacts used for BLF.
 */
using welvorix.core;
using System.Collections;
using System.Collections.Generic;

namespace welvorix.services.interfaces;

public interface ILookupContact
{
    IEnumerable<PersonModel>	MatchPhoneNumber(string number, string aor);
    IEnumerable<PersonModel>	BLFContacts();
}
