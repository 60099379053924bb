/*
 * Provides the shared shape of the protocol settings: Pack, UnPack and two Validate methods, all
 * of which throw NotImplementedException unless overridden, plus a cache for the packed size.
 * Derived Pack methods set sizeOfPackedData. SizeOfPackedData calls Pack only while that value is
 * 0.
 */
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    /// <summary>
    ///  Adjustable setting or Normal setting that made by WELVINIA protocol
    /// </summary>
    [System.Serializable]
    public class WELVINIASettingBaseClass : BindableBase, IBinaryPackable, IValidable
    {
        public int Id { get; set; }

        bool isIgnoreUnitType;
        public bool IsIgnoreUnitType
        {
            get { return isIgnoreUnitType; }
            set { isIgnoreUnitType = value; }
        }
        public virtual string Name { get; set; }

        string settingFilePath;
        /// <summary>
        /// Never returns null, because a null backing value is replaced with an empty string on the
        /// first read.
        /// </summary>
        public virtual string SettingFilePath
        {
            get
            {
                if (settingFilePath == null)
                    settingFilePath = "";
                return settingFilePath;
            }
            set
            {
                settingFilePath = value;
            }
        }

        /// <summary>
        /// Returns a new empty array on each read and ignores assignments unless overridden.
        /// </summary>
        public virtual byte[] Checksum
        {
            get { return new byte[0]; }
            set { }
        }

        protected long sizeOfPackedData;

        public virtual long SizeOfPackedData
        {
            get
            {
                // Zero means the size is not yet computed. A setting whose Pack yields zero bytes
                // therefore calls Pack on every read.
                if (sizeOfPackedData == 0)
                {
                    sizeOfPackedData = this.Pack().Length;
                }
                return sizeOfPackedData;
            }
        }

        /// <summary>
        /// UnPack is virtual, so a derived override runs here, before the derived constructor body.
        /// </summary>
        public WELVINIASettingBaseClass(byte[] byeOfPack)
        {
            UnPack(byeOfPack, 0);
        }

        public WELVINIASettingBaseClass() { Name = ""; }
        public virtual byte[] Pack()
        {
            throw new System.NotImplementedException();
        }

        public virtual void UnPack(byte[] byteOfPack, int dataSize)
        {
            throw new System.NotImplementedException();
        }

        public virtual bool Validate()
        {
            throw new System.NotImplementedException();
        }

        public virtual ValidationResult Validate(string message)
        {
            throw new System.NotImplementedException();
        }

    }
}
