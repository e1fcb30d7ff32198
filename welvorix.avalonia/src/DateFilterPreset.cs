/*
 * Names the date-range choices a filter can take, including None and Custom.
 */
namespace welvorix.avalonia
{
    public enum DateFilterPreset
    {
        None,
        Today,
        Yesterday,
        ThisWeek,
        ThisMonth,
        Last7Days,
        Last30Days,
        Custom
    }
}
