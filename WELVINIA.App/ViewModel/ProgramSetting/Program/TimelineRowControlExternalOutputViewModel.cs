/*
 * Row view model for the control-output grid. Its block factory returns a
 * TimelineBlockModelControlExternalOutput and passes isRegisterBlockEvent through, so every
 * default block created on this row is of that type.
 */
using System.Windows;
using System.Windows.Controls;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class TimelineRowControlExternalOutputViewModel : TimelineRowViewModel
    {
        public TimelineRowControlExternalOutputViewModel(TimelineGridViewModel owner)
            : base(owner)
        {
        }

        public override WELVINIA.Framework.Domain.ProgramSetting.Program.TimeBlockModel CreateDefaultBlockModel(bool isRegisterBlockEvent = true)
        {
            return new TimelineBlockModelControlExternalOutput(isRegisterBlockEvent);
        }
    }
}
