/*
 * Opens the load and save dialog windows modally and returns the Path their view models hold once
 * each window closes.
 */
using WELVINIA.App.View;
using WELVINIA.App.ViewModel;
using WELVINIA.Framework.Resources.Properties;
using Microsoft.Win32;
using System.IO;
using System.Windows;

namespace WELVINIA.App.Utilities
{
    public class PopupDialog
    {
        #region LoadFile

        public static string ShowLoadFile(OperationMode mode)
        {
            LoadDialogView loadDialogView = new LoadDialogView(mode);
            loadDialogView.ShowDialog();
            // ShowDialog blocks until the window closes, so Path is read only after the user is
            // done. The cast requires the window's DataContext to be a LoadDialogViewModel.
            LoadDialogViewModel loadDialogViewModel = (LoadDialogViewModel)loadDialogView.DataContext;
            return loadDialogViewModel.Path;
        }

        #endregion LoadFile

        #region SaveFile

        public static string ShowSaveFile(OperationMode mode)
        {
            SaveFileDialogView saveFileDialogView = new SaveFileDialogView(mode);
            saveFileDialogView.ShowDialog();
            // Same pattern as ShowLoadFile: the DataContext must be a SaveFileDialogViewModel.
            SaveFileDialogViewModel saveFileDialogViewModel = (SaveFileDialogViewModel)saveFileDialogView.DataContext;
            return saveFileDialogViewModel.Path;
        }

        #endregion SaveFile
    }
}
