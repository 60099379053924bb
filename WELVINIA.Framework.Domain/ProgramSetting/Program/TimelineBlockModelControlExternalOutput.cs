/*
 * Models a timeline block that drives an external output. It converts to and from a 9-byte record
 * and can split itself into child segments for display. Pack writes a type byte of 0, the target
 * ID, a zero byte, and then the start and end byte triples; UnPack reads the same layout back and
 * rejects any other length or type byte. GetChilds rebuilds Childs on each call by comparing
 * Start, End and StartTime in seconds. Most of its rules also read the static
 * StartTimeTimelineRow.ChangeTime, which StartTimeTimelineRow.SetChangeTime must set first. Each
 * child copies the parent's fields and points Parent back at the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// Class khối đồng hồ điều khiển thiết bị ngoại vi.
    /// </summary>
    [Serializable]
    public class TimelineBlockModelControlExternalOutput : TimeBlockModel
    {
        /// <summary>
        /// An argument-free new expression, as used for every child in GetChilds, binds to this
        /// constructor rather than to the optional-parameter overload, because C# prefers the
        /// candidate that needs no default value filled in.
        /// </summary>
        public TimelineBlockModelControlExternalOutput()
        {
        }

        /// <summary>
        /// Passes isRegisterEvent to the base constructor. Callers must pass the argument
        /// explicitly to reach this overload, since leaving it out selects the parameterless one.
        /// </summary>
        public TimelineBlockModelControlExternalOutput(bool isRegisterEvent = true)
            : base(isRegisterEvent)
        {
        }

        /// <summary>
        /// Fixed display colour for this block kind, the same for every instance.
        /// </summary>
        public override string HexaColor
        {
            get { return "#77bafd"; }
        }

        #region TimeBlockModel Members

        /// <summary>
        /// Builds the record that UnPack reads. Byte 0 is target type 0, byte 1 is the control
        /// target, and byte 2 is an extended target fixed at 0; StartInBytes and EndInBytes follow.
        /// The total is 9 bytes, the length UnPack accepts, only when each time array holds 3
        /// bytes.
        /// </summary>
        public override byte[] Pack()
        {
            List<byte> result = new List<byte>();

            byte targetType = 0;
            // Convert.ToByte throws OverflowException when ControlTargetID lies outside 0 to 255,
            // so the ID must fit in one byte; for example, 5 becomes byte 5.
            byte targetID = Convert.ToByte(this.ControlTargetID);
            byte extendTargetID = 0;

            result.Add(targetType);
            result.Add(targetID);
            result.Add(extendTargetID);
            result.AddRange(this.StartInBytes);
            result.AddRange(this.EndInBytes);

            return result.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Length is the only size check: the record must be exactly 9 bytes, otherwise
            // ArgumentOutOfRangeException is thrown.
            if (byteOfPack.Length == 9)
            {
                // Byte 0 selects the target type. Only 0, the value Pack writes, is handled; any
                // other value throws NotSupportedException.
                switch (byteOfPack[0])
                {
                    case 0:
                        try
                        {
                            using (MemoryStream st = new MemoryStream())
                            {
                                // Copies bytes 1 to 8 into the stream and rewinds it, so reading
                                // starts at the target ID. For {0, 5, 0, a, b, c, d, e, f} the
                                // target becomes 5, the start bytes {a, b, c} and the end bytes
                                // {d, e, f}.
                                st.Write(byteOfPack, 1, byteOfPack.Length - 1);
                                st.Position = 0;
                                BinaryReader br = new BinaryReader(st);

                                this.ControlTargetID = Convert.ToInt32(br.ReadByte());
                                // Skips the extended target byte, which Pack always writes as 0
                                // and which has no field here.
                                br.ReadByte();

                                this.StartInBytes = br.ReadBytes(3);
                                this.EndInBytes = br.ReadBytes(3);
                            }
                        }
                        catch
                        {
                            // Rethrows the exception unchanged, keeping the original stack trace.
                            throw;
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
        /// Splits this block into child copies for the timeline by comparing times in seconds. The
        /// first matching rule wins, and Childs stays empty when no rule matches. Each child shares
        /// the parent's StartInBytes and EndInBytes arrays by reference.
        /// </summary>
        public override void GetChilds()
        {
            // Creates a fresh list on every call, so children from an earlier call are dropped
            // rather than added to.
            Childs = new List<TimeBlockModel>();

            // The rules below apply only to blocks whose Start and End differ; blocks with equal
            // Start and End go to the final branch.
            if (this.StartTime != null && this.Start != null && this.End != null && Start.ToSeconds() != End.ToSeconds())
            {
                //Nằm một phía so với nửa giờ

                if (Start.ToSeconds() < StartTime.ToSeconds() && StartTime.ToSeconds() < End.ToSeconds())
                {
                    // StartTime falls strictly inside a block that does not wrap, so the block is
                    // cut at StartTime. For Start 36000, StartTime 37800 and End 39600 this yields
                    // 36000–37800 and 37800–39600.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // Second half of the cut, running from StartTime to the original End.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // Start lies after ChangeTime and End is at or before a nonzero StartTime, so
                    // the block is kept whole as one child. ChangeTime is dereferenced here, so it
                    // must already be set whenever the first rule does not match.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // The block wraps, with End before Start, and either ChangeTime precedes both
                    // ends or StartTime follows both. The first piece runs from Start to
                    // StartTime.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // The second piece runs from StartTime to ChangeTime rather than to End, so no
                    // child covers the time from ChangeTime to End.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // Start is at or after ChangeTime, and End is after StartTime but not after
                    // ChangeTime, so End lies below Start and the wrapped block is cut at
                    // StartTime. For ChangeTime 43200, Start 46800, End 39600 and StartTime 36000,
                    // the pieces are 46800–36000 and 36000–39600.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // Second piece of that cut, running from StartTime to End.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // Start lies between StartTime and ChangeTime and End reaches ChangeTime, so
                    // one child is kept, trimmed to end at ChangeTime. This rule also requires
                    // StartTime.ToMinutes() to be above 0.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // The block ends at or before a nonzero StartTime that its Start precedes, so
                    // it is kept whole.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // With StartTime at 0 and a nonzero ChangeTime lying between Start and End
                    // inclusive, the block is kept whole.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                // Equal Start and End: the result depends on where StartTime lies.
                if (this.StartTime.ToSeconds() == 0)
                {
                    // A StartTime of 0 gives one child spanning the whole day, from 0 to 86400
                    // seconds, taken from TimeSpan(24, 0, 0).
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // A StartTime equal to Start gives two pieces that meet at 0 seconds: Start to
                    // 0, then 0 to End.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    // Otherwise the block is cut at StartTime, giving Start to StartTime and
                    // StartTime to End.
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
                    Childs.Add(new TimelineBlockModelControlExternalOutput
                    {
                        ControlTargetID = ControlTargetID,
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
