/*
 * Models a timeline block that plays an audio source between a start and an end time, and converts
 * it to and from a nine-byte record whose first byte is 1. Pack writes that kind byte, the audio
 * source bytes and the three-byte start and end fields. UnPack skips the kind byte, reads the rest
 * in the same order and sets ControlTargetID to 1. GetChilds rebuilds Childs by cutting the block
 * at StartTime and at StartTimeTimelineRow.ChangeTime, using the same case order as
 * TimeBlockModelControlOtherWELVINIA.GetChilds but producing TimeBlockModelPlayAudioSource pieces.
 */
using WELVINIA.Framework.AudioLibrary;
using System;
using Models = WELVINIA.Framework.Domain.ProgramSetting.Program;
using System.Collections.Generic;
using System.IO;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// The packed kind of this type is fixed at 1, which the control block's GetKind never
    /// produces, so the first byte of a record tells the two types apart.
    /// </summary>
    [Serializable]
    public class TimeBlockModelPlayAudioSource : TimeBlockModelWithAudioSource
    {
        /// <summary>
        /// The object initializers in GetChilds and any new TimeBlockModelPlayAudioSource() call
        /// bind to this parameterless constructor, because C# prefers an overload that needs no
        /// default argument.
        /// </summary>
        public TimeBlockModelPlayAudioSource() : base()
        {

        }

        /// <summary>
        /// Forwards isRegisterEvent to the base constructor; it is chosen only when a bool is
        /// passed explicitly.
        /// </summary>
        public TimeBlockModelPlayAudioSource(bool isRegisterEvent = true) : base(isRegisterEvent)
        {

        }

        /// <summary>
        /// Returns "#FF0005" while End is null, the same as the control block, and this type's own
        /// value once End is set.
        /// </summary>
        public override string HexaColor
        {
            get
            {
                if (End == null)
                {
                    return "#FF0005";
                }
                else
                {
                    return "#2a8ae9";
                }
            }
        }
        /// <summary>
        /// Packs kind 1, the AudioSource bytes, StartInBytes and EndInBytes, in that order;
        /// ControlTargetID is not written, and UnPack sets it to 1. Apart from the kind byte the
        /// layout matches the control block's Pack. UnPack accepts the result only when it totals
        /// nine bytes: two audio source bytes and three for each time. A null AudioSource throws
        /// NullReferenceException.
        /// </summary>
        public override byte[] Pack()
        {
            List<byte> listByte = new List<byte>();
            byte kind = 1;
            byte[] bytesToPack = this.AudioSource.Pack();
            listByte.Add(kind);
            listByte.AddRange(bytesToPack);
            listByte.AddRange(this.StartInBytes);
            listByte.AddRange(this.EndInBytes);
            return listByte.ToArray();
        }

        /// <summary>
        /// Reads a record written by Pack back into AudioSource, StartInBytes and EndInBytes. A
        /// wrong length raises ArgumentOutOfRangeException, and a nine-byte record of another kind,
        /// such as 2 to 10 from a control block, raises NotSupportedException. ControlTargetID is
        /// assigned last, so it stays unchanged if an earlier read throws.
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Nine bytes: kind, two audio source bytes, three start bytes and three end bytes.
            if (byteOfPack.Length == 9)
            {
                if (byteOfPack[0] == 1)
                {
                    try
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // Copies only the eight bytes after the kind, so after rewinding,
                            // offset 0 of the stream is the first audio source byte; the kind was
                            // checked above and is not read again.
                            ms.Write(byteOfPack, 1, byteOfPack.Length - 1);
                            // Rewinds after writing so the reads start at the data rather than at
                            // the end of the stream.
                            ms.Position = 0;
                            BinaryReader reader = new BinaryReader(ms);
                            // The first of the two audio source bytes picks the concrete type from
                            // AudioSourceFactory, and both bytes then go to that instance's
                            // UnPack.
                            byte[] bytesOfMemory = reader.ReadBytes(1 + 1);
                            var m = AudioSourceFactory.CreateAudioSource(bytesOfMemory[0]);
                            m.UnPack(bytesOfMemory, 0);
                            this.AudioSource = m;
                            // Zero-based record bytes 3 to 5 hold the start time and bytes 6 to 8
                            // the end time, read as raw three-byte arrays.
                            this.StartInBytes = reader.ReadBytes(3);
                            this.EndInBytes = reader.ReadBytes(3);
                            // A play block always has ControlTargetID 1 after unpacking. The
                            // control block maps that same number to kind 2, so the two types are
                            // told apart by the kind byte, not by this ID.
                            ControlTargetID = 1;
                        }
                    }
                    catch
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

        /// <summary>
        /// Replaces Childs with the pieces of this block cut at StartTime and, in some cases, at
        /// StartTimeTimelineRow.ChangeTime. Each piece is a new TimeBlockModelPlayAudioSource that
        /// copies this block's ids, name, byte fields, Equal flags and AudioSource, takes its own
        /// Start and End, and points Parent at this block. Only the first matching condition adds
        /// pieces. Childs stays empty if Start or End is null, or if StartTime is null while Start
        /// and End differ.
        /// </summary>
        public override void GetChilds()
        {
            // The list is replaced rather than cleared, so a caller holding the previous list
            // keeps its old pieces.
            this.Childs = new List<Models.TimeBlockModel>();
            // Covers blocks whose Start and End differ in seconds; equal Start and End fall to the
            // branch further down.
            if (this.StartTime != null && this.Start != null && this.End != null && this.Start.ToSeconds() != this.End.ToSeconds())
            {
                // StartTime lies strictly between Start and End by ToMinutes, so the block splits
                // at StartTime: Start 20:00, StartTime 21:00 and End 23:00 give 20:00 to 21:00 and
                // 21:00 to 23:00. The seconds-based tests below only see blocks this test rejects.
                if (this.Start.ToMinutes() < this.StartTime.ToMinutes() && this.StartTime.ToMinutes() < this.End.ToMinutes())
                {
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = this.StartTime,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.StartTime,
                        End = this.End,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else if (this.Start.ToSeconds() > StartTimeTimelineRow.ChangeTime.ToSeconds() && this.StartTime.ToSeconds() > 0 && this.End.ToSeconds() <= this.StartTime.ToSeconds())
                {
                    // Start after ChangeTime, StartTime above zero and End at or before StartTime:
                    // one piece with the block unchanged from Start to End.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = this.End,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else if (this.End.ToSeconds() < this.Start.ToSeconds() && StartTimeTimelineRow.ChangeTime.ToSeconds() < this.End.ToSeconds() && StartTimeTimelineRow.ChangeTime.ToSeconds() < this.Start.ToSeconds()
                    || this.End.ToSeconds() < this.Start.ToSeconds() && this.StartTime.ToSeconds() > this.End.ToSeconds() && this.StartTime.ToSeconds() > this.Start.ToSeconds())
                {
                    // End before Start in seconds, with ChangeTime below both or StartTime above
                    // both, each side of the || being a full && chain. The pieces are Start to
                    // StartTime and StartTime to ChangeTime, so End is not used as a boundary.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = this.StartTime,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.StartTime,
                        End = StartTimeTimelineRow.ChangeTime,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else if (this.Start.ToSeconds() < this.StartTime.ToSeconds() && this.StartTime.ToSeconds() > 0 && this.End.ToSeconds() > this.StartTime.ToSeconds() && this.End.ToSeconds() > StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    // Start before a positive StartTime, with End past both StartTime and
                    // ChangeTime: the pieces are Start to StartTime and StartTime to ChangeTime,
                    // so the second piece stops at ChangeTime.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = this.StartTime,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.StartTime,
                        End = StartTimeTimelineRow.ChangeTime,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else if (this.Start.ToSeconds() < this.StartTime.ToSeconds() && this.StartTime.ToSeconds() > 0 && this.End.ToSeconds() > this.StartTime.ToSeconds() && this.End.ToSeconds() <= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    // As above but with End at or before ChangeTime, so the second piece ends at
                    // End. With ChangeTime 50000, Start 1000, StartTime 1020 and End 9000 in
                    // seconds, the pieces are 1000 to 1020 and 1020 to 9000, unless the minute
                    // test matched first.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = this.StartTime,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.StartTime,
                        End = this.End,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else if (this.Start.ToSeconds() >= StartTimeTimelineRow.ChangeTime.ToSeconds() && this.StartTime.ToSeconds() >= 0 && this.End.ToSeconds() > this.StartTime.ToSeconds() && this.End.ToSeconds() <= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    // Start at or after ChangeTime, with End past StartTime but at or before
                    // ChangeTime, which puts End before Start. The block splits at StartTime into
                    // Start to StartTime and StartTime to End, and a zero StartTime passes the >=
                    // 0 test.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = this.StartTime,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.StartTime,
                        End = this.End,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else if (this.Start.ToSeconds() >= this.StartTime.ToSeconds() && this.Start.ToSeconds() < StartTimeTimelineRow.ChangeTime.ToSeconds()
                    && this.StartTime.ToMinutes() > 0 && this.End.ToSeconds() >= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    // Start from StartTime up to just before ChangeTime, StartTime.ToMinutes()
                    // above zero, and End at or past ChangeTime: one piece from Start to
                    // ChangeTime, leaving out everything after ChangeTime.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = StartTimeTimelineRow.ChangeTime,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else if (this.Start.ToSeconds() < this.StartTime.ToSeconds()
                    && this.StartTime.ToSeconds() > 0 && this.End.ToSeconds() <= this.StartTime.ToSeconds())
                {
                    // Start below a positive StartTime and End at or below it: one piece that
                    // keeps Start and End.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = this.End,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else if (this.StartTime.ToSeconds() == 0 && this.Start.ToSeconds() <= StartTimeTimelineRow.ChangeTime.ToSeconds()
                    && StartTimeTimelineRow.ChangeTime.ToSeconds() > 0 && this.End.ToSeconds() >= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    // StartTime exactly zero and a positive ChangeTime between Start and End
                    // inclusive: one piece that keeps Start and End.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = this.End,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
            }
            else if (this.Start != null && this.End != null && this.Start.ToSeconds() == this.End.ToSeconds())
            {
                // Start equals End in seconds. A zero StartTime gives one piece from HourInDay(0)
                // to HourInDay(86400), 86400 being the seconds in TimeSpan(24, 0, 0), instead of a
                // zero-length span.
                if (this.StartTime.ToSeconds() == 0)
                {
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = new Models.HourInDay(0),
                        End = new Models.HourInDay((int)new TimeSpan(24, 0, 0).TotalSeconds),
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else if (this.StartTime.ToSeconds() == this.Start.ToSeconds())
                {
                    // StartTime equal to Start gives two pieces meeting at second 0: Start and End
                    // at 07:30 give 07:30 to 00:00 and 00:00 to 07:30.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = new Models.HourInDay((int)new TimeSpan(0, 0, 0).TotalSeconds),
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = new Models.HourInDay((int)new TimeSpan(0, 0, 0).TotalSeconds),
                        End = this.End,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
                else
                {
                    // Any other StartTime splits the equal Start and End at StartTime: Start and
                    // End at 18:00 with StartTime 09:00 give 18:00 to 09:00 and 09:00 to 18:00.
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.Start,
                        End = this.StartTime,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                    this.Childs.Add(new TimeBlockModelPlayAudioSource
                    {
                        ControlTargetID = this.ControlTargetID,
                        EndInBytes = this.EndInBytes,
                        EqualLeft = this.EqualLeft,
                        EqualRight = this.EqualRight,
                        Id = this.Id,
                        IsRegisterEvent = IsRegisterEvent,
                        Name = this.Name,
                        StartInBytes = this.StartInBytes,
                        TimelineId = this.TimelineId,
                        Start = this.StartTime,
                        End = this.End,
                        AudioSource = this.AudioSource,
                        Parent = this
                    });
                }
            }
        }

    }
}
