/*
 * Supplies the list of programs a schedule combobox binds to, either copied from the caller's list
 * or built as a default list. The Programs getter builds the default list whenever the backing
 * field is null, so assigning null through the setter is undone on the next read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Constant = WELVINIA.Framework.Domain.ProgramSetting.Schedule.Constant;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.Controls.WELVINIASchedule.ViewModel.ProgramSetting.Schedule
{
    public class ComboboxProgramViewModel
    {
        private ObservableCollection<WELVINIAProgram> programs;
        /// <summary>
        /// Copies the given list into a new ObservableCollection, so later changes to the caller's
        /// List do not reach the combobox.
        /// </summary>
        public ComboboxProgramViewModel(List<WELVINIAProgram> listprogram)
        {
            programs = new ObservableCollection<WELVINIAProgram>(listprogram);
        }
        public ComboboxProgramViewModel(){
            if (programs == null)
            {
                CreateListProgram();
            }
        }
        public ObservableCollection<WELVINIAProgram> Programs
        {
            get 
            {
                if (programs == null)
                {
                    CreateListProgram();
                }
                return programs;
            }
            set { programs = value; }
        }
        /// <summary>
        /// The default list starts with the no-program entry, then adds programs 1 through 24, for
        /// 25 items in all. Each program's name is built from Constant.Program_JP and its number.
        /// </summary>
        private void CreateListProgram()
        { 
            List<WELVINIAProgram> tmp = new List<WELVINIAProgram>();

            tmp.Add(Constant.NO_PRGRAM_JP);
            for (byte i = 1; i < 25; i++)
            {
                tmp.Add(new WELVINIAProgram(i, Constant.Program_JP + i));
            }
            programs = new ObservableCollection<WELVINIAProgram>(tmp);     
        }
    }
}
