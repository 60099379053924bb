/*
 * Wraps one WELVINIAProgram in a framed message. The frame holds the program's packed bytes, a
 * zero pad byte when their count is odd, a checksum, and the current device ID in the last two
 * bytes. Pack builds this frame and records its length in sizeOfPackedData. UnPack checks the
 * trailing ID and the checksum and only then replaces Program with one decoded from the whole
 * buffer. The message-taking Validate checks the program name length and shows an error dialog
 * when that check fails.
 */
using System.Collections.Generic;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;
using System;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIATodayProgramSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;

        public WELVINIAProgram Program { get; set; }

        public WELVINIATodayProgramSetting()
        {
            this.Program = new WELVINIAProgram(); 
        }
        public WELVINIATodayProgramSetting(byte[] byeOfPack)
        {
            this.UnPack(byeOfPack, 0);
        }
        public WELVINIATodayProgramSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
            this.Program = new WELVINIAProgram();
        }

        public override byte[] Pack()
        {
            List<byte> allByte = new List<byte>();

            try
            {
                if (this.Validate())
                {
                    byte[] dataDealPROGRAM = this.Program.Pack();
                    allByte.AddRange(dataDealPROGRAM);

                    // The checksum input is built by CreateData4DRMChecksum from the unpadded
                    // program bytes and the device ID, before any pad byte is appended.
                    Int16 currDeviceTempID = DeviceFactory.CreateDevice().ID;
                    byte[] data = CheckSumGenerator.CreateData4DRMChecksum(allByte.ToArray(), currDeviceTempID);
                    // The pad makes the checksum start at an even offset; for example, a 31-byte
                    // program gets one zero byte so the checksum begins at offset 32.
                    if (allByte.Count % 2 != 0)
                        allByte.Add(0);
                    allByte.AddRange(CheckSumGenerator.CalculateCheckSum(data));
                    allByte.AddRange(ByteConverter.ConvertInt16ToByteArray(currDeviceTempID));
                }
                else
                    throw new InvalidDataException("");
            }
            catch
            {
                throw;
            }

            // Set only on success, because a failed validation throws before this line and leaves
            // the previous value.
            this.sizeOfPackedData = allByte.Count;
            return allByte.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // 18 bytes is the shortest buffer accepted; anything shorter throws
            // InvalidDataException before the ID bytes are indexed.
            if (byteOfPack.Length >= 18)
            {
                try
                {
                    Int16 currDeviceTempID = DeviceFactory.CreateDevice().ID;
                    Int16 deviceTempIDFromConfigFile = ByteConverter.ConvertByteArrayToInt16(new byte[2] 
                                                                                             {
                                                                                               byteOfPack[byteOfPack.Length - 2],
                                                                                               byteOfPack[byteOfPack.Length - 1]
                                                                                             });
                    // A buffer from another device type throws ArgumentException and leaves
                    // Program as it was.
                    if (currDeviceTempID != deviceTempIDFromConfigFile)
                    {
                        throw new ArgumentException();
                    }
                    byte[] data = null;
                    // An odd-length buffer is first normalized with the checksum offset at
                    // Length-4 and the checksum is checked on that result, but the program is
                    // still decoded from the original buffer.
                    if (byteOfPack.Length % 2 != 0)
                        data = CheckSumGenerator.NormalizeDataWithChecksum(byteOfPack, byteOfPack.Length - 4);
                    else
                        data = byteOfPack;

                    if (CheckSumGenerator.CheckCheckSum(data))
                    {
                        // A fresh program replaces the old one only after both checks pass. The
                        // whole buffer, trailer included, is passed with offset 0.
                        this.Program = new WELVINIAProgram();
                        this.Program.UnPack(byteOfPack, 0);
                    }
                    else
                        throw new InvalidChecksumException("");
                }
                catch
                {
                    throw;
                }
            }
            else
                throw new InvalidDataException("");
        }

        public override bool Validate()
        {
            // Pack needs a program whose name is non-null; an empty name still passes this check.
            if (this.Program == null)
                return false;
            if(this.Program.Name == null)
                return false;
            return true;
        }

        public override ValidationResult Validate(string message)
        {
            // When the name fails the 16-character length check, a modal error box is shown before
            // InvalidNameCharLength is returned, so calling this has a UI side effect.
            if (StringValidation.ValidateStringLength(this.Program.Name, 16).Code != ErrorCode.None)
            {
                CustomMessageBox.ShowDialog(WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidStringLength);
                return new ValidationResult() { Code = ErrorCode.InvalidNameCharLength };
            }
            return new ValidationResult() { Code = ErrorCode.None };
        }
    }
}
