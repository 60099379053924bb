/*
 * Sends a single program ID as a one-byte block. Pack validates first and then writes only the ID.
 * Unpacking and message-based validation are not supported and throw.
 */
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    /// <summary>
    /// DMRで使用する今日の番組設定を表します。
    /// </summary>
    public class WELVINIAChangeTodayProgramSetting : WELVINIASettingBaseClass
    {
        public byte ProgramID { get; set; }
        /// <summary>
        /// バイナリの内容から今日の番組設定オブジェクトの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="byeOfPack">バイナリ</param>
        public WELVINIAChangeTodayProgramSetting(byte[] byeOfPack)
        {
            // UnPack always throws NotSupportedException, so this constructor cannot complete.
            UnPack(byeOfPack, 0);
        }
        public WELVINIAChangeTodayProgramSetting()
        {
            Name = "";
        }
        public override byte[] Pack()
        {
            if (Validate())
            {
                // Cached for SizeOfPackedData, which would otherwise call Pack again.
                sizeOfPackedData = 1;//program ID
                return new byte[] { ProgramID };
            }
            else
            {
                throw new InvalidDataException("");
            }
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            throw new System.NotSupportedException();
        }

        public override bool Validate()
        {
            // ProgramID is a byte, so the lower test never holds. Valid IDs are 0 to 24, and 25
            // already fails.
            if (ProgramID < 0 || ProgramID > 24)
            {
                return false;
            }

            return true;
        }

        public override ValidationResult Validate(string message)
        {
            throw new System.NotSupportedException();
        }

    }
}
