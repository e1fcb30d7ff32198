/*
 * Builds the tablet contacts screen in code: a two-column root grid whose master column holds a
 * search box, an add-contact button, group pills with an options menu and the contacts list, while
 * the detail column holds a content host. Resources are made first, by reflection over the
 * ContactsScreenResources factories, so the later lookups by key and the icon geometry lookups can
 * find them. Each named control is registered in one NameScope that is attached and completed at
 * the end of BuildLayout. InitializeComponent then reads the three control fields back from that
 * scope, so the fields are only set once BuildLayout has run.
 */
using System;
using System.Dynamic;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Media.Immutable;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.VisualTree;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Prism.Mvvm;
using welvorix.avalonia.Resources.Languages;
using welvorix.business;
using welvorix.core;

namespace welvorix.avalonia;

public partial class ContactsScreenTablet : UserControl
{
    /// <summary>
    /// Each key names a public static factory, "Create" plus the key, except ClipGeometry, which
    /// maps to CreateAvatarClip. A key with no such factory makes GetMethod return null, so the
    /// Invoke call throws while the layout is being built.
    /// </summary>
    private static readonly string[] ResourceKeys =
    {
        "GroupsConverter",
        "ContactsDetailsVisibilityConverter",
        "AvatarToVisibilityConverter",
        "AvatarInitialsTextConverter",
        "AvatarImageSourceConverter",
        "GroupOptionVisibilityConverter",
        "ContactDetailConverter",
        "CallDetailContextMenuConverter",
        "CallIconVisibility",
        "AvatarContactIconConverter",
        "PersonAccessibilityNameConverter",
        "BusyLampStateToColor",
        "BusyLampMenu",
        "IsBuddyConverter",
        "ContactActionButton",
        "MergedStatusColorConverter",
        "MergedStatusVisibilityConverter",
        "MergedStatusPhoneIconConverter",
        "MergedStatusIconConverter",
        "MergedStatusTextConverter",
        "MergedStatusTextColorConverter",
        "PresenceMenu",
        "ClipGeometry",
        "PillIsSelectedBackgroundConverter",
        "PillIsSelectedForegroundConverter"
    };

