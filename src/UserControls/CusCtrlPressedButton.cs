/*
 * A WPF Button subclass that adds a bool dependency property, IsHoldPressed, which defaults to
 * false, and takes its default style from its own type instead of Button's.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXTATIX.Client.UserControls
{
    public class CusCtrlPressedButton : Button
    {
        /// <summary>
        /// 是否被长按
        /// </summary>
        public static readonly DependencyProperty IsHoldPressedProperty =
                DependencyProperty.Register(
                "IsHoldPressed", typeof(bool),
                typeof(CusCtrlPressedButton),
                 new PropertyMetadata(false,
            // 长按按钮值被改变时处理
            new PropertyChangedCallback((s, e) =>
            {
                var newValue = e.NewValue;
            })));

        /// <summary>
        /// XAML and bindings set the dependency property directly, not through this wrapper, so any
        /// logic added to get or set would be bypassed.
        /// </summary>
        public bool IsHoldPressed
        {
            get {
                return (bool)(this.GetValue(IsHoldPressedProperty)); }
            set {
                this.SetValue(IsHoldPressedProperty, value); }
        }

        static CusCtrlPressedButton()
        {
            // Without this override the control would use the plain Button template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CusCtrlPressedButton), new FrameworkPropertyMetadata(typeof(CusCtrlPressedButton)));
        }

        public CusCtrlPressedButton()
        {
        }
    }
}
