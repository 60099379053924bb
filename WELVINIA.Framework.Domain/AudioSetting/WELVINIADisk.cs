/*
 * Adds no members of its own, so it behaves exactly as the folder type it derives from.
 */
namespace WELVINIA.Framework.Domain.AudioSetting
{
    public class WELVINIADisk : WELVINIAFolder
    {
    }
}
