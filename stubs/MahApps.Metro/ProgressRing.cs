// Stand-in for MahApps.Metro's ProgressRing: an indeterminate progress bar that runs while IsActive.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class ProgressRing : ProgressBar
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(false, OnIsActiveChanged));

        public ProgressRing()
        {
            // A fixed-size bar, whereas MahApps' ProgressRing draws a ring of spinning dots.
            Width = 120;
            Height = 10;
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressBar)d).IsIndeterminate = (bool)e.NewValue;
        }
    }
}
