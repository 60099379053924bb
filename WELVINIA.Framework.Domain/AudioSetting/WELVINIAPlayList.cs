/*
 * Models a numbered playlist of SD message slots and converts it to and from a fixed binary
 * layout. The layout is a 20-byte header holding frequency, interval, a 16-byte name, shuffle and
 * item count, followed by 4 bytes for each slot whose message IDInNo is above 0. UnPack restores
 * only message IDs and silent times. RecreateSDMessageList then swaps in the full message objects
 * from a supplied collection and pads the list with empty slots. Frequency changes drive the
 * interval choices offered to bindings, and Duration totals the playable slots.
 */
using WELVINIA.Infrastructure.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Converter = WELVINIA.Infrastructure.Converter;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    [Serializable]
    public class WELVINIAPlayList : WELVINIAAudioSource, IBinaryPackable
    {
        private int frequency;
        private ObservableCollection<int> frequencys;
        private ObservableCollection<int> intervals;
        private bool shuffle;
        private List<DMRSDMessageInPlayList> items;

        public WELVINIAPlayList()
        {
            Items = new List<DMRSDMessageInPlayList>();
        }

        public WELVINIAPlayList(int index)
        {
            IDInNo = index;
            Items = new List<DMRSDMessageInPlayList>();
        }

        public override int Frequency
        {
            get { return frequency; }
            set
            {
                SetProperty(ref frequency, value);
                // A frequency of 0 or 1 offers int.MaxValue as the only interval and selects it.
                // Larger values set Intervals to null, so the getter rebuilds the 0 to 60 list on
                // the next read, and reset Interval to 0. UnPack sets Interval after Frequency for
                // this reason, or the packed interval would be overwritten.
                if (value <= 1)
                {
                    var interval = new ObservableCollection<int>();
                    interval.Add(int.MaxValue);
                    Intervals = interval;
                    Interval = int.MaxValue;
                }
                else
                {
                    Intervals = null;
                    Interval = 0;
                }
            }
        }

        public override ObservableCollection<int> Frequencys
        {
            get
            {
                if (frequencys == null)
                {
                    frequencys = new ObservableCollection<int>();
                    // Offers 1 to 99 and then 0, 100 entries built once and cached.
                    for (int i = 1; i < 100; i++)
                    {
                        frequencys.Add(i);
                    }
                    frequencys.Add(0);
                    return frequencys;
                }
                else return frequencys;
            }
        }

        public override ObservableCollection<int> Intervals
        {
            get
            {
                // Rebuilt whenever the field is null, including after the Frequency setter assigns
                // null.
                if (intervals == null)
                {
                    intervals = new ObservableCollection<int>();
                    for (int i = 0; i <= 60; i++)
                    {
                        intervals.Add(i);
                    }
                    return intervals;
                }
                else return intervals;
            }
            set { SetProperty(ref intervals, value); }
        }

        public override string ID
        {
            get
            {
                // Two-digit zero padding: IDInNo 3 gives "LIST03" and 12 gives "LIST12".
                return string.Format("LIST{0:d2}", IDInNo);
            }
        }

        public int NumberItemHasData
        {
            get
            {
                // Uses the same filter as Pack's item loop, so the count byte matches the number
                // of 4-byte records written.
                int count = 0;
                for (int i = 0; i < Items.Count; i++)
                {
                    if (Items[i].SDMessage != null && Items[i].SDMessage.IDInNo > 0)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public bool Shuffle
        {
            get { return shuffle; }
            set
            {
                SetProperty(ref shuffle, value);
                OnPropertyChanged("Shuffle");
            }
        }

        public List<String> ShuffleStrings
        {
            // Index 0 is OFF and 1 is ON, matching the byte Pack writes for false and true.
            get { return new List<String>() { "OFF", "ON" }; }
        }

        public List<DMRSDMessageInPlayList> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }

        private double duration;
        public override double Duration
        {
            set
            {
                SetProperty(ref duration, value);
                OnPropertyChanged("Duration");
            }
            get
            {
                if (Items != null)
                {
                    var itemHasData = Items.Where(p => p.SDMessage != null && p.SDMessage.TargetSource != null && !string.IsNullOrEmpty(p.SDMessage.TargetSource.Path)).Count();
                    var itemHasEvent = Items.Where(p => p.SDMessage != null && p.SDMessage.TargetSource != null).Count();
                    // Only slots whose message has a TargetSource with a non-empty Path are
                    // summed. Each adds its message Duration, plus SilentTime times 100 when
                    // SilentTime is above 0. Example: durations 5000 and 3000 with silent times 10
                    // and -1 give 5000 + 1000 + 3000 = 9000. When slots have a TargetSource but
                    // none has a path, -1 is returned; with no such slot, 0.
                    if (itemHasData > 0)
                    {
                        return Items.Where(p => p.SDMessage != null && p.SDMessage.TargetSource != null && !string.IsNullOrEmpty(p.SDMessage.TargetSource.Path)).ToList().Sum(m => m.SDMessage.Duration + (m.SilentTime > 0 ? m.SilentTime * 100 : 0));
                    }
                    else if (itemHasEvent > 0 && itemHasData == 0)
                    {
                        return -1;
                    }
                    return 0;
                }
                return 0;
            }
        }

        public byte[] Pack()
        {
            // Frequency int.MaxValue is written as 0, Frequency 0 as 1, and other values as
            // themselves; Convert.ToByte throws OverflowException above 255. Interval int.MaxValue
            // or -1 is written as 0. Example: two data slots give 20 + 2 × 4 = 28 bytes.
            List<byte> listByteOfPack = new List<byte>();
            try
            {
                List<byte> listByteOfItem = new List<byte>();
                byte _freqByte = 0; //0: The playlist is played endlessly in a loop, 1: The playlist is played only once from beginning to end
                byte _intervalByte = 0;
                byte _shuffleByte = 0; //0: Play in order (Normal), 1: Play in random order (Shuffle)
                byte _numberOfItemByte = 0;
                // Receives the converted name at offset 0; any of the 16 bytes it does not fill
                // stay 0.
                byte[] _nameByteArray = new byte[16];
                byte[] _nameByte;
                byte _itemStartByte = 0;
                byte _indexByte = 0;

                //=> 1. Frequency -> byte 1
                _freqByte = Frequency == int.MaxValue ? Convert.ToByte(0) : (Frequency == 0 ? Convert.ToByte(1) : Convert.ToByte(Frequency));
                //=> 2. Interval -> byte 2
                if (Interval == int.MaxValue || Interval == -1)
                {
                    _intervalByte = Convert.ToByte(0);
                }
                else
                {
                    _intervalByte = Convert.ToByte(Interval);
                }

                //=> 3. Name  (Between byte 3 to byte 18) need add 16 space
                _nameByte = Converter.ByteConverter.ConvertStringToByteArray(Name, 16);
                Buffer.BlockCopy(_nameByte, 0, _nameByteArray, 0, _nameByte.Length);

                //=> 4. Shuffle -> byte 19
                _shuffleByte = Convert.ToByte(Shuffle);

                //=> 5. Number Of Item -> byte 20
                _numberOfItemByte = Convert.ToByte(this.NumberItemHasData);

                listByteOfItem.Clear();
                foreach (var s in this.Items)
                {
                    // Slots with no message or IDInNo 0 are skipped. Each kept slot adds marker 1,
                    // the message ID byte and the silent time as 2 bytes. Convert.ToInt16 throws
                    // OverflowException for silent times outside the Int16 range.
                    if (s.SDMessage != null && s.SDMessage.IDInNo > 0)
                    {
                        //  - 6.1 Fill general service = 1
                        _itemStartByte = 1;
                        //  - 6.2 Fill ID of SD message
                        _indexByte = Convert.ToByte(s.SDMessage.IDInNo);
                        //  - 6.3 Fill Silent time
                        var temp = Converter.ByteConverter.ConvertInt16ToByteArray(Convert.ToInt16(s.SilentTime));
                        listByteOfItem.Add(_itemStartByte);
                        listByteOfItem.Add(_indexByte);
                        listByteOfItem.AddRange(temp);
                    }
                }

                listByteOfPack.Add(_freqByte); //1
                listByteOfPack.Add(_intervalByte); //1
                listByteOfPack.AddRange(_nameByteArray); //16
                listByteOfPack.Add(_shuffleByte); //1
                listByteOfPack.Add(_numberOfItemByte); //1
                listByteOfPack.AddRange(listByteOfItem.ToArray()); //(1 + 1 + 2) x NumberOfItem
            }
            catch
            {
                throw;
            }
            return listByteOfPack.ToArray(); // (1 + 1 + 16 + 1 + 1) + (1 + 1 + 2) x NumberOfItem
        }

        public void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Needs at least the 20 header bytes, otherwise ArgumentOutOfRangeException is thrown.
            // Reading past the end of the buffer makes ReadByte throw EndOfStreamException.
            if (byteOfPack.Length >= (1 + 1 + 16 + 1 + 1))
            {
                int numberOfItem = 0;
                using (var memoryStream = new MemoryStream())
                {
                    memoryStream.Write(byteOfPack, 0, byteOfPack.Length);
                    memoryStream.Position = 0;

                    BinaryReader Br = new System.IO.BinaryReader(memoryStream);
                    //=> 1. Frequency -> 1 byte
                    var freqByte = Br.ReadByte();
                    // Byte 0 maps back to int.MaxValue, the reverse of Pack; other values pass
                    // through.
                    if (freqByte == 0)
                    {
                        Frequency = int.MaxValue;
                    }
                    else
                    {
                        Frequency = Convert.ToInt32(freqByte);
                    }
                    //=> 2. Interval -> 1 byte
                    var intervalByte = Convert.ToInt32(Br.ReadByte());
                    //=> 3. Name of Playlist -> 16 byte
                    Name = Converter.ByteConverter.ConvertByteArrayToString(Br.ReadBytes(16));
                    //=> 4. Shuffle -> 1 byte
                    Shuffle = Convert.ToBoolean(Br.ReadByte());
                    //=> 5. Number of Item -> 1 byte
                    numberOfItem = Convert.ToInt32(Br.ReadByte());
                    //=> 6. Delete all
                    if (this.Items.Count > 0)
                    {
                        this.Items.Clear();
                    }

                    // An empty list forces Frequency 0. Interval is set afterwards because the
                    // Frequency setter overwrites it.
                    Frequency = numberOfItem == 0 ? 0 : Frequency;
                    Interval = intervalByte;

                    //=> Get item 4 x numberOfItem byte
                    for (int indexOfItemInPacket = 0; indexOfItemInPacket < numberOfItem; indexOfItemInPacket++)
                    {
                        //=> 6.01 Start in data -> 1 byte
                        Br.ReadByte();
                        //=> 6.02 ID of SD messages -> 1 byte
                        DMRSDMessageInPlayList dmrsdMessageInPlayList = new DMRSDMessageInPlayList();
                        // The marker byte read above is discarded. Only the ID is known here, so
                        // SDMessage stays a bare DMRSDMessage until RecreateSDMessageList swaps in
                        // the full object. SilentTime is set after SDMessage, so any reset from
                        // the SDMessage setter is overwritten.
                        dmrsdMessageInPlayList.SDMessage = new DMRSDMessage();
                        dmrsdMessageInPlayList.SDMessage.IDInNo = Convert.ToInt32(Br.ReadByte());
                        dmrsdMessageInPlayList.SilentTime = Converter.ByteConverter.ConvertByteArrayToInt16(Br.ReadBytes(2));
                        //set order in playlist
                        dmrsdMessageInPlayList.OrderInPlaylist = (indexOfItemInPacket + 1);
                        this.Items.Add(dmrsdMessageInPlayList);
                    }
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        public void RecreateSDMessageList(ObservableCollection<DMRSDMessage> sdMessages)
        {
            if (sdMessages.Count > 0)
            {
                int indexNext = 0;
                if (Items != null && Items.Count > 0)
                {
                    for (int index = 0; index < Items.Count; index++)
                    {
                        // Matches by IDInNo. The slot's silent time is copied onto the shared
                        // message object before that object replaces the bare one; slots with no
                        // match keep their bare message.
                        var sd = sdMessages.FirstOrDefault(sd1 => sd1.IDInNo == this.Items[index].SDMessage.IDInNo);
                        if (sd != null)
                        {
                            sd.SilentTime = this.Items[index].SilentTime;
                            this.Items[index].SDMessage = sd;
                        }
                    }
                    indexNext = Items.Count;
                }

                // Pads with empty slots numbered from Items.Count + 1 up to 127, so a list that
                // held fewer ends with 127 entries. Example: 3 unpacked slots get slots 4 to 127
                // added.
                for (int index = indexNext + 1; index < 128; index++)
                {
                    var item = new DMRSDMessageInPlayList();
                    item.OrderInPlaylist = index;
                    this.Items.Add(item);
                }
            }
            else
            {
                // An empty message collection is rejected with ArgumentException.
                throw new ArgumentException();
            }
        }
    }
}
