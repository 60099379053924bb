/*
 * Derives a hash from a seed, a user name and a password, and uses that hash as the packed form of
 * the setting. Pack first checks the inputs with Validate, then records the hash length in
 * sizeOfPackedData and returns the hash bytes; if the inputs fail the check it throws
 * InvalidDataException.
 */
using System;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIAHashSetting : WELVINIASettingBaseClass
    {
        private int seed;

        public int Seed
        {
            get { return seed; }
            set { seed = value; }
        }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Recomputed on every read from the current Seed, UserName and Password, so changing any
        /// of them changes the next result; Pack reads it twice and so computes it twice.
        /// </summary>
        public byte[] HashValue
        {
            get
            {
                return HashGenerator.CalculateHashForIntSeed(this.Seed, this.UserName, this.Password);
            }
            //No set method allowed!
        }

        public WELVINIAHashSetting() { }

        public WELVINIAHashSetting(byte[] byeOfPack)
        {
            this.UnPack(byeOfPack, 0);
        }

        public override byte[] Pack()
        {
            if (this.Validate())
            {
                this.sizeOfPackedData = this.HashValue.Length;
                return this.HashValue;
            }
            else 
                throw new InvalidDataException("");
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            throw new NotSupportedException();
        }

        public override bool Validate()
        {
            // The user name must be non-empty, but the password only has to be non-null, so an
            // empty password passes.
            if (System.String.IsNullOrEmpty(this.UserName) || this.Password == null)
                return false;
            return true;
        }

        public override ValidationResult Validate(string message)
        {
            throw new NotImplementedException();
        }
    }
}
