/*
 * Shows a small message bound to the given settings, with the log folder button only when asked
 * for.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using QuaraRia.Models;

namespace QuaraRia.Views
{
    /// <summary>
    /// 小さいメッセージ(保存完了は3秒後に自動で閉じる、エラーはログフォルダボタン付き可)
    /// </summary>
    public partial class DrillExpressMessageBoxMiniWindow : Window
    {
        public DrillExpressMessageBoxMiniWindow(MessageBoxSettings settings, bool IsDarkMode, bool IsVisLogButton)
        {
            InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);
            // Collapsed rather than Hidden, so the absent button takes no space in the layout.
            LogFolderButton.Visibility = IsVisLogButton ? Visibility.Visible : Visibility.Collapsed;
            DataContext = settings;

            // Mode 0 is the save-completed notice, which closes itself after 3 seconds; mode 1
            // (error) stays until closed.
            if (settings.messageBoxMode == 0)
            {
                DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
                // Stopping the timer before closing makes it fire only once, so Close is not
                // called again on the closed window.
                timer.Tick += (s, e) => { timer.Stop(); Close(); };
                timer.Start();
            }
        }

        private void LogFolderButton_Click(object sender, RoutedEventArgs e)
        {
            GCDrillExpressGetFilePath.OpenLogFolder();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
