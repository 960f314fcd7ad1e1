/*
 * Edits the tool path sort conditions on a settings object built from the one passed in, both as a
 * settings page tab and inside the sort frame. The page and, when one is given, the frame share
 * that object as DataContext. Opening a sort definition file replaces the object, so the
 * DataContext is set again afterwards. The up and down buttons reorder the selected entry in the
 * list a ListBox shows, and saving writes the sort settings of the current object.
 */
using QuaraRia.Models;
using QuaraRia.ViewModels;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace QuaraRia.Views
{
    /// <summary>
    /// ツールパスソート条件の編集ページ(設定ページのタブ、ソート設定フレームで表示)
    /// </summary>
    public partial class SettingPathSortPage : Page
    {
        private Frame SettingFrame;
        private DrillExpressSettingsViewModel _EditSettingsVM = new DrillExpressSettingsViewModel();
        /// <summary>
        /// 編集中の設定(ファイルを開くと置き換わる)
        /// </summary>
        public DrillExpressSettingsViewModel EditSettingsVM => _EditSettingsVM;

        public SettingPathSortPage(Frame settingsFrame, DrillExpressSettingsViewModel deSettingsVM)
        {
            InitializeComponent();
            // The page edits its own view model, not the caller's object; callers get the edits
            // through EditSettingsVM.
            _EditSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
            GCDrillExpressCommonEvent.SwitchTheme(this, _EditSettingsVM.GCDrillConfig.IsDarkMode);
            SettingFrame = settingsFrame;
            SetDataContext();
        }

        // 設定ページはフレームのDataContextから変更を確認する
        private void SetDataContext()
        {
            this.DataContext = _EditSettingsVM;
            // The sort window of the preview page passes no frame, so there only the page gets the
            // settings.
            if (SettingFrame != null) SettingFrame.DataContext = _EditSettingsVM;
        }

        private void OpenSortDefinitionButton_Click(object sender, RoutedEventArgs e)
        {
            // Passed by ref so the call can put settings read from a file in place of the field;
            // the bindings keep the old object until SetDataContext runs.
            DrillExpressSettingsModel.OpenSortDefinitionFile(this, ref _EditSettingsVM);
            SetDataContext();
        }

        private void CopySortDefinitionButton_Click(object sender, RoutedEventArgs e)
        {
            DrillExpressSettingsModel.CopySortDefinitionFile(ref _EditSettingsVM);
        }

        /// <summary>
        /// Each button's Tag holds the ListBox whose selected entry it moves; a shift of -1 moves
        /// up and 1 moves down.
        /// </summary>
        private void MoveUpButton_Click(object sender, RoutedEventArgs e) => MoveSelectedItem((ListBox)((Button)sender).Tag, -1);

        private void MoveDownButton_Click(object sender, RoutedEventArgs e) => MoveSelectedItem((ListBox)((Button)sender).Tag, 1);

        // 選択した項目を1つ上または下に移動する
        private void MoveSelectedItem(ListBox listBox, int shift)
        {
            IList items = (IList)listBox.ItemsSource;
            int index = listBox.SelectedIndex;
            int newIndex = index + shift;
            // No selection (index -1) or a move past either end does nothing: index 0 with a shift
            // of -1 gives -1 and returns.
            if (index < 0 || newIndex < 0 || newIndex >= items.Count) return;
            object item = items[index];
            // The entry moves within the bound source list itself: with index 2 and a shift of -1
            // it is removed at 2 and inserted at 1.
            items.RemoveAt(index);
            items.Insert(newIndex, item);
            // Selecting the entry again at its new place lets repeated clicks keep moving the same
            // entry.
            listBox.SelectedIndex = newIndex;
        }

        private void SavePathSortButton_Click(object sender, RoutedEventArgs e)
        {
            bool? result = GCDrillExpressCommonEvent.SaveConfirmDialobShow(this, "ツールパスソート条件", 0, _EditSettingsVM.GCDrillConfig.IsDarkMode);
            // Only an explicit yes saves; false, or null from a closed dialog, leaves the file as
            // it is.
            if (result == true)
            {
                SaveEditSettingsViewModel();
                GCDrillExpressCommonEvent.SaveCompletedDialogShow(this, "ツールパスソート条件を保存しました", _EditSettingsVM.GCDrillConfig.IsDarkMode);
            }
        }

        /// <summary>
        /// Writes the sort file; the settings page and the sort frame call this too.
        /// </summary>
        public void SaveEditSettingsViewModel()
        {
            _EditSettingsVM.PathSortVM.WriteSettings();
        }
    }
}
