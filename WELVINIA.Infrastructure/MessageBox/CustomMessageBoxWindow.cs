/*
 * Builds the message box layout entirely in code as a DockPanel: the buttons dock at the bottom,
 * an optional icon docks at the left, and the text panel fills the rest. Each button's click
 * stores the answer paired with it and closes the window. Result starts as None and is set to
 * Cancel up front when the list holds a Cancel answer, so a close without a button gives that
 * answer. The icon is a Windows stock icon loaded through LoadIcon and converted to a WPF bitmap.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace WELVINIA.Infrastructure.MessageBox
{
    /// <summary>
    /// The window CustomMessageBox shows: icon, message, optional details and one button per answer.
    /// </summary>
    internal class CustomMessageBoxWindow : Window
    {
        /// <summary>
        /// These are the Win32 predefined icon IDs that LoadIcon accepts with a null instance
        /// handle. GetIcon maps each supported MessageBoxImage to one of them.
        /// </summary>
        private const int IDI_HAND = 32513;
        private const int IDI_QUESTION = 32514;
        private const int IDI_EXCLAMATION = 32515;
        private const int IDI_ASTERISK = 32516;

        public CustomMessageBoxWindow(string message, string title, string details, MessageBoxImage icon, List<KeyValuePair<string, WELVINIAMessageBoxResult>> buttons)
        {
            this.Result = WELVINIAMessageBoxResult.None;
            this.Title = title;
            // The window sizes itself to the text but stays between 300 and 600 wide, so a long
            // message wraps instead of widening the box.
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.MinWidth = 300;
            this.MaxWidth = 600;

            DockPanel root = new DockPanel { Margin = new Thickness(12) };

            StackPanel buttonPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 12, 0, 0)
            };
            DockPanel.SetDock(buttonPanel, Dock.Bottom);
            for (int i = 0; i < buttons.Count; i++)
            {
                // The answer is copied into a per-iteration local because the click handler
                // captures it. Capturing i instead would share the single loop variable, which has
                // reached buttons.Count by the time anyone clicks.
                WELVINIAMessageBoxResult buttonResult = buttons[i].Value;
                Button button = new Button
                {
                    Content = buttons[i].Key,
                    MinWidth = 75,
                    Margin = new Thickness(6, 0, 0, 0),
                    Padding = new Thickness(8, 2, 8, 2),
                    IsDefault = i == 0
                };
                // Because this check runs while the buttons are built, a Cancel button anywhere in
                // the list makes Cancel the close-box answer.
                if (buttonResult == WELVINIAMessageBoxResult.Cancel)
                {
                    // closing the box with the title bar's close button answers Cancel, as a Windows message box does
                    this.Result = WELVINIAMessageBoxResult.Cancel;
                }
                button.Click += (sender, e) =>
                {
                    // The answer is stored before Close, so it is already set when ShowDialog
                    // returns to the caller.
                    this.Result = buttonResult;
                    this.Close();
                };
                buttonPanel.Children.Add(button);
            }

            root.Children.Add(buttonPanel);

            // GetIcon returns null for images it does not map, such as None. No image is then
            // added, and the text starts at the left margin.
            BitmapSource iconSource = GetIcon(icon);
            if (iconSource != null)
            {
                Image image = new Image
                {
                    Source = iconSource,
                    Width = 32,
                    Height = 32,
                    Margin = new Thickness(0, 0, 12, 0),
                    VerticalAlignment = VerticalAlignment.Top
                };
                DockPanel.SetDock(image, Dock.Left);
                root.Children.Add(image);
            }

            StackPanel textPanel = new StackPanel();
            textPanel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center });
            // Only a null details string skips the box. An empty string still adds an empty
            // read-only text box, which scrolls once the text passes 200 high.
            if (details != null)
            {
                textPanel.Children.Add(new TextBox
                {
                    Text = details,
                    IsReadOnly = true,
                    TextWrapping = TextWrapping.Wrap,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                    MaxHeight = 200,
                    Margin = new Thickness(0, 8, 0, 0)
                });
            }

            // The text panel is added last because the DockPanel stretches its last child over the
            // space left after the docked buttons and icon.
            root.Children.Add(textPanel);
            this.Content = root;
        }

        /// <summary>
        /// The answer; Cancel (when the box has a Cancel button) or None when the window was closed without a button.
        /// </summary>
        public WELVINIAMessageBoxResult Result { get; private set; }

        /// <summary>
        /// LoadIcon with a zero instance handle loads a shared system icon by its ID.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr LoadIcon(IntPtr hInstance, IntPtr lpIconName);

        private static BitmapSource GetIcon(MessageBoxImage icon)
        {
            int iconId;
            switch (icon)
            {
                case MessageBoxImage.Error:
                    iconId = IDI_HAND;
                    break;
                case MessageBoxImage.Question:
                    iconId = IDI_QUESTION;
                    break;
                case MessageBoxImage.Warning:
                    iconId = IDI_EXCLAMATION;
                    break;
                case MessageBoxImage.Information:
                    iconId = IDI_ASTERISK;
                    break;
                default:
                    return null;
            }

            IntPtr handle = LoadIcon(IntPtr.Zero, new IntPtr(iconId));
            // Int32Rect.Empty converts the whole icon, and the empty size options keep its native
            // size. The Image then scales it to 32 by 32.
            return Imaging.CreateBitmapSourceFromHIcon(handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
