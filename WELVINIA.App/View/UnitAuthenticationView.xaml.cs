/*
 * Login window for the unit. Whenever the password box changes, its text is copied into the
 * Password property of the view model.
 */
using System.Windows;
using WELVINIA.App.ViewModel;

namespace WELVINIA.App.View
{
    /// <summary>
    /// Login dialog for the unit (DataContext: UnitAuthenticationViewModel).
    /// </summary>
    public partial class UnitAuthenticationView : Window
    {
        public UnitAuthenticationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires a UnitAuthenticationViewModel as the DataContext, because both casts fail on
        /// any other type.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((UnitAuthenticationViewModel)DataContext).Password = ((System.Windows.Controls.PasswordBox)sender).Password;
        }
    }
}
