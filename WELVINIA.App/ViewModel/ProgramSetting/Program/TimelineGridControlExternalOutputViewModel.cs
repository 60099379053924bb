/*
 * Sets up the base timeline grid for one control-output group. It gives a fixed display name, a
 * hex background string and ten rows, turns off one-shot additions for every row, and builds each
 * row as a TimelineRowControlExternalOutputViewModel. The base class reads these values when it
 * first builds Rows.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class TimelineGridControlExternalOutputViewModel : TimelineGridViewModel
    {
        public override string DisplayName
        {
            get
            {
                // The getter ignores anything stored through the setter, so this fixed text is
                // always what callers read.
                return "制御出力";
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
                return false;
            }
        }
        string rowHeader;
        public override string RowHeader
        {
            get
            {
                // A null or empty header falls back to RowPrefix.ControlExternalOutput. With ten
                // rows, the base class then names them from that prefix plus 1 through 10.
                if (string.IsNullOrEmpty(rowHeader))
                    rowHeader = RowPrefix.ControlExternalOutput;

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
                return 10;
            }
        }

        protected override TimelineRowViewModel CreateDefaultTimelineRowByGrid()
        {
            return new TimelineRowControlExternalOutputViewModel(this);
        }
    }
}
