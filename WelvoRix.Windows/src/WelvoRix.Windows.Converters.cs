using System;
using System.Windows;
using System.Windows.Data;
using System.IO;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using WelvoRix.Core;
using WelvoRix.Services.Interfaces;
using System.Collections.ObjectModel;

namespace WelvoRix.Windows
{
    #region AVATAR TO VISIBILITY CONVERTER
    /// <summary>
    /// Only a non-empty byte array gives Visible. Null, an empty array or any other type gives
    /// Hidden, which keeps the element's layout space, unlike Collapsed.
    /// </summary>
    public class AvatarToVisibilityConverter : BaseValueConverter<AvatarToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte[] imageData = value as byte[];
            if (imageData != null && imageData.Length > 0)
            {
                return Visibility.Visible;
            }
            return Visibility.Hidden;
        }
        /// <summary>
        /// Every converter here except the multi-value one throws when converting back, so their
        /// bindings must be one-way.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion


    #region BYTEARRAY TO BITMAPIMAGE CONVERTER
    public class ByteArrayToBitmapImageConverter : BaseValueConverter<ByteArrayToBitmapImageConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            byte[] imageData = value as byte[];
            // With no image data, the recognised parameters get a bundled placeholder image. Any
            // other parameter, including "About", falls through. The null stream then throws, and
            // the catch returns an image with no source.
            if (imageData == null || imageData.Length == 0)
            {
                // The parameter is cast to string, so a non-string parameter throws. A null
                // parameter matches no case.
                if ((string)parameter == "Recents" || (string)parameter == "Favorites")
                {
                    return new BitmapImage(new Uri(@"pack://application:,,,/Images/user32.png", UriKind.RelativeOrAbsolute));
                }
                if ((string)parameter == "Contact")
                {
                    return new BitmapImage(new Uri(@"pack://application:,,,/Images/user2.png", UriKind.RelativeOrAbsolute));
                }
                if ((string)parameter == "Logo")
                {
                    return new BitmapImage(new Uri(@"pack://application:,,,/Images/logo.png", UriKind.RelativeOrAbsolute));
                }
                if ((string)parameter == "Incall")
                {
                    return new BitmapImage(new Uri(@"pack://application:,,,/Images/space.png", UriKind.RelativeOrAbsolute));
                }
            }
            BitmapImage biImg = new BitmapImage();
            try
            {
                using (MemoryStream ms = new MemoryStream(imageData))
                {
                    biImg.BeginInit();
                    biImg.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    // OnLoad decodes the whole image at EndInit. This is required because the
                    // stream is disposed as soon as the using block ends.
                    biImg.CacheOption = BitmapCacheOption.OnLoad;
                    if ((string)parameter == "Recents" || (string)parameter == "Favorites")
                    {
                        // Setting only the width decodes at that width, and the height is scaled
                        // to keep the aspect ratio. A 1280-pixel-wide avatar is held 64 pixels
                        // wide.
                        biImg.DecodePixelWidth = 64;
                    }
                    if ((string)parameter == "Contact")
                    {
                        biImg.DecodePixelWidth = 64;
                    }
                    if ((string)parameter == "Logo")
                    {
                        biImg.DecodePixelWidth = 92;
                    }
                    if ((string)parameter == "Incall")
                    {
                        biImg.DecodePixelWidth = 640;
                    }
                    if ((string)parameter == "About")
                    {
                        biImg.DecodePixelWidth = 640;
                    }
                    // StreamSource must be set between BeginInit and EndInit.
                    biImg.StreamSource = ms;
                    biImg.EndInit();
                }
            }
            catch(Exception ex)
            {
                // A decode failure is only written to debug output. The caller still gets a
                // BitmapImage, with no picture.
                Debug.WriteLine(ex);
            }
            return biImg;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion

    #region CALLGROUP TO ENDCALLBTNWIDTH CONVERTER
    public class CallGroupToEndCallBtnWidthConverter : BaseValueConverter<CallGroupToEndCallBtnWidthConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing requires a CallGroupMode. Null or another type throws.
            if ((CallGroupMode)value == CallGroupMode.MERGE)
            {
                return "140";
            }
            return "290";
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion

    #region CALLGROUP TO ICON CONVERTER
    public class CallGroupToIconConverter : BaseValueConverter<CallGroupToIconConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CallGroupMode group = (CallGroupMode)value;
            if(group == CallGroupMode.SPLIT)
            {
                return "PhonePlus";
            }
            else if (group == CallGroupMode.MERGE)
            {
                return "CallMerge";
            }
            // Any mode other than SPLIT or MERGE gives this icon.
            return "CallSplit";
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion

    #region CALLGROUP TO VISIBILITY CONVERTER
    public class CallGroupToVisibilityConverter : BaseValueConverter<CallGroupToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CallGroupMode group = (CallGroupMode)value;
            string myParameter = (string)parameter;
            // SwapBtn shows only in MERGE, and AddCallBtn only in SPLIT. Collapsed removes the
            // button from layout. Any other parameter is always Visible, whatever the mode.
            if (myParameter == "SwapBtn")
            {
                if (group == CallGroupMode.MERGE)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            if (myParameter == "AddCallBtn")
            {
                if (group == CallGroupMode.SPLIT)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Visible;

        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    #endregion

    #region CALLMODE TO ICON CONVERTER
    public class CallModeToIconConverter : BaseValueConverter<CallModeToIconConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CallMode group = (CallMode)value;
            if (group == CallMode.CALL)
            {
                return "Phone"; 
            }
            // Every mode other than CALL gives this icon.
            return "TransferRight"; 

        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion

    #region CALLSTATSTOSIZE CONVERTER
    public class CallStatsToSizeConverter : BaseValueConverter<CallStatsToSizeConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            VideoStats call = (VideoStats)value;
            // The result has a leading space. For example, width 1280 and height 720 give " 1280 x
            // 720".
            return " "+ call.width + " x " + call.height;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion

    #region CALLSUMMARYNAME

    public class CallSummaryNameConverter : BaseValueConverter<CallSummaryNameConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            WelvoRix.Core.CallSummary call = (WelvoRix.Core.CallSummary)value;
            // Appends the number of detail entries. A summary named "Desk" with 3 entries shows
            // "Desk (3)". A null detail list throws.
            string name = call.Name + " (" + call.CallDetailList.Count + ")";
            return name;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
    #endregion

    #region CALLTYPE TO ICON CONVERTER
    public class CallTypeToIconConverter : BaseValueConverter<CallTypeToIconConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            CallType call = (CallType)value;
            if (call == CallType.OUTGOING)
            {
                return "../Images/outgoingcall.png";
            }
            if (call == CallType.INCOMING)
            {
                return "../Images/incomingcall.png";
            }
            if (call == CallType.MISSED)
            {
                return "../Images/missedcall.png";
            }
            if (call == CallType.SECOND_OUTGOING_RECORD)
            {
                return "../Images/outgoingcall_record.png";
            }
            if (call == CallType.SECOND_INCOMING_RECORD)
            {
                return "../Images/incomingcall_record.png";
            }
            // A call type not listed above falls back to the outgoing icon.
            return "../Images/outgoingcall.png";
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion


    #region CONTACT DETAIL
    public class ContactDetailConverter : BaseValueConverter<ContactDetailConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a PersonDetail, including null, gives null.
            if (value is PersonDetail)
            {
                PersonDetail detail = (PersonDetail)value;
                return detail.DetailName.ToName() + " " + detail.Detail;
            }
            return null;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    #endregion

    #region CONTACTS DETAILS VISIBILITY CONVERTER
    /// <summary>
    /// Only values[0] is read, so the binding must supply at least one value. Anything other than
    /// an ObservableCollection&lt;PersonDetail&gt; gives Collapsed.
    /// </summary>
    public class ContactsDetailsVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] is ObservableCollection<PersonDetail>)
            {
                string myparam = (string)parameter;
                ObservableCollection<PersonDetail> list = (ObservableCollection<PersonDetail>)values[0];
                // SeparatorShowIfOne shows for one or more entries. A missing or unknown parameter
                // behaves the same: visible when the list is non-empty.
                if (myparam == "SeparatorShowIfOne")
                {
                    if (list.Count >= 1)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else if (myparam == "ShowIfTwoOrMore")
                {
                    if (list.Count >= 2)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else if (myparam == "ShowIfZero")
                {
                    if (list.Count == 0)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else if (myparam == "ShowIfOne")
                {
                    if (list.Count == 1)
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }
                }
                else
                {
                    if (list.Count == 0)
                    {
                        return Visibility.Collapsed;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
            }
            else
            {
                return Visibility.Collapsed;
            }
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
    #endregion

}
