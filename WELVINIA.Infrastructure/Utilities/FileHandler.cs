using System.IO;

namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// File operations of the audio library and the setting files.
    /// </summary>
    public static class FileHandler
    {
        private const int ChunkSize = 64 * 1024;

        /// <summary>
        /// Set to stop the file copy in progress (the Cancel button of the progress window).
        /// </summary>
        public static bool CancelFileCopy { get; set; }

        /// <summary>
        /// Copies the file into the folder under its own name, overwriting.
        /// False when the copy was cancelled.
        /// </summary>
        public static bool CopyFile(string sourceFile, string destinationFolder)
        {
            return CopyFile(sourceFile, destinationFolder, Path.GetFileName(sourceFile));
        }

        /// <summary>
        /// Copies the file into the folder under the given name, overwriting.
        /// False when the copy was cancelled; the partly written file is then removed.
        /// </summary>
        public static bool CopyFile(string sourceFile, string destinationFolder, string destinationFileName)
        {
            CancelFileCopy = false;
            string destinationFile = Path.Combine(destinationFolder, destinationFileName);
            bool cancelled = false;

            using (FileStream input = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream output = new FileStream(destinationFile, FileMode.Create, FileAccess.Write))
            {
                byte[] buffer = new byte[ChunkSize];
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (CancelFileCopy)
                    {
                        cancelled = true;
                        break;
                    }
                    output.Write(buffer, 0, read);
                }
            }

            if (cancelled)
            {
                File.Delete(destinationFile);
                return false;
            }
            return true;
        }

        public static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Puts a copy of the file into the folder under the new name; the source stays.
        /// </summary>
        public static void RenameFile(string filePath, string destinationFolder, string newName)
        {
            File.Copy(filePath, Path.Combine(destinationFolder, newName), true);
        }

        /// <summary>
        /// Copies a folder with its files and subfolders into another folder (created if needed).
        /// </summary>
        public static void CopyDirectory2Directory(string sourceFolder, string destinationFolder)
        {
            Directory.CreateDirectory(destinationFolder);
            foreach (string file in Directory.GetFiles(sourceFolder))
            {
                File.Copy(file, Path.Combine(destinationFolder, Path.GetFileName(file)), true);
            }
            foreach (string folder in Directory.GetDirectories(sourceFolder))
            {
                CopyDirectory2Directory(folder, Path.Combine(destinationFolder, Path.GetFileName(folder)));
            }
        }

        /// <summary>
        /// True when the folder already holds a file with the name of the given file.
        /// </summary>
        public static bool IsAlreadyExist(string filePath, string folder)
        {
            return File.Exists(Path.Combine(folder, Path.GetFileName(filePath)));
        }

        /// <summary>
        /// True when a file in the folder (or its subfolders) is open in another process.
        /// </summary>
        public static bool IsDirectoryInUse(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return false;
            }
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                if (IsFileLocked(new FileInfo(file)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the file exists and cannot be opened for exclusive access.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            if (!file.Exists)
            {
                return false;
            }
            try
            {
                using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
            }
            catch (IOException)
            {
                return true;
            }
            return false;
        }
    }
}
