/*
 * Models a timeline block tied to a ControlTargetID from 1 to 9 that carries an audio source and
 * start and end times, and converts it to and from a nine-byte record. Pack writes a kind byte
 * that GetKind derives from ControlTargetID, then the audio source bytes and the three-byte start
 * and end fields. UnPack reads the same layout back and turns the kind into ControlTargetID
 * through SetTargetIDByKind, so those two maps must stay inverse. GetChilds rebuilds Childs by
 * cutting the block at StartTime and at StartTimeTimelineRow.ChangeTime; each piece is a copy of
 * this block with its own Start and End and with Parent pointing back here.
 */
using WELVINIA.Framework.AudioLibrary;
using System;
using Models = WELVINIA.Framework.Domain.ProgramSetting.Program;
using System.Collections.Generic;
using System.IO;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// Serializable for .NET serialization. In the packed form, kind bytes 2 to 10 identify this
    /// type, while kind 1 belongs to TimeBlockModelPlayAudioSource.
    /// </summary>
    [Serializable]
    public class TimeBlockModelControlOtherWELVINIA : TimeBlockModelWithAudioSource
    {
        /// <summary>
        /// Both new TimeBlockModelControlOtherWELVINIA() and the object initializers in GetChilds
        /// bind to this parameterless constructor, not to the bool overload, because C# prefers a
        /// candidate that needs no default argument filled in.
        /// </summary>
        public TimeBlockModelControlOtherWELVINIA() : base()
        {

        }

        /// <summary>
        /// Passes isRegisterEvent to the base constructor. It is chosen only when an argument is
        /// given explicitly, so its default of true is never reached through an empty argument
        /// list.
        /// </summary>
        public TimeBlockModelControlOtherWELVINIA(bool isRegisterEvent = true) : base(isRegisterEvent)
        {

        }

        /// <summary>
        /// A block with no End yet returns "#FF0005", the same value the play-audio block uses;
        /// once End is set it returns this type's own value.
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
                    return "#94a3ff";
                }
            }
        }

        /// <summary>
        /// Packs the kind byte, AudioSource bytes, StartInBytes and EndInBytes, in that order; for
        /// ControlTargetID 4 the first byte is 5. Pack checks no lengths, but UnPack accepts only
        /// nine bytes, so a round trip needs AudioSource.Pack to give two bytes and each time field
        /// to hold three. A GetKind error or a null AudioSource propagates unchanged through the
        /// rethrowing catch.
        /// </summary>
        public override byte[] Pack()
        {
            try
            {
                List<byte> listByte = new List<byte>();
                // Throws ArgumentOutOfRangeException for an ID outside 1 to 9 before any bytes are
                // gathered.
                byte kind = this.GetKind(this.ControlTargetID);
                byte[] bytesToPack = this.AudioSource.Pack();
                listByte.Add(kind);
                listByte.AddRange(bytesToPack);
                listByte.AddRange(this.StartInBytes);
                listByte.AddRange(this.EndInBytes);
                return listByte.ToArray();
            }
            catch (System.Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Restores ControlTargetID, AudioSource, StartInBytes and EndInBytes from a record written
        /// by Pack. A length other than 9 raises ArgumentOutOfRangeException. A nine-byte record
        /// whose first byte is outside 2 to 10, such as kind 1 from a play-audio block, raises
        /// NotSupportedException. Fields are assigned as they are read, so a failure partway leaves
        /// the earlier ones already changed.
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Nine bytes is the full layout: one kind byte, two audio source bytes, three start
            // bytes and three end bytes.
            if (byteOfPack.Length == 9)
            {
                // Kinds 2 to 10 are exactly what GetKind produces and what SetTargetIDByKind
                // accepts.
                if (byteOfPack[0] == 2 || byteOfPack[0] == 3 || byteOfPack[0] == 4
                    || byteOfPack[0] == 5 || byteOfPack[0] == 6 || byteOfPack[0] == 7
                    || byteOfPack[0] == 8 || byteOfPack[0] == 9 || byteOfPack[0] == 10)
                {
                    try
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // The whole array is copied, kind byte included, so the reader reads
                            // the kind itself; the play-audio UnPack instead skips it.
                            ms.Write(byteOfPack, 0, byteOfPack.Length);
                            // Writing leaves the position at the end; without rewinding to 0 the
                            // reads would find no data.
                            ms.Position = 0;
                            BinaryReader reader = new BinaryReader(ms);
                            byte kind = reader.ReadByte();
                            this.SetTargetIDByKind(kind);
                            // Takes the two audio source bytes. The first byte selects the
                            // concrete type in AudioSourceFactory, and then the same two-byte
                            // array goes to that instance's UnPack.
                            byte[] bytesOfMemory = reader.ReadBytes(1 + 1);
                            var m = AudioSourceFactory.CreateAudioSource(bytesOfMemory[0]);
                            m.UnPack(bytesOfMemory, 0);
                            this.AudioSource = m;
                            // Zero-based record bytes 3 to 5 are the start time and bytes 6 to 8
                            // are the end time, kept as raw arrays.
                            this.StartInBytes = reader.ReadBytes(3);
                            this.EndInBytes = reader.ReadBytes(3);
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
        /// Maps a target to its kind by adding one, for targets 1 to 9: target 1 gives 2 and target
        /// 9 gives 10. Any other ID, including zero and negatives, throws
        /// ArgumentOutOfRangeException. This keeps kind 1 free for TimeBlockModelPlayAudioSource.
        /// </summary>
        public byte GetKind(int targetID)
        {
            switch (targetID)
            {
                case 1:
                    return 2;
                case 2:
                    return 3;
                case 3:
                    return 4;
                case 4:
                    return 5;
                case 5:
                    return 6;
                case 6:
                    return 7;
                case 7:
                    return 8;
                case 8:
                    return 9;
                case 9:
                    return 10;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Inverse of GetKind, used by UnPack: kind k from 2 to 10 sets ControlTargetID to k minus
        /// one, so kind 10 gives target 9. Any other byte throws ArgumentOutOfRangeException before
        /// ControlTargetID is touched.
        /// </summary>
        public void SetTargetIDByKind(byte kind)
        {
            switch (kind)
            {
                case 2:
                    this.ControlTargetID = 1;
                    break;
                case 3:
                    this.ControlTargetID = 2;
                    break;
                case 4:
                    this.ControlTargetID = 3;
                    break;
                case 5:
                    this.ControlTargetID = 4;
                    break;
                case 6:
                    this.ControlTargetID = 5;
                    break;
                case 7:
                    this.ControlTargetID = 6;
                    break;
                case 8:
                    this.ControlTargetID = 7;
                    break;
                case 9:
                    this.ControlTargetID = 8;
                    break;
                case 10:
                    this.ControlTargetID = 9;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Rebuilds Childs from the pieces left after cutting this block at StartTime and, in some
        /// cases, at StartTimeTimelineRow.ChangeTime. Each piece is a new block of this type that
        /// copies ControlTargetID, Id, Name, TimelineId, AudioSource, the byte fields and the Equal
        /// flags, takes its own Start and End, and has Parent set to this block. Conditions are
        /// tested in order and only the first match adds pieces. Childs ends up empty when none
        /// matches or when Start or End is null.
        /// </summary>
        public override void GetChilds()
        {
            // A fresh list on each call discards pieces from any earlier call, so repeated calls
            // do not duplicate them.
            this.Childs = new List<Models.TimeBlockModel>();
            // Handles blocks whose Start and End differ in seconds; a block with equal Start and
            // End goes to the branch further down.
            if (this.StartTime != null && this.Start != null && this.End != null && this.Start.ToSeconds() != this.End.ToSeconds())
            {
                // StartTime lies strictly inside the block by ToMinutes, so the block splits
                // there: Start 06:00, StartTime 08:00 and End 10:00 give 06:00 to 08:00 and 08:00
                // to 10:00. The later tests compare seconds, so they only see blocks that this
                // minute test rejects.
                if (this.Start.ToMinutes() < this.StartTime.ToMinutes() && this.StartTime.ToMinutes() < this.End.ToMinutes())
                {
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    // the block stays whole as a single piece from Start to End.
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    // End before Start, with ChangeTime below both End and Start or with StartTime
                    // above both. Because && binds tighter than ||, each side is a full three-part
                    // test. The pieces are Start to StartTime and StartTime to ChangeTime, so End
                    // itself is not a boundary.
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    // cutting the tail at ChangeTime.
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    // Same as above except End is at or before ChangeTime, so the second piece
                    // keeps End. In seconds with ChangeTime 43200, Start 3600, StartTime 3630 and
                    // End 7200 give 3600 to 3630 and 3630 to 7200, unless the minute test already
                    // matched.
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    // Start to StartTime and StartTime to End, and a StartTime of zero passes the
                    // >= 0 test.
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    // above zero (minutes here, unlike the seconds around it), and End at or past
                    // ChangeTime: one piece from Start to ChangeTime, which drops the part after
                    // ChangeTime.
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    // StartTime exactly zero and a positive ChangeTime lying between Start and End
                    // inclusive: one piece that keeps Start and End.
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                // Here Start equals End in seconds. With StartTime zero, the single piece runs
                // from HourInDay(0) to HourInDay(86400), 86400 being TimeSpan(24, 0,
                // 0).TotalSeconds, instead of the zero-length span from Start to End.
                if (this.StartTime.ToSeconds() == 0)
                {
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    // StartTime equal to Start gives two pieces meeting at second 0, since
                    // TimeSpan(0, 0, 0).TotalSeconds is 0: Start and End at 06:00 give 06:00 to
                    // 00:00 and 00:00 to 06:00.
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    // End at 22:00 with StartTime 06:00 give 22:00 to 06:00 and 06:00 to 22:00.
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
                    this.Childs.Add(new TimeBlockModelControlOtherWELVINIA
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
