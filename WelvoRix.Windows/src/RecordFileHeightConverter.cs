/*
 * Returns 114 when the CallDetail's recordFileName exists on disk, and 34 otherwise.
 */
using Prism.Events;
using Prism.Ioc;
using WelvoRix.Core;
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;

namespace WelvoRix.Windows
{
    public class RecordFileHeightConverter : BaseValueConverter<RecordFileHeightConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var cd = (CallDetail)value;
            if (File.Exists(cd.recordFileName))
                return 114;
            else
            {
                // When recordFile is set but the file is gone, a DeletedRecentsFileEvent carrying
                // this CallDetail is published. This runs on every evaluation of the binding, so
                // the event can be raised more than once for the same record.
                if (cd.recordFile)
                {
                    var _eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>(); 
                    _eventAggregator.GetEvent<DeletedRecentsFileEvent>().Publish(cd);
                }
                return 34;
                
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
