/*
 * Keeps shell icons by path in a process-wide dictionary, so the shell is asked for each path's
 * icon at most once.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace WELVINIA.App.Utilities
{
    /// <summary>
    /// Shell icons of drives and files, read once per path.
    /// </summary>
    public static class ImageCache
    {
        private static readonly Dictionary<string, BitmapSource> images = new Dictionary<string, BitmapSource>();

        public static BitmapSource GetImage(string path)
        {
            BitmapSource image;
            // A null icon is stored as well, so a path with no icon is not queried again. Entries
            // are never removed, and keys compare case-sensitively.
            if (!images.TryGetValue(path, out image))
            {
                image = GetIconFn.GetIconDll(path);
                images[path] = image;
            }
            return image;
        }
    }
}
