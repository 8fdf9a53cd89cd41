/*
 * Attached properties that let a PasswordBox's password take part in data binding, plus an
 * IsEyesUp bool that binds two-way by default. A value arriving on Password through a binding is
 * pushed into the PasswordBox by OnPasswordPropertyChanged, while PasswordBoxBehavior carries user
 * edits the other way. Each direction compares before writing, which ends the loop between them.
 * Password is not registered with BindsTwoWayByDefault, so a binding that should receive typed
 * text must set Mode=TwoWay itself.
 */
using System.Windows;

using System.Windows.Controls;



namespace IXTATIX.Client.Resource

{

    /// <summary>

    /// 密码框绑定帮助类

    /// </summary>

    public static class PasswordBoxHelper

    {
        /// <summary>

        /// 密码框绑定属性

        /// </summary>
        public static readonly DependencyProperty PasswordProperty =

            DependencyProperty.RegisterAttached("Password",

            typeof(string),

            typeof(PasswordBoxHelper),

            new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));



        /// <summary>

        ///密码可见 属性

        /// </summary>
        public static readonly DependencyProperty IsEyesUpProperty =

            DependencyProperty.RegisterAttached("IsEyesUp", typeof(bool), typeof(PasswordBoxHelper),

            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));



        /// <summary>
        /// 密码属性变化时候的事件
        /// </summary>
        private static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            // On any element other than a PasswordBox the value is stored but changes nothing
            // visible.
            var passwordBox = d as PasswordBox;

            if (passwordBox != null)

            {

                string newpass = (string)e.NewValue;

                // Skipping equal values keeps from resetting Password, which would raise
                // PasswordChanged again.
                if (passwordBox.Password != newpass)

                {

                    passwordBox.Password = newpass;

                }

            }

        }



        /// <summary>

        /// 密码属性的get/set

        /// </summary>

        public static string GetPassword(DependencyObject dp)

        {

            // Returns string.Empty until set, per the registered default.
            return (string)dp.GetValue(PasswordProperty);

        }



        public static void SetPassword(DependencyObject dp, string value)

        {

            dp.SetValue(PasswordProperty, value);

        }



        public static bool GetIsEyesUp(DependencyObject obj)

        {

            // The value cannot be null here because the property is typed bool with default false.
            return (bool)obj.GetValue(IsEyesUpProperty);

        }



        public static void SetIsEyesUp(DependencyObject obj, bool value)

        {

            obj.SetValue(IsEyesUpProperty, value);

        }

    }

}
