/*
 * Picks an avatar image for a person, chosen by the string passed as the converter parameter. Each
 * branch first finds a PersonModel: from the bound value itself, from the contacts service by
 * ContactIdentifier, or from a phone number lookup. It hands that person to CreateBitmapImage when
 * the person has image bytes. Otherwise it returns a packaged placeholder from the Images folder:
 * group.png for a conversation with several numbers, and user2.png for a parameter that matches no
 * branch.
 */
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using Prism.Ioc;
using System.IO;

namespace WelvoRix.Windows
{
    public class ContactToBitmapImageConverter : BaseValueConverter<ContactToBitmapImageConverter>
    {


        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string parameter makes this cast throw; a null parameter matches no branch
            // below and ends at the default placeholder.
            var source = (string)parameter;
            
            // These three sources bind a PersonModel directly and share the user32.png
            // placeholder.
            if (source == "Recents" || source == "Favorites" || source == "NewMessageList")
            {
                
                var person = value as PersonModel;
                if (person == null || (person.Image == null || person.Image.Length == 0))
                {
                    BitmapImage nullPerson32 = new BitmapImage(new Uri("pack://application:,,,/Images/user32.png"));
                    return nullPerson32;
                }
                else
                {                
                    return CreateBitmapImage(person);
                }

            }

            // Same test as above, but the fallback is user2.png, the same file the final default
            // returns.
            if (source =="Contact")
            {
                var person = value as PersonModel;
                if (person == null || (person.Image == null || person.Image.Length == 0))
                {
                    BitmapImage nullPerson = new BitmapImage(new Uri("pack://application:,,,/Images/user2.png"));
                    return nullPerson;
                }
                else
                {
                    return CreateBitmapImage(person);

                   
                }

            }
            // Same test, with the user64.png placeholder.
            if (source == "InCallScreen")
            {
                var person = value as PersonModel;
                if (person == null || (person.Image == null || person.Image.Length == 0))
                {
                    BitmapImage nullPerson64 = new BitmapImage(new Uri("pack://application:,,,/Images/user64.png"));
                    return nullPerson64;
                }
                else
                {
                    return CreateBitmapImage(person);


                }

            }
            // Here the bound value is a TextMessageNumberDetail, so the person is found by
            // matching its ContactId against ContactIdentifier in the contacts service's Contacts
            // list; no match gives user32.png.
            if (source== "NewMessage")
            {
                var cService = ContainerLocator.Container.Resolve<IContactsService>();
                var numDetail = value as TextMessageNumberDetail;

                var person = cService.Contacts.FirstOrDefault(c => c.ContactIdentifier == numDetail.ContactId);

                if (person == null || (person.Image == null || person.Image.Length == 0))
                {
                    BitmapImage nullPerson32 = new BitmapImage(new Uri("pack://application:,,,/Images/user32.png"));
                    return nullPerson32;
                }
                else
                {
                    return CreateBitmapImage(person);

                }
            }
            if (source =="MessageDetailList")
            {
                
                // The value is a phone number string, and the lookup service returns every contact
                // matching it.
                var num = value as string;
               var lookupService = ContainerLocator.Container.Resolve<ILookupContact>();
                var pList = lookupService.MatchPhoneNumber(num, "").ToList();
                
                
                
                // Only an unambiguous match shows a photo; 0 matches, or 2 or more, fall back to
                // user32.png.
                if (pList != null && pList.Count == 1)
                {
                    var person = pList.First();
                    if (person == null || (person.Image == null || person.Image.Length == 0))
                    {

                        BitmapImage nullPerson32 = new BitmapImage(new Uri("pack://application:,,,/Images/user32.png"));
                        return nullPerson32;

                    }
                    else
                    {
                        return CreateBitmapImage(person);

                    }
                }
                else
                {
                    
                    BitmapImage nullPerson32 = new BitmapImage(new Uri("pack://application:,,,/Images/user32.png"));
                    return nullPerson32;


                }
            }
            if (source == "MessageList")
            {
                // The value is the set of numbers in a conversation, and its count picks the
                // image.
                var multiMsg = value as ObservableCollection<TextMessageNumberDetail>;
           
                // For example, 3 numbers give group.png, 1 number goes through the same contacts
                // lookup as the NewMessage branch, and an empty collection gives user32.png.
                if (multiMsg.Count > 1)
                {

                    BitmapImage multipleUsers = new BitmapImage(new Uri("pack://application:,,,/Images/group.png"));
                    return multipleUsers;



                }
                else if (multiMsg.Count == 1)
                {
                    var cService = ContainerLocator.Container.Resolve<IContactsService>();
                    var numDetail = multiMsg.FirstOrDefault();
                    var person = cService.Contacts.FirstOrDefault(c => c.ContactIdentifier == numDetail.ContactId);
                    if (person == null || (person.Image == null || person.Image.Length == 0))
                    {
                        BitmapImage nullPerson32 = new BitmapImage(new Uri("pack://application:,,,/Images/user32.png"));
                        return nullPerson32;
                    }
                    else
                    {
                        return CreateBitmapImage(person);

                    }
                }
                else
                {
                  
                    BitmapImage nullPerson32 = new BitmapImage(new Uri("pack://application:,,,/Images/user32.png"));
                    return nullPerson32;

                }

            }
            BitmapImage defaultPerson = new BitmapImage(new Uri("pack://application:,,,/Images/user2.png"));
            return defaultPerson;



        }

        /// <summary>
        /// Decodes the person's Image bytes into a BitmapImage; every caller in this converter
        /// checks first that the array is non-null and non-empty.
        /// </summary>
        public BitmapImage CreateBitmapImage(PersonModel pm)
        {
            BitmapImage image = new BitmapImage();
            try
            {
                using (MemoryStream stream = new MemoryStream(pm.Image))
                {

                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad makes EndInit read the whole stream at once, so the image stays
                    // usable after the using block disposes the MemoryStream.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    // Only the width is set, so the decoder scales the height to keep the aspect
                    // ratio; a 256x128 photo is decoded at 64x32.
                    image.DecodePixelWidth = 64;
                    image.StreamSource = stream;
                    image.EndInit();

                }
                
            }
            catch (Exception)
            {


            }
            // If decoding threw, the exception was swallowed and this is the BitmapImage as far as
            // it got, not a placeholder.
            return image;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
