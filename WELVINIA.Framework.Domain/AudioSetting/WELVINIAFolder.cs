/*
 * Models a browsable folder node that fills itself from either a shell item or the file system.
 * BuildFolder clears the protected children list, adds one child folder per visible subfolder,
 * then adds one audio entry per .wav file; unreadable or rejected files are kept as zero-filled
 * Corrupt entries. Children builds lazily when the list is empty, RefreshChildren rebuilds on
 * every read, and HasChildrenListChange compares the disk against that list to signal when a
 * rebuild is due. A separate Items list is filled on demand by GetChildrentFolder (filtered by
 * device model) and GetFileInFolder (filtered by extension), while Files returns audio entries
 * without touching either list.
 */
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Framework.AudioLibrary.Trimming.Data;
using WELVINIA.Framework.Domain.TreeView;
using WELVINIA.Framework.Resources;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    public class WELVINIAFolder : WELVINIAFolderItem
    {
        /// <summary>
        /// Shared with subclasses that override BuildFolder; after a build it holds the subfolders
        /// first and then the audio files, in the order BuildFolder adds them.
        /// </summary>
        protected List<WELVINIAFolderItem> children = new List<WELVINIAFolderItem>();

        /// <summary>
        /// Kept apart from children: only GetChildrentFolder and GetFileInFolder replace it, and
        /// BuildFolder never touches it.
        /// </summary>
        private List<WELVINIAFolder> items;
        private string icon;

        public override bool HasChildrenListChange
        {
            get
            {
                // Counts the visible subdirectories on disk and compares that count with the
                // non-audio entries in Children. For example, 3 visible subfolders against 2
                // folder children and 5 .wav entries gives true. Reading Children here can itself
                // trigger a build. A missing directory or an empty Path yields false.
                if (!string.IsNullOrEmpty(this.Path))
                {
                    if (Directory.Exists(this.Path))
                    {
                        var directories = Directory.EnumerateDirectories(this.Path).Where(d => (new DirectoryInfo(d).Attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden);
                        if (directories.Count() != this.Children.Count(c => !(c is WELVINIAAudioFile)))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return this.ShellItem != null && false;
                }
            }

            set
            {
                // Only the setter forwards to the base; the getter above computes its answer from
                // disk and never reads the stored value.
                base.HasChildrenListChange = value;
            }
        }

        public List<WELVINIAFolderItem> Children
        {
            get
            {
                // An empty list is taken to mean not yet built, so a folder with no visible
                // subfolders and no .wav files is scanned again on every read.
                if (children.Count == 0)
                {
                    BuildFolder();
                }

                return children;
            }

            set
            {
                // Assigning a new list raises a change notification named Children through
                // SetProperty.
                this.SetProperty(ref this.children, value, "Children");
            }
        }

        public List<WELVINIAFolderItem> RefreshChildren
        {
            get
            {
                // Rebuilds unconditionally and discards the current children, unlike the lazy
                // Children getter.
                BuildFolder();
                return children;
            }
        }

        public List<WELVINIAFolder> Items
        {
            get { return items; }
            set { items = value; }
        }

        /// <summary>
        /// Set to 1 on every entry that GetChildrentFolder and GetFileInFolder create; this class
        /// never reads it.
        /// </summary>
        public int Lever { set; get; }

        protected virtual void BuildFolder()
        {
            // Clearing first keeps a rebuild from appending a second copy of the previous result.
            children.Clear();
            // Captured once and used by the .wav scan below, so in the shell branch the files come
            // from Path rather than ShellItem.Path.
            string path = Path;
            try
            {
                if (this.ShellItem != null)
                {
                    if (!ShellItem.HasSubFolder)
                    {
                        // Returning here, or at either early return below, also skips the .wav
                        // scan, so such a folder lists no files at all.
                        return;
                    }

                    if (string.IsNullOrEmpty(ShellItem.Path) || (!Directory.Exists(ShellItem.Path)))
                    {
                        return;
                    }

                    var subShellFolders = ShellItem.GetSubFolders();
                    foreach (ShellItem shell in subShellFolders)
                    {
                        // The child keeps the shell item, so its own BuildFolder follows this
                        // shell branch as well.
                        var folder = new WELVINIAFolder
                        {
                            Name = shell.DisplayName,
                            Path = shell.Path,
                            ShellItem = shell
                        };

                        children.Add(folder);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(Path) || (!Directory.Exists(Path)))
                    {
                        return;
                    }

                    var folders = Directory.EnumerateDirectories(path);
                    foreach (var folder in folders)
                    {
                        var tmp = new DirectoryInfo(folder);

                        // Hidden subfolders are skipped; HasChildrenListChange applies the same
                        // filter, which keeps its two counts comparable.
                        if ((tmp.Attributes & System.IO.FileAttributes.Hidden) != System.IO.FileAttributes.Hidden)
                        {
                            var welviniaFolder = new WELVINIAFolder
                            {
                                Name = tmp.Name,
                                Path = folder
                            };

                            children.Add(welviniaFolder);
                        }
                    }
                }

                var allFils = Directory.EnumerateFileSystemEntries(path);

                // Only .wav files are listed, matched case-insensitively, so NAME.WAV is included.
                string[] extList = { ".wav" };

                List<String> files = Directory.EnumerateFiles(path, "*.*")
                                   .Where(n => extList.Contains(System.IO.Path.GetExtension(n), StringComparer.OrdinalIgnoreCase))
                                   .ToList();

                foreach (var file in files)
                {
                    AudioFile audioFile;
                    try
                    {
                        // If the factory returns something other than a WAVFile, the cast below
                        // throws and the file also ends up in the catch.
                        audioFile = AudioFileFactory.CreateAudioFile(file);

                        // Corrupt or MP3-encoded content is deliberately sent to the catch, so the
                        // file still appears, but as a zero-filled Corrupt entry.
                        if (ValidationWavAudioFile.CheckValidFormat((WAVFile)audioFile) == ValidationWavAudioFile.StatusFile.Corrupt || ValidationWavAudioFile.CheckValidFormat((WAVFile)audioFile) == ValidationWavAudioFile.StatusFile.EncodeMP3)
                        {
                            throw new System.Exception();
                        }

                        var voiceName = new WELVINIAAudioFile
                        {
                            Name = audioFile.Name,
                            Path = audioFile.Path,
                            Duration = audioFile.Duration.TotalMilliseconds,
                            Size = (int)audioFile.Size,
                            SampleRate = ((WAVFile)audioFile).WaveFmtChunk.SampleRate,
                            BitRate = ((WAVFile)audioFile).WaveFmtChunk.BitRate,
                            Channel = ((WAVFile)audioFile).WaveFmtChunk.Channels,
                            IsFileValid = ValidationWavAudioFile.CheckValidFormat((WAVFile)audioFile)
                        };

                        children.Add(voiceName);
                        // Disposed only after its format details have been copied into the entry
                        // above.
                        audioFile.Dispose();
                    }
                    catch
                    {
                        // Keeps the file visible with zeros and a Corrupt status instead of
                        // dropping it, so one bad file does not stop the rest of the scan.
                        children.Add(new WELVINIAAudioFile
                        {
                            Name = System.IO.Path.GetFileName(file),
                            Path = file,
                            Duration = 0,
                            Size = 0,
                            SampleRate = 0,
                            BitRate = 0,
                            Channel = 0,
                            IsFileValid = ValidationWavAudioFile.StatusFile.Corrupt
                        });
                    }
                }
            }
            catch
            {
                // Errors from directory enumeration reach the caller, leaving children cleared or
                // only partly filled.
                throw;
            }
        }

        /// <summary>
        /// Wraps each audio child in a message, in child order. Folders are skipped and do not use
        /// up a number, so after two folders the first audio file still gets 001, the next 002, and
        /// so on. Frequency and Interval are fixed values. Reading Children may trigger a build.
        /// </summary>
        [Obsolete("Only for prototype")]
        public IList<DMRSDMessage> GetAllSDMessageItems()
        {
            var messages = new List<DMRSDMessage>();
            if (this.Children != null && this.Children.Count > 0)
            {
                int index = 1;
                foreach (var item in this.Children)
                {
                    WELVINIAAudioFile file = item as WELVINIAAudioFile;
                    if (file != null)
                    {
                        messages.Add(new DMRSDMessage
                        {
                            Name = "SDﾒｯｾｰｼﾞ" + index.ToString("000"),
                            Duration = file.Duration,
                            Frequency = 2,
                            Interval = 3,
                            TargetSource = file,
                            FileName = file.Name,
                            Path = file.Path,
                            Size = file.Size
                        });

                        index++;
                    }
                }
            }

            return messages;
        }

        /// <summary>
        /// Rebuilds Items from the visible subfolders only when Path exists; otherwise Items keeps
        /// its previous value. For DevicePT330 a subfolder qualifies when it has no Message.mrd but
        /// has SD1.wav or SD2.wav. For every other device it qualifies when Message.mrd exists.
        /// </summary>
        public void GetChildrentFolder(Device currentDevice)
        {
            if (!string.IsNullOrEmpty(Path) && System.IO.Directory.Exists(Path))
            {
                this.items = new List<WELVINIAFolder>();
                var directory = new DirectoryInfo(Path).GetDirectories().Where(x => (x.Attributes & System.IO.FileAttributes.Hidden) == 0);
                foreach (var folder in directory)
                {
                    if (currentDevice is DevicePT330)
                    {
                        // A subfolder holding both Message.mrd and SD1.wav is therefore left out
                        // for DevicePT330 but included for the other models.
                        if (!System.IO.File.Exists(folder.FullName + @"\Message.mrd") && (System.IO.File.Exists(folder.FullName + @"\SD1.wav") || System.IO.File.Exists(folder.FullName + @"\SD2.wav")))
                        {
                            var tmp = new WELVINIAFolder
                            {
                                Name = folder.Name,
                                Path = folder.FullName,
                                Lever = 1,
                                Icon = "/WELVINIA.App;component/Images/icon_load_audio.png"
                            };

                            this.items.Add(tmp);
                        }
                    }
                    else if (System.IO.File.Exists(folder.FullName + @"\Message.mrd"))
                    {
                        var tmp = new WELVINIAFolder
                        {
                            Name = folder.Name,
                            Path = folder.FullName,
                            Lever = 1,
                            Icon = "/WELVINIA.App;component/Images/icon_load_audio.png"
                        };

                        this.items.Add(tmp);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike GetChildrentFolder, this resets Items even when Path is missing, which leaves it
        /// empty. The extension is compared whole and lowercased, so it must include the dot: .MRD
        /// matches data.mrd, but mrd matches nothing.
        /// </summary>
        public void GetFileInFolder(string extensionFile)
        {
            this.items = new List<WELVINIAFolder>();

            if (!string.IsNullOrEmpty(Path) && System.IO.Directory.Exists(Path))
            {
                List<String> files = Directory.EnumerateFiles(Path, "*.*")
                    .Where(p => System.IO.Path.GetExtension(p).ToLower() == extensionFile.ToLower())
                    .ToList();

                foreach (var file in files)
                {
                    this.items.Add(new WELVINIAFolder
                    {
                        Name = System.IO.Path.GetFileName(file),
                        Path = System.IO.Path.GetFullPath(file),
                        Lever = 1,
                        Icon = "/WELVINIA.App;component/Images/File.png"
                    });
                }
            }
        }

        /// <summary>
        /// Repeats the .wav scan from BuildFolder with the same fallback for bad files, but returns
        /// a new list and leaves children and Items untouched; an empty or missing Path gives an
        /// empty list.
        /// </summary>
        public List<WELVINIAAudioFile> Files()
        {
            List<WELVINIAAudioFile> audioFiles = new List<WELVINIAAudioFile>();
            if (!string.IsNullOrEmpty(Path) && System.IO.Directory.Exists(Path))
            {
                string[] extList = { ".wav" };
                List<String> files = Directory.EnumerateFiles(Path, "*.*")
                    .Where(n => extList.Contains(System.IO.Path.GetExtension(n).ToLower(), StringComparer.OrdinalIgnoreCase))
                    .ToList();

                foreach (var file in files)
                {
                    AudioFile audioFile;
                    try
                    {
                        audioFile = AudioFileFactory.CreateAudioFile(file);
                        // As in BuildFolder, a rejected format is sent to the catch so the file is
                        // returned as a Corrupt placeholder.
                        if (ValidationWavAudioFile.CheckValidFormat((WAVFile)audioFile) == ValidationWavAudioFile.StatusFile.Corrupt || ValidationWavAudioFile.CheckValidFormat((WAVFile)audioFile) == ValidationWavAudioFile.StatusFile.EncodeMP3)
                        {
                            throw new System.Exception();
                        }

                        WELVINIAAudioFile audio = new WELVINIAAudioFile
                        {
                            Name = audioFile.Name,
                            Path = audioFile.Path,
                            Duration = audioFile.Duration.TotalMilliseconds,
                            Size = (int)audioFile.Size,
                            SampleRate = ((WAVFile)audioFile).WaveFmtChunk.SampleRate,
                            BitRate = ((WAVFile)audioFile).WaveFmtChunk.BitRate,
                            Channel = ((WAVFile)audioFile).WaveFmtChunk.Channels,
                            IsFileValid = ValidationWavAudioFile.CheckValidFormat((WAVFile)audioFile)
                        };

                        audioFiles.Add(audio);
                        audioFile.Dispose();
                    }
                    catch
                    {
                        audioFiles.Add(new WELVINIAAudioFile
                        {
                            Name = System.IO.Path.GetFileName(file),
                            Path = file,
                            Duration = 0,
                            Size = 0,
                            SampleRate = 0,
                            BitRate = 0,
                            Channel = 0,
                            IsFileValid = ValidationWavAudioFile.StatusFile.Corrupt
                        });
                    }
                }
            }

            return audioFiles;
        }

        public string Icon
        {
            get { return icon; }
            // Raises a change notification named Icon through SetProperty, including when the
            // methods above set it during object initialisation.
            set { this.SetProperty(ref icon, value, "Icon"); }
        }
    }
}
