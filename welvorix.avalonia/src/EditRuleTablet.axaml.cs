/*
 * Code-behind for a user control whose layout and child controls come entirely from its paired
 * XAML markup, loaded when the control is constructed.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
using welvorix.avalonia.Resources.Languages;
using welvorix.services;
using Avalonia.Media;
using SkiaSharp;
using System.ComponentModel.Design;

namespace welvorix.avalonia
{
    public partial class EditRuleTablet : UserControl
    {
        public EditRuleTablet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the markup tied to this class into this instance, so declared child controls exist
        /// only after this call returns.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
