/*
 * Supplies a file-name dialog used for export, rename or download of a WAV file, whose title and
 * description text are chosen by the mode. Each constructor fills in the initial name, the source
 * name shown in the description, and the folder the name is checked against. OK appends .wav when
 * it is missing, checks the name's characters and the length of the full path, and raises Close
 * with the final name only when both checks pass.
 */
using System.IO;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Validation;
using System;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public class ReNameDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Receives the final name, which always ends in .wav.
        /// </summary>
        public delegate void CloseHandler(string ouputName);
        private String sourceName = "";
        private string targetPath = "";
        private Mode mode;

        /// <summary>
        /// sourceName is filled only for a DMRSDMessage, using its ID; for any other audio it stays
        /// empty, so the export and download descriptions format with an empty name.
        /// </summary>
        public ReNameDialogViewModel(WELVINIAAudioFile audio, Mode mode)
        {
            Name = audio.Name;
            if (audio is DMRSDMessage)
                sourceName = ((DMRSDMessage)audio).ID;

            targetPath = new FileInfo(audio.Path).DirectoryName;
            this.mode = mode;
        }

        [Obsolete("No used change sdMessage")]
        public ReNameDialogViewModel(string path, Mode mode)
        {
            Name = new FileInfo(path).Name;
            sourceName = Name;
            this.mode = mode;
        }


        /// <summary>
        /// The message's file name serves both as the starting name and as the source shown in the
        /// description, and the folder is passed in by the caller.
        /// </summary>
        public ReNameDialogViewModel(DMRSDMessage sdMessage, string targetPath, Mode mode)
        {
            Name = sdMessage.FileName;
            sourceName = sdMessage.FileName;
            this.targetPath = targetPath;
            this.mode = mode;
        }

        public bool IsEnableOKButton
        {
            get
            {
                // False for a null, empty or whitespace-only name; the Name setter raises this
                // property's change, so the button follows the user's typing.
                return !string.IsNullOrEmpty(Name) && Name.Trim().ToString().Length > 0;
            }
        }


        public event CloseHandler Close;

        public bool IsWavFile { get; set; }

        public string Title
        {
            get
            {
                // Any mode without a case here gives an empty title; Content below behaves the
                // same way.
                switch (mode)
                {
                    case Mode.Export:
                        return Resources.TitleAudioFileExportDialog;
                    case Mode.Remane:
                        return Resources.TitleAudioFileRenameDialog;
                    case Mode.Download:
                        return Resources.TitleAudioFileDownload;
                    default:
                        return "";
                }
            }
        }
        public string Content
        {
            get
            {
                switch (mode)
                {
                    case Mode.Export:
                        return string.Format(Resources.DescriptionAudioFileExportDialog, sourceName);
                    case Mode.Remane:
                        return Resources.DescriptionAudioFileRename;
                    case Mode.Download:
                        return string.Format(Resources.DescriptionAudioFileDownloadDialog, sourceName);
                    default:
                        return "";
                }

            }
        }

        public int MaxLength { get; set; }
        public int MinLength { get; set; }

        private string name;

        public string Name
        {
            get { return name; }
            set
            {
                SetProperty(ref name, value, "Name");


                OnPropertyChanged("IsEnableOKButton");

            }
        }
        private void OnOKCommand()
        {
            // Assigning through Name raises change notifications, so the dialog shows the added
            // extension, e.g. "Intro" becomes "Intro.wav", while "intro.WAV" is kept as it is.
            Name = Name.ToLower().EndsWith(".wav") ? Name : Name + ".wav";
            // On failed validation an error has already been shown and the dialog stays open, with
            // Close not raised.
            if (Validations())
            {
                if (Close != null)
                    Close(Name);
            }


        }

        private ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null) okCommand = new DelegateCommand(param => OnOKCommand());
                return okCommand;
            }
        }

        /// <summary>
        /// Checks the name against the WAV file-name rule first, then checks that targetPath joined
        /// to the name is at most 256 characters long; each failure shows its own error.
        /// </summary>
        private bool Validations()
        {
            var result = true;

            if (StringValidation.ValidationNameFileWAV(Name))
            {
                string path = targetPath + "\\" + Name;
                if (StringValidation.ValidateStringLength(path, 256).Code != ErrorCode.None)
                {
                    CustomMessageBox.ShowDialogError(WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidStringLength);
                    result = false;
                }
            }
            else
            {
                CustomMessageBox.ShowDialogError(WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidFolderNameCharacter);
                result = false;
            }
            return result;
        }
    }
}
