using System.Windows;
using System.Windows.Controls;
using QuaraRia.ViewModels;

namespace QuaraRia.Views
{
    /// <summary>
    /// Save confirmation dialog
    /// </summary>
    public partial class DialogSaveConfirmWindow : Window
    {
        /// <summary>
        /// Object to be saved
        /// </summary>
        public string strObject { get; set; }
        /// <summary>
        /// Dialog mode text
        /// </summary>
        public string strDialogeMode { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="saveObject">Object to be saved</param>
        /// <param name="dialogMode">Mode: 0=save, 1=duplicate, 2=change, 3=migrate</param>
        /// <param name="IsDarkMode">true for dark mode</param>
        public DialogSaveConfirmWindow(string saveObject, int dialogMode, bool IsDarkMode)
        {
            InitializeComponent();

            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);

            strObject = saveObject;

            // The same text is used in the message and as the confirm button label.
            switch (dialogMode)
            {
                case 0:
                    strDialogeMode = "保存";
                    break;
                case 1:
                    strDialogeMode = "複製";
                    break;
                case 2:
                    strDialogeMode = "変更";
                    break;
                case 3:
                    strDialogeMode = "移行";
                    break;
                // Any mode outside 0 to 3 is shown as save.
                default:
                    strDialogeMode = "保存";
                    break;
            }

            // The window binds to itself, so strObject and strDialogeMode are read once here;
            // later changes to them do not reach the view.
            DataContext = this;
        }

        /// <summary>
        /// Close button click
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing with × gives the same false result as Cancel; only the confirm button
            // returns true.
            DialogResult = false;
        }

        /// <summary>
        /// Save button click
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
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
