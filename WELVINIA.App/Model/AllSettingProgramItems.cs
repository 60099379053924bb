/*
 * Wraps one program step (a TimeBlockModel and its row name) for display. It turns the block's
 * concrete subtype into volume, audio source, source name and duration values.
 * AllSettingProgramItems counts the steps held in a list of these wrappers.
 */
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using System.Collections.Generic;

namespace WELVINIA.App.Model
{
    public class SettingProgramInfo
    {
        public TimeBlockModel SettingInfo { get; set; }
        public string RowName { get; set; }
        /// <summary>
        /// Returns an empty string, not null, when there is no block or the block is of any other
        /// type.
        /// </summary>
        public string Volume
        {
            get
            {
                if (SettingInfo == null || !(SettingInfo is TimelineBlockModelVolumeControl)) return "";
                return ((TimelineBlockModelVolumeControl)SettingInfo).Volume.ToString();
            }
        }

        /// <summary>
        /// Only the two block subtypes tested here yield a source. Every other type, and a null
        /// block, gives null.
        /// </summary>
        public AudioSource AudioSource
        {
            get
            {
                if (SettingInfo != null && SettingInfo is TimeBlockModelControlOtherWELVINIA) return ((TimeBlockModelControlOtherWELVINIA)SettingInfo).AudioSource;
                else if (SettingInfo != null && SettingInfo is TimeBlockModelPlayAudioSource) return ((TimeBlockModelPlayAudioSource)SettingInfo).AudioSource;

                return null;
            }
        }

        /// <summary>
        /// This checks TimeBlockModelWithAudioSource rather than the two subtypes that AudioSource
        /// tests. A null SettingInfo fails the is-check and yields null, as does a block whose
        /// AudioSource is null.
        /// </summary>
        public string SourceName
        {
            get
            {
                if (SettingInfo is TimeBlockModelWithAudioSource)
                {
                    var mod = (TimeBlockModelWithAudioSource)SettingInfo;

                    if (mod.AudioSource == null) return null;
                    else return mod.AudioSource.Name;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Makes the same checks as SourceName but falls back to 0 instead of null.
        /// </summary>
        public double Duration
        {
            get
            {
                if (SettingInfo is TimeBlockModelWithAudioSource)
                {
                    var mod = (TimeBlockModelWithAudioSource)SettingInfo;
                    if (mod.AudioSource == null) return 0;
                    else return mod.AudioSource.Duration;
                }
                else
                    return 0;
            }
        }
    }

    public class AllSettingProgramItems
    {
        public List<SettingProgramInfo> Info { get; set; }
        /// <summary>
        /// Reads Info.Count, so Info must be assigned before this is read. For example, three
        /// entries put 3 into the text.
        /// </summary>
        public string Summary
        {
            get
            {
                return string.Format("総ステップ数:{0}(最大999ステップ)", Info.Count);
            }
        }
    }
}
