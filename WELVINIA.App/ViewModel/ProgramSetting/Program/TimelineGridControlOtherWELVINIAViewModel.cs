/*
 * Sets up the base timeline grid with a fixed display name, a hex background string and nine rows.
 * It allows one-shot additions and supplies TimelineRowControlOtherWELVINIAViewModel as the row
 * type. These values take effect when the base class first builds Rows.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class TimelineGridControlOtherWELVINIAViewModel : TimelineGridViewModel
    {
        public override string DisplayName
        {
            get
            {
                return "シリアル通信再生";
            }
            set
            {
                base.DisplayName = value;
            }
        }
        public override string Background => "#97a8b9";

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
                // A null or empty header falls back to RowPrefix.ControlOtherWELVINIA, so the nine
                // rows are named from that prefix plus 1 through 9.
                if (string.IsNullOrEmpty(rowHeader))
                    rowHeader = RowPrefix.ControlOtherWELVINIA;

                return rowHeader;
            }
            set
            {
                this.SetProperty(ref this.rowHeader, value, "RowHeader");
            }
        }

        public override int RowCount
        {
            get
            {
                // Nine rows, which the base class numbers with ControlTargetID 1 through 9.
                return 9;
            }
        }

        protected override TimelineRowViewModel CreateDefaultTimelineRowByGrid()
        {
            return new TimelineRowControlOtherWELVINIAViewModel(this);
        }
    }
}
