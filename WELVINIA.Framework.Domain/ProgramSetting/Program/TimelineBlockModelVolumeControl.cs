/*
 * Volume step of a program: Pack writes it as the 9-byte step of kind 11 (kind, volume, a zero
 * byte, then start and end as hours, minutes, seconds) and UnPack reads the same layout back.
 * GetChilds cuts the block into display parts around the timeline row origin (StartTime) and the
 * day change time (StartTimeTimelineRow.ChangeTime), picking a case from where Start and End lie
 * against them. Each part is a new block that copies the parent's fields, points back at it
 * through Parent and gets its own Start and End.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// Block that sets the output volume (step kind 11), modelled on TimelineBlockModelControlExternalOutput.
    /// </summary>
    [Serializable]
    public class TimelineBlockModelVolumeControl : TimeBlockModel
    {
        private int volume;

        /// <summary>
        /// Leaves IsRegisterEvent false; GetChilds builds its parts with this constructor and
        /// copies the flag itself.
        /// </summary>
        public TimelineBlockModelVolumeControl()
        {
        }

        /// <summary>
        /// Passes the flag to TimeBlockModel; a call with no arguments picks the parameterless
        /// constructor instead, because C# prefers the overload that needs no default filled in, so
        /// IsRegisterEvent stays false there.
        /// </summary>
        public TimelineBlockModelVolumeControl(bool isRegisterEvent = true)
            : base(isRegisterEvent)
        {
        }

        /// <summary>
        /// Volume level: 1 = -5dB, 2 = -10dB, 3 = -20dB, 4 = -30dB
        /// </summary>
        public int Volume
        {
            get { return volume; }
            set { SetProperty(ref volume, value); }
        }

        /// <summary>
        /// Replaces the base block colour "#FF0005" with a green for volume blocks.
        /// </summary>
        public override string HexaColor
        {
            get { return "#8ccf6e"; }
        }

        #region TimeBlockModel Members

        /// <summary>
        /// For Volume 2, Start 08:00:00 and End 17:30:00 the result is 0B 02 00 08 00 00 11 1E 00;
        /// a null End gives FF FF FF in the last three bytes.
        /// </summary>
        public override byte[] Pack()
        {
            List<byte> result = new List<byte>();

            byte kind = 11;
            // Convert.ToByte throws OverflowException for a Volume below 0 or above 255; the
            // levels 1 to 4 listed on Volume fit.
            byte volumeByte = Convert.ToByte(this.Volume);
            // The third byte is always written as 0; UnPack reads past it without using it.
            byte extend = 0;

            result.Add(kind);
            result.Add(volumeByte);
            result.Add(extend);
            // A null Start also becomes FF FF FF; hours of 24 and more still fit in the byte.
            result.AddRange(this.StartInBytes);
            result.AddRange(this.EndInBytes);

            return result.ToArray();
        }

        /// <summary>
        /// The array must hold exactly 9 bytes, else ArgumentOutOfRangeException, and start with
        /// kind 11, else NotSupportedException.
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 9)
            {
                switch (byteOfPack[0])
                {
                    case 11:
                        using (MemoryStream st = new MemoryStream())
                        {
                            // The 8 bytes after the kind are copied so the reader starts at the
                            // volume byte.
                            st.Write(byteOfPack, 1, byteOfPack.Length - 1);
                            // Writing leaves the position at the end; without this rewind the
                            // first ReadByte would throw EndOfStreamException.
                            st.Position = 0;
                            BinaryReader br = new BinaryReader(st);

                            // Reading 0B 02 00 08 00 00 11 1E 00 gives Volume 2, Start 08:00:00
                            // and End 17:30:00.
                            this.Volume = Convert.ToInt32(br.ReadByte());
                            // Skips the zero byte Pack writes third.
                            br.ReadByte();

                            this.StartInBytes = br.ReadBytes(3);
                            // FF FF FF comes back as a null End.
                            this.EndInBytes = br.ReadBytes(3);
                            // The packed step holds no target, so every unpacked volume block is
                            // placed on target 1.
                            this.ControlTargetID = 1;
                        }
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        /// <summary>
        /// Below, S, E, T and C are Start, End, StartTime and the row change time in seconds. Only
        /// the first matching case runs, so the order of the checks decides which split a block
        /// gets.
        /// </summary>
        public override void GetChilds()
        {
            // Always a fresh list; it stays empty when Start or End is null, as for a one-shot
            // block, and when no case below matches.
            Childs = new List<TimeBlockModel>();

            // Blocks of nonzero length; a block whose Start equals its End is handled after this
            // chain as a whole day.
            if (this.StartTime != null && this.Start != null && this.End != null && Start.ToSeconds() != End.ToSeconds())
            {
                //Nằm một phía so với nửa giờ

                if (Start.ToSeconds() < StartTime.ToSeconds() && StartTime.ToSeconds() < End.ToSeconds())
                {
                    // S < T < E: cut at the origin, e.g. T 06:00 turns 05:00–07:00 into
                    // 05:00–06:00 and 06:00–07:00. In every initializer StartInBytes and
                    // EndInBytes first set Start and End from the parent's bytes; the later Start
                    // and End assignments override them, so they must stay last.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = StartTime,
                        Parent = this
                    });
                    // End = End hands over the parent's own HourInDay object, so changing its
                    // Hours, Minutes or Seconds on the part also changes the parent; Id is shared
                    // too.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = StartTime,
                        End = End,
                        Parent = this
                    });
                }
                else if (Start.ToSeconds() > StartTimeTimelineRow.ChangeTime.ToSeconds() && StartTime.ToSeconds() > 0 && End.ToSeconds() <= StartTime.ToSeconds())
                {
                    // S > C, T above 0 and E ≤ T: copied whole as one part, e.g. C 06:30, T 06:00
                    // keeps 22:00–05:00 as 22:00–05:00.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = End,
                        Parent = this
                    });
                }
                else if ((End.ToSeconds() < Start.ToSeconds() && StartTimeTimelineRow.ChangeTime.ToSeconds() < End.ToSeconds() &&
                    StartTimeTimelineRow.ChangeTime.ToSeconds() < Start.ToSeconds())
                    || (End.ToSeconds() < Start.ToSeconds() &&
                    StartTime.ToSeconds() > End.ToSeconds() && StartTime.ToSeconds() > Start.ToSeconds()))
                {
                    // E < S (over midnight) with C < E, or with both ends before T: parts S–T and
                    // T–C, e.g. C 06:30, T 06:00 turns 23:00–08:00 into 23:00–06:00 and
                    // 06:00–06:30.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = StartTime,
                        Parent = this
                    });
                    // This second part ends at C, not at the block's End.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = StartTime,
                        End = StartTimeTimelineRow.ChangeTime,
                        Parent = this
                    });
                }
                else if (Start.ToSeconds() < StartTime.ToSeconds() && StartTime.ToSeconds() > 0 &&
                End.ToSeconds() > StartTime.ToSeconds() && End.ToSeconds() > StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = StartTime,
                        Parent = this
                    });
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = StartTime,
                        End = StartTimeTimelineRow.ChangeTime,
                        Parent = this
                    });
                }
                else if (Start.ToSeconds() < StartTime.ToSeconds() && StartTime.ToSeconds() > 0 &&
                End.ToSeconds() > StartTime.ToSeconds() && End.ToSeconds() <= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = StartTime,
                        Parent = this
                    });
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = StartTime,
                        End = End,
                        Parent = this
                    });
                }
                else if (Start.ToSeconds() >= StartTimeTimelineRow.ChangeTime.ToSeconds() && StartTime.ToSeconds() >= 0 &&
                End.ToSeconds() > StartTime.ToSeconds() && End.ToSeconds() <= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    // S ≥ C ≥ E > T: e.g. C 06:30, T 06:00 turns 08:00–06:15 into 08:00–06:00 and
                    // 06:00–06:15.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = StartTime,
                        Parent = this
                    });
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = StartTime,
                        End = End,
                        Parent = this
                    });
                }
                else if (Start.ToSeconds() >= StartTime.ToSeconds() && Start.ToSeconds() < StartTimeTimelineRow.ChangeTime.ToSeconds() && StartTime.ToMinutes() > 0 &&
                End.ToSeconds() >= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    // T ≤ S < C and E ≥ C: one part S–C, e.g. T 06:00, C 06:30 turns 06:10–09:00
                    // into 06:10–06:30. The test uses ToMinutes, so an origin under one minute
                    // counts as 0 here.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = StartTimeTimelineRow.ChangeTime,
                        Parent = this
                    });
                }
                else if (Start.ToSeconds() < StartTime.ToSeconds() && StartTime.ToSeconds() > 0 && End.ToSeconds() <= StartTime.ToSeconds())
                {
                    // S < T and E ≤ T: the whole block lies before the origin and is copied as is,
                    // e.g. T 06:00 keeps 02:00–04:00.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = End,
                        Parent = this
                    });
                }
                else if (StartTime.ToSeconds() == 0 && Start.ToSeconds() <= StartTimeTimelineRow.ChangeTime.ToSeconds() &&
                    StartTimeTimelineRow.ChangeTime.ToSeconds() > 0 && End.ToSeconds() >= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    // Origin at 00:00, C above 0 and S ≤ C ≤ E: copied whole, e.g. C 00:30 keeps
                    // 00:10–02:00.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = End,
                        Parent = this
                    });
                }
            }
            else if (this.Start != null && this.End != null && Start.ToSeconds() == End.ToSeconds())
            {
                // Equal Start and End count as a whole day; with the origin at 00:00 the single
                // part runs from 00:00 to 24:00 (86400 seconds).
                if (this.StartTime.ToSeconds() == 0)
                {
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = new HourInDay(0),
                        End = new HourInDay((int)new TimeSpan(24, 0, 0).TotalSeconds),
                        Parent = this
                    });
                }
                else if (this.StartTime.ToSeconds() == Start.ToSeconds())
                {
                    // Origin equal to Start: parts Start–00:00 and 00:00–End, e.g. a block at
                    // 06:00 gives 06:00–00:00 and 00:00–06:00.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = new HourInDay((int)new TimeSpan(0, 0, 0).TotalSeconds),
                        Parent = this
                    });
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = new HourInDay((int)new TimeSpan(0, 0, 0).TotalSeconds),
                        End = End,
                        Parent = this
                    });
                }
                else
                {
                    // Any other origin: parts Start–T and T–End, e.g. T 06:00 and a block at 08:00
                    // give 08:00–06:00 and 06:00–08:00, one full turn of the day.
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = Start,
                        End = StartTime,
                        Parent = this
                    });
                    Childs.Add(new TimelineBlockModelVolumeControl
                    {
                        ControlTargetID = ControlTargetID,
                        Volume = Volume,
                        EndInBytes = EndInBytes,
                        EqualLeft = EqualLeft,
                        EqualRight = EqualRight,
                        Id = Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = Name,
                        StartInBytes = StartInBytes,
                        TimelineId = TimelineId,
                        Start = StartTime,
                        End = End,
                        Parent = this
                    });
                }
            }
        }
    }
}
