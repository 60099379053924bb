/*
 * Base for outgoing request messages: a RequestHeader plus an optional body taken from a packed
 * setting. Callers run Construct with the device and setting, then Pack to get the bytes to send.
 * When HasData is true, Pack reads Data.Length, so calling it before Construct fails. UnPack is
 * not supported for requests, and the default log formatter prints only the command name.
 */
using System;

using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;

using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Converter;

namespace WELVINIA.Framework.Network.Command.Request
{
    /// <summary>
    /// EtherNet/RS232C通信用リクエスト相関クラス
    /// </summary>
    public abstract class RequestCommand : WELVINIACommandBase, IBinaryPackable,INetworkLogPastable
    {
        #region プロパティ

        private RequestHeader requestHeader;

        public override byte[] Data
        { get; set; }


        public override WELVINIAHeaderBaseClass Header
        {
            get { return this.requestHeader; }
        }

        #endregion

        #region コンストラクタ
        /// <summary>
        /// Constructor
        /// </summary>
        public RequestCommand()
        {
            this.requestHeader = new RequestHeader();
            // Request class 2 is the default; DownloadRequestCommand replaces it with 1.
            this.requestHeader.RequestClass = 2;
        }

        #endregion

        #region パブリックメソッド

        /// <summary>
        /// Construct / Make data for the Request/Response Messasge by using Setting date and additional device information
        /// </summary>
        /// <param name="device">WELVINIA Device information</param>
        /// <param name="setting">Setting data</param>
        public override void Construct(Device device = null, WELVINIASettingBaseClass setting = null)
        {
            // The setting is packed first, and a null setting throws ArgumentNullException.
            // SizeOfData comes from SizeOfPackedData, not from the length of the packed array.
            if (this.HasData)
            {
                if (setting != null)
                {
                    this.Data = setting.Pack();
                }
                else
                {
                    throw new ArgumentNullException();
                }
                this.requestHeader.SizeOfData = Convert.ToInt32(setting.SizeOfPackedData);
            }
            else
            {
                this.requestHeader.SizeOfData = 0;
            }

            // The device is checked after the body is set, so a null device throws with Data
            // already filled. TypeOfUnit takes the device ID.
            if (device == null)
            {
                throw new ArgumentNullException();
            }
            else
            {
                this.requestHeader.TypeOfUnit = device.ID;
            }
        }

        /// <summary>
        /// ネットワーク転送用のバイナリーデータに作成する
        /// </summary>
        /// <returns>uchar[]の形のバイナリーデータ 属性的に1 Bytech分は配列チャットで表示される</returns>
        public byte[] Pack()
        {
            byte[] allCommandDatas;
            // The header is packed on each call, so header changes made after Construct appear in
            // the next Pack.
            byte[] headerData = this.Header.Pack();
            if (this.HasData)
            {
                // The layout is the header bytes immediately followed by the body: a header of H
                // bytes and a 6-byte body give H + 6 bytes.
                allCommandDatas = new byte[headerData.Length + this.Data.Length];
            }
            else
            {
                allCommandDatas = new byte[headerData.Length];
            }

            Array.Copy(headerData, allCommandDatas, headerData.Length);
            if(this.HasData)
            {
                Array.Copy(this.Data, 0, allCommandDatas, headerData.Length, Data.Length);
            }
            return allCommandDatas;
        }

        /// <summary>
        /// バイナリーデータを通じている自己を構築する
        /// </summary>
        /// <param name="byteOfPack">バイナリーデータ - C#上でのuchar[]のように使用すればいい</param>
        public void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException("Not support");
        }

        /// <summary>
        /// Convert log to string data formart for saving to file
        /// </summary>
        /// <param name="binaryLogData"></param>
        /// <returns></returns>
        public virtual string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            string returnLogStr = "";
            if (binaryLogData.Length >= CommandSetting.LOG_HEADER_LENGTH)
            {
                // Subclasses that log parameters override this. Here only the command name is
                // returned, or an empty string for records shorter than LOG_HEADER_LENGTH.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData);

                if(logData != null)
                {
                    returnLogStr = logData.CommandString;
                }
            }
            
            return returnLogStr;
        }

        #endregion
    }
}
