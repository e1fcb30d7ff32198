/*
 * Region names where views are placed; each value is the member name except MasterDetail, which
 * holds MasterDetailView. A region is found only by the identical string, so changing a value
 * breaks any lookup that uses the old one.
 */
namespace WelvoRix.Core;

public class RegionNames
{
    public const string TabRegion = "TabRegion";
    public const string MasterDetail = "MasterDetailView";
    public const string RootView = "RootView";
    public const string MainView = "MainView";
    public const string MobileTabView = "MobileTabView";
    public const string ContactDetailView = "ContactDetailView";
    public const string SettingsDetailView = "SettingsDetailView";
    public const string RecentsDetailView = "RecentsDetailView";
    public const string MessageDetailView = "MessageDetailView";
    public const string DialpadIncallView = "DialpadIncallView";
    public const string FavoritesDetailView = "FavoritesDetailView";
}
