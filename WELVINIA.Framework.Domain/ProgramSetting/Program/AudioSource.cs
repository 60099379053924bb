/*
 * Describes the four kinds of audio source a program step can play, each serialized as two bytes:
 * a kind byte and an ID byte. Each subclass fixes its kind in its constructor, formats its own
 * display ID and rejects packed data of another kind or length in UnPack. AudioSourceFactory maps
 * a kind byte to a fresh instance, so a caller can create an instance and then unpack into it. The
 * origin kind resolves its name and play time from a built-in table of eight sounds keyed by that
 * display ID.
 */
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Resources.Properties;
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// Root model holding an integer Id; IDStr is empty unless a subclass formats one.
    /// </summary>
    [Serializable]
    public class BaseModel : BindableBase
    {
        public virtual int Id { get; set; }

        public virtual string IDStr
        {
            get { return ""; }
        }
    }

    [Serializable]
    public abstract class AudioSource : BaseModel, IBinaryPackable
    {
        public virtual string Name { get; set; }

        /// <summary>
        /// Set only by subclass constructors: 0x01 message, 0x02 list, 0x03 origin, 0x04 simple SD.
        /// These are the same values AudioSourceFactory switches on.
        /// </summary>
        public byte Kind { get; protected set; }

        public virtual string KindStr
        {
            get { return ""; }
        }

        public byte[] Pack()
        {
            // Example: a ListAudioSource with Id 7 packs to { 0x02, 0x07 }. Convert.ToByte throws
            // OverflowException for an Id outside 0 to 255.
            var byteOfPack = new byte[2];
            byteOfPack[0] = this.Kind;
            byteOfPack[1] = Convert.ToByte(this.Id);
            return byteOfPack;
        }

        public virtual void UnPack(byte[] byteOfPack, int dataSize)
        {
            try
            {
                // The base version reads only the ID byte and checks neither kind nor length; each
                // subclass override adds both checks.
                this.Id = Convert.ToInt32(byteOfPack[1]);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public virtual double Duration { get; set; }
    }

    [Serializable]
    public class OriginAudioSource : AudioSource
    {
        public override int Id
        {
            get
            {
                return base.Id;
            }
            // Name and Duration are looked up from the Id, so a new Id also announces those and
            // IDStr as changed.
            set
            {
                base.Id = value;
                OnPropertyChanged("IDStr");
                OnPropertyChanged("Name");
                OnPropertyChanged("Duration");
            }
        }

        public override string IDStr
        {
            // No padding: Id 3 gives "ORG3", the form of the No keys in DataOrgMessage.
            get { return string.Format("ORG{0:d}", Id); }
        }

        public OriginAudioSource()
        {
            this.Kind = 0x03;
        }

        /// <summary>
        /// Each read of Data builds a new table, so every Name or Duration call allocates all eight
        /// entries.
        /// </summary>
        DataOrgMessage data = new DataOrgMessage();

        public override string KindStr
        {
            get { return WELVINIA.Framework.Resources.Properties.Resources.OriginalSource; }
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Accepts exactly two bytes with kind 0x03. Another kind throws NotSupportedException
            // and another length throws ArgumentOutOfRangeException.
            if (byteOfPack.Length == 2)
            {
                if (byteOfPack[0] == 0x03)
                {
                    try
                    {
                        this.Id = Convert.ToInt32(byteOfPack[1]);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        public override string Name
        {
            get
            {
                // IDStr is never empty here, since it is always formatted from Id. An Id with no
                // table entry, such as 9, yields an empty name.
                if (!string.IsNullOrEmpty(IDStr))
                {
                    var item = data.Data.FirstOrDefault(p => p.No == IDStr);
                    return item != null ? item.Name : "";
                }
                else
                {
                    return "";
                }
            }
        }

        public override double Duration
        {
            get
            {
                if (!string.IsNullOrEmpty(IDStr))
                {
                    // Returns the entry's play time in milliseconds, for example Id 1 gives 27000
                    // and Id 8 gives 53800; an unknown Id gives 0.
                    var item = data.Data.FirstOrDefault(p => p.No == IDStr);
                    if (item != null)
                    {
                        return item.Playtime;
                    }
                }
                return 0;
            }
        }
    }

    [Serializable]
    public class MessageAudioSource : AudioSource
    {
        public override string IDStr
        {
            get
            {
                // Three-digit padding: Id 7 gives "MSG007".
                return string.Format("MSG{0:d3}", Id);
            }
        }

        public override string KindStr
        {
            get
            {
                return WELVINIA.Framework.Resources.Properties.Resources.SD_Message;
            }
        }

        public MessageAudioSource()
        {
            this.Kind = 0x01;
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 2)
            {
                // Same length and kind checks as the origin kind, here expecting 0x01.
                if (byteOfPack[0] == 0x01)
                {
                    try
                    {
                        this.Id = Convert.ToInt32(byteOfPack[1]);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }
    }

    [Serializable]
    public class ListAudioSource : AudioSource
    {
        public override string IDStr
        {
            get
            {
                // Same two-digit "LIST" format as WELVINIAPlayList.ID, so Id 5 gives "LIST05" in
                // both.
                return string.Format("LIST{0:d2}", Id);
            }
        }

        public override string KindStr
        {
            get
            {
                return WELVINIA.Framework.Resources.Properties.Resources.ListSource;
            }
        }

        public ListAudioSource()
        {
            this.Kind = 0x02;
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 2)
            {
                // Expects kind 0x02.
                if (byteOfPack[0] == 0x02)
                {
                    try
                    {
                        this.Id = Convert.ToInt32(byteOfPack[1]);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }
    }

    [Serializable]
    public class SimpleSDAudioSource : AudioSource
    {
        public override string IDStr
        {
            get
            {
                // No padding: Id 12 gives "SD12".
                return string.Format("SD{0:d}", Id);
            }
        }

        public override string KindStr
        {
            get
            {
                return WELVINIA.Framework.Resources.Properties.Resources.SimpleSD;
            }
        }

        public SimpleSDAudioSource()
        {
            this.Kind = 0x04;
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 2)
            {
                // Expects kind 0x04.
                if (byteOfPack[0] == 0x04)
                {
                    try
                    {
                        this.Id = Convert.ToInt32(byteOfPack[1]);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }
    }

    public class AudioSourceFactory
    {
        public static AudioSource CreateAudioSource(byte kind)
        {
            // 0x00 and any unlisted kind return null, so callers must check the result before
            // calling UnPack.
            switch (kind)
            {
                case 0x03:
                    return new OriginAudioSource();
                case 0x01:
                    return new MessageAudioSource();
                case 0x02:
                    return new ListAudioSource();
                case 0x04:
                    return new SimpleSDAudioSource();
                case 0x00:
                default:
                    return null;
            }
        }
    }

    [Serializable]
    public class DataOrgMessage
    {
        public ObservableCollection<DataObj> Data
        {
            get
            {
                // The table holds eight fixed entries, ORG1 to ORG8, with Playtime in milliseconds
                // from TimeSpan.TotalMilliseconds.
                return new ObservableCollection<DataObj>()
                {
                    new DataObj()
                    {
                        // The TimeSpan arguments are days, hours, minutes, seconds and
                        // milliseconds. So 2*10+7 gives 27 seconds (27000), 0,0,1,2,0 gives 62000
                        // and 0,0,0,53,800 gives 53800.
                        No = string.Format("ORG{0:d}", 1),
                        Name = "ウエストミンスターの鐘",
                        Playtime = (new TimeSpan(0, 0, 0, 2*10+7, 0)).TotalMilliseconds
                    },
                    new DataObj()
                    {
                        No = string.Format("ORG{0:d}", 2),
                        Name = "コールサイン上り４音",
                        Playtime = (new TimeSpan(0, 0, 0, 5, 0)).TotalMilliseconds
                    },
                    new DataObj()
                    {
                        No = string.Format("ORG{0:d}", 3),
                        Name = "コールサイン下り４音",
                        Playtime = (new TimeSpan(0, 0, 0, 5, 0)).TotalMilliseconds
                    },
                    new DataObj()
                    {
                        No = string.Format("ORG{0:d}", 4),
                        Name = "ブザー音",
                        Playtime = (new TimeSpan(0, 0, 0, 10, 0)).TotalMilliseconds
                    },
                    new DataObj()
                    {
                        No = string.Format("ORG{0:d}", 5),
                        Name = "サイン音１",
                        Playtime = (new TimeSpan(0, 0, 0, 7, 0)).TotalMilliseconds
                    },
                    new DataObj()
                    {
                        No = string.Format("ORG{0:d}", 6),
                        Name = "サイン音２",
                        Playtime = (new TimeSpan(0, 0, 0, 7, 0)).TotalMilliseconds
                    },
                    new DataObj()
                    {
                        No = string.Format("ORG{0:d}", 7),
                        Name = "環境音楽",
                        Playtime = (new TimeSpan(0, 0, 1, 2, 0)).TotalMilliseconds
                    },
                    new DataObj()
                    {
                        No = string.Format("ORG{0:d}", 8),
                        Name = "蛍の光",
                        Playtime = (new TimeSpan(0, 0, 0, 53, 800)).TotalMilliseconds
                    },
                };
            }
        }
    }

    /// <summary>
    /// One row of the origin table: No is matched against OriginAudioSource.IDStr, and Playtime is
    /// in milliseconds.
    /// </summary>
    [Serializable]
    public class DataObj
    {
        public string No { get; set; }
        public string Name { get; set; }
        public double Playtime { get; set; }
    }
}
