using System;
using System.Linq;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Framework.Resources.Properties;


namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    /// <summary>
    /// Node in a doubly linked priority stack, where HigherPriority overrides this schedule's color
    /// and program. The links must not form a cycle, because Color, Program and HighestPriority
    /// walk upward until they reach null.
    /// </summary>
    [SerializableAttribute]
    public abstract class WELVINIAScheduleModel : BindableBase
    {
        /// <summary>
        /// Schedule above this one in the priority stack
        /// </summary>
        public WELVINIAScheduleModel HigherPriority { get; set; }
        /// <summary>
        /// Schedule below this one in the priority stack
        /// </summary>
        public WELVINIAScheduleModel LowerPriority { get; set; }
        /// <summary>
        /// Get color from instance which has the highest priority from the stack model
        /// otherwise get itself's color
        /// </summary>
        public string Color
        {
            get
            {
                // Color always comes from the topmost node.
                if (HigherPriority != null)
                    return HigherPriority.Color;

                return RealColor;
            }
        }

        /// <summary>
        /// Update stack
        /// </summary>
        /// <param name="schedule"></param>
        public abstract void UpdateSchedule(WELVINIAScheduleModel schedule);

        /// <summary>
        /// Not serialized. After deserialization only programID is set, and Clone reassigns the
        /// program afterwards.
        /// </summary>
        [NonSerialized]
        internal WELVINIAProgram program;

        protected int programID = 0;

        protected abstract string RealColor
        {
            get;
        }

        public virtual DateTime Date { get; set; }

        public bool Enable { set; get; }

        /// <summary>
        /// Gets the program_of_schedule.
        /// </summary>
        public WELVINIAProgram Program
        {
            #region implementation

            get
            {
                // Falls back to the no-program constant when neither an ID nor an object is set. A
                // nonzero programID with no object returns null.
                if (programID == 0 && program == null)
                {
                    program = Constant.NO_PRGRAM;
                }
                if (HigherPriority == null)
                {
                    return program;
                }
                else
                {
                    return HigherPriority.Program;
                }
            }
            set
            {
                // Writes always land on the topmost node. The value must not be null, because its
                // ID is read.
                if (HigherPriority != null)
                    HigherPriority.Program = value;
                else
                {
                    SetProperty(ref program, value, () => Program);
                    programID = Convert.ToInt32(value.ID);
                    // Color depends on the program, so a change notification is raised for it too.
                    OnPropertyChanged("Color");
                }
            }
            #endregion
        }

        /// <summary>
        /// Gets the program_of_schedule.
        /// </summary>
        public int ProgramID
        {
            #region implementation

            get
            {
                // Once a program object is set, the ID comes from Program, which follows the
                // stack. It is therefore the topmost node's ID, not this node's field.
                if (program != null) return Convert.ToInt32(Program.ID);
                return programID;
            }
            set
            {
                programID = value;
            }
            #endregion
        }

        /// <summary>
        /// Get holiday schedule in order to display to BLL.
        /// </summary>
        /// <returns>holidayschedule</returns>
        public HolidaySchedule GetHolidaySchedule()
        {
            // Checks only the immediate neighbours: the higher node first, then the lower one,
            // then this node.
            if (this.HigherPriority != null && this.HigherPriority is HolidaySchedule)
            {
                return (HolidaySchedule)HigherPriority;
            }

            if (this.LowerPriority != null && this.LowerPriority is HolidaySchedule)
            {
                return (HolidaySchedule)LowerPriority;
            }

            if (this is HolidaySchedule)
            {
                return (HolidaySchedule)this;
            }

            return null;
        }

        /// <summary>
        /// Gets the HighestPriority in stack schedule
        /// </summary>
        public WELVINIAScheduleModel HighestPriority
        {
            get
            {
                // Returns this node when nothing is above it.
                WELVINIAScheduleModel temp = this.HigherPriority;
                WELVINIAScheduleModel sch = temp;
                if (temp != null)
                {
                    while (temp != null)
                    {
                        sch = temp;
                        temp = temp.HigherPriority;
                    }
                    return sch;
                }
                else
                {
                    return this;
                }
            }
        }

        #region Constructor

        protected WELVINIAScheduleModel()
        {

        }

        /// <summary>
        /// Initializes a new instance of the WELVINIAScheduleModel.
        /// </summary>
        /// <param name="date">Date.</param>
        /// <param name="program">Program.</param>
        public WELVINIAScheduleModel(DateTime date, WELVINIAProgram program)
        {
            this.program = program;
            this.Date = date;
        }
        /// <summary>
        /// Initializes a new instance of the WELVINIAScheduleModel.
        /// </summary>
        /// <param name="date">Date.</param>
        /// <param name="program">Program.</param>
        /// <param name="enable">Un/enable status.</param>
        public WELVINIAScheduleModel(DateTime date, WELVINIAProgram program, bool enable)
        {
            this.program = program;
            this.Date = date;
            this.Enable = enable;
        }
        #endregion

        /// <summary>
        /// Deletes the YearlySchedule from the stack when deleting the holiday schedule.
        /// </summary>
        public virtual void DeleteYearlySchedule()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Deletes the holiday schedule in the stack.
        /// </summary>
        public virtual void DeleteHolidaySchedule()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Create Deep Copy
        /// </summary>
        public WELVINIAScheduleModel Clone()
        {
            if (typeof(WELVINIAScheduleModel).IsSerializable == false)
            {
                throw new ArgumentException("The type must be serializable.", "WELVINIAScheduleModel");
            }

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(this, null))
            {
                return null;
            }

            // Deep copy by BinaryFormatter. ISerializable types copy only what GetObjectData
            // writes, so holiday copies have no stack links.
            System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.Stream stream = new System.IO.MemoryStream();

            using (stream)
            {
                formatter.Serialize(stream, this);
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                WELVINIAScheduleModel result = (WELVINIAScheduleModel)formatter.Deserialize(stream);
                // Reading Program first may assign the no-program default to this instance. The
                // copy gets the program of the topmost node in this object's stack.
                if (this.Program != null) result.Program = this.Program;
                return result;
            }
        }
    }
}