    private void BuildLayout()
    {
        var nameScope = new NameScope();

        // Prism resolves and sets the DataContext here, and every ReflectionBinding below without
        // a Source resolves its path against that view model.
        ViewModelLocator.SetAutoWireViewModel(this, true);

        var resources = new ResourceDictionary();
        // The dictionary is filled before it is assigned to Resources, and it is assigned before
        // CreateIcon runs, so FindStaticResource can find the geometries in it.
        foreach (var key in ResourceKeys)
        {
            resources[key] = BuildResource(key);
        }
        Resources = resources;

        var rootGrid = new Grid
        {
            Name = "ContactsScreenTabletGrid",
            Background = Brushes.White
        };
        nameScope.Register("ContactsScreenTabletGrid", rootGrid);
        // TwoWay, so the grid's responsive id follows the application's ViewMode and changes to it
        // are written back there.
        rootGrid.Bind(Identifier.ResponsiveIdProperty, new ReflectionBinding("ViewMode")
        {
            Source = Application.Current,
            Mode = BindingMode.TwoWay
        });

        var masterColumn = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
        Identifier.SetResponsiveId(masterColumn, "Master");
        rootGrid.ColumnDefinitions.Add(masterColumn);

        // The detail column starts at zero pixels, so the detail view takes no space until this
        // width is changed elsewhere.
        var detailColumn = new ColumnDefinition { Width = new GridLength(0, GridUnitType.Pixel) };
        Identifier.SetResponsiveId(detailColumn, "Detail");
        rootGrid.ColumnDefinitions.Add(detailColumn);

        Content = rootGrid;

        var masterGrid = new Grid();
        Grid.SetColumn(masterGrid, 0);
        masterGrid.Classes.Add("DesktopMargin");
        Identifier.SetResponsiveId(masterGrid, "GridZero");
        masterGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        masterGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        rootGrid.Children.Add(masterGrid);

        var headerGrid = new Grid();
        Grid.SetRow(headerGrid, 0);
        // Row 0 (40 px) holds the search box and the add button. Row 1 (auto) holds the group
        // pills. Column 1 (45 px) fits the add button.
        headerGrid.RowDefinitions.Add(new RowDefinition(new GridLength(40, GridUnitType.Pixel)));
        headerGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(45, GridUnitType.Pixel)));
        masterGrid.Children.Add(headerGrid);

        var searchContact = new TextBox
        {
            Name = "SearchContact",
            Watermark = AppResources.Search
        };
        Grid.SetRow(searchContact, 0);
        Grid.SetColumn(searchContact, 0);
        searchContact.Classes.Add("DGrayTextBoxStyle");
        // The handler runs on every text change alongside the two-way Filter binding on the next
        // line, for both direct and bubbled routing.
        searchContact.AddHandler(TextBox.TextChangedEvent, SearchContact_OnTextChanged, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        searchContact.Bind(TextBox.TextProperty, new ReflectionBinding("Filter"));
        nameScope.Register("SearchContact", searchContact);
        headerGrid.Children.Add(searchContact);

        var addContactButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetRow(addContactButton, 0);
        Grid.SetColumn(addContactButton, 1);
        addContactButton.Classes.Add("Transparent");
        addContactButton.Classes.Add("ButtonStyle");
        addContactButton.Classes.Add("Size35");
        addContactButton.Bind(Button.CommandProperty, new ReflectionBinding("AddContactCommand"));
        AutomationProperties.SetName(addContactButton, AppResources.A11yAddContact);
        addContactButton.Content = CreateIcon("person_add_regular");
        headerGrid.Children.Add(addContactButton);

        var groupsPanel = new DockPanel();
        Grid.SetRow(groupsPanel, 1);
        // Spanning both header columns lets the group row use the full width below the search box
        // and the add button.
        Grid.SetColumnSpan(groupsPanel, 2);
        headerGrid.Children.Add(groupsPanel);

        var moreOptionsButton = new Button
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center
        };
        DockPanel.SetDock(moreOptionsButton, Dock.Right);
        moreOptionsButton.Classes.Add("Transparent");
        moreOptionsButton.Classes.Add("ButtonStyle");
        moreOptionsButton.Classes.Add("Size35");
        AutomationProperties.SetName(moreOptionsButton, AppResources.A11yMoreOptions);

        // The as-cast gives null if the resource is not an IValueConverter. In that case the menu
        // item bindings use SelectedGroup without a converter.
        var groupOptionVisibilityConverter = resources["GroupOptionVisibilityConverter"] as IValueConverter;
        var groupOptionsMenu = new MenuFlyout { Placement = PlacementMode.BottomEdgeAlignedLeft };
        groupOptionsMenu.Items.Add(CreateGroupOptionItem(AppResources.NewGroup, "NewGroup", false, groupOptionVisibilityConverter));
        groupOptionsMenu.Items.Add(CreateGroupOptionItem(AppResources.RenameGroup, "RenameGroup", true, groupOptionVisibilityConverter));
        groupOptionsMenu.Items.Add(CreateGroupOptionItem(AppResources.DeleteGroup, "DeleteGroup", true, groupOptionVisibilityConverter));
        moreOptionsButton.Flyout = groupOptionsMenu;
        moreOptionsButton.Content = CreateIcon("more_vertical_regular");
        groupsPanel.Children.Add(moreOptionsButton);

        var groupsList = new ItemsControl();
        // The converter receives the values in the order they are added: NoGroup first, then
        // Groups.
        var groupsBinding = new MultiBinding
        {
            Mode = BindingMode.OneWay,
            Converter = resources["GroupsConverter"] as IMultiValueConverter
        };
        groupsBinding.Bindings.Add(new ReflectionBinding("NoGroup"));
        groupsBinding.Bindings.Add(new ReflectionBinding("Groups"));
        groupsList.Bind(ItemsControl.ItemsSourceProperty, groupsBinding);
        // Each call builds a new panel or pill button from the factories, with this control as the
        // root object.
        groupsList.ItemsPanel = new FuncTemplate<Panel?>(BuildGroupsItemsPanel);
        groupsList.ItemTemplate = new FuncDataTemplate<Group>((group, scope) => BuildGroupTemplate(group, scope));
        groupsPanel.Children.Add(groupsList);

        var contactsList = new ListBox
        {
            Name = "ContactsList",
            Background = Brushes.White
        };
        nameScope.Register("ContactsList", contactsList);
        Grid.SetRow(contactsList, 1);
        contactsList.Classes.Add("AlmostNone");
        ScrollViewer.SetAllowAutoHide(contactsList, false);
        contactsList.Bind(ItemsControl.ItemsSourceProperty, new ReflectionBinding("People"));

        var contactItemStyle = new Style(x => x.OfType<ListBoxItem>());
        // A binding with no path takes the item's DataContext, so each row's automation name comes
        // from its person through the converter.
        contactItemStyle.Setters.Add(new Setter(AutomationProperties.NameProperty, new ReflectionBinding
        {
            Converter = resources["PersonAccessibilityNameConverter"] as IValueConverter
        }));
        contactsList.Styles.Add(contactItemStyle);
        // The template is typed to object, so it matches every item in People.
        contactsList.ItemTemplate = new FuncDataTemplate<object>((person, scope) => BuildContactTemplate(person, scope));
        masterGrid.Children.Add(contactsList);

        var contactDetailView = new ContentControl { Name = "ContactDetailView" };
        Grid.SetColumn(contactDetailView, 1);
        nameScope.Register("ContactDetailView", contactDetailView);
        rootGrid.Children.Add(contactDetailView);

        // Attaching the scope makes the names findable from this control. Completing it closes the
        // scope to further registrations.
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Builds one group option entry. Its CommandParameter carries the option string, so a single
    /// GroupOptionCommand serves NewGroup, RenameGroup and DeleteGroup. For example, the rename
    /// entry sends "RenameGroup".
    /// </summary>
    private static MenuItem CreateGroupOptionItem(string header, string option, bool needsSelectedGroup, IValueConverter? groupOptionVisibilityConverter)
    {
        var item = new MenuItem
        {
            Header = header,
            CommandParameter = option
        };
        item.Classes.Add("DMenuItemStyle");
        if (needsSelectedGroup)
        {
            // Rename and Delete follow SelectedGroup through the converter, while New is enabled
            // outright.
            item.Bind(InputElement.IsEnabledProperty, new ReflectionBinding("SelectedGroup")
            {
                Converter = groupOptionVisibilityConverter
            });
        }
        else
        {
            item.IsEnabled = true;
        }
        // The path walks up to the nearest DockPanel ancestor and uses its DataContext's command.
        // The TypeResolver maps the type name in the path to DockPanel.
        item.Bind(MenuItem.CommandProperty, new ReflectionBinding("$parent[DockPanel].DataContext.GroupOptionCommand") { TypeResolver = (_, _) => typeof(DockPanel) });
        return item;
    }

    private PathIcon CreateIcon(string geometryKey)
    {
        // If the key is missing or is not a Geometry, Data is null and the icon draws nothing.
        var icon = new PathIcon { Data = FindStaticResource(geometryKey) as Geometry };
        icon.Classes.Add("Coloured");
        return icon;
    }

    private object? FindStaticResource(object key)
    {
        // The control's own dictionary is searched first with no theme variant, then the
        // application's resources. If both miss, the result is null.
        if (Resources.TryGetResource(key, null, out var value))
        {
            return value;
        }
        return Application.Current?.FindResource(key);
    }

    // The layout is built in code, so the named controls are taken from its name scope here.
    private Grid ContactsScreenTabletGrid;
    private ContentControl ContactDetailView;
    private ListBox ContactsList;

    /// <summary>
    /// Find returns null for an unregistered name, and the null-forgiving operator hides that. A
    /// renamed registration therefore leaves its field null instead of failing here.
    /// </summary>
    private void InitializeComponent()
    {
        BuildLayout();
        var nameScope = NameScope.GetNameScope(this)!;
        ContactsScreenTabletGrid = nameScope.Find<Grid>("ContactsScreenTabletGrid")!;
        ContactDetailView = nameScope.Find<ContentControl>("ContactDetailView")!;
        ContactsList = nameScope.Find<ListBox>("ContactsList")!;
    }

    /// <summary>Each resource key is made by the ContactsScreenResources factory of that name.</summary>
    private object BuildResource(string key) =>
        typeof(ContactsScreenResources).GetMethod(key == "ClipGeometry" ? "CreateAvatarClip" : "Create" + key)!
            .Invoke(null, new object?[] { new RootObjectServices(this) })!;

    /// <summary>
    /// A new RootObjectServices is made on each call. The factory result is cast directly, so a
    /// non-Panel result throws.
    /// </summary>
    private Panel? BuildGroupsItemsPanel() => (Panel)ContactsScreenResources.CreateGroupPillsPanel(new RootObjectServices(this));

    private Control BuildGroupTemplate(Group group, INameScope scope) => (Control)ContactsScreenResources.CreateGroupPillButton(new RootObjectServices(this));

    private Control BuildContactTemplate(object person, INameScope scope) => BuildContactItem(person, scope);

    /// <summary>Gives the resource factories this control as the root object they look keys up from.</summary>
    private sealed class RootObjectServices(object root) : IServiceProvider, Avalonia.Markup.Xaml.IRootObjectProvider
    {
        /// <summary>
        /// Both root properties return the same control, so resource lookups from the factories
        /// start at this screen.
        /// </summary>
        public object RootObject => root;
        public object IntermediateRootObject => root;
        /// <summary>
        /// Only requests for IRootObjectProvider are answered. Every other service type gets null.
        /// </summary>
        public object? GetService(Type serviceType) => serviceType == typeof(Avalonia.Markup.Xaml.IRootObjectProvider) ? this : null;
    }
}
