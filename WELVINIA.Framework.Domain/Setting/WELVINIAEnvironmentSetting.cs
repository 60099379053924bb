/*
 * Holds two folder paths and checks that both exist on disk. The message-taking Validate checks
 * RootFolder before SDDriver and returns at the first folder that is missing, with code None only
 * when both exist.
 */
using System;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIAEnvironmentSetting : WELVINIASettingBaseClass
    {
        public string RootFolder { get; set; }
        public string SDDriver { get; set; }

        public override bool Validate()
        {
            throw new NotImplementedException();
        }
        public override ValidationResult Validate(string message)
        {
            // Both failures return the same InvalidSelectedDirectory code, so a caller cannot tell
            // which path failed; a null or empty path counts as missing because Directory.Exists
            // returns false for it.
            if (Directory.Exists(this.RootFolder) == false)
            {
                return new ValidationResult { Code = ErrorCode.InvalidSelectedDirectory };
            }
            if (Directory.Exists(this.SDDriver) == false)
            {
                return new ValidationResult { Code = ErrorCode.InvalidSelectedDirectory };
            }
            return new ValidationResult() { Code = ErrorCode.None };
        }
    }
}
