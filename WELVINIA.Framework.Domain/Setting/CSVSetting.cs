/*
 * Declares a class with no state and only an empty parameterless constructor.
 */
namespace WELVINIA.Framework.Domain.Setting
{
    public class CSVSetting
    {
        public CSVSetting()
        { 
        
        }
    }
}
