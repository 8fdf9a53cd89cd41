/*
 * A TextBox subclass that adds an IsEyesUp property, a nullable bool defaulting to false, and
 * takes its look from a style keyed to its own type.
 */
using System.Windows;

using System.Windows.Controls;



namespace IXTATIX.Client.Resource

{

    public class MyPasswordBox : TextBox

    {

        /// <summary>
        /// Typed bool? with default false, so null is a legal value that appears only when set
        /// explicitly.
        /// </summary>
        public static readonly DependencyProperty IsEyesUpProperty =

            DependencyProperty.Register("IsEyesUp", typeof(bool?), typeof(MyPasswordBox),

            new UIPropertyMetadata(false, OnUpDownDependencyPropertyChanged));



        static MyPasswordBox()

        {

            // Without this override the control would use TextBox's default style; lookup now uses
            // the MyPasswordBox type as key.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyPasswordBox),

                     new FrameworkPropertyMetadata(typeof(MyPasswordBox)));

        }



        public bool? IsEyesUp

        {
            get { return (bool?)GetValue(IsEyesUpProperty); }

            set { SetValue(IsEyesUpProperty, value); }
        }

        private static void OnUpDownDependencyPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {

        }
    }
}
