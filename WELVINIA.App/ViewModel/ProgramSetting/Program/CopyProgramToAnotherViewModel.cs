/*
 * Backs a dialog that copies one program's schedule settings onto another program. The constructor
 * offers every program except the source, matched by ID, as a destination. Copying needs a
 * destination other than the source and the user's confirmation. It then gives the destination a
 * deep copy of the source's Settings, raises UpdatePrograms and asks the view to close.
 */
namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    using WELVINIA.Framework.Domain.ProgramSetting.Program;
    using WELVINIA.Framework.Resources.Properties;
    using WELVINIA.Infrastructure.MVVM;
    using WELVINIA.Infrastructure.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Windows.Input;
    using WELVINIA.Infrastructure.MessageBox;

    /// <summary>
    /// Raised after a copy, with the source program as sender and null event arguments.
    /// </summary>
    [Serializable]
    public class CopyProgramToAnotherViewModel : ViewModelBase
    {
        public event EventHandler UpdatePrograms;

        public event Action Close;

        private WELVINIAProgram sourceProgram;
        private ObservableCollection<WELVINIAProgram> allProgram;

        /// <summary>
        /// Builds a new collection, so the caller's list is not changed when programs are shown or
        /// picked here.
        /// </summary>
        public CopyProgramToAnotherViewModel(
            ObservableCollection<WELVINIAProgram> allProgram,
            WELVINIAProgram sourceProgram)
        {
            this.sourceProgram = sourceProgram;
            this.AllProgram = new ObservableCollection<WELVINIAProgram>();
            foreach (var item in allProgram)
            {
                if (sourceProgram.ID != item.ID)
                {
                    this.AllProgram.Add(item);
                }
            }
        }

        public string SourceName
        {
            get
            {
                return this.sourceProgram.Name;
            }
        }

        public ObservableCollection<WELVINIAProgram> AllProgram
        {
            get
            {
                return allProgram;
            }
            private set
            {
                SetProperty(ref allProgram, value, "AllProgram");
            }
        }

        private WELVINIAProgram selectedProgram;

        public WELVINIAProgram DestinationProgram
        {
            get
            {
                return selectedProgram;
            }
            set
            {
                SetProperty(ref selectedProgram, value, "DestinationProgram");
            }
        }

        private ICommand copyCommand;

        public ICommand CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    copyCommand = new DelegateCommand((parm) => { this.OnCopy(); });
                }
                return copyCommand;
            }
        }

        /// <summary>
        /// A missing destination, or one with the source's ID, shows an error and copies nothing.
        /// </summary>
        private void OnCopy()
        {
            if (this.DestinationProgram == null || this.DestinationProgram.ID == this.sourceProgram.ID)
            {
                CustomMessageBox.ShowDialogError(Resources.ErrorInputInformation);
                return;
            }

            if (CustomMessageBox.ShowDialogConfirm(Resources.ConfirmCopyToProgram, WELVINIAMessageBoxButton.YesNo) == WELVINIAMessageBoxResult.Yes)
            {
                // Serializing and deserializing produces new ScheduleTimeline objects, so later
                // edits to either program don't affect the other.
                MemoryStream destinationSettings = SerializationService.SerializeToStream(this.sourceProgram.Settings);             
                // The destination's old list is emptied before its Settings reference is replaced
                // with the copy.
                this.DestinationProgram.Settings.Clear();
                this.DestinationProgram.Settings = (List<ScheduleTimeline>)SerializationService.DeserializeFromStream(destinationSettings);
                if (this.UpdatePrograms != null)
                {
                    this.UpdatePrograms(sourceProgram, null);
                }
                // Close runs last, after listeners have been told through UpdatePrograms.
                if (this.Close != null)
                {
                    this.Close();
                }

            }
        }
    }
}
