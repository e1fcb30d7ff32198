using System.Windows;

namespace WelvoRix.Windows
    {
    /// <summary>
    /// Proxy class for neccessary binding
    /// </summary>
    public class BindingProxy : Freezable
        {
        /// <summary>
        /// bindable property for data
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets a value indicating whether data.
        /// </summary>
        public object Data
            {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
            }

        #region PROTECTED METHODS
        /// <summary>
        /// Freezable requires this override so WPF can clone the proxy. As a resource it inherits
        /// DataContext, letting elements outside the visual tree bind through Data.
        /// </summary>
        protected override Freezable CreateInstanceCore()
            {
            return new BindingProxy();
            }
        #endregion

        }
    }
