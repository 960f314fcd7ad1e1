/*
 * Entry page: reads the configuration file and the hole definition settings into one settings view
 * model, applies the theme, and hands that same object to each page it navigates to. The dark mode
 * checkbox writes the configuration back and restyles both the window and the page.
 */
using System.Windows;
using System.Windows.Controls;
using QuaraRia.Models;
using QuaraRia.ViewModels;

namespace QuaraRia.Views
{
    /// <summary>
    /// トップページ(各機能への入口)
    /// </summary>
    public partial class TopPage : Page
    {
        private DrillExpressSettingsViewModel SettingsVM = new DrillExpressSettingsViewModel();

        public TopPage()
        {
            InitializeComponent();
            // The settings are read anew each time, so a page that saved them shows its changes here.
            SettingsVM.GCDrillConfig = new GCDrillExpressConfig(GCDrillExpressGetFilePath.GetConfigFailePath());
            // Needs GCDrillConfig set first, since the configuration just read is what this call
            // is given.
            DrillExpressSettingsModel.GetHoleDefinitionSettings(SettingsVM.GCDrillConfig, ref SettingsVM);
            GCDrillExpressCommonEvent.SwitchTheme(this, SettingsVM.GCDrillConfig.IsDarkMode);
            DataContext = SettingsVM;
        }

        /// <summary>
        /// テーマ切り替え: 設定ファイルに保存し、ウィンドウとこのページに反映する
        /// </summary>
        private void DarkModeCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The whole configuration object is written to the file it was read from, not only the
            // theme.
            GCDrillExportJson.ExpJsonGeneric(GCDrillExpressGetFilePath.GetConfigFailePath(), SettingsVM.GCDrillConfig);
            // The window and the page are each switched here; the constructor switched only the
            // page.
            GCDrillExpressCommonEvent.SwitchTheme(Window.GetWindow(this), SettingsVM.GCDrillConfig.IsDarkMode);
            GCDrillExpressCommonEvent.SwitchTheme(this, SettingsVM.GCDrillConfig.IsDarkMode);
        }

        private void AssignHoleDefinitionButton_Click(object sender, RoutedEventArgs e)
        {
            // Each navigation passes this same SettingsVM object, not a copy.
            NavigationService.Navigate(new DrillExpressAssignHoleDefinitionPage(SettingsVM));
        }

        private void SettingsButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new DrillExpressSettingsPage(SettingsVM));
        }

        private void MigrationButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new DrillExpressMigrationPage(SettingsVM));
        }
    }
}
