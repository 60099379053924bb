/*
 * Supplies generated in-memory schedule data for the timeline screens: a fixed catalogue of audio
 * sources, a table of volume labels, and programs filled with randomly timed blocks. GetProgram
 * builds a program through GenerateProgram the first time an id is asked for. It keeps that
 * program in a static dictionary, so every instance of the service returns the same object for
 * that id. GenerateProgram fills each timeline row by calling GenerateTimelineBlockModels with the
 * block model type for that kind of row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using WELVINIA.App.ViewModel.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using System.Collections.ObjectModel;
using WELVINIA.Framework.Domain;

namespace WELVINIA.App.Services
{
    public class TimelineService : ITimelineService
    {
        /// <summary>
        /// Static cache of programs keyed by the id given to GetProgram. It is shared by every
        /// instance of the service and gains one entry per distinct id requested.
        /// </summary>
        private static Dictionary<int, WELVINIAProgram> Db2 = new Dictionary<int, WELVINIAProgram>();
        /// <summary>
        /// Built on the first GetAllAudioSources call and then returned as the same object on every
        /// later call, so changes a caller makes to its lists are seen by later callers.
        /// </summary>
        private static Dictionary<Type, List<AudioSource>> audioSourceDictionary;

        public Dictionary<Type, List<AudioSource>> GetAllAudioSources()
        {
            if (audioSourceDictionary == null)
            {
                audioSourceDictionary = new Dictionary<Type, List<AudioSource>>();
                audioSourceDictionary.Add(typeof(OriginAudioSource), new List<AudioSource>());
                audioSourceDictionary.Add(typeof(MessageAudioSource), new List<AudioSource>());
                audioSourceDictionary.Add(typeof(ListAudioSource), new List<AudioSource>());
                audioSourceDictionary.Add(typeof(SimpleSDAudioSource), new List<AudioSource>());

                // Ids start at 1 within each kind: 1..8 for origin, 1..255 for message, 1..50 for
                // list and 1..2 for SimpleSD sources.
                for (int i = 0; i < 8; i++)
                {
                    audioSourceDictionary[typeof(OriginAudioSource)].Add(new OriginAudioSource { Id = i + 1 });
                }

                for (int i = 0; i < 255; i++)
                {
                    audioSourceDictionary[typeof(MessageAudioSource)].Add(new MessageAudioSource { Id = i + 1 });
                }

                for (int i = 0; i < 50; i++)
                {
                    audioSourceDictionary[typeof(ListAudioSource)].Add(new ListAudioSource { Id = i + 1 });
                }

                for (int i = 0; i < 2; i++)
                {
                    audioSourceDictionary[typeof(SimpleSDAudioSource)].Add(new SimpleSDAudioSource { Id = i + 1 });
                }
            }

            return audioSourceDictionary;
        }

        /// <summary>
        /// Builds a new dictionary on every call, mapping keys 1 to 4 onto labels running from -5dB
        /// down to -30dB.
        /// </summary>
        public Dictionary<int, string> Volumes()
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>
            {
                {1, "-5dB"},
                {2, "-10dB"},
                {3, "-20dB"},
                {4, "-30dB"},
            };
            return dictionary;
        }

        /// <summary>
        /// Creates a default block from the row only to learn its runtime type. It then generates
        /// blocks of that type with the default idProgam of 1, which gives a cycle of 5.
        /// </summary>
        private ObservableCollection<WELVINIA.Framework.Domain.ProgramSetting.Program.TimeBlockModel> GenerateTimelineModels(WELVINIA.App.ViewModel.ProgramSetting.Program.TimelineRowViewModel row)
        {
            object blockModel = row.CreateDefaultBlockModel(true);
            Type modelType = blockModel.GetType();
            return GenerateTimelineBlockModels(modelType);
        }

        /// <summary>
        /// Generates 5 to 9 blocks of modelType laid one after another from a random start time.
        /// idProgam times 5 is added to every gap and offset, so a higher index gives a more
        /// spread-out timeline. modelType must derive from TimeBlockModel and have a public
        /// parameterless constructor, or Activator.CreateInstance or the cast fails.
        /// </summary>
        private ObservableCollection<TimeBlockModel> GenerateTimelineBlockModels(Type modelType, int idProgam = 1)
        {
            int cycle = idProgam * 5;
            ObservableCollection<TimeBlockModel> temp = new ObservableCollection<TimeBlockModel>();
            Random random = new Random();

            // Random.Next excludes its upper bound, so the start falls at hour 1 or 2, minute 0 to
            // 29 and second 0 to 58.
            HourInDay startTime = new HourInDay
            {
                Hours = random.Next(1, 3),
                Minutes = random.Next(00, 30),
                Seconds = random.Next(00, 59)
            };

            HourInDay previousEnd = startTime;
            // 5 to 9 blocks, since the upper bound 10 is excluded.
            int numberOfRecord = random.Next(5, 10);

            // Sample sources, all with Id 0, shared by every block that is given one.
            List<AudioSource> audioSources = new List<AudioSource>()
                                                 {
                                                     new ListAudioSource
                                                         {
                                                             Id = 0,
                                                             Name = "LIST01"
                                                         },
                                                     new MessageAudioSource
                                                         {
                                                             Id = 0,
                                                             Name = "MSG001"
                                                         },
                                                     new OriginAudioSource()
                                                         {
                                                             Id = 0,
                                                             Name = "ORG01"
                                                         }
                                                 };

            for (int i = 0; i < numberOfRecord; i++)
            {
                // Advances previousEnd by a gap of 5+cycle to 19+cycle minutes. With idProgam 2
                // (cycle 10), the gap is 15 to 29 minutes.
                int number = random.Next(5 + cycle, 20 + cycle);
                previousEnd = previousEnd.AddMinutes(number);

                TimeBlockModel model = (TimeBlockModel)Activator.CreateInstance(modelType);

                // Only audio-source blocks and volume blocks get extra data; other types keep
                // their defaults. Index 0 or 1 picks LIST01 or MSG001, and Volume is set to 1..44.
                // The cast needs both audio-source types to derive from
                // TimeBlockModelWithAudioSource, or it throws InvalidCastException.
                if (model is TimeBlockModelPlayAudioSource || model is TimeBlockModelControlOtherWELVINIA)
                {
                    ((TimeBlockModelWithAudioSource)model).AudioSource = audioSources[random.Next(0, 2)];
                }
                else if (model is TimelineBlockModelVolumeControl)
                {
                    ((TimelineBlockModelVolumeControl)model).Volume = random.Next(1, 45);
                }

                // Start and End are both offset from the same advanced previousEnd: Start by
                // 30+cycle to 49+cycle minutes and End by 60+cycle to 89+cycle. Cycle cancels out,
                // so End lies 11 to 59 minutes after Start; with cycle 10, offsets of 45 and 80
                // give a 35-minute block.
                number = random.Next(30 + cycle, 50 + cycle);
                model.Start = previousEnd.AddMinutes(number);

                number = random.Next(60 + cycle, 90 + cycle);
                model.End = previousEnd.AddMinutes(number);
                // Ids are the 0-based position of the block in the returned collection.
                model.Id = i;
                // The next block's gap is measured from this block's End, so the blocks follow one
                // another without overlapping.
                previousEnd = model.End.Clone();

                temp.Add(model);
            }
            return temp;
        }

        /// <summary>
        /// Lấy dữ liệu của 1 Program 
        /// 
        /// Nếu đã được lấy rồi, thì lấy dữ liệu từ dữ liêu trên bộ nhớ RAM lên.
        /// </summary>
        /// <param name="id">ID của cái program mà muốn lấy dữ liệu</param>
        public WELVINIAProgram GetProgram(int id)
        {
            // The generated data does not depend on id. The id only picks the cache slot, so
            // repeated calls with one id return the same program object.
            if (!Db2.ContainsKey(id))
            {
                Db2.Add(id, GenerateProgram());
            }
            return Db2[id];
        }

        /// <summary>
        /// Hàm này dùng để generate ra 1 cái Program dùng để add vào database giả (để test)
        /// 
        /// Hàm này được gọi ngay trong hàm GetProgram
        /// </summary>
        private WELVINIAProgram GenerateProgram()
        {
            // Builds 21 timeline rows in a fixed order: 1 play-audio-source row, 10
            // control-external-output rows, 1 volume-control row and 9 control-other rows.
            WELVINIAProgram record = new WELVINIAProgram();
            record.Settings = new List<ScheduleTimeline>();

            #region add playaudiosource
            List<ScheduleTimeline> childrens = new List<ScheduleTimeline>();
            // The loop index is passed as idProgam, so the first row of each kind uses cycle 0,
            // and the tenth external-output row uses cycle 45.
            for (int i = 0; i < 1; i++)
            {
                childrens.Add(new PlayAudioSourceScheduleTimeline
                          {
                              Timelines =
                                  GenerateTimelineBlockModels(typeof(TimeBlockModelPlayAudioSource), i)
                          });
            }
            #endregion

            #region add controlExternalOuput
            for (int i = 0; i < 10; i++)
            {
                childrens.Add(new ControlExternalOutputScheduleTimeline
                          {
                              Timelines =
                                  GenerateTimelineBlockModels(typeof(TimelineBlockModelControlExternalOutput), i)
                          });
            }
            #endregion

            #region add volumecontrol
            for (int i = 0; i < 1; i++)
            {
                childrens.Add(new VolumeControlScheduleTimeline
                          {
                              Timelines =
                                  GenerateTimelineBlockModels(typeof(TimelineBlockModelVolumeControl), i)
                          });
            }
            #endregion

            #region add controlother welvinia
            for (int i = 0; i < 9; i++)
            {
                childrens.Add(new ControlOtherWELVINIAScheduleTimeline
                          {
                              Timelines =
                                  GenerateTimelineBlockModels(typeof(TimeBlockModelControlOtherWELVINIA), i)
                          });
            }

            #endregion

            // Copies the rows into Settings in the order they were built.
            foreach (ScheduleTimeline children in childrens)
            {
                record.Settings.Add(children);
            }

            return record;
        }
    }
}
