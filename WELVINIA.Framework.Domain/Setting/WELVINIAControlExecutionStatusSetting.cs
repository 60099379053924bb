/*
 * Encodes a control execution status as a one-byte block. The status is exposed as a property set
 * through SetProperty. Pack accepts only 0 or 1 and throws InvalidDataException for any other
 * value. UnPack is not supported.
 */
using System.Collections.Generic;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIAControlExecutionStatusSetting : WELVINIASettingBaseClass
    {
        #region private
        private byte executionStatus;
        #endregion
        #region public
        public byte ExecutionStatus
        {
            set
            {
                SetProperty(ref executionStatus, value);
            }
            get
            {
                return executionStatus;
            }
        }
        #endregion

        #region method
        public WELVINIAControlExecutionStatusSetting(byte[] byeOfPack)
        {
            // UnPack always throws NotSupportedException, so constructing from bytes fails.
            UnPack(byeOfPack, 0);
        }

        public WELVINIAControlExecutionStatusSetting()
        {
            Name = "";
        }

        public override byte[] Pack()
        {
            List<byte> packData = new List<byte>();

            if (Validate())
            {
                packData.Add(this.ExecutionStatus);
            }
            else
            {
                throw new InvalidDataException("");
            }

            // After a successful Pack this is always 1.
            sizeOfPackedData = packData.Count;
            return packData.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            throw new System.NotSupportedException();
        }

        public override bool Validate()
        {
            // Only 0 and 1 pass. A value of 2, for example, fails, and Pack then throws.
            if (ExecutionStatus != 0 && ExecutionStatus != 1)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
