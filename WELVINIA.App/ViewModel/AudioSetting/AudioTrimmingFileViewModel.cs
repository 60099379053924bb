/*
 * Builds a trimming screen for one audio file by pairing a property panel, used only for playback,
 * with the trimming view model, and runs the trim when its command fires. Each child's play event
 * disables the other child's play button while it plays, so only one of them plays at a time. The
 * trim command first stops playback and releases the trimming view's file. It then checks the
 * output name against the source file and asks before overwriting an existing file in the same
 * folder. On success it raises TrimFileHandler with the output name.
 */
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.IO;
using System.Windows.Input;
using WELVINIA.Infrastructure.MessageBox;
using System.Windows;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public class AudioTrimmingFileViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised only after TrimmingFile returns true, with the output name including its .wav
        /// extension; the file itself lies in the source file's folder.
        /// </summary>
        public event Action<string> TrimFileHandler;
        private AudioPropertyViewModel audioPropertyView;
        public AudioPropertyViewModel AudioPropertyView
        {
            set
            {
                SetProperty(ref audioPropertyView, value, "AudioPropertyView");
            }
            get
            {
                return audioPropertyView;
            }
        }
        private AudioTrimmingViewModel audioTrimmingView;
        public AudioTrimmingViewModel AudioTrimmingView
        {
            set
            {
                SetProperty(ref audioTrimmingView, value, "AudioTrimmingView");
            }
            get
            {
                return audioTrimmingView;
            }
        }
        private ICommand trimCommand;
        /// <summary>
        /// Full path of the source file: its folder receives the output, and its file name is the
        /// one the output may not reuse.
        /// </summary>
        private string pathOrg = "";
        /// <summary>
        /// The property panel hides its content and shows only its play button. Any exception from
        /// either child constructor is rethrown unchanged, so no half-built view model is returned.
        /// </summary>
        public AudioTrimmingFileViewModel(string path)
        {
            try
            {

                pathOrg = path;
                AudioPropertyView = new AudioPropertyViewModel(path, StatusAudioFile.None)
                {
                    VisibilityContent = Visibility.Collapsed
                };
                AudioPropertyView.IsVisibleButtonPlay = true;
                AudioPropertyView.OnPlayAudio += AudioPropertyView_OnPlayAudio;

                AudioTrimmingView = new AudioTrimmingViewModel(path);
                AudioTrimmingView.OnPlayAudio += AudioTrimmingView_OnPlayAudio;
            }
            catch
            {
                throw;
            }


        }

        /// <summary>
        /// True means the panel started playing and false means it stopped, so the trimming view's
        /// play button is enabled exactly when the panel is not playing.
        /// </summary>
        private void AudioPropertyView_OnPlayAudio(bool obj)
        {
            if (AudioTrimmingView != null)
            {
                AudioTrimmingView.IsEnablePlay = !obj;
            }
        }

        private void AudioTrimmingView_OnPlayAudio(bool obj)
        {
            if (AudioPropertyView != null)
            {
                AudioPropertyView.IsEnablePlay = !obj;
            }
        }

        private void Trim()
        {
            try
            {
                if (AudioTrimmingView != null)
                {
                    // Playback is stopped and the file is released before validation, even when
                    // validation then fails; TrimmingFile reopens the file from its own path, so
                    // the release does not prevent the trim.
                    Closing();
                    if (string.IsNullOrEmpty(AudioTrimmingView.OutputFileName))
                    {
                        CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.WarningPleaseInputFileName);
                        return;
                    }
                    if (string.IsNullOrEmpty(AudioTrimmingView.OutputFileName.Trim()))
                    {
                        CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.WarningPleaseInputFileName);
                        return;
                    }

                    // Compares only the file name, with case-sensitive equality: source "a.wav"
                    // and output "a.wav" are rejected, while "A.wav" passes this check.
                    if (Path.GetFileName(pathOrg) == AudioTrimmingView.OutputFileName)
                    {
                        CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeTrimmingSameOriginName);
                        return;
                    }
                    // The output always goes to the source file's folder, joined with a backslash,
                    // e.g. C:\rec\a.wav and "b.wav" give C:\rec\b.wav.
                    string name = Path.GetDirectoryName(pathOrg) + "\\" + AudioTrimmingView.OutputFileName;
                    if (File.Exists(name))
                    {
                        // Answering No ends the command silently: nothing is deleted or trimmed
                        // and no message is shown.
                        if (CustomMessageBox.ShowDialog(string.Format(Framework.Resources.Properties.Resources.ConfirmOverwriteFileInFolder, AudioTrimmingView.OutputFileName), Framework.Resources.Properties.Resources.TitleMessageQuestion, Infrastructure.MessageBox.WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Question) == Infrastructure.MessageBox.WELVINIAMessageBoxResult.Yes)
                        {
                            File.Delete(name);
                            bool isSuccess = AudioTrimmingView.TrimmingFile();
                            if (isSuccess)
                            {
                                if (TrimFileHandler != null)
                                {
                                    TrimFileHandler(AudioTrimmingView.OutputFileName);
                                }
                                CustomMessageBox.ShowDialogInfo(Framework.Resources.Properties.Resources.MsgOperationSuccess);
                            }
                        }

                    }
                    else
                    {
                        bool isSuccess = AudioTrimmingView.TrimmingFile();
                        if (isSuccess)
                        {
                            if (TrimFileHandler != null)
                            {
                                TrimFileHandler(AudioTrimmingView.OutputFileName);
                            }
                            CustomMessageBox.ShowDialogInfo(Framework.Resources.Properties.Resources.MsgOperationSuccess);
                        }


                    }
                }
            }
            catch (Exception )
            {
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }

        public ICommand TrimCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                if (trimCommand == null) trimCommand = new DelegateCommand(param => Trim());
                return trimCommand;
            }
        }

        /// <summary>
        /// Stops both players, so neither holds the file during the trim, and disposes the trimming
        /// view's audio file; the media player and the property panel are not disposed here.
        /// </summary>
        public void Closing()
        {
            AudioTrimmingView.Stop();
            AudioPropertyView.Stop();
            AudioTrimmingView.Dispose();
        }
    }
}
