// Stand-in for MahApps.Metro's MetroWindow: a plain WPF Window with the two properties src/ sets
// (ShowTitleBar, Flyouts). Its template lays the window content and the flyouts over each other.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty ShowTitleBarProperty = DependencyProperty.Register(
            "ShowTitleBar", typeof(bool), typeof(MetroWindow), new PropertyMetadata(true, OnShowTitleBarChanged));

        public static readonly DependencyProperty FlyoutsProperty = DependencyProperty.Register(
            "Flyouts", typeof(FlyoutsControl), typeof(MetroWindow), new PropertyMetadata(null));

        /// <summary>
        /// MahApps' template draws its own title bar, window buttons and border. This one holds
        /// only the background, the content and the flyouts, and leaves the caption and buttons to
        /// the system frame.
        /// </summary>
        public MetroWindow()
        {
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            var flyouts = new FrameworkElementFactory(typeof(ContentPresenter));
            flyouts.SetBinding(ContentPresenter.ContentProperty,
                new Binding("Flyouts") { RelativeSource = RelativeSource.TemplatedParent });
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(content);
            grid.AppendChild(flyouts);
            var decorator = new FrameworkElementFactory(typeof(AdornerDecorator));
            decorator.AppendChild(grid);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(decorator);
            Template = new ControlTemplate(typeof(MetroWindow)) { VisualTree = border };
        }

        public bool ShowTitleBar
        {
            get { return (bool)GetValue(ShowTitleBarProperty); }
            set { SetValue(ShowTitleBarProperty, value); }
        }

        public FlyoutsControl Flyouts
        {
            get { return (FlyoutsControl)GetValue(FlyoutsProperty); }
            set { SetValue(FlyoutsProperty, value); }
        }

        // Without MahApps' own chrome, hiding the title bar means a window without the system one.
        private static void OnShowTitleBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Window)d).WindowStyle = (bool)e.NewValue ? WindowStyle.SingleBorderWindow : WindowStyle.None;
        }
    }
}
