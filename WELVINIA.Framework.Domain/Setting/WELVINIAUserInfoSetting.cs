/*
 * Converts a user ID and password to and from a 128-byte block, passing each value through
 * WELVINIACryption. Pack validates, encrypts the ID and then the password, and appends the results
 * in that order. UnPack, also called by the byte-array constructor, takes exactly 128 bytes and
 * decrypts the first 64 as the ID and the last 64 as the password. Both directions reject an empty
 * or null ID or a null password with InvalidDataException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using System.Linq;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;

namespace WELVINIA.Framework.Domain.Setting
{
    /// <summary>
    /// ユーザー情報設定
    /// </summary>
    public class WELVINIAUserInfoSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;


        /// <summary>
        /// UserID
        /// </summary>
        public string UserID
        {
            get;
            set;
        }

        /// <summary>
        /// Login Password
        /// </summary>
        public string Password
        {
            get;
            set;
        }


        /// <summary>
        /// ConstructorbyeOfPackOwithitems count is UnPack update
        /// Constructor with the parameter is byeOfPack please using UnPack for update
        /// </summary>
        public WELVINIAUserInfoSetting(byte[] byeOfPack)
        {
            UnPack(byeOfPack, 0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public WELVINIAUserInfoSetting()
        {
            Name = "";
        }

        /// <summary>
        /// WELVINIAUserInfoSetting の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="setting"></param>
        public WELVINIAUserInfoSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }


        /// <summary>
        /// Pack設定からバイトデータを作成する
        /// create byte data from the setting
        /// </summary>
        public override byte[] Pack()
        {
            //妥当性チェック
            if (!Validate())
            {
                throw new InvalidDataException("");
            }

            List<byte> packData = new List<byte>();

            // The packed length is whatever the two Encrypt calls return; UnPack can read it back
            // only if each result comes to 64 bytes.
            WELVINIACryption welviniaCryption = new WELVINIACryption();
            packData.AddRange(welviniaCryption.Encrypt(UserID));
            packData.AddRange(welviniaCryption.Encrypt(Password));
            //update packed size
            sizeOfPackedData = packData.Count;

            return packData.ToArray();
        }

        /// <summary>
        /// UnPack バイトデータから設定を更新する
        /// Update the setting from pack data
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // 128 = 64 bytes for the ID + 64 for the password.
            if (byteOfPack.Length == 128)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(byteOfPack, 0, byteOfPack.Length);
                        ms.Position = 0;

                        WELVINIACryption welviniaCryption = new WELVINIACryption();

                        BinaryReader br = new BinaryReader(ms);
                        UserID = welviniaCryption.Decrypt(br.ReadBytes(64));
                        Password = welviniaCryption.Decrypt(br.ReadBytes(64));
                    }
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                throw new InvalidDataException("");
            }

            //value check
            if (!Validate())
            {
                throw new InvalidDataException("");
            }
        }

        /// <summary>
        /// 妥当性チェック
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            bool valid = true;

            // An empty password is allowed, but the ID must have at least one character.
            if (String.IsNullOrEmpty(UserID) || null == Password)
            {
                valid = false;
            }

            return valid;
        }

        public override WELVINIA.Infrastructure.Validation.ValidationResult Validate(string message)
        {
            throw new NotImplementedException();
        }
    }
}
