// Stand-in for MahApps.Metro's FlyoutsControl and Flyout: flyouts laid over the window content,
// docked to the side their Position names, shown while IsOpen is true.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public class FlyoutsControl : ItemsControl
    {
        public FlyoutsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
        }
    }

    public class Flyout : HeaderedContentControl
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(Position), typeof(Flyout), new PropertyMetadata(Position.Left, OnPositionChanged));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(Flyout), new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public Flyout()
        {
            Visibility = Visibility.Collapsed;
            HorizontalAlignment = HorizontalAlignment.Left;
        }

        public Position Position
        {
            get { return (Position)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        /// <summary>
        /// Switches visibility at once, whereas MahApps' Flyout slides in and out with an
        /// animation.
        /// </summary>
        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Flyout)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var flyout = (Flyout)d;
            var position = (Position)e.NewValue;
            flyout.HorizontalAlignment = position == Position.Left ? HorizontalAlignment.Left
                : position == Position.Right ? HorizontalAlignment.Right : HorizontalAlignment.Stretch;
            flyout.VerticalAlignment = position == Position.Top ? VerticalAlignment.Top
                : position == Position.Bottom ? VerticalAlignment.Bottom : VerticalAlignment.Stretch;
        }
    }
}
