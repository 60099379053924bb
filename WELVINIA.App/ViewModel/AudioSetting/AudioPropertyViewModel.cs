/*
 * Backs a panel that shows the properties of one audio file and lets the user play or stop it. The
 * constructor stores the SD-message status and calls Init, which creates the media player and
 * loads the file through AudioFileFactory. Init then validates the file as WAV, fills ListProperty
 * and FileName, and disposes the file. Play switches the player between playing and stopped,
 * updating the button text, raising OnPlayAudio and notifying Icon; the player's PlayComplete
 * event resets the same state. FileRegisterToSDMessage combines the stored status with the
 * validation result into a message.
 */
using WELVINIA.App.Converter;
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Framework.AudioLibrary.Trimming.Data;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Resources.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public class AudioPropertyViewModel : ViewModelBase
    {
        /// <summary>
        /// Created from DeviceFactory when the view model is built. FileRegisterToSDMessage checks
        /// its runtime type to choose between the PT330 texts and the general texts.
        /// </summary>
        Device targetDevive = DeviceFactory.CreateDevice();
        #region Var Play
        IMediaPlayer mediaPlayer;
        AudioFile audioFile;

        /// <summary>
        /// Raised with true when playback starts, and with false when it stops from Play or when
        /// the player reports completion.
        /// </summary>
        public event Action<bool> OnPlayAudio;
        #endregion

        #region Overide ViewModelBase.
        public override string Icon
        {
            get
            {
                // Computed from the player state rather than stored: the stop image while playing,
                // the play image in every other case, including when there is no player. A view
                // sees a change only when "Icon" is raised, as Play, Stop and PlayComplete do.
                if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Playing)
                {
                    return "/WELVINIA.App;component/Images/player/icon_stop.png";
                }
                else if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Stop)
                {
                    return "/WELVINIA.App;component/Images/parts_sabun/icon_play.png";
                }

                return "/WELVINIA.App;component/Images/parts_sabun/icon_play.png";
            }

        }
        #endregion
        


        #region Property
        // chức năng play
        private bool isEnablePlay;
        private string textButtonPlay;

        // Data view
        private List<Property> listProperty;
        private string fileName;

        #region Visibility
        public System.Windows.Visibility visibilityContent = Visibility.Visible;
        private bool isVisibleButtonPlay;

        /// <summary>
        /// Starts as Normal, which FileRegisterToSDMessage counts as registered.
        /// </summary>
        private StatusAudioFile isRegisterToSDMessage = StatusAudioFile.Normal;

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once PropertyCanBeMadeInitOnly.Global
        public ValidationWavAudioFile.StatusFile IsValidFile { set; get; }

        #region IsEnablePlay
        /// <summary>
        /// Kiểm tra có đang hiển thị text Play trên button hay không
        /// </summary>
        public bool IsEnablePlay
        {
            set
            {
                SetProperty(ref isEnablePlay, value);
                OnPropertyChanged("IsEnablePlay");
            }
            get
            {
                return isEnablePlay;
            }

        }
        #endregion IsEnablePlay

        #region TextButtonPlay
        /// <summary>
        /// Hiển thị text trên button play là play hay stop
        /// </summary>
        public string TextButtonPlay
        {
            set
            {
                SetProperty(ref textButtonPlay, value);
            }
            get
            {
                return textButtonPlay;
            }

        }
        #endregion TextButtonPlay

        #region MediaControlIcon
        /// <summary>
        /// Thay đổi icon 
        /// </summary>
        public string MediaControlIcon
        {
            get
            {
                // Follows the same rule as the Icon getter: the stop image while playing, the play
                // image otherwise.
                if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Playing)
                {
                    return "/WELVINIA.App;component/Images/player/icon_stop.png";
                }
                else if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Stop)
                {
                    return "/WELVINIA.App;component/Images/parts_sabun/icon_play.png";
                }

                return "/WELVINIA.App;component/Images/parts_sabun/icon_play.png";
            }

        }
        #endregion MediaControlIcon

        #region ListProperty
        /// <summary>
        /// Đưa list thông số cho audio file ra màn hình
        /// </summary>
        public List<Property> ListProperty
        {
            set
            {
                SetProperty(ref listProperty, value);
            }
            get
            {
                return listProperty;
            }
        }
        #endregion ListProperty

        #region FileName
        /// <summary>
        /// Đưa ra tên file
        /// </summary>
        public string FileName
        {
            set
            {
                SetProperty(ref fileName, value);
            }
            get
            {
                return fileName;
            }
        }
        #endregion FileName

        #region VisibilityContent
        public Visibility VisibilityContent
        {
            get
            {
                return visibilityContent;
            }
            set
            {
                SetProperty(ref visibilityContent,
                    value);
            }
        }
        #endregion VisibilityContent

        #region VisibilityButtonPlay
        public bool IsVisibleButtonPlay
        {
            set { SetProperty(ref isVisibleButtonPlay, value); }
            get { return isVisibleButtonPlay; }
        }
        #endregion

        #region  Get and set status file register to SD message

        /// <summary>
        /// Kiểm tra file audio có được đăng ký vào SD Message hay chưa
        /// </summary>
        public StatusAudioFile IsRegisterToSDMessage
        {
            set
            {
                SetProperty(ref isRegisterToSDMessage, value);
            }
            get
            {
                return isRegisterToSDMessage;
            }
        }

        /// <summary>
        /// Trả ra thông báo khi file đó được hay chưa được register vào SD message
        /// </summary>
        public string FileRegisterToSDMessage
        {
            get
            {
                // The rule is the same for PT330 devices and others; only the resource strings
                // differ. A status other than Normal, or a validation result other than None,
                // gives the not-registered text. For example, status Normal with a failed format
                // check still gives the not-registered text.
                if (targetDevive is DevicePT330)
                {
                    if (IsRegisterToSDMessage != StatusAudioFile.Normal)
                    {
                        return Resources.FileNotRegisterToSDMessage330;
                    }

                    if (IsValidFile != ValidationWavAudioFile.StatusFile.None)
                    {
                        return Resources.FileNotRegisterToSDMessage330;
                    }
                    return Resources.FileRegisterToSDMessage330;
                }

                if (IsRegisterToSDMessage != StatusAudioFile.Normal)
                {
                    return Resources.FileNotRegisterToSDMessage;
                }

                if (IsValidFile != ValidationWavAudioFile.StatusFile.None)
                {
                    return Resources.FileNotRegisterToSDMessage;
                }
                return Resources.FileRegisterToSDMessage;

            }
        }
        #endregion

        #endregion Visibility

        #endregion Property

        #region constructor
        /// <summary>
        /// path must name a file that AudioFileFactory can open. The catch only rethrows, so any
        /// failure inside Init propagates out of the constructor.
        /// </summary>
        public AudioPropertyViewModel(string path, StatusAudioFile isRegisterToSDMessage = StatusAudioFile.Normal)
        {
            try
            {
                // get status file
                this.IsRegisterToSDMessage = isRegisterToSDMessage;
                // sự kiện khi play nhạc
                Init(path);
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// The setup runs only while mediaPlayer is null, so the player, validation and property
        /// list are built once; the button text and enable flag are set in every case.
        /// CheckValidFormat and GetPropertyFile cast the file to WAVFile, so a file of any other
        /// type throws InvalidCastException here.
        /// </summary>
        private void Init(string path)
        {
            try
            {
                // The player takes a list, so the single file is wrapped in a one-item list.
                List<AudioFile> listAudioFile = new List<AudioFile>();
                // khởi tạo media player
                if (mediaPlayer == null)
                {
                    // play
                    mediaPlayer = new WELVINIAMediaPlayer();
                    // lấy ra file
                    audioFile = AudioFileFactory.CreateAudioFile(path);

                    // thêm nó vào danh sách play
                    listAudioFile.Add(audioFile);

                    // đăng ký play with list audio
                    mediaPlayer.ListAudioFile = listAudioFile;

                    // khi media player play và stop
                    mediaPlayer.PlayComplete += mediaPlayer_PlayComplete;

                    //kiểm tra file đó có phải là file wav hay không
                    IsValidFile = ValidationWavAudioFile.CheckValidFormat((WAVFile)audioFile);

                    // add data to view
                    GetPropertyFile(audioFile);
                    // add file name to view
                    FileInfo fInfo = new FileInfo(path);
                    // FileInfo.Name gives the last path segment, extension included. The file is
                    // disposed after its properties have been read, while the player's list still
                    // holds the same object.
                    FileName = fInfo.Name;


                    // giải phóng resource file
                    audioFile.Dispose();
                }

                // set các giá trị cho chức năng play
                TextButtonPlay = Resources.Play;
                // Set outside the null check so that a repeated call still resets the button to
                // its play state.
                IsEnablePlay = true;
            }
            catch
            {
                throw;
            }

        }
        #endregion constructor

        #region public method

        /// <summary>
        /// Handles the player's PlayComplete event: restores the play text, calls Stop on the
        /// player, reports false through OnPlayAudio and refreshes Icon.
        /// </summary>
        void mediaPlayer_PlayComplete()
        {
            TextButtonPlay = Resources.Play;
            mediaPlayer.Stop();

            if (OnPlayAudio != null)
            {
                OnPlayAudio(false);
            }

            OnPropertyChanged("Icon");
        }


        /// <summary>
        /// Play a audio file.
        /// </summary>
        public void Play()
        {
            // Starts playback when the status is the enum default or Stop, and stops it when the
            // status is Playing. For any other status, or a null player, nothing changes, but Icon
            // is still raised.
            if ((mediaPlayer != null && mediaPlayer.PlayStatus == default(PlayStatus))
                || (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Stop))
            {
                mediaPlayer.Play();
                TextButtonPlay = Resources.Stop;
                if (OnPlayAudio != null)
                {

                    OnPlayAudio(true);
                }
            }
            else if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Playing)
            {
                mediaPlayer.Stop();
                TextButtonPlay = Resources.Play;
                if (OnPlayAudio != null)
                {

                    OnPlayAudio(false);
                }
            }

            OnPropertyChanged("Icon");


        }


        /// <summary>
        /// Get all properties of file
        /// </summary>
        /// <param name="audi">
        /// AudioFile 
        /// </param>
        private void GetPropertyFile(AudioFile audi)
        {
            // Builds eight rows. A row shows its value in black when accepted, and "----" (or for
            // length, the value) in red #FFF91126 when not. Accepted values are a WAVFile, a
            // positive duration, a size up to 2 GB, PCM format, 44100 Hz, 16 bits and 1 or 2
            // channels; the bit rate is always black. The type and duration checks read the
            // audioFile field, which Init set to the same object as audi.
            FileInfo fInfo = new FileInfo(audi.Path);
            ListProperty = new List<Property>();
            if (audioFile is WAVFile)
            {
                ListProperty.Add(new Property()
                {
                    Name = Resources.TypeFileName,
                    Value = "Wav",
                    Forceground = "#000000"
                });
            }
            else
            {

                ListProperty.Add(new Property()
                {
                    Name = Resources.TypeFileName,
                    Value = "----",
                    Forceground = "#FFF91126"
                });
            }

            // Formats the duration as hours:minutes:seconds.tenths, so 83.46 seconds is shown as
            // 00:01:23.4.
            ListProperty.Add(new Property()
                {
                    Name = Resources.Length,
                    Value = audioFile.Duration.ToString("hh\\:mm\\:ss\\.f"),
                    Forceground = audioFile.Duration.TotalMilliseconds > 0 ? "#000000" : "#FFF91126"
                });

            // The RIFF ChunkSize leaves out the 8-byte chunk header, so adding 8 gives the whole
            // file size in bytes. 2147483648 bytes converts to exactly 2 and passes; a size whose
            // rounded value is above 2 shows "----" in red.
            bool validFileSize = ConvertKbToGgb(((WAVFile)audi).WaveRiffChunk.ChunkSize + 8) <= 2;
            ListProperty.Add(new Property()
                {
                    Name = Resources.Size,
                    Value = validFileSize ? FileSizeConverter.FileSizeToString(((WAVFile)audi).WaveRiffChunk.ChunkSize + 8) : "----",
                    Forceground = validFileSize ? "#000000" : "#FFF91126"
                });

            ListProperty.Add(new Property()
            {
                Name = Resources.Format,
                Value = (((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).AudioFormat.ToString().ToUpper() == "PCM") ? "リニアPCM" : "----",
                Forceground = (((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).AudioFormat.ToString().ToUpper() == "PCM") ? "#000000" : "#FFF91126"
            });

            // Only 44100 Hz is accepted, and it is shown as 44100 * 0.001, that is 44.1 kHz.
            ListProperty.Add(new Property()
            {
                Name = Resources.SampleRate,
                Value = ((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).SampleRate == 44100
                        ? (((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).SampleRate * 0.001) + " kHz"
                        : "----",
                Forceground = ((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).SampleRate != 44100 ? "#FFF91126" : "#000000"
            });

            ListProperty.Add(new Property()
            {
                Name = Resources.SampleSize,
                Value = ((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).BitsPerSample == 16
                        ? ((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).BitsPerSample + " bit"
                        : "----",
                Forceground = ((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).BitsPerSample != 16 ? "#FFF91126" : "#000000"
            });

            ListProperty.Add(new Property()
            {
                Name = Resources.BitRate,
                Value = ((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).BitRate + " kbps",
                Forceground = "#000000"
            });

            // 1 channel shows the mono label and 2 channels the stereo label. Any other count
            // shows "----" in red.
            ListProperty.Add(new Property()
            {
                Name = Resources.Channel,
                Value = ((((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).Channels >= 1) &&
                         (((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).Channels <= 2))
                        ? ((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).Channels == 1 ? "モノラル" : "ステレオ"
                        : "----",
                Forceground = (((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).Channels >= 1) &&
                              (((WaveFmtChunk)((WAVFile)audi).WaveFmtChunk).Channels <= 2) ? "#000000" : "#FFF91126"
            });
        }


        /// <summary>
        /// Unlike Play, stops only while playing, and it neither changes the button text nor raises
        /// OnPlayAudio.
        /// </summary>
        public void Stop()
        {
            if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Playing)
            {
                mediaPlayer.Stop();
                OnPropertyChanged("Icon");
            }
        }

        #endregion public method

        #region command
        private ICommand playCommand;
        public ICommand PlayCommand
        {
            get
            {
                if (playCommand == null)
                {
                    // Created on first access and reused afterwards; the command parameter is
                    // ignored.
                    playCommand = new DelegateCommand(param => Play());
                }
                return playCommand;
            }
        }

        #endregion command



        /// <summary>
        /// Divides by 1024 three times and rounds to 5 decimal places, so 1073741824 becomes 1 and
        /// 2147483648 becomes 2.
        /// </summary>
        private static double ConvertKbToGgb(double value)
        {
            for (int i = 0; i < 3; i++)
                value /= 1024;
            return Math.Round(value, 5);
        }
    }



    /// <summary>
    /// One row of the property list: a label, the text shown, and a foreground colour given as a
    /// hex string.
    /// </summary>
    public class Property
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Forceground { get; set; }

    }
}
