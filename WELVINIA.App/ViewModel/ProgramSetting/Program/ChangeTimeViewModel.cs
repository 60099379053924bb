/*
 * Backs the dialog that sets a program's change time. Content must hold a DateTimeViewModel before
 * OK is pressed. OK parses the selected hour, minute and second into an HourInDay, stores it on
 * the shared program setting, passes it to the parent editor and then raises Close.
 */
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class ChangeTimeViewModel : ViewModelBase
    {
        public event Action Close;

        EditProgramViewModel father;
        ProgramSettingViewModel programSetting;

        private string description;

        public ChangeTimeViewModel(ProgramSettingViewModel programSetting, EditProgramViewModel father)
        {
            this.father = father;
            this.programSetting = programSetting;
        }

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }
        private ICommand okCommand;
        
        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(param => { Save(); });
                }
                return okCommand;
            }
        }

        /// <summary>
        /// If Parse returns null, nothing is stored but Close is still raised. A Content that is
        /// not a DateTimeViewModel throws on the cast. The catch rethrows every exception
        /// unchanged, so Close is not raised and the caller sees the error.
        /// </summary>
        private void Save()
        {
            try
            {
                    var start = HourInDay.Parse(((DateTimeViewModel)Content).SelectedHour, 
                                                    ((DateTimeViewModel)Content).SelectedMinute,
                                                    ((DateTimeViewModel)Content).SelectedSecond);
                    if (start != null)
                    {
                        // The setting is stored before the parent is told about the new time.
                        programSetting.ProgramSetting.Setting.ProgramChangeTime = start;
                        father.ChangeStartTime(start);
                    }
                    if (this.Close != null)
                    {
                        this.Close();
                    }


            }
            catch
            {
                throw;
            }
        }

        private object content;

        public object Content
        {
            get { return content; }
            set { SetProperty(ref content, value); }
        }
    }
}
