// Stand-in for the Windows API Code Pack's common file dialog, which no registry serves here: the
// folder picker hands on to Windows Forms' FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public bool IsFolderPicker { get; set; }
        public string FileName => dialog.SelectedPath;

        /// <summary>Shows the folder picker; the owner window is not used by Windows Forms.</summary>
        public CommonFileDialogResult ShowDialog(object ownerWindow)
        {
            dialog.Description = Title;
            dialog.SelectedPath = InitialDirectory ?? string.Empty;
            return dialog.ShowDialog() == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose() => dialog.Dispose();
    }
}
