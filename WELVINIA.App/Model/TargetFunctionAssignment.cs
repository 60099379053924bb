/*
 * Holds an untyped target source object with a flag telling whether a target source is set.
 */
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.App.Model
{
    public class TargetFunctionAssignment
    {
        public object TargetSource { get; set; }

        public bool IsHasTargetSource { get; set; }

        public TargetFunctionAssignment()
        {
            
        }
    }
}
