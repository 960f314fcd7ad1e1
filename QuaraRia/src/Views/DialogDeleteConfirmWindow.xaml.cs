/*
 * Asks the user to confirm a deletion, showing the name passed in.
 */
using System.Windows;

namespace QuaraRia.Views
{
    /// <summary>
    /// 削除確認ダイアログ
    /// </summary>
    public partial class DialogDeleteConfirmWindow : Window
    {
        /// <summary>
        /// 削除対象
        /// </summary>
        public string strObject { get; set; }

        public DialogDeleteConfirmWindow(string deleteObject, bool IsDarkMode)
        {
            InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);
            strObject = deleteObject;
            // The window is its own DataContext so the XAML can bind strObject; Delete sets
            // DialogResult true and Cancel false, which closes the window when it was opened with
            // ShowDialog.
            DataContext = this;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
