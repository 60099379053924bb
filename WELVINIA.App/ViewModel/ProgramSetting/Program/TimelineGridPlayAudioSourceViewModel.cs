/*
 * Sets up the base grid for audio-source playback, with a fixed display name, a hex background,
 * one-shot additions allowed and TimelineRowAudioViewModel rows. RowCount is not overridden, so
 * the grid keeps the single row from the base class.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class TimelineGridPlayAudioSourceViewModel : TimelineGridViewModel
    {
        public override string DisplayName
        {
            get
            {
                return "音源データ再生";
            }
            set
            {
                base.DisplayName = value;
            }
        }

        public override string Background => "#50baef";

        protected override bool IsAllowAddPlayOneShot
        {
            get
            {
                return true;
            }
        }
        string rowHeader;
        public override string RowHeader
        {
            get
            {
                // With one row, the base class names it this RowPrefix.AudioSource header followed
                // by a single space and no number.
                if (string.IsNullOrEmpty(rowHeader))
                    rowHeader = RowPrefix.AudioSource;

                return rowHeader;
            }
            set
            {
                this.SetProperty(ref this.rowHeader, value, "RowHeader");
            }
        }

        protected override TimelineRowViewModel CreateDefaultTimelineRowByGrid()
        {
            return new TimelineRowAudioViewModel(this);
        }
    }
}
