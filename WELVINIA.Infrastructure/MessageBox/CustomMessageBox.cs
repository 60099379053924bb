/*
 * Builds an ordered list of caption and answer pairs for the buttons, shows it in a modal
 * CustomMessageBoxWindow, and returns the answer of the button the user pressed. The public
 * helpers only choose a title, an icon and a button set. They all pass through Show, and all but
 * ShowDialogYesToAll get their buttons from Buttons. Show attaches the window to DialogOwner's
 * window when there is one, so it opens centred on that window. Each call blocks until the window
 * closes.
 */
using System.Collections.Generic;
using System.Windows;

namespace WELVINIA.Infrastructure.MessageBox
{
    /// <summary>
    /// Shows modal WPF message boxes. Must be called on a thread that can show a window (callers on worker threads
    /// go through the application's Dispatcher).
    /// </summary>
    public static class CustomMessageBox
    {
        /// <summary>
        /// Error and information titles are fixed English text, while the warning and question
        /// titles come from the framework's resource strings.
        /// </summary>
        private const string TitleError = "Error";
        private const string TitleInformation = "Information";

        public static void ShowDialogError(string message)
        {
            Show(message, TitleError, null, MessageBoxImage.Error, Buttons(WELVINIAMessageBoxButton.OK));
        }

        public static void ShowDialogErrorWithDetails(string message, string details)
        {
            Show(message, TitleError, details, MessageBoxImage.Error, Buttons(WELVINIAMessageBoxButton.OK));
        }

        public static void ShowDialogInfo(string message)
        {
            Show(message, TitleInformation, null, MessageBoxImage.Information, Buttons(WELVINIAMessageBoxButton.OK));
        }

        public static void ShowDialogWarning(string message)
        {
            Show(message, WELVINIA.Framework.Resources.Properties.Resources.TitleMsgWarning, null, MessageBoxImage.Warning, Buttons(WELVINIAMessageBoxButton.OK));
        }

        /// <summary>
        /// The one-argument overload shows the same box as ShowDialogWarning and returns nothing.
        /// </summary>
        public static void ShowDialog(string message)
        {
            Show(message, WELVINIA.Framework.Resources.Properties.Resources.TitleMsgWarning, null, MessageBoxImage.Warning, Buttons(WELVINIAMessageBoxButton.OK));
        }

        public static WELVINIAMessageBoxResult ShowDialog(string message, string title, WELVINIAMessageBoxButton buttons, MessageBoxImage icon)
        {
            return Show(message, title, null, icon, Buttons(buttons));
        }

        public static WELVINIAMessageBoxResult ShowDialogConfirm(string message, WELVINIAMessageBoxButton buttons)
        {
            return Show(message, WELVINIA.Framework.Resources.Properties.Resources.TitleMessageQuestion, null, MessageBoxImage.Question, Buttons(buttons));
        }

        /// <summary>
        /// Asks with the buttons Yes, the given yes-to-all text and No.
        /// </summary>
        public static WELVINIAMessageBoxResult ShowDialogYesToAll(string message, string title, string yesToAllButtonText, MessageBoxImage icon)
        {
            // The list order sets the button order, and the first entry becomes the default
            // button, so Enter answers Yes. With no Cancel entry, closing the window from the
            // title bar returns None.
            List<KeyValuePair<string, WELVINIAMessageBoxResult>> buttons = new List<KeyValuePair<string, WELVINIAMessageBoxResult>>
            {
                new KeyValuePair<string, WELVINIAMessageBoxResult>("Yes", WELVINIAMessageBoxResult.Yes),
                new KeyValuePair<string, WELVINIAMessageBoxResult>(yesToAllButtonText, WELVINIAMessageBoxResult.YesToAll),
                new KeyValuePair<string, WELVINIAMessageBoxResult>("No", WELVINIAMessageBoxResult.No)
            };
            return Show(message, title, null, icon, buttons);
        }

        private static List<KeyValuePair<string, WELVINIAMessageBoxResult>> Buttons(WELVINIAMessageBoxButton buttons)
        {
            List<KeyValuePair<string, WELVINIAMessageBoxResult>> result = new List<KeyValuePair<string, WELVINIAMessageBoxResult>>();
            // OKCancelLED gets the same two buttons as OKCancel. OK and any other value get a
            // single OK button. For example, YesNo gives [Yes, No], with Yes as the default.
            switch (buttons)
            {
                case WELVINIAMessageBoxButton.YesNo:
                    result.Add(new KeyValuePair<string, WELVINIAMessageBoxResult>("Yes", WELVINIAMessageBoxResult.Yes));
                    result.Add(new KeyValuePair<string, WELVINIAMessageBoxResult>("No", WELVINIAMessageBoxResult.No));
                    break;
                case WELVINIAMessageBoxButton.OKCancel:
                case WELVINIAMessageBoxButton.OKCancelLED:
                    result.Add(new KeyValuePair<string, WELVINIAMessageBoxResult>("OK", WELVINIAMessageBoxResult.OK));
                    result.Add(new KeyValuePair<string, WELVINIAMessageBoxResult>("Cancel", WELVINIAMessageBoxResult.Cancel));
                    break;
                default:
                    result.Add(new KeyValuePair<string, WELVINIAMessageBoxResult>("OK", WELVINIAMessageBoxResult.OK));
                    break;
            }

            return result;
        }

        private static WELVINIAMessageBoxResult Show(string message, string title, string details, MessageBoxImage icon, List<KeyValuePair<string, WELVINIAMessageBoxResult>> buttons)
        {
            CustomMessageBoxWindow window = new CustomMessageBoxWindow(message, title, details, icon, buttons);
            // The owner is null off the application's thread or when no window is active and the
            // main window is hidden. The window then keeps its own CenterScreen placement.
            Window owner = DialogOwner.GetOwner();
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // Blocks until a button or the title bar's close button closes the window. Result has
            // been set by then.
            window.ShowDialog();
            return window.Result;
        }
    }
}
