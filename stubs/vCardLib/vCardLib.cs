// Stands in for vCardLib (not served here): the vCard, its collections and Deserializer.FromFile, as the
// contact import calls them; FolkerKinzel.VCards reads the file.
using System.Net.Mail;
using FolkerKinzel.VCards;
using vCardLib.Collections;
using vCardLib.Models;

namespace vCardLib
{
    /// <summary>One contact read from a VCF file.</summary>
    public class vCard
    {
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string FormattedName { get; set; }
        public EmailAddressCollection EmailAddresses { get; set; }
        public PhoneNumberCollection PhoneNumbers { get; set; }
        public AddressCollection Addresses { get; set; }
    }
}

namespace vCardLib.Collections
{
    public class vCardCollection : List<vCard> { }
    public class EmailAddressCollection : List<EmailAddress> { }
    public class PhoneNumberCollection : List<PhoneNumber> { }
    public class AddressCollection : List<Address> { }
}

namespace vCardLib.Models
{
    public class EmailAddress
    {
        public MailAddress Email { get; set; }
    }

    public class PhoneNumber
    {
        public string Number { get; set; }
    }

    public class Address
    {
        /// <summary>The address as one line of text.</summary>
        public string Location { get; set; }
    }
}

namespace vCardLib.Deserializers
{
    public static class Deserializer
    {
        /// <summary>Reads every vCard of the file at filePath.</summary>
        public static vCardCollection FromFile(string filePath)
        {
            var cards = new vCardCollection();
            foreach (VCard source in Vcf.Load(filePath))
            {
                var card = new vCard();
                var name = source.NameViews?.FirstOrDefault(n => n != null)?.Value;
                if (name != null)
                {
                    card.GivenName = Join(" ", name.Given);
                    card.FamilyName = Join(" ", name.Surnames);
                }
                card.FormattedName = source.DisplayNames?.FirstOrDefault(n => n != null)?.Value;
                if (source.EMails != null)
                {
                    card.EmailAddresses = new EmailAddressCollection();
                    foreach (var mail in source.EMails.Where(m => !string.IsNullOrEmpty(m?.Value)))
                        card.EmailAddresses.Add(new EmailAddress { Email = new MailAddress(mail.Value) });
                }
                if (source.Phones != null)
                {
                    card.PhoneNumbers = new PhoneNumberCollection();
                    foreach (var phone in source.Phones.Where(p => !string.IsNullOrEmpty(p?.Value)))
                        card.PhoneNumbers.Add(new PhoneNumber { Number = phone.Value });
                }
                if (source.Addresses != null)
                {
                    card.Addresses = new AddressCollection();
                    foreach (var adr in source.Addresses.Where(a => a?.Value != null))
                    {
                        var a = adr.Value;
                        card.Addresses.Add(new Address
                        {
                            Location = Join(", ", new[] { Join(" ", a.Street), Join(" ", a.Locality), Join(" ", a.Region),
                                Join(" ", a.PostalCode), Join(" ", a.Country) })
                        });
                    }
                }
                cards.Add(card);
            }
            return cards;
        }

        private static string Join(string separator, IEnumerable<string> parts)
        {
            var text = string.Join(separator, parts.Where(p => !string.IsNullOrWhiteSpace(p)));
            return text == "" ? null : text;
        }
    }
}
