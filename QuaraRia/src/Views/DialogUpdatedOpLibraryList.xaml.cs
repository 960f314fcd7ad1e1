using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

using QuaraRia.ViewModels;

using QuaraRia.Models;

namespace QuaraRia.Views
{
    /// <summary>
    /// Dialog listing the updated operation libraries
    /// </summary>
    public partial class DialogUpdatedOpLibraryList : Window
    {
        /// <summary>
        /// Updated operation library list
        /// </summary>
        public UpdatedOpLibInfoList UpdatedOpLibInfoVM { get; set; }

        /// <summary>
        /// Message box result
        /// </summary>
        public MessageBoxResult Result { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="updatedOpLibInfos">Updated operation libraries</param>
        /// <param name="IsDarkMode">true for dark mode</param>
        public DialogUpdatedOpLibraryList(List<UpdatedOpLibInfo> updatedOpLibInfos,
                                     bool IsDarkMode)
        {
            InitializeComponent();

            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);

            // The entries are copied into a new list, so the caller's list is not bound to the
            // grid and later changes to it are not shown.
            UpdatedOpLibInfoVM = new UpdatedOpLibInfoList();
            foreach (UpdatedOpLibInfo updatedOpLibInfo in updatedOpLibInfos)
            {
                UpdatedOpLibInfoVM.UpdatedOpLibList.Add(updatedOpLibInfo);
            }

            // Set after the copy so the grid shows all entries on first display.
            DataContext = UpdatedOpLibInfoVM;

        }

        /// <summary>
        /// OK button click
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Opens the log folder
        /// </summary>
        private void OpenLogButton_Click(object sender, RoutedEventArgs e)
        {
            // The dialog stays open and DialogResult is not set, so the user can still choose OK
            // or Cancel.
            GCDrillExpressGetFilePath.OpenLogFolder();
        }

        /// <summary>
        /// Close button click
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Close and Cancel both return false; only OK returns true.
            DialogResult = false;
        }

        /// <summary>
        /// Cancel button click
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
