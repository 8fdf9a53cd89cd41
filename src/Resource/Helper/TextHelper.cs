/*
 * Attached WPF properties IsChar and IsDecimal limit a TextBox to positive integers or to
 * non-negative decimals. Setting either property detaches and, when true, reattaches that
 * behaviour's handlers on the box. On each TextChanged the whole text is tested against a pattern:
 * a match becomes the box's last accepted text, and a mismatch puts that text back and moves the
 * caret left one place. Both behaviours share one table of last accepted text. The decimal
 * behaviour also writes "0.00" into a box left empty when it loses focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace IXTATIX.Client.Resource.Helper
{
    public class TextHelper
    {
        /// <summary>
        /// Last accepted text per box, shared by both behaviours; a box starts with an empty entry,
        /// so a first invalid edit clears it. Boxes are held weakly, so a closed window's boxes can
        /// be collected.
        /// </summary>
        static ConditionalWeakTable<TextBox, StrongBox<string>> lastAcceptedText = new ConditionalWeakTable<TextBox, StrongBox<string>>();

        #region 只能输入正整数

        /// <summary>
        /// Defaults to false; every change of value runs SetIsChar_CallBack on the target.
        /// </summary>
        public static readonly DependencyProperty IsCharProperty = DependencyProperty.RegisterAttached("IsChar", typeof(Boolean), typeof(TextHelper), new
        PropertyMetadata(false, new PropertyChangedCallback(SetIsChar_CallBack)));

        public static Boolean GetIsChar(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(IsCharProperty);
        }

        public static void SetIsChar(DependencyObject obj, Boolean value)
        {
            obj.SetValue(IsCharProperty, value);
        }

        private static void SetIsChar_CallBack(object d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textbox = d as TextBox;
            // Re-setting the property must not add the same box twice, or Add would throw.
            if (!lastAcceptedText.TryGetValue(textbox, out _))
            {
                lastAcceptedText.Add(textbox, new StrongBox<string>(string.Empty));
            }
            // Removing before adding means setting true twice still leaves a single subscription,
            // and setting false leaves none.
            textbox.TextChanged -= textbox_TextChanged;
            textbox.LostFocus -= LostFocus_event;
            if ((Boolean)e.NewValue)
            {
                textbox.TextChanged += textbox_TextChanged;
                textbox.LostFocus += LostFocus_event;
            }
        }

        private static void LostFocus_event(object sender, object obj)
        {
            int selectionStart = (sender as TextBox).SelectionStart;
        }

        private static void textbox_TextChanged(object sender, object obj)
        {
            TextBox textBox = sender as TextBox;
            // Taken before any reset, because assigning Text moves the caret.
            int count = textBox.SelectionStart;
            // One digit 1-9 then any digits: "12" passes, while "012", "-3", "1.5" and the empty
            // string fail, so a box holding "5" cannot be cleared by deleting its last digit.
            if (new Regex(@"^[1-9]\d*$").IsMatch(textBox.Text))
            {
                lastAcceptedText.GetOrCreateValue(textBox).Value = textBox.Text;
            }
            else
            {
                textBox.Text = lastAcceptedText.GetOrCreateValue(textBox).Value;
                // Example: typing "a" at the end of "12" gives "12a" with the caret at 3; the text
                // returns to "12" and the caret goes to 2, its end.
                if (count - 1 >= 0)
                    textBox.SelectionStart = count - 1;
            }
        }
        #endregion

        #region 只能输入正数和小数
        /// <summary>
        /// 只能输入正数和小数
        /// </summary>
        public static readonly DependencyProperty IsDecimalProperty = DependencyProperty.RegisterAttached("IsDecimal", typeof(Boolean), typeof(TextHelper), new
        PropertyMetadata(false, new PropertyChangedCallback(SetIsDecimal_CallBack)));

        public static Boolean GetIsDecimal(DependencyObject obj)
        {
            return (Boolean)obj.GetValue(IsDecimalProperty);
        }

        public static void SetIsDecimal(DependencyObject obj, Boolean value)
        {
            obj.SetValue(IsDecimalProperty, value);
        }

        private static void SetIsDecimal_CallBack(object d, DependencyPropertyChangedEventArgs e)
        {
            TextBox textbox = d as TextBox;
            if (!lastAcceptedText.TryGetValue(textbox, out _))
            {
                lastAcceptedText.Add(textbox, new StrongBox<string>(string.Empty));
            }
            // Same detach-then-attach order as the integer behaviour, so repeated true values do
            // not stack handlers.
            textbox.TextChanged -= textbox_TextChanged_D;
            textbox.LostFocus -= textbox_LostFocus;
            if ((Boolean)e.NewValue)
            {
                textbox.TextChanged += textbox_TextChanged_D;
                textbox.LostFocus += textbox_LostFocus;
            }
        }

        private static void textbox_LostFocus(object sender, object e)
        {
            TextBox box = sender as TextBox;
            // Only an empty box is filled; any other text stays as it is.
            if (string.IsNullOrEmpty(box.Text))
            {
                box.Text = "0.00";
                // Puts the caret just after the leading zero.
                box.SelectionStart = 1;
            }
        }

        private static void textbox_TextChanged_D(object sender, object e)
        {
            TextBox textbox = sender as TextBox;
            int count = textbox.SelectionStart;

            // Either "0" or a number without a leading zero, then an optional dot with any digits:
            // "0", "0.", "15.", "3.25" pass, "00", "01", ".5", "-1" fail. Because a trailing dot
            // passes, a decimal can be typed one character at a time.
            if (new Regex(@"^(([1-9]{1}\d*)|(0{1}))(\.\d*)?$").IsMatch(textbox.Text))
            {
                lastAcceptedText.GetOrCreateValue(textbox).Value = textbox.Text;
            }
            else
            {
                textbox.Text = lastAcceptedText.GetOrCreateValue(textbox).Value;
                // Same caret step as the integer case; when the caret was at 0 it is left where
                // the Text reset put it.
                if (count - 1 >= 0)
                    textbox.SelectionStart = count - 1;
            }
        }
        #endregion
    }
}
