/*
 * Remote control window that opens the unit information popup whenever its view model raises an
 * init-info request. It follows changes of the DataContext, moving its subscription from the old
 * view model to the new one. It then shows the popup modally, with the request's context as the
 * popup's data.
 */
using System.Windows;
using WELVINIA.App.ViewModel;
using WELVINIA.Infrastructure.MVVM.Interactivity;

namespace WELVINIA.App.View
{
    public partial class RemoteControlView : Window
    {
        public RemoteControlView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Listens to the unit-info request of the view model
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            WELVINIARemoteControlViewModel oldViewModel = e.OldValue as WELVINIARemoteControlViewModel;
            if (oldViewModel != null)
            {
                // Unsubscribing from the old view model stops it from opening popups on this
                // window after it has been replaced.
                oldViewModel.InitInfoRequest.Raised -= OnInitInfoRequestRaised;
            }
            WELVINIARemoteControlViewModel newViewModel = e.NewValue as WELVINIARemoteControlViewModel;
            if (newViewModel != null)
            {
                newViewModel.InitInfoRequest.Raised += OnInitInfoRequestRaised;
            }
        }

        /// <summary>
        /// Shows the unit information popup
        /// </summary>
        private void OnInitInfoRequestRaised(object sender, InteractionRequestedEventArgs e)
        {
            // Owner ties the popup to this window, and ShowDialog blocks until the popup is
            // closed.
            UnitInfoView view = new UnitInfoView
            {
                DataContext = e.Context,
                Owner = this
            };
            view.ShowDialog();
        }
    }
}
