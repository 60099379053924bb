using System;
using System.IO;
using System.Net.Sockets;
using WELVINIA.App.View;
using WELVINIA.App.ViewModel;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Network.Domain.Exception;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Utilities.Network;

namespace WELVINIA.App.Utilities
{
    /// <summary>
    /// Login to the unit: asks for the unit's user when it is not known yet, and runs a session.
    /// </summary>
    public static class Authentication
    {
        /// <summary>
        /// Shows the login dialog when the unit's user is not known yet.
        /// </summary>
        /// <returns>true when a user is known</returns>
        public static bool CheckUserNameToAuThen()
        {
            Device device = DeviceFactory.CreateDevice();
            // A known user name counts as authenticated, so the dialog is skipped.
            if (!string.IsNullOrEmpty(device.UserName))
            {
                return true;
            }

            UnitAuthenticationViewModel vm = new UnitAuthenticationViewModel(device);
            UnitAuthenticationView view = new UnitAuthenticationView();
            view.DataContext = vm;
            // The view model closes the dialog through this action, so it must be set before
            // ShowDialog blocks.
            vm.CloseAction = view.Close;
            view.ShowDialog();
            // Read only after the modal dialog has closed.
            return vm.authenticated;
        }

        /// <summary>
        /// Runs the session (connect, login, its transactions, disconnect); a network error is shown
        /// and returned as its result.
        /// </summary>
        public static Result Authenticate(WELVINIASession session)
        {
            try
            {
                session.Process();
                return Result.OK;
            }
            catch (Exception ex)
            {
                // When the handler returns false, the error is taken as a rejected password. The
                // checks below run only for errors it handled.
                if (!HandleExceptionNetwork.HandleException(ex))
                {
                    return Result.WRONGPASSWORD;
                }
                // The unit-specific exceptions are tested before the transport-level ones.
                // Anything unmatched becomes Fail.
                if (ex is DownloadUploadDisableException)
                {
                    return Result.EPERMIT;
                }
                if (ex is NoAudioSourceInSDCardException)
                {
                    return Result.SourceNotExist;
                }
                if (ex is SocketException || ex is TimeoutException || ex is IOException || ex is ConnetToUnitException)
                {
                    return Result.NetworkError;
                }
                return Result.Fail;
            }
        }
    }
}
