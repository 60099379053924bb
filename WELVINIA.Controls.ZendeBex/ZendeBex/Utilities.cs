/*
 * Shared layout sizes: the width of each time slot and the height of each row.
 */
using System.Windows;

namespace WELVINIA.Controls.ZendeBex
{
    public static class Utilities
    {
        #region Constants

        public static readonly int SlotWidth = 80;
        public static readonly int RowHeight = 18;

        #endregion Constants
    }
}
