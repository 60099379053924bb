/*
 * Runs one connect, login, execute and disconnect cycle against a device over a single
 * DMRTCPClient that all of the session's transactions share. Queued transactions run in list
 * order, and each sends the client confirmation code taken from the previous response, starting
 * with the code from the hash login step. Setting CancelSession stops the loops between
 * transactions and marks the client ToBeStopped, which also ends a running transaction's wait for
 * its response. One subclass downloads the audio setting and source list, then queues and runs wav
 * downloads. The other runs capacity checks and data transactions in pairs and aborts when free
 * space is too small.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Network.Client;
using WELVINIA.Framework.Network.Command;
using WELVINIA.Framework.Network.Command.Request;
using WELVINIA.Framework.Network.Command.Request.Download;
using WELVINIA.Framework.Network.Command.Response;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Exception;
using WELVINIA.Framework.Network.Transaction;
using WELVINIA.Framework.Domain.Setting;
namespace WELVINIA.Framework.Network.Session
{
    /// <summary>
    /// Manage a client connect session.
    /// </summary>
    public class WELVINIASession
    {
        //-------------------
        // Private fields
        //-------------------
        /// <summary>
        /// A flag for cancel session.
        /// </summary>
        private bool cancelSession = false;

        //-------------------
        // Protected fields
        //-------------------
        /// <summary>
        /// Clieet to connect to server
        /// </summary>
        protected DMRTCPClient client;

        /// <summary>
        /// Transaction collection
        /// </summary>
        protected List<WELVINIATransaction> transactions;

        //-------------------
        // Public properties
        //-------------------
        /// <summary>
        /// Confirmation to throw network exception
        /// </summary>
        public bool IsThrowNetworkException { get; set; }

        /// <summary>
        /// Cancel flag to cancel session, to use cancel session. Client will continue to work until desconnect
        /// </summary>
        public bool CancelSession
        {
            get { return cancelSession; }
            set
            {
                cancelSession = value;

                //to stop client gracefully
                if (value == true && this.Client != null)
                {
                    // WELVINIATransaction.Execute waits only while the client is Working, so this
                    // also ends the wait of a transaction in progress; setting the flag back to
                    // false does not restore Working.
                    this.Client.WorkingStatus = ClientWorkingStatus.ToBeStopped;
                }
            }
        }
        /// <summary>
        /// The client currently in session.
        /// </summary>
        public DMRTCPClient Client
        {
            get { return client; }
        }

        /// <summary>
        /// Transaction collection
        /// </summary>
        public List<WELVINIATransaction> Transactions
        {
            get { return transactions; }
        }

        /// <summary>
        /// Username and password for login to device
        /// </summary>
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Confirmation code recieved in previous command response.
        /// </summary>
        public short CurrentConfirmationCode { get; set; }

        /// <summary>
        /// Device
        /// </summary>
        public Device Device { get; private set; }

        /// <summary>
        /// The client working status
        /// </summary>
        public ClientWorkingStatus WorkingStatus { get; set; }

        #region Methods
        /// <summary>
        /// Create an instance of session
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="device"></param>
        public WELVINIASession(string userName, string password, Device device)
        {
            transactions = new List<WELVINIATransaction>();
            Device = device;
            UserName = userName;
            Password = password;

            // The client is created once here with 30000, the same figure GetTimeout uses as the
            // default NetworkTimeout, and every transaction of this session is later pointed at
            // it.
            client = new DMRTCPClient(Device, 30000);
            // Defaults to throwing on any error code; when false, HandleException throws only for
            // the three authentication-related codes.
            IsThrowNetworkException = true;

            // This is the session's own status and is separate from Client.WorkingStatus, which is
            // what the transaction wait loop and the CancelSession setter use.
            WorkingStatus = ClientWorkingStatus.Idle;
        }

        /// <summary>
        /// Add transaction to this session
        /// </summary>
        /// <param name="commandPair"></param>
        /// <param name="direction"></param>
        /// <param name="setting"></param>
        public void AddTransaction(CommandPair commandPair, CommandAction direction, WELVINIASettingBaseClass setting = null)
        {
            // Only builds and queues the commands; nothing is sent until ExecuteMainTransactions.
            // Construct throws ArgumentException when the request carries data and the setting is
            // null or rejected by the request.
            WELVINIATransaction transaction = new WELVINIATransaction(client);
            transaction.Construct(commandPair, setting,direction);
            transactions.Add(transaction);
        }

        /// <summary>
        /// Process connect, authenticate, then execute all main task and finish by disconnect from device
        /// </summary>
        public void Process()
        {
            // Order matters: Authenticate needs the open connection and sets
            // CurrentConfirmationCode, which the first main transaction must send.
            try
            {
                Connect();

                Authenticate();

                ExecuteMainTransactions();

                Disconnect();
            }
            catch
            {
                // On any failure the connection is closed if it is still open, and the original
                // exception is rethrown with its stack intact.
                if (client.IsConnected)
                {
                    Disconnect();
                }
                throw;
            }
        }

        /// <summary>
        /// Connect to device
        /// </summary>
        public void Connect()
        {
            try
            {
                if (client != null)
                {
                    client.Connect();
                }
                // The status becomes Working even when client is null, because the null check only
                // skips the connect call.
                WorkingStatus = ClientWorkingStatus.Working;
            }
            catch (Exception)
            {
                //very rare to happen, only happen when developer use invalid IP address
                throw;
            }
        }

        /// <summary>
        /// Login to device
        /// </summary>
        public void Authenticate()
        {
            try
            {
                if (client != null)
                {
                    // The seed request runs before any confirmation code exists, so it sends 0;
                    // its OutputSetting is then cast to WELVINIASeedSetting.
                    WELVINIATransaction transaction = new WELVINIATransaction(client);
                    transaction.Construct(CommandPairs.WELVINIA_CERTIF_SEED, null, CommandAction.None);
                    transaction.Execute(0);

                    if (transaction.ExecutionResult == 0)
                    {
                        // The second step sends a hash setting built from the seed and the stored
                        // credentials; on success, the code in its response header becomes the
                        // code that the first main transaction echoes.
                        WELVINIAHashSetting hashSetting = new WELVINIAHashSetting();
                        hashSetting.Seed = ((WELVINIASeedSetting)transaction.OutputSetting).Seed;
                        hashSetting.UserName = this.UserName;
                        hashSetting.Password = this.Password;

                        WELVINIATransaction transaction2 = new WELVINIATransaction(client);
                        transaction2.Construct(CommandPairs.WELVINIA_CERTIF_HASHCOMP, hashSetting, CommandAction.None);
                        transaction2.Execute(0);

                        if (transaction2.ExecutionResult == 0)
                        {
                            CurrentConfirmationCode = transaction2.ResponseCommand.Header.ClientConfirmationCode;
                        }
                        else
                        {
                            // A nonzero ReturnCode from either login step always becomes an
                            // exception, whatever IsThrowNetworkException says.
                            throw UnitNetworkIFExecptionFactory.GetExceptionOnError(transaction2.ExecutionResult);
                        }
                    }
                    else
                    {
                        throw UnitNetworkIFExecptionFactory.GetExceptionOnError(transaction.ExecutionResult);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Execute all main transaction
        /// </summary>
        public virtual void ExecuteMainTransactions()
        {
            try
            {
                // An empty queue throws instead of doing nothing, and Process then disconnects
                // before rethrowing.
                if (Transactions != null && Transactions.Count > 0)
                {
                    foreach (var transaction in Transactions)
                    {
                        // Cancellation is checked only between transactions; a transaction already
                        // waiting stops because the CancelSession setter marks the client
                        // ToBeStopped.
                        if (CancelSession)
                        {
                            break;
                        }
                        transaction.Client = client;
                        // GetTimeout writes NetworkTimeout onto transaction.Client, so the client
                        // assignment above must come first.
                        GetTimeout(transaction);
                        transaction.Execute(CurrentConfirmationCode);

                        if (transaction.ExecutionResult != 0)
                        {
                            // When HandleException returns without throwing, the loop continues
                            // and still takes the confirmation code from the failed response.
                            HandleException(transaction);
                        }
                        CurrentConfirmationCode = transaction.ResponseCommand.Header.ClientConfirmationCode;
                    }
                }
                else
                {
                    throw new Exception("Transactions is null");
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Disconnect from device
        /// </summary>
        /// <remarks>
        /// Throws no exceptions.
        /// </remarks>
        public void Disconnect()
        {
            // Process calls this both after a successful run and, when still connected, after a
            // failure.
            client.Disconnect();
            WorkingStatus = ClientWorkingStatus.Idle;
        }

        /// <summary>
        /// A transaction whose request carries data gets a timeout scaled to its packed size;
        /// otherwise InputSetting is null and the 30000 ms default applies.
        /// </summary>
        protected void GetTimeout(WELVINIATransaction transaction)
        {
            if (transaction.InputSetting != null)
                transaction.Client.NetworkTimeout = GetTimeoutBasedOnDataSize((int)transaction.InputSetting.SizeOfPackedData);
            else
                transaction.Client.NetworkTimeout = 30000;
        }

        /// <summary>
        /// Integer-divides the byte count by 100000 to get whole seconds at about 100 kB/s, raises
        /// anything below 30 to 30, and returns milliseconds. Example: 5,000,000 bytes gives 50, so
        /// 50000; 1,000,000 gives 10, raised to 30, so 30000.
        /// </summary>
        protected int GetTimeoutBasedOnDataSize(int packedSize)
        {
            int timeout = packedSize / 100000;//assume value is 100kb/s

            if (timeout < 30)
            {
                timeout = 30;
            }
            return timeout * 1000;//send millisecond
        }

        /// <summary>
        /// With IsThrowNetworkException true, every error code throws. Otherwise only hash
        /// mismatch, not authenticated and confirmation code mismatch throw, and any other code
        /// returns so that the caller moves on to the next transaction.
        /// </summary>
        protected void HandleException(WELVINIATransaction transaction)
        {
            if (IsThrowNetworkException)
            {
                throw UnitNetworkIFExecptionFactory.GetExceptionOnError(transaction.ExecutionResult);
            }
            else if (transaction.ExecutionResult == UnitNetworkIFExecptionFactory.HASH_VALUE_MISMATCHING
               || transaction.ExecutionResult == UnitNetworkIFExecptionFactory.NON_AUTHENTICATED
               || transaction.ExecutionResult == UnitNetworkIFExecptionFactory.CLIENT_CONFIRM_CODE_MISMATCHING)
            {
                //can't ignore
                throw UnitNetworkIFExecptionFactory.GetExceptionOnError(transaction.ExecutionResult);
            }
        }

        #endregion
    }

    /// <summary>
    /// Session for downloading audio settings
    /// </summary>
    public class WELVINIASessionAudioSettingDownloadAllcs: WELVINIASession
    {
        /// <summary>
        /// Current device information (retreieved by some commands)
        /// </summary>
        public WELVINIAAudioSourceInfoListSetting AudioSourceInfoListSetting { get; private set; }

        /// <summary>
        /// Current device'audio setting (retreieved by some commands)
        /// </summary>
        public WELVINIAAudioSetting AudioSetting { get; private set; }

        /// <summary>
        /// Transactions involved in audio file download
        /// </summary>
        public List<WELVINIATransaction> AudioFileDownloadTransactions
        {
            get
            {
                // Builds a new filtered list on each read, keeping queue order; an empty queue
                // yields null rather than an empty list.
                if (Transactions != null && Transactions.Count > 0)
                {
                    return Transactions
                       .Where(t => t.RequestCommand is AudioSourceDownloadRequestCommand).ToList();
                }

                return null;
            }
        }

        /// <summary>
        /// Audio file download path
        /// </summary>
        public string DownloadPath { get; private set; }

        /// <summary>
        /// Initialize session with user name, password (to login to device)
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="device">target device</param>
        /// <param name="downloadPath">audio download path</param>
        public WELVINIASessionAudioSettingDownloadAllcs(string userName, string password, Device device, string downloadPath)
            : base(userName, password, device)
        {
            DownloadPath = downloadPath;
        }

        /// <summary>
        /// Execute all transaction, focus on audio transaction
        /// </summary>
        public override void ExecuteMainTransactions()
        {
            // The queue must hold exactly the audio setting download followed by the source info
            // list; any other shape throws before anything is sent.
            if (ValidateTransactionList())
            {
                foreach (var transaction in Transactions)
                {
                    if (CancelSession)
                    {
                        break;
                    }
                    transaction.Client = client;
                    GetTimeout(transaction);
                    transaction.Execute(CurrentConfirmationCode);
                    // Outputs are kept by request type for the wav stage; if either transaction
                    // fails without throwing, its setting stays null and the wav stage is skipped.
                    if (transaction.ExecutionResult == 0)
                    {
                        //get device information
                        if (transaction.RequestCommand is AudioSourceSettingDataDownloadRequestCommand)
                        {
                            AudioSetting = (WELVINIAAudioSetting)transaction.OutputSetting;
                        }

                        if (transaction.RequestCommand is AudioSourceInfoListRequestCommand)
                        {
                            AudioSourceInfoListSetting = (WELVINIAAudioSourceInfoListSetting)transaction.OutputSetting;
                        }
                    }
                    else
                    {
                        HandleException(transaction);
                    }
                    CurrentConfirmationCode = transaction.ResponseCommand.Header.ClientConfirmationCode;
                }

                // Both settings are needed because each message's IDInNo, counted from 1, indexes
                // SourceExistenceStatus; IDInNo 3 reads index 2.
                if (AudioSetting != null && AudioSourceInfoListSetting != null)
                foreach (DMRSDMessage audio in AudioSetting.SDMessages)
                {
                    if (CancelSession)
                    {
                        break;
                    }
                    var status = this.AudioSourceInfoListSetting.SourceExistenceStatus[audio.IDInNo - 1];

                    // Any status except 2 queues a download into the directory of DownloadPath,
                    // named MSG plus IDInNo padded to three digits, so IDInNo 7 gives MSG007.wav.
                    // Status 2 clears the message's file name, path and target source.
                    if (status != 2)
                    {
                        //create setting for downloading
                        WELVINIASoundSourceDownloadSetting audioFileSetting = new WELVINIASoundSourceDownloadSetting(audio)
                        {
                            //pls notice: wav file is not neccessary to exist
                            ReceivingAudioFilePath = System.IO.Path.GetDirectoryName(DownloadPath) + "\\" + string.Format("MSG{0:d3}", audio.IDInNo) + ".wav"
                        };

                        //add to transaction
                        this.AddTransaction(Domain.Constant.CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.Download,  audioFileSetting);
                    }
                    else
                    {
                        audio.FileName = "";
                        audio.Path = "";
                        audio.TargetSource = null;
                    }
                }

                //get wav file from device
                if (AudioFileDownloadTransactions != null && AudioFileDownloadTransactions.Count > 0)
                {
                    // The newly appended download transactions run after the two setting
                    // transactions, continuing the same confirmation code chain and cancellation
                    // checks.
                    foreach (var transaction in AudioFileDownloadTransactions)
                    {
                        if (CancelSession)
                        {
                            break;
                        }
                        transaction.Client = client;
                        GetTimeout(transaction);
                        transaction.Execute(CurrentConfirmationCode);
                        if (transaction.ExecutionResult != 0)
                        {
                            HandleException(transaction);
                        }
                        CurrentConfirmationCode = transaction.ResponseCommand.Header.ClientConfirmationCode;
                    }
                }
            }
            else
            {
                throw new Exception("Transaction List is error");
            }
        }

        private bool ValidateTransactionList()
        {
            // The count must be exactly two, so a session run once already fails here, because its
            // queued wav downloads stay in Transactions.
            if (Transactions != null && Transactions.Count == 2)
            {
                if (!(Transactions[0].RequestCommand is AudioSourceSettingDataDownloadRequestCommand))
                {
                    return false;
                }

                if (!(Transactions[1].RequestCommand is AudioSourceInfoListRequestCommand))
                {
                    return false;
                }
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Session for processing audio file delete, get SDCard capacity, and upload audio
    /// </summary>
    public class WELVINIASessionAudioUploading: WELVINIASession
    {
        //multiply with wav file size to make sure there is enough memory space
        private const int sizeMultiply = 1;

        public List<WELVINIATransaction> WavDeleteTransaction { get; set; }

        public WELVINIASessionAudioUploading(string userName, string password, Device device)
            : base(userName, password, device)
        {
        }

        /// <summary>
        /// Execute all transaction
        /// </summary>
        public override void ExecuteMainTransactions()
        {
            // The queue alternates capacity check and data transaction, so each data transaction
            // is compared with the free space reported just before it.
            if (ValidateTransactionList())
            {
                // Starting at 0 would fail any data transaction at index 0, which validation rules
                // out by requiring a capacity check there.
                long capacityRemain = 0;
                foreach (var transaction in Transactions)
                {
                    if (CancelSession)
                    {
                        break;
                    }

                    //if that is not "SDCardCapacityCheckRequestCommand", check 
                    if (!(transaction.RequestCommand is SDCardCapacityCheckRequestCommand)
                        && transaction.InputSetting.SizeOfPackedData >= capacityRemain)
                    {
                        // Because the test is >=, data exactly equal to the free space also
                        // aborts: FreeSpace 1000 with SizeOfPackedData 1000 throws before sending.
                        throw new NotEnoughSDMemoryException("本体のSDカード残容量が不足しているため、処理を中断しました。");
                    }

                    transaction.Client = client;
                    GetTimeout(transaction);
                    transaction.Execute(CurrentConfirmationCode);
                    if (transaction.ExecutionResult == 0)
                    {
                        // Free space is refreshed only from a successful capacity check and is
                        // then compared with the next data transaction's size.
                        if (transaction.RequestCommand is SDCardCapacityCheckRequestCommand)
                        {
                            var setting = (DMRSDCardCapacitySetting)transaction.OutputSetting;
                            capacityRemain = setting.FreeSpace;
                        }
                    }
                    else
                    {
                        HandleException(transaction);
                    }
                    CurrentConfirmationCode = transaction.ResponseCommand.Header.ClientConfirmationCode;
                }
            }
            else
            {
                throw new Exception("Transaction List is error");
            }
        }

        private bool ValidateTransactionList()
        {
            // Requires a nonzero even count with a capacity check at every even index; the
            // requests at odd indexes are not type-checked.
            if (Transactions != null && Transactions.Count > 0 && Transactions.Count % 2 == 0)
            {
                for (int i = 0; i < Transactions.Count; i += 2)
                {
                    if (!(Transactions[i].RequestCommand is SDCardCapacityCheckRequestCommand))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
