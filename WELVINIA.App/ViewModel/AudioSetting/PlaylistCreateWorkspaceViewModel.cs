/*
 * Backs the playlist tab of the audio settings, wrapping a grid view model built from the owner's
 * audio setting and offering Clear, Create and Play commands both as buttons and as context-menu
 * items. Create opens a modal popup for the selected playlist (or the first row), and the popup's
 * close handler copies the edited items back and recomputes duration and frequency. Play builds a
 * filtered copy of the selected playlist and shows it in a modal playback dialog. Clear resets the
 * selected playlists that hold data to empty slots, asking once for a single playlist or per
 * playlist otherwise. The `lists` field is rebuilt both by clearing and by the play-availability
 * check, so whichever ran last owns its contents.
 */
using WELVINIA.App.View.AudioSetting;
using WELVINIA.App.ViewModel.AudioSetting;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Behavior;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.MVVM.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.AudioSetting
{
	public class PlaylistCreateWorkspaceViewModel : AudioSettingWorkspaceViewModel
	{
		/// <summary>
		/// Set on each Create click and handed to the popup as the playlist being edited.
		/// </summary>
		WELVINIAPlayList selectedPlaylist;
		/// <summary>
		/// Owner whose AudioSetting supplies both Setting and the data for the grid.
		/// </summary>
		public AudioSettingMainViewModel father;
		PlaylistCreateGridViewModel playlist;
		/// <summary>
		/// Kept so the close handler can close the same popup window that was opened.
		/// </summary>
		private CreatePlaylistPopupView createPlaylist;
		/// <summary>
		/// Scratch list of selected playlists with at least one data item; OnClearFiles and
		/// CanDoActionPlay each replace it, and ClearRows removes entries from it as it works.
		/// </summary>
		List<WELVINIAAudioFile> lists = new List<WELVINIAAudioFile>();

		public PlaylistCreateWorkspaceViewModel(AudioSettingMainViewModel father)
		{
			this.father = father;
			this.Setting = father.AudioSetting;
			// The grid receives CommandContextMenus, so its context menu shares the lazily built
			// Clear, Create and Play commands.
			this.Playlist = new PlaylistCreateGridViewModel(father.AudioSetting.audiosetting, CommandContextMenus);
		}

		public override string DisplayName
		{
			get
			{
				// The getter ignores any stored name, so the tab title stays the resource string
				// even after the setter passes a value to the base.
				return WELVINIA.Framework.Resources.Properties.Resources.AudioSetting_Tab_PlayList;
			}
			set
			{
				base.DisplayName = value;
			}
		}

		public PlaylistCreateGridViewModel Playlist
		{
			get { return playlist; }
			set
			{
				SetProperty(ref playlist, value, "Playlist");
			}
		}

		/// <summary>
		/// アイコンのパス取得
		/// </summary>
		public override string Icon
		{
			get
			{
				return "/WELVINIA.App;component/Images/TabControl/icon_playlist.png";
			}
		}

		/// <summary>
		/// コマンド取得
		/// </summary>
		public override System.Collections.ObjectModel.ObservableCollection<CommandViewModel> Commands
		{
			get
			{
				// Built once on first read; later reads return the same collection in the order
				// Clear, Create, Play.
				if (commands == null)
				{
					commands = new System.Collections.ObjectModel.ObservableCollection<CommandViewModel>();
					commands.Add(new CommandViewModel(WELVINIA.Framework.Resources.Properties.Resources.Clear, this.ClearCommand));
					commands.Add(new CommandViewModel(WELVINIA.Framework.Resources.Properties.Resources.Create, this.CreatePlayListCommand));
					commands.Add(new CommandViewModel(WELVINIA.Framework.Resources.Properties.Resources.Play, this.PlayAudioFileCommand));
				}
				return commands;
			}
		}

		/// <summary>
		/// コンテキストメニューコマンド取得
		/// </summary>
		public override ObservableCollection<CommandViewModel> CommandContextMenus
		{
			get
			{
				if (commandContextMenus == null)
				{
					commandContextMenus = new System.Collections.ObjectModel.ObservableCollection<CommandViewModel>();
					commandContextMenus.Add(new CommandViewModel(WELVINIA.Framework.Resources.Properties.Resources.Clear, this.ClearCommand));
					commandContextMenus.Add(new CommandViewModel(WELVINIA.Framework.Resources.Properties.Resources.Create, this.CreatePlayListCommand));
					commandContextMenus.Add(new CommandViewModel(WELVINIA.Framework.Resources.Properties.Resources.Play, PlayAudioFileCommand));
				}
				return commandContextMenus;
			}
		}

		protected override bool CanDoAction()
		{
			// Requires both a grid and a selected row.
			if (Playlist != null && Playlist.SelectedFile != null)
			{
				return true;
			}
			return false;
		}

		private ICommand CreatePlayListCommand
		{
			// A new DelegateCommand is made on every read; it is enabled through CanDoActionAdd,
			// so only when at most one row is selected.
			get { return new DelegateCommand((param) => this.OnCreatePlaylistClicked(), (param) => this.CanDoActionAdd()); }
		}

		/// <summary>
		/// 作成ボタン クリック
		/// </summary>
		void OnCreatePlaylistClicked()
		{
			createPlaylist = new CreatePlaylistPopupView();
			var list = new ObservableCollection<WELVINIAPlayList>(playlist.Files.Cast<WELVINIAPlayList>());
			selectedPlaylist = (WELVINIAPlayList)playlist.SelectedFile;

			// With no selected row the popup edits the first row of the grid.
			if (selectedPlaylist == null)
			{
				selectedPlaylist = (WELVINIAPlayList)playlist.Files[0];
			}
			var viewModel = new CreatePlaylistPopupViewModel(this, selectedPlaylist);
			// Subscribed before ShowDialog, which blocks until the popup closes; the handler then
			// writes the edits back into the grid's playlists.
			viewModel.OnRequestCloseView += CreatePlayListPopup_OnRequestCloseView;
			createPlaylist.DataContext = viewModel;
			createPlaylist.ShowDialog();
		}

		/// <summary>
		/// 試聴ボタンクリック
		/// </summary>
		protected override void ExecutePlayAudioFile()
		{
			if (Playlist.SelectedFile != null)
			{
				var list = new ObservableCollection<WELVINIAPlayList>(Playlist.Files.Cast<WELVINIAPlayList>());
				// The row's index in Files picks the same playlist from the cast copy.
				int seleted = Playlist.Files.IndexOf(Playlist.SelectedFile);
				WELVINIAPlayList itemPlayListSelected = list[seleted];
				List<WELVINIAAudioFile> listsTest;
				// Playlists whose NumberItemHasData is zero produce no playback.
				if (itemPlayListSelected.NumberItemHasData != 0)
				{
					listsTest = new List<WELVINIAAudioFile>();
					// A fresh playlist carries the header fields so the item filter below fills a
					// new Items list rather than the grid's.
					WELVINIAPlayList itemPlayListForPlay = new WELVINIAPlayList();
					itemPlayListForPlay.Name = itemPlayListSelected.Name;
					itemPlayListForPlay.IDInNo = itemPlayListSelected.IDInNo;
					itemPlayListForPlay.Shuffle = itemPlayListSelected.Shuffle;
					itemPlayListForPlay.Interval = itemPlayListSelected.Interval;
					itemPlayListForPlay.Duration = itemPlayListSelected.Duration;
					itemPlayListForPlay.Channel = itemPlayListSelected.Channel;
					itemPlayListForPlay.BitRate = itemPlayListSelected.BitRate;
					itemPlayListForPlay.Frequency = itemPlayListSelected.Frequency;
					// Keeps only items with a message whose IDInNo is positive; for slots with IDs
					// 0, 5, 0, 7 the playback gets two items.
					foreach (var item in itemPlayListSelected.Items.Where(p => p.SDMessage != null && p.SDMessage.IDInNo > 0).ToList())
					{
						itemPlayListForPlay.Items.Add(item);
					}
					listsTest.Add(itemPlayListForPlay);
					var playAudioView = new PlayBackPlayList();
					var playAudioViewModel = new PlayBackListViewModel(listsTest);
					// The view model's CloseScreen closes the dialog, which ends ShowDialog.
					playAudioViewModel.CloseScreen += () =>
					{
						playAudioView.Close();
						playAudioView = null;
					};
					playAudioView.DataContext = playAudioViewModel;
					playAudioView.ShowDialog();
				}
			}
		}

		/// <summary>
		/// クロースビュー  プレイリスト編集  生成
		/// </summary>
		void CreatePlayListPopup_OnRequestCloseView(object sender, EventArgs e)
		{
			if (sender != null)
			{
				// The popup passes its edited playlists as the sender; each is matched to a grid
				// row by ID.
				var collection = sender as ObservableCollection<SelectedPlayListGridViewViewModel>;
				if (collection.Count > 0)
				{
					foreach (var item in collection)
					{
						var playList = (WELVINIAPlayList)Playlist.Files.FirstOrDefault(p => ((WELVINIAPlayList)p).ID == item.ID);
						if (playList != null)
						{
							playList.Items = item.Files.ToList();
							// Duration is the sum of the set messages' durations, e.g. 30 and 45
							// give 75.
							playList.Duration = item.Files.ToList().Where(p => p.SDMessage != null).Sum(p => p.SDMessage.Duration);
							// A playlist with duration above zero or -1 and frequency 0 gets
							// frequency 1; e.g. 75 with frequency 0 becomes 1, while frequency 3
							// stays. With duration 0 and no item whose IDInNo is positive,
							// frequency drops to 0.
							if ((playList.Duration > 0 || playList.Duration == -1) && playList.Frequency == 0)
							{
								playList.Frequency = 1;
							}
							else
							{
								if (playList.Duration == 0)
								{
									if (!item.Files.Any(P => P.SDMessage.IDInNo > 0))
									{
										playList.Frequency = 0;
									}
								}
							}
						}
					}
				}
			}
			// The popup is closed whether or not edits came back.
			if (createPlaylist != null)
			{
				createPlaylist.Close();
			}
		}

		protected override void OnClearFiles()
		{
			// Built from the grid's multi-selection, keeping only playlists that hold data.
			lists = new List<WELVINIAAudioFile>();

			if (Playlist.TestSelected != null)
			{
				foreach (var item in Playlist.TestSelected)
				{
					if (((WELVINIAPlayList)item).NumberItemHasData > 0)
					{
						lists.Add((WELVINIAAudioFile)item);
					}
				}
			}
			// One playlist gets a plain Yes/No prompt; several go to ClearRows with per-playlist
			// prompts.
			if (lists.Count == 1)
			{
				var result = CustomMessageBox.ShowDialog(string.Format(Resources.ConfirmClearPlaylist, ((WELVINIAPlayList)lists[0]).ID),
										 WELVINIA.Framework.Resources.Properties.Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo,
										 MessageBoxImage.Warning);
				if (result == WELVINIAMessageBoxResult.Yes)
				{

					foreach (var item in lists)
					{
						// After its slots are emptied, the playlist is renamed to a fixed prefix
						// plus its two-digit 1-based row position (index 4 gives 05), and
						// duration, frequency, interval and shuffle are reset.
						int i = Playlist.Files.IndexOf(item);
						// Each slot whose message has duration above zero, -1, or a positive
						// IDInNo is replaced by an empty message with OrderInPlaylist j + 1, so
						// slot count and order survive; index 2 becomes order 3.
						for (int j = 0; j < ((WELVINIAPlayList)Playlist.Files[i]).Items.Count; j++)
						{
							if (((WELVINIAPlayList)Playlist.Files[i]).Items[j].SDMessage.Duration > 0 || ((WELVINIAPlayList)Playlist.Files[i]).Items[j].SDMessage.Duration == -1 || ((WELVINIAPlayList)Playlist.Files[i]).Items[j].SDMessage.IDInNo > 0)
							{
								((WELVINIAPlayList)Playlist.Files[i]).Items.RemoveAt(j);
								((WELVINIAPlayList)Playlist.Files[i]).Items.Insert(j, new DMRSDMessageInPlayList() { OrderInPlaylist = j + 1, SDMessage = new DMRSDMessage(0) });
							}
						}


						(Playlist.Files[i] as WELVINIAPlayList).Name = "ﾌﾟﾚｲﾘｽﾄ" + (i + 1).ToString("00");
						(Playlist.Files[i] as WELVINIAPlayList).Duration = 0;
						(Playlist.Files[i] as WELVINIAPlayList).Frequency = 0;
						(Playlist.Files[i] as WELVINIAPlayList).Interval = 0;
						(Playlist.Files[i] as WELVINIAPlayList).Shuffle = false;
					}
				}
			}

			else if (lists.Count > 1)
			{
				ClearRows(lists);
			}
			// Forces a garbage collection, then sends 0 under the "GridPlaylistFocus" token to any
			// registered recipient.
			System.GC.Collect();
			Messenger.Default.Send<int>(0, "GridPlaylistFocus");
		}

		protected override bool CanDoActionAdd()
		{
			// Selecting more than one row disables Create even when a current row exists.
			if (Playlist != null && Playlist.SelectedItems != null && Playlist.SelectedItems.Count > 1)
			{
				return false;
			}
			else if (Playlist != null && Playlist.SelectedFile != null)
			{
				return true;
			}
			return false;
		}

		protected override bool CanDoActionPlay()
		{
			// Rebuilds the shared `lists` field as a side effect, using the same filter as
			// clearing.
			lists = new List<WELVINIAAudioFile>();
			if (Playlist.TestSelected != null)
			{
				foreach (var item in Playlist.TestSelected)
				{
					if (((WELVINIAPlayList)item).NumberItemHasData > 0)
					{
						lists.Add((WELVINIAAudioFile)item);
					}
				}
			}
			// Play is enabled only when exactly one selected playlist has data and the current
			// row's duration is not -1.
			if (Playlist != null && Playlist.TestSelected != null && lists.Count > 1)
			{
				return false;
			}
			if (Playlist != null && Playlist.SelectedFile != null && lists.Count == 1)
			{
				if (Playlist.SelectedFile.Duration == -1)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		protected override bool CanDoActionClear()
		{
			// Clear is enabled when any selected playlist has an item whose message IDInNo is
			// positive.
			List<WELVINIAPlayList> listPlaylist = new List<WELVINIAPlayList>();
			foreach (var item in playlist.TestSelected)
			{
				listPlaylist.Add((WELVINIAPlayList)item);
			}
			foreach (var item in listPlaylist)
			{
				foreach (var p in item.Items)
				{
					if (p.SDMessage != null && p.SDMessage.IDInNo > 0)
					{
						return true;
					}
				}
			}
			return false;
		}
		#region Private Method

		/// <summary>
		/// Works on the head of `lists` and recurses on the rest, prompting with the head's ID.
		/// YesToAll clears every remaining entry, Yes clears the head and continues, and No skips
		/// the head and continues. Any other result stops. For A, B and C, answering No then
		/// YesToAll leaves A and clears B and C.
		/// </summary>
		private void ClearRows(List<WELVINIAAudioFile> lists)
		{
			if (lists != null && lists.Count > 0)
			{
				WELVINIAMessageBoxResult result = CustomMessageBox.ShowDialogYesToAll(string.Format(Resources.ConfirmClearPlaylist, ((WELVINIAPlayList)lists[0]).ID),
													Resources.TitleMsgWarning, Resources.ButtonYesToAllClear, MessageBoxImage.Warning);
				if (result == WELVINIAMessageBoxResult.YesToAll)
				{
					foreach (var item in lists)
					{
						int i = Playlist.Files.IndexOf(item);
						for (int j = 0; j < ((WELVINIAPlayList)Playlist.Files[i]).Items.Count; j++)
						{
							// Here a slot counts as filled when its message has duration above
							// zero, -1, or a non-empty FileName, rather than a positive IDInNo.
							if (((WELVINIAPlayList)Playlist.Files[i]).Items[j].SDMessage.Duration > 0 ||
								((WELVINIAPlayList)Playlist.Files[i]).Items[j].SDMessage.Duration == -1 ||
								!string.IsNullOrEmpty(((WELVINIAPlayList)Playlist.Files[i]).Items[j].SDMessage.FileName))
							{
								((WELVINIAPlayList)Playlist.Files[i]).Items.RemoveAt(j);
								((WELVINIAPlayList)Playlist.Files[i]).Items.Insert(j, new DMRSDMessageInPlayList() { OrderInPlaylist = j + 1, SDMessage = new DMRSDMessage(0) });
							}
						}
						((WELVINIAPlayList)Playlist.Files[i]).Duration = 0;
						(Playlist.Files[i] as WELVINIAPlayList).Name = "ﾌﾟﾚｲﾘｽﾄ" + (i + 1).ToString("00");
						(Playlist.Files[i] as WELVINIAPlayList).Frequency = 0;
						(Playlist.Files[i] as WELVINIAPlayList).Interval = 0;
						(Playlist.Files[i] as WELVINIAPlayList).Shuffle = false;
					}
				}
				else if (result == WELVINIAMessageBoxResult.Yes)
				{
					var item = lists[0];
					if (item != null)
					{
						int i = Playlist.Files.IndexOf(item);
						for (int j = 0; j < ((WELVINIAPlayList)Playlist.Files[i]).Items.Count; j++)
						{
							if (((WELVINIAPlayList)Playlist.Files[i]).Items[j].SDMessage.Duration > 0 ||
								((WELVINIAPlayList)Playlist.Files[i]).Items[j].SDMessage.Duration == -1 ||
								!string.IsNullOrEmpty(((WELVINIAPlayList)Playlist.Files[i]).Items[j].SDMessage.FileName))
							{
								((WELVINIAPlayList)Playlist.Files[i]).Items.RemoveAt(j);
								((WELVINIAPlayList)Playlist.Files[i]).Items.Insert(j, new DMRSDMessageInPlayList() { OrderInPlaylist = j + 1, SDMessage = new DMRSDMessage(0) });
							}
						}
						// Same reset as the YesToAll branch, applied to the head only.
						Playlist.Files[i].Duration = 0;
						(Playlist.Files[i] as WELVINIAPlayList).Name = "ﾌﾟﾚｲﾘｽﾄ" + (i + 1).ToString("00");
						(Playlist.Files[i] as WELVINIAPlayList).Frequency = 0;
						(Playlist.Files[i] as WELVINIAPlayList).Interval = 0;
						(Playlist.Files[i] as WELVINIAPlayList).Shuffle = false;
						// Removing the head from the list shrinks it each round, so the recursion
						// ends when the count check at the top finds it empty.
						lists.Remove(item);
						ClearRows(lists);
					}
				}
				else if (result == WELVINIAMessageBoxResult.No)
				{
					var item = lists[0];
					if (item != null)
					{
						lists.Remove(item);
						ClearRows(lists);
					}
				}
			}
		}
		#endregion
	}
}
