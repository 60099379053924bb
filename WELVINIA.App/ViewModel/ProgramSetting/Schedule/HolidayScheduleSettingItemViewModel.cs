/*
 * A view-model row for one holiday schedule entry holds its dates, small byte codes, description
 * and selected program, builds display strings, and converts rows into domain HolidaySchedule
 * objects. The Type string picks both how DateString formats the dates and which HolidaySchedule
 * subclass the static converter builds. ListPrograms is built lazily from OriginPrograms, so
 * OriginPrograms must be set before SelectedProgram is assigned. Assigning SelectedProgram
 * resolves the value against ListPrograms by ID and passes the result to UpdateSelectedProgram
 * subscribers.
 */
using WELVINIA.App.Services;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELVINIA.App.ViewModel.ProgramSetting.Schedule
{
	public class HolidayScheduleSettingItemViewModel : BindableBase
	{
		/// <summary>
		/// Subscribers are stored in the private delegate below and receive the resolved program
		/// after every SelectedProgram assignment.
		/// </summary>
		public event Action<WELVINIAProgram> UpdateSelectedProgram
		{
			add { this.updateSelectedProgram += value; }
			remove { this.updateSelectedProgram -= value; }
		}

		private Action<WELVINIAProgram> updateSelectedProgram;

		private bool enable;
		private DateTime date;
		private DateTime startDate;
		private DateTime endDate;
		private byte selectedType;
		private byte selectedEffectYear;
		private byte selectedTypeOfDay;
		private ObservableCollection<byte> holidayTypes;
		private ObservableCollection<byte> typeOfDays;
		private ObservableCollection<byte> holidayEffected;
		private DayOfWeek day;
		private int month;
		private int week;
		private WELVINIAProgram selectedProgram;
		private ObservableCollection<WELVINIAProgram> listPrograms;

		public bool Enable
		{
			get { return this.enable; }
			set { this.enable = value; }
		}

		public DateTime Date
		{
			get { return this.date; }
			set
			{
				this.date = value;
				base.OnPropertyChanged("Date");
			}
		}

		public String ID
		{
			get
			{
				return this.StartDate.ToString() + "-" + this.EndDate.ToString();
			}
		}

		/// <summary>
		/// StartDate and EndDate raise no PropertyChanged, so ID and DateString are not re-notified
		/// when they change.
		/// </summary>
		public DateTime StartDate
		{
			get { return this.startDate; }
			set { this.startDate = value; }
		}

		public DateTime EndDate
		{
			get { return this.endDate; }
			set { this.endDate = value; }
		}

		public String Description
		{ get; set; }

		public String Edit
		{ get; set; }

		public byte SelectedType
		{
			get { return this.selectedType; }
			set { this.selectedType = value; }
		}

		public byte SelectedEffectYear
		{
			get { return this.selectedEffectYear; }
			set { this.selectedEffectYear = value; }
		}

		public byte SelectedTypeOfDay
		{
			get { return this.selectedTypeOfDay; }
			set { this.selectedTypeOfDay = value; }
		}

		/// <summary>
		/// The codes are listed in the order 0, 2, 1, and bound lists show them in that order.
		/// </summary>
		public ObservableCollection<byte> HolidayTypes
		{
			get
			{
				if (this.holidayTypes == null)
				{
					this.holidayTypes = new ObservableCollection<byte>();
					this.holidayTypes.Add(0);
					this.holidayTypes.Add(2);
					this.holidayTypes.Add(1);
				}
				return this.holidayTypes;
			}
			set { this.holidayTypes = value; }
		}

		public ObservableCollection<byte> TypeOfDays
		{
			get
			{
				if (this.typeOfDays == null)
				{
					this.typeOfDays = new ObservableCollection<byte>();
					this.typeOfDays.Add(0);
					this.typeOfDays.Add(1);
					this.typeOfDays.Add(2);
				}
				return this.typeOfDays;
			}
			set { this.typeOfDays = value; }
		}

		public ObservableCollection<byte> HolidayEffected
		{
			get
			{
				if (this.holidayEffected == null)
				{
					this.holidayEffected = new ObservableCollection<byte>();
					this.holidayEffected.Add(0);
					this.holidayEffected.Add(1);
				}
				return this.holidayEffected;
			}
			set { this.holidayEffected = value; }
		}

		/// <summary>
		/// Derived from Date on every read.
		/// </summary>
		public DayOfWeek Day
		{
			get
			{
				return this.date.DayOfWeek;
			}
			set { this.day = value; }
		}

		public int Month
		{
			get
			{
				return this.date.Month;
			}
			set { this.month = value; }
		}

		public int Week
		{
			get
			{
				return this.week;
			}
			set { this.week = value; }
		}

		/// <summary>
		/// Builds "dayKind,effectKind,dates": a typeOfDay of 0 gives the single label, 1 the period
		/// label, and any other value the days-of-week label; an effect of 0 gives the fixed label
		/// and any other value the repeated label.
		/// </summary>
		public String HolidayExpression
		{
			get
			{
				String ret = "";
				if (this.selectedTypeOfDay == 0)
					ret += Resources.RadioButtonSingle + ",";
				else if (this.selectedTypeOfDay == 1)
					ret += Resources.RadioButtonPeriod + ",";
				else
					ret += Resources.RadioButtonDaysofWeek + ",";

				if (this.selectedEffectYear == 0)
					ret += Resources.RadioButtonFixed + ",";
				else
					ret += Resources.RadioButtonRepeated + ",";

				ret += this.DateString;
				return ret;
			}
		}

		public WELVINIAProgram SelectedProgram
		{
			get
			{
				// With nothing selected the getter returns NO_PRGRAM instead of null.
				if (this.selectedProgram == null)
					return Constant.NO_PRGRAM;
				return this.selectedProgram;
			}
			set
			{
				this.selectedProgram = value;
				// A null program falls back to ListPrograms[1], which is WEEKLY_PRGRAM in both
				// ways the list is built. Otherwise the instance with the same ID in ListPrograms
				// is used, and if no ID matches the field becomes null and the getter reports
				// NO_PRGRAM.
				if (this.selectedProgram == null)
					this.selectedProgram = this.ListPrograms[1];
				else
					this.selectedProgram = this.ListPrograms.FirstOrDefault(p => p.ID == this.selectedProgram.ID);
				this.OnPropertyChanged("Program");
				if (this.updateSelectedProgram != null)
					updateSelectedProgram(this.selectedProgram);
			}
		}

		public ObservableCollection<WELVINIAProgram> OriginPrograms { get; set; }

		public ObservableCollection<WELVINIAProgram> ListPrograms
		{
			get
			{
				// Built once and cached, so later changes to OriginPrograms are not picked up.
				// With OriginPrograms the order is its first item, then WEEKLY_PRGRAM, then its
				// remaining items. Without OriginPrograms it is NO_PRGRAM, WEEKLY_PRGRAM, then the
				// generated programs.
				if (this.listPrograms == null)
				{
					this.listPrograms = new ObservableCollection<WELVINIAProgram>();

					if (this.OriginPrograms != null)
					{
						// A non-null but empty OriginPrograms makes this index throw
						// ArgumentOutOfRangeException.
						this.listPrograms.Add(this.OriginPrograms[0]);

						this.listPrograms.Add(Constant.WEEKLY_PRGRAM);
						for (int i = 1; i < this.OriginPrograms.Count; i++)
						{
							this.listPrograms.Add(this.OriginPrograms[i]);
						}
					}
					else
					{
						this.listPrograms.Add(Constant.NO_PRGRAM);
						this.listPrograms.Add(Constant.WEEKLY_PRGRAM);
						foreach (WELVINIAProgram program in WELVINIAProgramSettingBuilder.GeneratePrograms())
							this.listPrograms.Add(program);
					}
				}
				return this.listPrograms;
			}
			set
			{
				this.SetProperty(ref this.listPrograms, value, "ListPrograms");
			}
		}

		public String DateString
		{
			get
			{
				// Only the date-range type shows "start-end"; every other Type, including null,
				// shows the single Date.
				if (this.Type == "DateRangeHolidaySchedule")
				{
					return this.startDate.ToString("yyyy/MM/dd") + "-" + this.endDate.ToString("yyyy/MM/dd");
				}
				else
					return this.date.ToString("yyyy/MM/dd");
			}
		}

		public String Type
		{ get; set; }

		public HolidayScheduleSettingItemViewModel(bool bol, String type, DateTime date, DateTime startdate, DateTime enddate, ObservableCollection<WELVINIAProgram> listprograms, WELVINIAProgram program, String description, byte holidaytype, byte typeofday, byte effect)
		{
			this.Type = type;
			this.date = date;
			this.enable = bol;
			this.startDate = startdate;
			this.endDate = enddate;
			// OriginPrograms is assigned before SelectedProgram because the setter indexes
			// ListPrograms, which is built from it on first access.
			this.OriginPrograms = listprograms;
			this.SelectedProgram = program;
			this.Description = description;
			this.selectedTypeOfDay = typeofday;
			this.selectedEffectYear = effect;
			this.selectedType = holidaytype;
		}

		public HolidayScheduleSettingItemViewModel(HolidayScheduleSettingItemViewModel src, int year, ObservableCollection<WELVINIAProgram> listprograms)
		{
			// Each date is moved to the target year, with the day clamped to that month's length.
			// For example, 29 February copied to year 2023 gives DaysInMonth = 28, so the result
			// is 28 February.
			this.Date = new DateTime(year, src.Date.Month, Math.Min(src.Date.Day, DateTime.DaysInMonth(year, src.Date.Month)));
			this.Type = src.Type;
			this.enable = src.enable;
			this.startDate = new DateTime(year, src.startDate.Month, Math.Min(src.startDate.Day, DateTime.DaysInMonth(year, src.startDate.Month)));
			this.endDate = new DateTime(year, src.endDate.Month, Math.Min(src.endDate.Day, DateTime.DaysInMonth(year, src.endDate.Month)));
			// The field is copied directly, bypassing the setter, so the program is not resolved
			// against listprograms and no UpdateSelectedProgram event fires.
			this.selectedProgram = src.selectedProgram;
			this.Description = src.Description;
			this.selectedType = src.selectedType;
			this.selectedEffectYear = src.selectedEffectYear;
			this.selectedTypeOfDay = src.selectedTypeOfDay;
			this.selectedProgram = src.selectedProgram;
			this.Week = src.Week;
			this.OriginPrograms = listprograms;
		}

		public HolidayScheduleSettingItemViewModel(ObservableCollection<WELVINIAProgram> listprograms)
		{
			// Dates stay at DateTime.MinValue, the codes stay 0 and Type stays null until set.
			this.OriginPrograms = listprograms;
		}

		/// <summary>
		/// Converts each row by its Type string. A null list returns null, and a null element
		/// throws at its Type check. Enable is copied only in the fallback branch.
		/// </summary>
		public static List<HolidaySchedule> GetFromHolidayScheduleSettingItems(List<HolidayScheduleSettingItemViewModel> holidayschedules)
		{
			if (holidayschedules == null)
				return null;
			List<HolidaySchedule> rets = new List<HolidaySchedule>();
			List<HolidayScheduleSettingItemViewModel> hs = holidayschedules;
			for (int i = 0; i < hs.Count; i++)
			{
				if (hs[i].Type == "DateRangeHolidaySchedule")
				{
					// A range entry uses StartDate as its Date.
					DateRangeHolidaySchedule h = new DateRangeHolidaySchedule()
					{
						Date = hs[i].StartDate,
						StartDate = hs[i].StartDate,
						EndDate = hs[i].EndDate,
						Description = hs[i].Description,
						HolidayScheduleType = hs[i].SelectedType,
						EffectingYear = hs[i].SelectedEffectYear,
						ProgramID = 0,
					};
					h.Program = hs[i].SelectedProgram;
					rets.Add(h);
				}
				else if (hs[i].Type == "FixedDayOfWeekSingleDayHoliday")
				{
					FixedDayOfWeekSingleDayHoliday h = new FixedDayOfWeekSingleDayHoliday()
					{
						Date = hs[i].Date,
						Week = Convert.ToByte(hs[i].Week),
						Description = hs[i].Description,
						HolidayScheduleType = hs[i].SelectedType,
						EffectingYear = hs[i].SelectedEffectYear,
						ProgramID = 0,
					};
					h.Program = hs[i].SelectedProgram;
					rets.Add(h);
				}

				else if (hs[i].Type == "FixedDateSingleDayHolidaySchedule")
				{
					FixedDateSingleDayHolidaySchedule h = new FixedDateSingleDayHolidaySchedule()
					{
						Date = hs[i].Date,
						Description = hs[i].Description,
						HolidayScheduleType = hs[i].SelectedType,
						EffectingYear = hs[i].SelectedEffectYear,
						ProgramID = 0,
					};
					h.Program = hs[i].SelectedProgram;
					rets.Add(h);
				}

				else
				{
					// Any unrecognised or null Type becomes a plain HolidaySchedule through the
					// single-item list helper.
					List<HolidaySchedule> holidays = GetListFromHolidayScheduleSettingItem(hs[i]);
					foreach (HolidaySchedule holiday in holidays)
					{
						rets.Add(holiday);
					}
				}
			}

			return rets;
		}

		/// <summary>
		/// Reads only its argument, not the instance it is called on, and builds the schedule from
		/// StartDate rather than Date.
		/// </summary>
		public HolidaySchedule GetFromHolidayScheduleSettingItem(HolidayScheduleSettingItemViewModel holidayschedule)
		{
			if (holidayschedule == null)
				return null;
			HolidaySchedule holiday = new HolidaySchedule(holidayschedule.StartDate, holidayschedule.SelectedProgram);

			return holiday;
		}

		public static List<HolidaySchedule> GetListFromHolidayScheduleSettingItem(HolidayScheduleSettingItemViewModel holidayschedule)
		{
			if (holidayschedule == null)
				return null;
			List<HolidaySchedule> rets = new List<HolidaySchedule>();
			// Wraps one plain HolidaySchedule built from Date, the resolved program and the
			// description, with Enable and the effect code copied. A null row returns null.
			HolidaySchedule holiday = new HolidaySchedule(holidayschedule.Date, holidayschedule.SelectedProgram, holidayschedule.Description)
			{
				Enable = holidayschedule.Enable,
				EffectingYear = holidayschedule.SelectedEffectYear
			};

			rets.Add(holiday);

			return rets;
		}
	}
}
