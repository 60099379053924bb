using System.Windows.Data;

namespace WELVINIA.Infrastructure.Behavior.BehaviorWol
{
    /// <summary>
    /// Describes one generated DataGrid column.
    /// </summary>
    public class Column
    {
        public string Header { get; set; }

        public string BindingPath { get; set; }

        /// <summary>
        /// Width in pixels; 0 leaves the width automatic.
        /// </summary>
        public int Width { get; set; }

        public IValueConverter Converter { get; set; }
    }
}
