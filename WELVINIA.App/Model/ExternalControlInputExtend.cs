/*
 * Wraps an ExternalControlInput for binding: the user picks a source category through
 * SelectItemSource, then one audio source from that category, and the input's PlayBackAudioSource,
 * AudioSourceName and Duration are kept in step. The category lists come once from the timeline
 * service and are wrapped as AudioSourceExtend items, each flagged IsHasAudioSource when its Id
 * matches an entry in ListAudioSetting with Duration above zero. Setting AudioSourceExtend writes
 * the source through to the input and calls LoadAudioSetting, which fills name and duration
 * according to the source's runtime type. ExternalControlInput must be assigned before any of the
 * other properties is set or read, since each path dereferences it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVINIA.App.Services;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Domain.AudioSetting;

namespace WELVINIA.App.Model
{
    public class ExternalControlInputExtend : BindableBase
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor and used only to fill AudioSourceDictionary.
        /// </summary>
        ITimelineService service;

        #endregion



        #region Construction

        public ExternalControlInputExtend()
        {
            service = TimelineServiceFactory.DefaultTimelineService();
        }


        #endregion



        #region Properties

        /// <summary>
        /// The model being edited; the setters and getters below read and write it directly, so it
        /// must not be null when they run.
        /// </summary>
        public ExternalControlInput ExternalControlInput { get; set; }

        object selectItemSource;
        /// <summary>
        /// Expects a KeyValuePair&lt;Type, string&gt;; any other non-null value makes the cast
        /// below throw InvalidCastException.
        /// </summary>
        public object SelectItemSource
        {
            set
            {
                SetProperty(ref selectItemSource, value);

                if (selectItemSource != null)
                {
                    var selectSource = (KeyValuePair<Type, string>)SelectItemSource;

                    // A key whose type name contains System.String is the "no source" choice: the
                    // list is emptied, the selection is cleared, which also nulls
                    // PlayBackAudioSource, and the name and duration are blanked.
                    if (selectSource.Key.FullName.Contains("System.String"))
                    {
                        AudioSourceExtends = new List<AudioSourceExtend>();
                        AudioSourceExtend = null;

                        ExternalControlInput.AudioSourceName = "";
                        ExternalControlInput.Duration = "";
                        return;
                    }

                    // The dictionary indexer throws KeyNotFoundException if the selected Type is
                    // not among the service's categories.
                    var list = AudioSourceDictionary[((KeyValuePair<Type, string>)SelectItemSource).Key];

                    AudioSourceExtends = new List<AudioSourceExtend>();
                    foreach (AudioSource item in list)
                    {
                        AudioSourceExtends.Add(new AudioSourceExtend
                        {
                            AudioSource = item
                        });
                    }

                    // Same flagging as in the ListAudioSetting setter; entries whose source type
                    // matches none of the three branches keep their default IsHasAudioSource.
                    if (AudioSourceExtends.Count > 0 && ListAudioSetting != null)
                    {
                        foreach (var item in AudioSourceExtends)
                        {
                            if (item.AudioSource is MessageAudioSource)
                                item.IsHasAudioSource = ListAudioSetting.SDMessages
                                    .FirstOrDefault(p => p.IDInNo == item.AudioSource.Id).Duration > 0;

                            else if (item.AudioSource is ListAudioSource)
                                item.IsHasAudioSource = ListAudioSetting.PlayLists
                                    .FirstOrDefault(p => p.IDInNo == item.AudioSource.Id).Duration > 0;

                            else if (item.AudioSource is SimpleSDAudioSource)
                                item.IsHasAudioSource = ListAudioSetting.SDMessages
                                    .FirstOrDefault(p => p.IDInNo == item.AudioSource.Id).Duration > 0;
                        }
                    }
                    
                    if (AudioSourceExtends.Count > 0)
                    {
                        // The AudioSourceExtend getter never returns null, so this really tests
                        // whether the input already holds a playback source.
                        if (AudioSourceExtends != null && AudioSourceExtend.AudioSource != null)
                        {
                            // When the held source's Kind differs from the new list's, the first
                            // entry is selected; when it matches, the entry with the same Id is
                            // reselected, for example Id 3 stays selected if the new list contains
                            // Id 3, and null is assigned if it does not, which clears
                            // PlayBackAudioSource.
                            if (this.AudioSourceExtend.AudioSource.Kind != AudioSourceExtends[0].AudioSource.Kind)
                            {
                                // Đây chỉ là chỉ ra cho phần hiển thị, khác Kind không lấy được, nó lấy cái đầu tiên 
                                this.AudioSourceExtend = AudioSourceExtends[0];
                            }
                            else
                                if (this.AudioSourceExtend.AudioSource.Kind == AudioSourceExtends[0].AudioSource.Kind)
                            {
                                this.AudioSourceExtend = AudioSourceExtends.FirstOrDefault(p => p.AudioSource.Id == this.AudioSourceExtend.AudioSource.Id);
                            }
                        }
                        else
                            this.AudioSourceExtend = AudioSourceExtends[0];
                    }
                }
            }
            get { return selectItemSource; }
        }

        public Dictionary<Type, string> Sources { get; set; }

        List<AudioSourceExtend> audioSourceExtends;
        /// <summary>
        /// Replaced with a new list on each category change, so bindings are notified by reference
        /// change rather than by collection events.
        /// </summary>
        public List<AudioSourceExtend> AudioSourceExtends
        {
            set { SetProperty(ref audioSourceExtends, value); }
            get { return audioSourceExtends; }
        }


        AudioSourceExtend audioSourceExtend;
        public AudioSourceExtend AudioSourceExtend
        {
            set
            {
                // The input is updated before the field and before LoadAudioSetting, because
                // LoadAudioSetting reads PlayBackAudioSource for the lookup and the field for the
                // IsHasAudioSource flag.
                ExternalControlInput.PlayBackAudioSource = value != null ? value.AudioSource : null;

                SetProperty(ref audioSourceExtend, value);

                LoadAudioSetting(ListAudioSetting);
            }
            get
            {
                // Lazily wraps the input's current source so binding never sees null; after null
                // is assigned, the next read builds a wrapper whose AudioSource is whatever
                // PlayBackAudioSource now holds.
                if (audioSourceExtend == null)
                {
                    audioSourceExtend = new AudioSourceExtend
                    {
                        AudioSource = ExternalControlInput.PlayBackAudioSource
                    };
                }

                return audioSourceExtend;
            }
        }


        Dictionary<Type, List<AudioSource>> audioSourceDictionary;
        /// <summary>
        /// Filled on first access and then cached for the instance's lifetime, so later changes in
        /// the service's sources are not seen here.
        /// </summary>
        Dictionary<Type, List<AudioSource>> AudioSourceDictionary
        {
            get
            {
                if (audioSourceDictionary == null)
                {
                    audioSourceDictionary = service.GetAllAudioSources();
                }

                return audioSourceDictionary;
            }
        }

        WELVINIAAudioSetting listAudioSetting;
        public WELVINIAAudioSetting ListAudioSetting
        {
            set
            {
                // Storing the setting first lets LoadAudioSetting and the loop below look up
                // names, durations and flags in the new setting.
                SetProperty(ref listAudioSetting, value);

                LoadAudioSetting(listAudioSetting);
                // Re-flags every entry in the current list against the new setting, so flags
                // computed against an earlier setting are replaced.
                if (listAudioSetting != null && AudioSourceExtends != null && AudioSourceExtends.Count > 0 && ListAudioSetting != null)
                {
                    foreach (var item in AudioSourceExtends)
                    {
                        if (item.AudioSource is MessageAudioSource)
                            item.IsHasAudioSource = ListAudioSetting.SDMessages
                                .FirstOrDefault(p => p.IDInNo == item.AudioSource.Id).Duration > 0;

                        else if (item.AudioSource is ListAudioSource)
                            item.IsHasAudioSource = ListAudioSetting.PlayLists
                            .FirstOrDefault(p => p.IDInNo == item.AudioSource.Id).Duration > 0;

                        else if (item.AudioSource is SimpleSDAudioSource)
                            item.IsHasAudioSource = ListAudioSetting.SDMessages
                                .FirstOrDefault(p => p.IDInNo == item.AudioSource.Id).Duration > 0;
                    }
                }
            }
            get
            {
                return listAudioSetting;
            }
        }

        #endregion



        #region Methods

        /// <summary>
        /// Branches on the exact runtime type, not on "is", so a subclass of any of these source
        /// types falls through to the final branch that blanks the name and duration.
        /// </summary>
        private void LoadAudioSetting(WELVINIAAudioSetting listAudioSetting)
        {
            if (listAudioSetting != null)
            {
                if (this.ExternalControlInput.PlayBackAudioSource != null && this.ExternalControlInput.PlayBackAudioSource.GetType() == typeof(MessageAudioSource))
                {
                    // Message sources take their name from SDMessages and play lists take theirs
                    // from PlayLists, matched on IDInNo equal to the source Id.
                    ExternalControlInput.AudioSourceName = listAudioSetting.SDMessages
                        .FirstOrDefault(p => p.IDInNo == this.ExternalControlInput.PlayBackAudioSource.Id).Name;

                    ExternalControlInput.Duration = DurationToString
                        .Convert((int)listAudioSetting.SDMessages
                        .FirstOrDefault(p => p.IDInNo == this.ExternalControlInput.PlayBackAudioSource.Id).Duration);

                    if (audioSourceExtend != null && audioSourceExtend.AudioSource != null)
                        audioSourceExtend.IsHasAudioSource = listAudioSetting.SDMessages
                            .FirstOrDefault(p => p.IDInNo == audioSourceExtend.AudioSource.Id).Duration > 0;
                }
                else if (this.ExternalControlInput.PlayBackAudioSource != null && this.ExternalControlInput.PlayBackAudioSource.GetType() == typeof(ListAudioSource))
                {
                    ExternalControlInput.AudioSourceName = listAudioSetting.PlayLists
                        .FirstOrDefault(p => p.IDInNo == this.ExternalControlInput.PlayBackAudioSource.Id).Name;

                    ExternalControlInput.Duration = DurationToString
                        .Convert((int)listAudioSetting.PlayLists
                        .FirstOrDefault(p => p.IDInNo == this.ExternalControlInput.PlayBackAudioSource.Id).Duration);

                    if (audioSourceExtend != null && audioSourceExtend.AudioSource != null)
                        audioSourceExtend.IsHasAudioSource = listAudioSetting.PlayLists
                            .FirstOrDefault(p => p.IDInNo == audioSourceExtend.AudioSource.Id).Duration > 0;
                }
                else if (this.AudioSourceExtend != null && this.ExternalControlInput.PlayBackAudioSource != null && this.ExternalControlInput.PlayBackAudioSource.GetType() == typeof(OriginAudioSource))
                {
                    // Origin sources carry their own Name and Duration, so they need no lookup;
                    // the same branch is repeated below for the case with no setting.
                    ExternalControlInput.AudioSourceName = this.AudioSourceExtend.AudioSource.Name;
                    ExternalControlInput.Duration = DurationToString.Convert((int)this.AudioSourceExtend.AudioSource.Duration);
                }
                else if (this.ExternalControlInput.PlayBackAudioSource != null && this.ExternalControlInput.PlayBackAudioSource.GetType() == typeof(SimpleSDAudioSource))
                {
                    // Unlike the message and play list branches, this one yields empty strings
                    // when no SD message has the source's Id.
                    ExternalControlInput.AudioSourceName = listAudioSetting.SDMessages
                                .FirstOrDefault(p => p.IDInNo == this.ExternalControlInput.PlayBackAudioSource.Id) == null ? "" :
                                listAudioSetting.SDMessages
                                .FirstOrDefault(p => p.IDInNo == this.ExternalControlInput.PlayBackAudioSource.Id).Name;

                    ExternalControlInput.Duration = listAudioSetting.SDMessages
                                .FirstOrDefault(p => p.IDInNo == this.ExternalControlInput.PlayBackAudioSource.Id) == null ? "" :
                        DurationToString.Convert((int)listAudioSetting.SDMessages
                        .FirstOrDefault(p => p.IDInNo == this.ExternalControlInput.PlayBackAudioSource.Id).Duration);

                    // An empty SDMessages gives false; otherwise the null-conditional yields a
                    // null Duration when no Id matches, and null > 0 evaluates to false.
                    if (audioSourceExtend != null && audioSourceExtend.AudioSource != null)
                        audioSourceExtend.IsHasAudioSource = listAudioSetting.SDMessages.Count == 0 ? false : listAudioSetting.SDMessages
                            .FirstOrDefault(p => p.IDInNo == audioSourceExtend.AudioSource.Id)?.Duration > 0;
                }
                else
                {
                    ExternalControlInput.AudioSourceName = "";
                    ExternalControlInput.Duration = "";
                }
            }
            else
            {
                // Without a setting only origin sources can be described; every other source is
                // shown with a blank name and duration.
                if (this.AudioSourceExtend != null && this.ExternalControlInput.PlayBackAudioSource != null && this.ExternalControlInput.PlayBackAudioSource.GetType() == typeof(OriginAudioSource))
                {
                    ExternalControlInput.AudioSourceName = this.AudioSourceExtend.AudioSource.Name;
                    ExternalControlInput.Duration = DurationToString.Convert((int)this.AudioSourceExtend.AudioSource.Duration);
                }
                else
                {
                    ExternalControlInput.AudioSourceName = "";
                    ExternalControlInput.Duration = "";
                }
            }
            // Raised even when the selection reference is unchanged, as when called from the
            // ListAudioSetting setter, so bindings re-read the updated IsHasAudioSource.
            OnPropertyChanged("AudioSourceExtend");
        }


        #endregion

    }
}
