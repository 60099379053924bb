using System.Collections.Generic;
using System.Windows.Data;

namespace WELVINIA.Infrastructure.Behavior.BehaviorWol
{
    /// <summary>
    /// Describes the columns a file grid generates: an optional index column (shown through IndexConverter) and the Columns.
    /// </summary>
    public class ColumnConfig
    {
        public ColumnConfig(bool showIndex, bool isReadOnly)
        {
            this.ShowIndex = showIndex;
            this.IsReadOnly = isReadOnly;
            this.Columns = new List<Column>();
        }

        public bool ShowIndex { get; private set; }

        public bool IsReadOnly { get; private set; }

        public List<Column> Columns { get; set; }

        public IValueConverter IndexConverter { get; set; }
    }
}
