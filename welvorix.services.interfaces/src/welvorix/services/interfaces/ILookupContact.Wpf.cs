/*
 * Contract for matching contacts against a number and AOR, and for listing BLF contacts.
 */
using System.Collections.Generic;
using WelvoRix.Core;

namespace WelvoRix.Services.Interfaces
{
    public interface ILookupContact
    {
        IEnumerable<PersonModel> MatchPhoneNumber(string number, string aor);

        IEnumerable<PersonModel> BLFContacts();
    }
}
