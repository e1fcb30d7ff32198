/*
 * Win32 monitor lookup fallbacks: return null, the primary monitor, or the nearest monitor.
 */
using System.Security;

namespace WelvoRix.Windows.Views {
    public enum MonitorOptions : uint {
        MONITOR_DEFAULTTONULL = 0x00000000,
        MONITOR_DEFAULTTOPRIMARY = 0x00000001,
        MONITOR_DEFAULTTONEAREST = 0x00000002
    }
}
