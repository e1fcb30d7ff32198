/*
 * String names of the UI regions where views are placed.
 */
namespace welvorix.core;

// Basic regioming support (subset of PRISM)
public class RegionNames
{
    
    public const string TabRegion = "TabRegion";
    /// <summary>
    /// The only constant whose text differs from its name: it holds MasterDetailView, so match on
    /// the value, not the name.
    /// </summary>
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
