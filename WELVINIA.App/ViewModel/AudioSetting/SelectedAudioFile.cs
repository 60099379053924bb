/*
 * A play list tree node that wraps a message together with its silent time and exposes display
 * values for the view. Its SelectedPlayCommand raises SelectedPlay with the command parameter,
 * which PlayAudioFileViewModel casts back to a SelectedAudioFile to find the entry to play.
 */
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    /// <summary>
    /// Item of the play list tree
    /// </summary>
    public class SelectedAudioFile :BindableBase
    {
        public DMRSDMessage SDMessage { get; set; }
        /// <summary>
        /// Counted in tenths of a second, as NodeSilentTime shows.
        /// </summary>
        public Int32 SilentTime { get; set; }

        #region Action

        /// <summary>
        /// Selecteds the play.
        /// </summary>
        public event Action<Object> SelectedPlay;
        #endregion

        #region Property
        /// <summary>
        /// Gets or sets whether the item is selected.
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            set
            {
                this.SetProperty(ref this.isSelected, value, () => this.IsSelected);
            }
            get
            {
                return isSelected;
            }
        }
        public bool IsExpanded { get; set; }

        /// <summary>
        /// Gets the forceground.
        /// </summary>
        /// <value>
        /// The forceground.
        /// </value>
        private string forceground;
        public string Forceground
        {
            set
            {
                this.SetProperty(ref this.forceground, value, () => this.Forceground);
            }
            get
            {
                // Computed once on first read, black when the target file exists and red
                // otherwise, then cached; the player screen sets it to red when a file fails.
                if (forceground == null)
                {
                    if (this.SDMessage != null && this.SDMessage.TargetSource != null
                        && System.IO.File.Exists(this.SDMessage.TargetSource.Path))
                    {
                        forceground = "#000000";
                    }
                    else
                    {
                        forceground = "#FF0000";
                    }
                }
                return forceground;
            }
        }

        /// <summary>
        /// Gets or sets the display node.
        /// </summary>
        /// <value>
        /// The display node.
        /// </value>
        private string nodeSilentTime;
        public string NodeSilentTime
        {
            set
            {
                this.SetProperty(ref this.nodeSilentTime, value, () => this.NodeSilentTime);
            }
            get
            {
                // Recomputed from SilentTime on every read, so any value set through the setter is
                // replaced; e.g. 25 gives "2.5" formatted into the NodeSilentTime resource.
                nodeSilentTime = String.Format(Resources.NodeSilentTime, (SilentTime * 0.1).ToString("0.0"));
                return nodeSilentTime;
            }
        }
        #endregion

        #region Command

        #region Select Play Command

        private ICommand selectedPlayCommand = null;

        public ICommand SelectedPlayCommand
        {
            get
            {
                if (selectedPlayCommand == null)
                {
                    selectedPlayCommand = new DelegateCommand(parma => OnSelectedPlayCommand(parma));
                }

                return selectedPlayCommand;
            }
        }

        private void OnSelectedPlayCommand(Object param)
        {
            // Does nothing when no handler is attached, as with nodes that have no target source.
            if (SelectedPlay != null)
            {
                SelectedPlay(param);
            }
        }
        #endregion

        #endregion
    }
}
