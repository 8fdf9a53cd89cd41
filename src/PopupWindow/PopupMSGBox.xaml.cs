/*
 * Shows a modal message box as a MahApps MetroWindow and returns the clicked button as a
 * MessageBoxResult. Each static Show overload passes its arguments to the four-argument Show,
 * which builds the window through the private constructor and blocks in ShowDialog. The
 * constructor sets the dependency properties, and setting MessageBoxButton fires a callback that
 * picks which buttons are visible. Each button handler stores its result before closing, so Show
 * can read it once ShowDialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MahApps.Metro.Controls;

namespace IXTATIX.Client.PopupWindow;

public partial class PopupMSGBox : MetroWindow {
    private PopupMSGBox(Window? owner, String messageBoxText, String caption, MessageBoxButton button) {
        // InitializeComponent must run first, because the property setters below can fire the
        // callback that touches the btn fields it creates.
        InitializeComponent();
        // Lets data bindings on the window resolve against its own dependency properties.
        DataContext = this;

        // With an owner the window takes its position from that window; without one it is centred
        // on the screen.
        if (owner != null) {
            Owner = owner;
        } else {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        MessageText = messageBoxText;
        Caption = caption;
        // If button is OK, the value equals the default, so no change occurs and the callback does
        // not run; the buttons then keep the visibility the markup gives them.
        MessageBoxButton = button;
    }

    public static readonly DependencyProperty MessageBoxButtonProperty = DependencyProperty.Register(
        nameof(MessageBoxButton), typeof(MessageBoxButton), typeof(PopupMSGBox),
        new UIPropertyMetadata(MessageBoxButton.OK, PropertyChangedCallback));

    public MessageBoxButton MessageBoxButton {
        get => (MessageBoxButton)GetValue(MessageBoxButtonProperty);
        set => SetValue(MessageBoxButtonProperty, value);
    }

    /// <summary>
    /// Runs only when the stored value actually changes. Collapsed hides a button and also frees
    /// its layout space, so only the chosen set takes up room. For example, OKCancel leaves OK and
    /// Cancel visible and collapses Yes and No.
    /// </summary>
    private static void PropertyChangedCallback(Object sender, DependencyPropertyChangedEventArgs e) {
        var msgBox = (PopupMSGBox)sender;
        // The new value is converted to its enum name and parsed back into a MessageBoxButton.
        var newValueMsgBoxButton = (MessageBoxButton)Enum.Parse(typeof(MessageBoxButton), e.NewValue?.ToString() ?? "");

        switch (newValueMsgBoxButton) {
            case MessageBoxButton.YesNo:
                msgBox.btnOK.Visibility = Visibility.Collapsed;
                msgBox.btnNo.Visibility = Visibility.Visible;
                msgBox.btnCancel.Visibility = Visibility.Collapsed;
                msgBox.btnYes.Visibility = Visibility.Visible;
                return;
            case MessageBoxButton.YesNoCancel:
                msgBox.btnYes.Visibility = Visibility.Visible;
                msgBox.btnNo.Visibility = Visibility.Visible;
                msgBox.btnCancel.Visibility = Visibility.Visible;
                msgBox.btnOK.Visibility = Visibility.Collapsed;
                break;
            case MessageBoxButton.OK:
                msgBox.btnOK.Visibility = Visibility.Visible;
                msgBox.btnYes.Visibility = Visibility.Collapsed;
                msgBox.btnNo.Visibility = Visibility.Collapsed;
                msgBox.btnCancel.Visibility = Visibility.Collapsed;
                break;
            case MessageBoxButton.OKCancel:
                msgBox.btnOK.Visibility = Visibility.Visible;
                msgBox.btnYes.Visibility = Visibility.Collapsed;
                msgBox.btnNo.Visibility = Visibility.Collapsed;
                msgBox.btnCancel.Visibility = Visibility.Visible;
                break;
        }
    }

    public static readonly DependencyProperty CaptionProperty
        = DependencyProperty.Register(nameof(Caption), typeof(String), typeof(PopupMSGBox),
            new UIPropertyMetadata("Dialog Box"));

    public String Caption {
        get => (String)GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    public static readonly DependencyProperty MessageTextProperty = DependencyProperty.Register(
        nameof(MessageText), typeof(String), typeof(PopupMSGBox), new UIPropertyMetadata(String.Empty));

    public String MessageText {
        get => (String)GetValue(MessageTextProperty);
        set => SetValue(MessageTextProperty, value);
    }

    /// <summary>
    /// Stays None unless a button handler sets it, so Show returns None when the window closes
    /// without a button click.
    /// </summary>
    public static readonly DependencyProperty MessageBoxResultProperty = DependencyProperty.Register(
        nameof(MessageBoxResult), typeof(MessageBoxResult), typeof(PopupMSGBox),
        new UIPropertyMetadata(MessageBoxResult.None));

    public MessageBoxResult MessageBoxResult {
        get => (MessageBoxResult)GetValue(MessageBoxResultProperty);
        set => SetValue(MessageBoxResultProperty, value);
    }

    /// <summary>
    /// The caption-less overloads pass the same fixed caption string rather than relying on the
    /// Caption property's default.
    /// </summary>
    public static MessageBoxResult Show(String messageBoxText) {
        return Show(null, messageBoxText, "Dailog Box", MessageBoxButton.OK);
    }

    public static MessageBoxResult Show(Window? owner, String messageBoxText) {
        return Show(owner, messageBoxText, "Dailog Box", MessageBoxButton.OK);
    }

    public static MessageBoxResult Show(String messageBoxText, MessageBoxButton button) {
        return Show(null, messageBoxText, "Dailog Box", button);
    }

    public static MessageBoxResult Show(Window? owner, String messageBoxText, MessageBoxButton button) {
        return Show(owner, messageBoxText, "Dailog Box", button);
    }

    public static MessageBoxResult Show(String messageBoxText, String caption, MessageBoxButton button) {
        return Show(null, messageBoxText, caption, button);
    }

    public static MessageBoxResult Show(Window? owner, String messageBoxText, String caption, MessageBoxButton button) {
        var messageBox = new PopupMSGBox(owner, messageBoxText, caption, button);
        // ShowDialog blocks until the window closes, so MessageBoxResult is read only after a
        // button handler or another close has finished.
        messageBox.ShowDialog();

        return messageBox.MessageBoxResult;
    }

    /// <summary>
    /// Calls DragMove, which lets the user move the borderless window by dragging whatever element
    /// this handler is attached to.
    /// </summary>
    private void MouseDrag(Object sender, MouseButtonEventArgs e) {
        DragMove();
    }

    private void BtnYes_Click(Object sender, RoutedEventArgs e) {
        // The result is set before Close, so it is in place when ShowDialog returns in Show.
        MessageBoxResult = MessageBoxResult.Yes;
        Close();
    }

    private void BtnNo_Click(Object sender, RoutedEventArgs e) {
        MessageBoxResult = MessageBoxResult.No;
        Close();
    }

    private void BtnOK_Click(Object sender, RoutedEventArgs e) {
        MessageBoxResult = MessageBoxResult.OK;
        Close();
    }

    private void BtnCancel_Click(Object sender, RoutedEventArgs e) {
        MessageBoxResult = MessageBoxResult.Cancel;
        Close();
    }
}
