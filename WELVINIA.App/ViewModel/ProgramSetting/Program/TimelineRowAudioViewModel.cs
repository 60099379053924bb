/*
 * Row view model for the audio-source grid. It changes the base row only in its block factory,
 * which returns a TimeBlockModelPlayAudioSource and passes isRegisterBlockEvent through, so new
 * blocks on this row are of that type.
 */
using System.Windows;
using System.Windows.Controls;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain;
using WELVINIA.App.Utilities;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class TimelineRowAudioViewModel : TimelineRowViewModel
    {
        public TimelineRowAudioViewModel(TimelineGridViewModel owner)
            : base(owner)
        {
        }

        public override WELVINIA.Framework.Domain.ProgramSetting.Program.TimeBlockModel CreateDefaultBlockModel(bool isRegisterBlockEvent = true)
        {
            return new TimeBlockModelPlayAudioSource(isRegisterBlockEvent);
        }
    }
}
