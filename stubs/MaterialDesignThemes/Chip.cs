// Stands in for MaterialDesignThemes' Chip: a button showing its content, with a small delete button beside it
// (when IsDeletable) that raises DeleteClick.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MaterialDesignThemes.Wpf
{
    public class Chip : Button
    {
        public static readonly RoutedEvent DeleteClickEvent = EventManager.RegisterRoutedEvent(
            nameof(DeleteClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Chip));

        public static readonly DependencyProperty IsDeletableProperty = DependencyProperty.Register(
            nameof(IsDeletable), typeof(bool), typeof(Chip), new PropertyMetadata(false));

        public Chip()
        {
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            var delete = new FrameworkElementFactory(typeof(Button));
            delete.SetValue(ContentControl.ContentProperty, "\u2715");
            delete.SetValue(DockPanel.DockProperty, Dock.Right);
            delete.SetBinding(UIElement.VisibilityProperty, new System.Windows.Data.Binding(nameof(IsDeletable))
            {
                RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            delete.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnDeleteButtonClick));
            panel.AppendChild(delete);
            panel.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.PaddingProperty, new Thickness(6, 2, 6, 2));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(12));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(panel);
            // The template is set here as a local value, which outranks any Template a style sets,
            // so restyling cannot replace it; MaterialDesignThemes' Chip takes its template from
            // the theme's default style instead.
            Template = new ControlTemplate(typeof(Chip)) { VisualTree = border };
        }

        public bool IsDeletable
        {
            get => (bool)GetValue(IsDeletableProperty);
            set => SetValue(IsDeletableProperty, value);
        }

        public event RoutedEventHandler DeleteClick
        {
            add => AddHandler(DeleteClickEvent, value);
            remove => RemoveHandler(DeleteClickEvent, value);
        }

        private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            RaiseEvent(new RoutedEventArgs(DeleteClickEvent, this));
        }
    }
}
