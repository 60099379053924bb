using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace WELVINIA.Infrastructure.MessageBox
{
    /// <summary>
    /// A modal window shown while a worker thread runs: a title, a text, a running progress bar and a Cancel button.
    /// Cancel (or the title bar's close button) raises CancelHandler; the owner of the work closes the window.
    /// </summary>
    public class ShowProgress : Window
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        private readonly TextBlock contentText;

        public ShowProgress()
        {
            this.Width = 360;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            Window owner = DialogOwner.GetOwner();
            if (owner != null)
            {
                this.Owner = owner;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            StackPanel root = new StackPanel { Margin = new Thickness(12) };
            this.contentText = new TextBlock { TextWrapping = TextWrapping.Wrap };
            root.Children.Add(this.contentText);
            root.Children.Add(new ProgressBar { IsIndeterminate = true, Height = 18, Margin = new Thickness(0, 10, 0, 0) });

            Button cancelButton = new Button
            {
                Content = "Cancel",
                MinWidth = 75,
                Padding = new Thickness(8, 2, 8, 2),
                Margin = new Thickness(0, 12, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            cancelButton.Click += (sender, e) => this.OnCancel();
            root.Children.Add(cancelButton);

            base.Content = root;

            // the callers wait in ShowDialog until their work is done or cancelled: a close from the title bar
            // (or Alt+F4) cancels like the Cancel button instead of leaving the work running unseen
            this.SourceInitialized += (sender, e) => ((HwndSource)PresentationSource.FromVisual(this)).AddHook(this.WndProc);
        }

        private void OnCancel()
        {
            Action handler = this.CancelHandler;
            if (handler != null)
            {
                handler();
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSCOMMAND && ((int)wParam.ToInt64() & 0xFFF0) == SC_CLOSE)
            {
                handled = true;
                this.OnCancel();
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Raised when the user presses Cancel.
        /// </summary>
        public event Action CancelHandler;

        /// <summary>
        /// The text shown above the progress bar.
        /// </summary>
        public new string Content
        {
            get { return this.contentText.Text; }
            set { this.contentText.Text = value; }
        }
    }
}
