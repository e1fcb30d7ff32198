/*
 * Registers three value converters in the control's resources after its markup loads, and supplies
 * two item templates that render each item as a styled Label. The IP version template looks up its
 * converter from these resources whenever a label is built.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Platform;
using welvorix.services.interfaces;


namespace welvorix.avalonia
{
    public partial class Advanced : UserControl
    {
        public Advanced()
        {
            InitializeComponent();
            // Runs after InitializeComponent; the template's FindResource call depends on these
            // keys.
            AddResources();
        }

        private void AddResources()
        {
            Resources["IPVersionLanguageConverter"] = new IPVersionLanguageConverter();
            Resources["ShowVideoSettingsConverter"] = new ShowVideoSettingsConverter();
            Resources["BooleanToVisibilityConverter"] = new BooleanToVisibilityConverter();
        }

        /// <summary>
        /// Each read creates a new template; the pathless Binding hands the whole item to the
        /// converter.
        /// </summary>
        private IDataTemplate IPVersionItemTemplate =>
            new FuncDataTemplate<object>((_, _) => new Label
            {
                Classes = { "MBodyTextStyle" },
                [!ContentControl.ContentProperty] = new Binding
                {
                    Converter = (IValueConverter?)this.FindResource("IPVersionLanguageConverter")
                }
            });

        /// <summary>
        /// Binds each label to the item's Name property instead of the item itself.
        /// </summary>
        private IDataTemplate NameItemTemplate =>
            new FuncDataTemplate<object>((_, _) => new Label
            {
                Classes = { "MBodyTextStyle" },
                [!ContentControl.ContentProperty] = new Binding("Name")
            });
    }
}
