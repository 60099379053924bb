/*
 * Shows a localized error dialog for an exception raised by network operations with a device and
 * reports whether the operation may be treated as finished. The exception is tested against the
 * device protocol exception types, then socket, timeout and I/O errors, and finally a catch-all;
 * the first matching branch picks the message. Every dialog is shown through the WPF application
 * dispatcher, so the method can be called from worker threads. A static counter is shared across
 * calls and counts repeated hash mismatches, the only case that returns false.
 */
using System;
using System.Net.Sockets;
using System.IO;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Framework.Network.Domain.Exception;
using WELVINIA.Framework.Domain;

namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// Stateless apart from the static counter below, so every caller shares the same count of
    /// failed authentication attempts.
    /// </summary>
    public class HandleExceptionNetwork
    {
        /// <summary>
        /// The number exception authen
        /// </summary>
        public static int numberExceptionAuthen = 1;
        /// <summary>
        /// Handles the exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <returns></returns>
        public static bool HandleException(Exception ex)
        {
            Device device;
            # region Check Exception

            // A null exception means nothing failed, so it returns true without showing a dialog.
            if (ex == null)
            {
                return true;
            }
            // The branches are tested in order and the first type match wins, so a derived
            // exception type must be tested before any base type it shares with another branch.
            if (ex is NonAuthenticatedException)
            {
                // Dispatcher.Invoke runs the dialog synchronously on the UI thread, so this call
                // blocks until the user closes the dialog.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFNonAuthenticated); });
            }
            else if (ex is ClientConfirmCodeMismatchingException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFClientConfirmationMismatch); });
            }
            else if (ex is TypeOfUnitErrorException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFTypeOfUnitError); });
            }
            else if (ex is ConnetToUnitException)
            {
                // A failed connection to the unit reports the same timeout message as the socket
                // and timeout branch below.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkTimeout); });
            }
            else if (ex is HashValueMismatchingException)
            {
                // Clears the user name and password on the device returned by the factory, so the
                // next attempt needs new credentials.
                device = DeviceFactory.CreateDevice();
                device.UserName = "";
                device.Password = "";
                // Trace: the first mismatch sees 1, moves it to 2 and shows the invalid-info
                // message; the second moves it to 3; the third finds 3 and shows the three-times
                // message without incrementing.
                if (numberExceptionAuthen == 3)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(
                        delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidAuthenInfo3Times); });
                }
                else
                {
                    numberExceptionAuthen++;
                    System.Windows.Application.Current.Dispatcher.Invoke(
                        delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidAuthenInfo); });
                }
                // The only false result, which tells the caller the authentication itself was
                // rejected rather than the operation having ended.
                return false;
            }
            else if (ex is DataSizeErrorException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFDataSizeError); });
            }
            else if (ex is DataErrorException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFDataError); });
            }
            else if (ex is IllegalCommandExeception)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFIllegalCommand); });
            }
            else if (ex is NoSDCardException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFNoSDCard); });
            }
            else if (ex is NoAudioSourceInSDCardException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFNoAudioSourceFileInSDCard); });
            }
            else if (ex is FlashErrorException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFFlashError); });
            }
            else if (ex is CheckSumErrorException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFCheckSumError); });
            }
            else if (ex is TypeOfUnitCheckErrorException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFTypeOfUnitCheckError); });
            }
            else if (ex is DownloadUploadDisableException)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkIFDownload_UploadDisable); });
            }
            else if (ex is SocketException || ex is TimeoutException)
            {
                if (ex is SocketException)
                {
                	// Winsock codes 10054 and 10053 are connection reset by peer and connection
                	// aborted by the host, reported as a refused connection and returned
                	// immediately so the timeout message below is skipped.
                	if (((SocketException)ex).ErrorCode == 10054 || ((SocketException)ex).ErrorCode == 10053)
                	{
                		System.Windows.Application.Current.Dispatcher.Invoke(
                			delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeRefusedConnection); });
                		return true;
                	}
                }
                // Any other socket error code, and every TimeoutException, ends up with the
                // network timeout message.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.ErrorCodeNetworkTimeout); });
            }
            else if (ex is IOException 
            	&& ex.InnerException != null
            	&& ex.InnerException is SocketException)
            {
            	// Socket stream reads and writes wrap socket failures in an IOException, so the
            	// inner error code is checked with the same two codes; other codes get the generic
            	// failure message.
            	if (((SocketException) ex.InnerException).ErrorCode == 10054 || 
            		((SocketException) ex.InnerException).ErrorCode == 10053)
            	{
            		System.Windows.Application.Current.Dispatcher.Invoke(
            			delegate () { CustomMessageBox.ShowDialogError(Resources.ErrorCodeRefusedConnection); });
            	}
            	else
            	{
            		System.Windows.Application.Current.Dispatcher.Invoke(
            			delegate () { CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess); });
            	}
            }
            else if(ex is NotEnoughSDMemoryException)
            {
            	// The exception's own message is shown here instead of a resource string.
            	System.Windows.Application.Current.Dispatcher.Invoke(
            		delegate() { CustomMessageBox.ShowDialogError(ex.Message); });
            }
            else
            {
                // Any exception type not listed above gets the generic operation-failed message.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    delegate() { CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess); });
            }
            # endregion
			// Every path that showed a dialog, apart from the hash mismatch, reports true.
			return true;
        }
    }
}
