/*
 * Hosts the sort-settings page in a frame and reports through Result which button closed the
 * window. Save-and-sort takes the page's current view model, keeps a new one built from it in
 * ResetSettingsVM, asks the page to save, then closes; cancel only sets Result to false and
 * closes.
 */
using QuaraRia.Models;
using QuaraRia.ViewModels;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace QuaraRia.Views
{
    /// <summary>
    /// DrillExpressTpSortSettingFrame.xaml の相互作用ロジック
    /// </summary>
    public partial class DrillExpressTpSortSettingFrame : Page
    {
        SettingPathSortPage SettingSortPage = null;
        DrillExpressSettingsViewModel SettingsVM = new DrillExpressSettingsViewModel();
        public DrillExpressSettingsViewModel ResetSettingsVM = new DrillExpressSettingsViewModel();
        /// <summary>
        /// Read by the caller after the window closes; it stays false when the window is closed
        /// without either button.
        /// </summary>
        public bool Result { get; private set; }

        string ConfigFilePath = GCDrillExpressGetFilePath.GetConfigFailePath();

        public DrillExpressTpSortSettingFrame(SettingPathSortPage settingSortPage)
        {
            InitializeComponent();
            SettingsVM = settingSortPage.EditSettingsVM;
            SettingSortPage = settingSortPage;
            GCDrillExpressCommonEvent.SwitchTheme<DrillExpressTpSortSettingFrame>(this, SettingsVM.GCDrillConfig.IsDarkMode);
            TpSortSettingFrame.Navigate(SettingSortPage);
        }

        /// <summary>
        /// ツールパスソート条件設定ページ上にあるボタンをクリック時のイベント
        /// →　保存してソートボタンをクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveAndSortButton_Click(object sender, RoutedEventArgs e)
        {
            Result = true;
            // Taken again at click time so ResetSettingsVM is built from the page's view model
            // before the page saves.
            SettingsVM = SettingSortPage.EditSettingsVM;
            ResetSettingsVM = new DrillExpressSettingsViewModel(SettingsVM);
            SettingSortPage.SaveEditSettingsViewModel();
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// ツールパスソート条件設定ページ上にあるボタンをクリック時のイベント
        /// →　キャンセルボタンをクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SortCancelButton_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            Window.GetWindow(this).Close();
        }
    }
}
