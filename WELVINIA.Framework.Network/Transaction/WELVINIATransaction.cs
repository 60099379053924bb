using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Client;
using WELVINIA.Framework.Network.Command;
using WELVINIA.Framework.Network.Command.Request;
using WELVINIA.Framework.Network.Command.Request.Download;
using WELVINIA.Framework.Network.Command.Request.Upload;
using WELVINIA.Framework.Network.Command.Response;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Exception;
using WELVINIA.Framework.Network.Domain.Header;
using System;
using System.Threading;

namespace WELVINIA.Framework.Network.Transaction
{
    /// <summary>
    /// Downloading/Uploading transaction
    /// </summary>
    public class WELVINIATransaction
    {
        /// <summary>
        /// Setting for output
        /// </summary>
        private WELVINIASettingBaseClass outputSetting;

        /// <summary>
        /// Setting for input
        /// </summary>
        private WELVINIASettingBaseClass inputSetting;

        /// <summary>
        /// Command Factory for making command
        /// </summary>
        private AbstractCommandFactory commandFactory;

        /// <summary>
        /// Device
        /// </summary>
        private Device Device
        {
            get
            {
                if (this.Client == null)
                {
                    return null;
                }
                return this.Client.Device;
            }
        }

        /// <summary>
        /// Request command
        /// </summary>
        public RequestCommand RequestCommand { get; set; }

        /// <summary>
        /// Response command
        /// </summary>
        public ResponseCommand ResponseCommand { get; set; }

        /// <summary>
        /// Response settings are retreived from device, return null if there is no setting
        /// </summary>
        public WELVINIASettingBaseClass OutputSetting
        {
            get
            {
                if (ResponseCommand != null && ResponseCommand.HasData)
                {
                    return outputSetting;
                }

                return null;
            }
            private set { outputSetting = value; }
        }

        /// <summary>
        /// Request settings send to device, return null if there is no setting.
        /// </summary>
        public WELVINIASettingBaseClass InputSetting
        {
            get
            {
                if (RequestCommand != null && RequestCommand.HasData)
                {
                    return inputSetting;
                }

                return null;
            }
            private set { inputSetting = value; }
        }

        /// <summary>
        /// Check if request command has been sent, and response commad is recieved back sucessully.
        /// </summary>
        public bool IsComplete { get; private set; }

        /// <summary>
        /// Client that transaction communicates with destination WELVINIA.
        /// </summary>
        public DMRTCPClient Client
        {
            get { return client; }
            set { client = value; }
        }
        private DMRTCPClient client;

        /// <summary>
        /// The value that indicate connection execution result got from response command
        /// </summary>
        public byte ExecutionResult { get; set; }

        /// <summary>
        /// Exceut request command and get response command
        /// </summary>
        /// <param name="clientConfirmationCode">in this processing cycle, it's WELVINIA client confirmation code in copyed setting data UI, in PC it's current session confirmation code for consucutive commands</param>
        /// <remarks>This method throws exceptions with transfering error.</remarks>
        public void Execute(Int16 clientConfirmationCode)
        {
            this.Client.ResponseHandler += new ResponseHandler(Client_ResponseHandler);
            try
            {
            IsComplete = false;

            if (RequestCommand != null)
            {
                RequestCommand.Header.ClientConfirmationCode = clientConfirmationCode;
            }
            else
            {
                throw new System.ArgumentNullException("Request Command is null!");
            }

            this.Client.BufferSize = 1024;
            this.Client.TCPReceiveBufferSize = 500000;
            this.Client.TCPSendBufferSize = 500000;
            if (RequestCommand is AudioSourceDownloadRequestCommand)
            {
                this.Client.TCPReceiveBufferSize = Int32.MaxValue;
            }
            else if (RequestCommand is AudioSourceUploadRequestCommand)
            {
                this.Client.TCPSendBufferSize = Int32.MaxValue;
            }
            //Send command
            this.Client.Send(RequestCommand.Pack(),
                inputSetting == null ? null : inputSetting.SettingFilePath,
                outputSetting == null ? null : outputSetting.SettingFilePath,
                inputSetting == null ? null : inputSetting.Checksum);

            while (!IsComplete && this.Client.WorkingStatus == ClientWorkingStatus.Working)
            {
                Thread.Sleep(200);
            }

            }
            finally
            {
                this.Client.ResponseHandler -= new ResponseHandler(Client_ResponseHandler);
            }
        }

        /// <summary>
        /// Construct command object
        /// </summary>
        /// <param name="command">command type</param>
        /// <param name="input">command input data</param>
        /// <param name="action">action type(upload/download)</param>
        /// <remarks>This method throws exceptions with argumentnull exception and argument exception</remarks>
        public void Construct(CommandPair commandpair, WELVINIASettingBaseClass input, CommandAction action)
        {
            //Create command
            commandFactory = CommandFactoryMaker.CreateCommandFactory(commandpair.RequestCommandString);
            RequestCommand = (RequestCommand)commandFactory.CreateCommand(commandpair.RequestCommandString, action);

            commandFactory = CommandFactoryMaker.CreateCommandFactory(commandpair.ResponseCommandString);
            ResponseCommand = (ResponseCommand)commandFactory.CreateCommand(commandpair.ResponseCommandString, action);

            //Construct command
            if (RequestCommand.HasData)
            {
                if (input != null && RequestCommand.IsCorrectInputSetting(input))
                {
                    inputSetting = input;
                    RequestCommand.Construct(Device, inputSetting);
                }
                else
                {
                    throw new System.ArgumentException();
                }
            }
            else
            {
                RequestCommand.Construct(Device, null);
            }

            //construct output setting
            if (ResponseCommand.HasData)
            {
                OutputSetting = WELVINIA.Framework.Network.Command.SettingFactory
                                        .CreateSetting(ResponseCommand, input);
            }
        }

        /// <summary>
        /// Callback method that be called when receive response from Device.
        /// </summary>
        /// <param name="stream">Stream that received from Device.</param>
        private void Client_ResponseHandler(byte[] stream)
        {
            ResponseCommand.UnPack(stream, 0);

            var responseHeader = (ResponseHeader)ResponseCommand.Header;
            if (responseHeader.ReturnCode == 0 && ResponseCommand.HasData && OutputSetting != null)
            {
                OutputSetting.UnPack(ResponseCommand.Data, 0);
            }

            ExecutionResult = ((ResponseHeader)ResponseCommand.Header).ReturnCode;
            IsComplete = true;
        }

        #region LifeCycle
        public WELVINIATransaction(DMRTCPClient client = null)
        {
            Client = client;
        }
        #endregion
    }
}
