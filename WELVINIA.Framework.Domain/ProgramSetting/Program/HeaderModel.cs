/*
 * Holds a header text and an integer duration, with no behavior.
 */
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    public class HeaderModel
    {
        public string Header { get; set; }
        public int Duration { get; set; }
    }
}
