using System;
using System.Collections.Generic;
using System.Windows;

namespace WELVINIA.Infrastructure
{
    /// <summary>
    /// Copies lists of serializable items through the Windows clipboard; what is pasted is a copy of what was set.
    /// </summary>
    public static class ClipboardWrapper
    {
        /// <summary>
        /// The type of the owner of the copied items, so that they are pasted only into the same kind of owner.
        /// </summary>
        public static Type CurrentOwnerType { get; set; }

        /// <summary>
        /// Puts a copy of the items on the clipboard.
        /// </summary>
        public static void SetData<T>(IEnumerable<T> data)
        {
            Clipboard.SetData(GetFormat<T>(), new List<T>(data));
        }

        /// <summary>
        /// The items on the clipboard, or null when it holds no list of T.
        /// </summary>
        public static IEnumerable<T> GetCollection<T>()
        {
            return Clipboard.GetData(GetFormat<T>()) as List<T>;
        }

        /// <summary>
        /// True when the clipboard holds a list of T.
        /// </summary>
        public static bool IsExistListData<T>()
        {
            return Clipboard.ContainsData(GetFormat<T>());
        }

        private static string GetFormat<T>()
        {
            return typeof(List<T>).FullName;
        }
    }
}
