/*
 * Dialog that lets the user pick a date range and closes with a (from, to) tuple of dates, or null
 * when cancelled or when either date is unset.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using welvorix.avalonia.Resources.Languages;

namespace welvorix.avalonia
{
    public partial class CustomDateRangeDialog : Window
    {
        public CustomDateRangeDialog()
        {
            InitializeComponent();
        }

        public CustomDateRangeDialog(System.DateTime initialFrom, System.DateTime initialTo) : this()
        {
            // The initial dates are assigned only once the window has opened, not during
            // construction.
            Opened += (_, _) =>
            {
                FromPicker.SelectedDate = initialFrom;
                ToPicker.SelectedDate = initialTo;
            };
        }

        private void Apply_Click(object? sender, RoutedEventArgs e)
        {
            var from = FromPicker.SelectedDate;
            var to = ToPicker.SelectedDate;

            // A missing date gives the same null result as Cancel.
            if (from is null || to is null)
            {
                Close(null);
                return;
            }

            // Time of day is dropped, and a reversed pair is swapped, so the result always has
            // from <= to.
            var fromDate = from.Value.Date;
            var toDate = to.Value.Date;

            if (toDate < fromDate)
                (fromDate, toDate) = (toDate, fromDate);

            Close((fromDate, toDate));
        }

        private void Cancel_Click(object? sender, RoutedEventArgs e) => Close(null);
    }
}
