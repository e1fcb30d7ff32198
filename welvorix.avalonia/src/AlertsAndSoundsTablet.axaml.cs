/*
 * Avalonia user control whose content is defined in its paired XAML markup.
 */
using Avalonia.Controls;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace welvorix.avalonia
{
    public partial class AlertsAndSoundsTablet : UserControl
    {
        /// <summary>
        /// InitializeComponent loads that markup, so its controls exist only after it runs.
        /// </summary>
        public AlertsAndSoundsTablet() { InitializeComponent(); }
    }
}
