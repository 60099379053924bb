/*
 * Sets up the base grid for output-volume rows, with a fixed display name, a hex background,
 * one-shot additions turned off and TimelineRowVolumeControlViewModel rows from the factory
 * method. RowCount is inherited as 1, so the grid holds a single row. Unless RowHeader is set
 * non-empty before Rows is first read, that row is named with the RowPrefix.VolumeControl header
 * plus a space.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class TimelineGridVolumeControlViewModel : TimelineGridViewModel
    {
        public override string DisplayName
        {
            get
            {
                return "出力音量";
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
                return false;
            }
        }
        string rowHeader;
        public override string RowHeader
        {
            get
            {
                if (string.IsNullOrEmpty(rowHeader))
                    rowHeader = RowPrefix.VolumeControl;

                return rowHeader;
            }
            set
            {
                this.SetProperty(ref this.rowHeader, value, "RowHeader");
            }
        }

        protected override TimelineRowViewModel CreateDefaultTimelineRowByGrid()
        {
            return new TimelineRowVolumeControlViewModel(this);
        }
    }
}
