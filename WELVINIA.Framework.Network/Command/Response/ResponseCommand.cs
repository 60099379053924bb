/*
 * Provides the base for reply telegrams: it owns the ResponseHeader that Header exposes. Construct
 * fills Data from a setting when HasData is set and records the data length in the header. UnPack
 * splits received bytes into the header and the data part. Pack always throws, and the log method
 * returns an empty string unless a subclass overrides it.
 */
using System;
using System.IO;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Utilities;

namespace WELVINIA.Framework.Network.Command.Response
{
    /// <summary>
    /// DMR規約の応答電文を表す基底クラスです。
    /// </summary>
    public abstract class ResponseCommand : WELVINIACommandBase, IBinaryPackable, INetworkLogPastable
    {
        /// <summary>
        /// 応答電文ヘッダ
        /// </summary>
        private readonly ResponseHeader responseHeader;

        /// <summary>
        /// 電文のデータ部を取得または設定します。 
        /// </summary>
        public override byte[] Data { get; set; }

        /// <summary>
        /// 電文のヘッダ部を取得または設定します。
        /// </summary>
        public override WELVINIAHeaderBaseClass Header { get { return this.responseHeader; } }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public ResponseCommand()
        {
            // The header exists before any subclass constructor runs, so their casts of Header to
            // ResponseHeader succeed.
            this.responseHeader = new ResponseHeader();
            // Each reply starts with return code 0; the subclass constructors then write the
            // command field into this same header.
            this.responseHeader.ReturnCode = 0;
        }

        /// <summary>
        /// バイト配列での出力に使用するインスタンスを初期化します。
        /// </summary>
        public override void Construct(Device device = null, WELVINIASettingBaseClass setting = null)
        {
            // When HasData is true a setting is required and its Pack result becomes Data; when it
            // is false, Data keeps whatever an earlier UnPack or caller stored.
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
            }
            // A null Data gives a size of 0; a 12-byte packed setting records 12.
            this.responseHeader.SizeOfData = this.Data != null ? this.Data.Length : 0;
        }

        /// <summary>
        /// byte配列にシリアライズされた値をデシリアライズします。
        /// </summary>
        /// <param name="byteOfPack">受信データ</param>
        /// <param name="dataSize">受信データのサイズ</param>
        public void UnPack(byte[] byteOfPack, int dataSize)
        {
            // 通信データの先頭データをヘッダ部とデータ部へ分割
            using (MemoryStream ms = new MemoryStream())
            {
                // The data part is sized from the array length: with HEADER_LENGTH + 10 bytes, the
                // header gets the first HEADER_LENGTH bytes and Data the last 10. An array shorter
                // than the header makes the second ReadBytes count negative, which BinaryReader
                // rejects with an exception.
                ms.Write(byteOfPack, 0, byteOfPack.Length);
                // Write leaves the position at the end of the stream, so without rewinding both
                // reads would return empty arrays.
                ms.Position = 0;
                BinaryReader reader = new BinaryReader(ms);

                // ヘッダ部の取得
                this.Header.UnPack(reader.ReadBytes(WELVINIAHeaderBaseClass.HEADER_LENGTH), 0);

                // データ部の取得
                this.Data = reader.ReadBytes(byteOfPack.Length - WELVINIAHeaderBaseClass.HEADER_LENGTH);
            }
        }

        /// <summary>
        /// byte配列から複数の値でシリアライズします。
        /// </summary>
        /// <returns>シリアライズしたbyte配列</returns>
        /// <exception cref="System.NotSupportedException">サポートしていない処理を行った場合</exception>
        public byte[] Pack()
        {
            // Replies are only read through UnPack, so this IBinaryPackable member always throws.
            throw new NotSupportedException("Not supported");
        }

        /// <summary>
        /// 受信した応答電文の詳細情報を取得します。
        /// </summary>
        /// <param name="binaryLogData">受信した応答電文を示すbyte配列</param>
        public virtual string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            // Subclasses that render reply details override this; the base gives an empty string
            // for any input, even null.
            string detailedLog = "";
            return detailedLog;
        }
    }
}
