/*
 * A TextBox that raises a popup message. Setting PopupText to non-empty text sets IsPopupOpen to
 * true, and clearing it sets it to false. IsPopupOpen can also be set directly, so the two may
 * disagree until PopupText next changes. The static constructor loads TipTextBox.xaml and uses its
 * entry keyed by the type as both the default style key target and the Style default.
 */
using System.Windows;

using System.Windows.Controls;




namespace IXTATIX.Client.Resource.Style.TextBox

{
    public class TipTextBox : System.Windows.Controls.TextBox

    {
        /// <summary>
        /// 是否允许 弹出
        /// </summary>
        public static readonly DependencyProperty IsPopupOpenProperty =

            DependencyProperty.Register("IsPopupOpen", typeof(bool), typeof(TipTextBox),

                new UIPropertyMetadata(false));



        /// <summary>

        /// 弹出内容

        /// </summary>
        public static readonly DependencyProperty PopupTextProperty =

          DependencyProperty.Register("PopupText", typeof(string), typeof(TipTextBox), new UIPropertyMetadata(string.Empty
              , new PropertyChangedCallback((s, e) =>
              {

                  // The hard cast holds because the callback is registered for TipTextBox and its
                  // subclasses only.
                  TipTextBox tipBox = (TipTextBox)s;

                  // Example: "Required" opens; "" or null closes. Setting the same text again
                  // raises no change, so a popup closed through IsPopupOpen stays closed.
                  if (!string.IsNullOrEmpty((string)e.NewValue))

                  {

                      tipBox.IsPopupOpen = true;

                  }

                  else

                  {

                      tipBox.IsPopupOpen = false;

                  }

              }))

              );



        static TipTextBox()

        {



            // Both overrides run once per type; a missing or malformed TipTextBox.xaml throws from
            // the type initializer, so the first TipTextBox construction fails.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TipTextBox),

                        new FrameworkPropertyMetadata(typeof(TipTextBox)));
            // That style is TipTextBox.xaml beside this file, given as the Style default.
            StyleProperty.OverrideMetadata(typeof(TipTextBox), new FrameworkPropertyMetadata(
                ((ResourceDictionary)Application.LoadComponent(new System.Uri("/IXTATIX.Client;component/Resource/Style/TextBox/TipTextBox.xaml", System.UriKind.Relative)))[typeof(TipTextBox)]));

        }



        public TipTextBox()

        {

        }





        /// <summary>

        /// 是否允许弹出

        /// </summary>

        public bool IsPopupOpen

        {
            // Holds false until PopupText first receives non-empty text or it is set directly.
            get { return (bool)GetValue(IsPopupOpenProperty); }

            set { SetValue(IsPopupOpenProperty, value); }
        }



        /// <summary>

        /// 要显示的内容

        /// </summary>

        public string PopupText

        {
            get { return (string)GetValue(PopupTextProperty); }

            set { SetValue(PopupTextProperty, value); }
        }

    }

}
