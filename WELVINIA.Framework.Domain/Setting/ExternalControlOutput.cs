/*
 * Holds one 16-byte name block for an external control alarm output. Pack writes Name into a field
 * of width 16. UnPack, also run by the byte-array constructor, accepts exactly 16 bytes and
 * otherwise throws ArgumentException. Neither direction checks the name's content.
 */
using WELVINIA.Framework.Domain.Exception;
using System;
using System.Collections.Generic;
using WELVINIA.Infrastructure.Converter;
using System.Linq;

namespace WELVINIA.Framework.Domain.Setting
{
    /// <summary>
    /// 12.2	アドレス 20F0H ～ 20F8H 外部制御アラーム出力
    /// </summary>
    public class ExternalControlOutput : WELVINIASettingBaseClass
    {
        public ExternalControlOutput()
        {
        }

        public ExternalControlOutput(byte[] byteOfPack)
        {
            UnPack(byteOfPack, 0);
        }

        public override byte[] Pack()
        {
            List<byte> packData = new List<byte>();

            packData.AddRange(ByteConverter.ConvertStringToByteArray(Name, 16));

            return packData.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 16)
            {
                Name = ByteConverter.ConvertByteArrayToString(byteOfPack);

                return;
            }

            throw new ArgumentException();
        }
    }
}
