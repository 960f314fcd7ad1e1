/*
 * Asks the user to choose among up to three buttons, showing only those whose text is set, and
 * leaves the choice in Result for the caller to read after the window closes. Each button stores
 * its result before closing, and any other way of closing leaves the Cancel default in place.
 */
using System.Windows;

namespace QuaraRia.Views
{
    /// <summary>
    /// メッセージボックス(OK:保存 / NG:変更を破棄 / キャンセル)
    /// </summary>
    public partial class DrillExpressMessageBoxWindow : Window
    {
        /// <summary>
        /// OK, No (NG button) or Cancel; closing with × gives Cancel.
        /// </summary>
        public MessageBoxResult Result { get; private set; } = MessageBoxResult.Cancel;

        public DrillExpressMessageBoxWindow(MessageBoxSettings settings, bool IsDarkMode)
        {
            InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);
            // A button whose text is empty is not shown.
            OKButton.Visibility = string.IsNullOrEmpty(settings.buttonTextOK) ? Visibility.Collapsed : Visibility.Visible;
            NGButton.Visibility = string.IsNullOrEmpty(settings.buttonTextNG) ? Visibility.Collapsed : Visibility.Visible;
            CancelButton.Visibility = string.IsNullOrEmpty(settings.buttonTextCancel) ? Visibility.Collapsed : Visibility.Visible;
            DataContext = settings;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            Close();
        }

        private void NGButton_Click(object sender, RoutedEventArgs e)
        {
            // The NG button is reported as MessageBoxResult.No, the one result whose name differs
            // from its button's.
            Result = MessageBoxResult.No;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            Close();
        }
    }
}
