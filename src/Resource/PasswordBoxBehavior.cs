/*
 * A behavior for a PasswordBox that copies the typed password into PasswordBoxHelper's attached
 * Password property on each change, so a binding on that property sees user input.
 */
using System.Windows;

using System.Windows.Controls;

using System.Windows.Interactivity;



namespace IXTATIX.Client.Resource

{

    public class PasswordBoxBehavior : Behavior<PasswordBox>

    {

        protected override void OnAttached()

        {

            base.OnAttached();

            AssociatedObject.PasswordChanged += OnPasswordChanged;

        }



        private static void OnPasswordChanged(object sender, RoutedEventArgs e)

        {

            var psd = sender as PasswordBox;

            // Writes only when the values differ, so the helper's callback, which writes back into
            // Password, finds them equal and stops.
            if (psd != null)

                if (PasswordBoxHelper.GetPassword(psd) != psd.Password)

                    PasswordBoxHelper.SetPassword(psd, psd.Password);

        }



        protected override void OnDetaching()

        {

            base.OnDetaching();

            // Unhooking keeps the handler from running after removal.
            AssociatedObject.PasswordChanged -= OnPasswordChanged;

        }

    }

}
