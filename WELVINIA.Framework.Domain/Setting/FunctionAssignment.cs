/*
 * Models one function-button assignment. Its target is either nothing, a WELVINIAProgram or one of
 * four audio source types, and it has a 16-byte name. FunctionAssignmentType maps the target's
 * exact runtime type to a code, and TargetInByte supplies the matching ID. Pack writes those two
 * bytes followed by the name as an 18-byte record. UnPack reverses this, creating a fresh program
 * or audio source object from the code and ID. TargetName and TargetDuration are display fields
 * outside the record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using System.IO;


namespace WELVINIA.Framework.Domain.Setting
{
    public class FunctionAssignment : WELVINIASettingBaseClass
    {
        /// <summary>
        /// The codes are: null 0, MessageAudioSource 1, ListAudioSource 2, OriginAudioSource 3,
        /// SimpleSDAudioSource 4, WELVINIAProgram 5. The checks compare GetType for equality, so a
        /// subclass of any of these types, or any other object, falls through to 0.
        /// </summary>
        public byte FunctionAssignmentType
        {
            get
            {
                if (this.Target == null)
                {
                    return 0;
                }
                else if (Target.GetType() == typeof(MessageAudioSource))
                {
                    return 1;
                }
                else if (Target.GetType() == typeof(ListAudioSource))
                {
                    return 2;
                }
                else if (Target.GetType() == typeof(SimpleSDAudioSource))
                {
                    return 4;
                }
                else if (Target.GetType() == typeof(OriginAudioSource))
                {
                    return 3;
                }
                else if (Target.GetType() == typeof(WELVINIAProgram))
                {
                    return 5;
                }
                else
                {
                    return 0;
                }
            }
        }
        private object target;
        public object Target
        {
            set
            {
                // FunctionAssignmentType is computed from Target, so a change notification for it
                // is raised here too.
                SetProperty(ref target, value, "Target");
                this.OnPropertyChanged("FunctionAssignmentType");
            }
            get
            {
                return target;
            }
        }

        /// <summary>
        /// For code 0 the byte is 0. For code 5 it is the program ID, and for every other code it
        /// is the audio source Id. Convert.ToByte throws OverflowException for values outside
        /// 0–255.
        /// </summary>
        public byte TargetInByte
        {
            get
            {
                if (this.FunctionAssignmentType == 0)
                {
                    return 0;
                }
                else if (this.FunctionAssignmentType == 5)
                {
                    WELVINIAProgram program = (WELVINIAProgram)Target;
                    return Convert.ToByte(program.ID);
                }
                else
                {
                    AudioSource source = (AudioSource)Target;
                    return Convert.ToByte(source.Id);
                }
            }
        }

        private string targetDuration;
        public string TargetDuration
        {
            set
            {
                SetProperty(ref targetDuration, value, "TargetDuration");
            }
            get
            {
                return targetDuration;
            }
        }

        private string targetName;
        public string TargetName
        {
            set
            {
                SetProperty(ref targetName, value, "TargetName");
            }
            get
            {
                return targetName;
            }
        }



        public FunctionAssignment(byte[] byteOfPack)
            : base()
        {
            // Decoding runs first, and the display fields are cleared afterwards because the
            // record does not carry them.
            UnPack(byteOfPack, 0);
            TargetName = "";
            TargetDuration = "";
        }

        public FunctionAssignment()
            : base()
        {
            TargetName = "";
            TargetDuration = "";
        }

        public override byte[] Pack()
        {
            List<byte> destArray = new List<byte>();
            // Validate fails when Target is a non-null object of a type with no code, so that
            // assignment cannot be packed and throws ArgumentException.
            if (Validate())
            {
                // Example: a ListAudioSource with Id 7 packs as the bytes 2 and 7, followed by the
                // 16-byte name.
                destArray.Add(this.FunctionAssignmentType);
                destArray.Add(this.TargetInByte);
                destArray.AddRange(ByteConverter.ConvertStringToByteArray(this.Name, 16));
            }
            else
            {
                throw new ArgumentException();
            }

            return destArray.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 18)
            {
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        memoryStream.Write(byteOfPack, 0, byteOfPack.Length);
                        memoryStream.Position = 0;
                        BinaryReader binaryReader = new BinaryReader(memoryStream);
                        byte kind = binaryReader.ReadByte();
                        byte id = binaryReader.ReadByte();
                        // Kind 0 sets no target, and the ID byte that was already read is ignored.
                        if (kind == 0)
                        {
                            this.Target = null;
                        }
                        else if (kind == 5)
                        {
                            // A new program object carries only the ID from the record; no other
                            // program data is restored here.
                            WELVINIAProgram program = new WELVINIAProgram();
                            program.ID = id;
                            this.Target = program;
                        }
                        else if (kind == 3 || kind == 2 || kind == 1 || kind == 4)
                        {
                            // Every kind accepted by this branch is passed to the factory. A null
                            // result would fail on the next line and be reported as
                            // ArgumentException.
                            AudioSource source = AudioSourceFactory.CreateAudioSource(kind);
                            source.Id = Convert.ToInt32(id);
                            this.Target = source;

                        }

                        // The name is always read from offset 2, whatever the kind byte held.
                        this.Name = ByteConverter.ConvertByteArrayToString(binaryReader.ReadBytes(16));
                    }
                }
                catch
                {
                    // Every failure inside the block, including a mistyped factory result, becomes
                    // ArgumentException.
                    throw new ArgumentException();
                }
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public override bool Validate()
        {
            bool valid = true;

            //FunctionAssignmentType
            if (FunctionAssignmentType != 0 &&
                FunctionAssignmentType != 3 &&
                FunctionAssignmentType != 2 &&
                FunctionAssignmentType != 5 &&
                FunctionAssignmentType != 1 &&
                FunctionAssignmentType != 4)
            {
                valid = false;
            }
            
            //FunctionAssignmentType, Target
            if (FunctionAssignmentType == 0)
            {
                if (Target != null)
                {
                    valid = false;
                }
            }
            else if (FunctionAssignmentType == 5)
            {
                // For codes 1–5 the getter has already matched the exact type, so these branches
                // agree with it for every target that produced such a code.
                if (Target.GetType() != typeof(WELVINIAProgram))
                {
                    valid = false;
                }
            }
            else
            {
                if (Target.GetType() != typeof(MessageAudioSource) &&
                    Target.GetType() != typeof(ListAudioSource) &&
                    Target.GetType() != typeof(OriginAudioSource) &&
                    Target.GetType() != typeof(SimpleSDAudioSource))
                {
                    valid = false;
                }
            }


            return valid;
        }

        public override ValidationResult Validate(string message)
        {
            throw new NotSupportedException();
        }
    }
}
