/*
 * Lets the user pick hole steps from a hole definition list, first the edited file's and then any
 * .hldef file they choose, and hands the picked steps back to whoever opened the page. Opening a
 * file swaps in a new view model and rebinds the page to it. Add or Cancel sets Result and closes
 * the window holding the page, after which the caller reads Result and SelectStepList.
 */
using Microsoft.Win32;
using QuaraRia.Models;
using QuaraRia.ViewModels;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace QuaraRia.Views
{
    /// <summary>
    /// 他の穴形状定義から穴段を選ぶページ(MainViewのウィンドウで表示)
    /// </summary>
    public partial class SettingHoleStepReferencePage : Page
    {
        private ReferenceHoleDefinitionViewModel RefHoleDefVM = new ReferenceHoleDefinitionViewModel();

        /// <summary>
        /// 追加で閉じたときtrue
        /// </summary>
        public bool Result { get; private set; }
        /// <summary>
        /// 選んだ穴段(段番号順)
        /// </summary>
        public List<DefineStep> SelectStepList { get; private set; } = new List<DefineStep>();

        public SettingHoleStepReferencePage(DrillExpressSettingsViewModel deSettingsVM)
        {
            InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, deSettingsVM.GCDrillConfig.IsDarkMode);
            // 最初は編集中のファイルの穴形状定義を表示する
            RefHoleDefVM.refHoleDefFile = deSettingsVM.GCDrillGVal.SettingFilePath;
            // ToList gives the page its own list object, so replacing or reordering this list
            // leaves the edited file's list as it is.
            RefHoleDefVM.HoleDefinitionList = deSettingsVM.HoleDefinitionVM.HoleDefinitionList.ToList();
            DataContext = RefHoleDefVM;
        }

        private void OpenReferenceFileButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "穴属性定義ファイルを選択";
            openFileDialog.Filter = "穴属性定義ファイル(*.hldef)|*.hldef";
            // The dialog opens in the folder of the file whose definitions are shown now.
            openFileDialog.InitialDirectory = Path.GetDirectoryName(RefHoleDefVM.refHoleDefFile);
            openFileDialog.CheckFileExists = true;
            // A cancelled dialog keeps the current list.
            if (openFileDialog.ShowDialog() != true) return;

            // A fresh view model leaves nothing of the previous file behind, and the DataContext
            // is set again because the bindings still point at the old object.
            RefHoleDefVM = new ReferenceHoleDefinitionViewModel();
            DrillExpressSettingsModel.GetHoleDefinitionSettings(openFileDialog.FileName, ref RefHoleDefVM);
            DataContext = RefHoleDefVM;
        }

        private void AddStepButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItems follow the order of clicking, so sorting by step_id returns the steps
            // in step order: picking step 3 and then step 1 gives 1, 3.
            SelectStepList = HoleStepListBox.SelectedItems.Cast<DefineStep>().OrderBy(s => s.step_id).ToList();
            // Add with nothing selected ends like Cancel.
            Result = SelectStepList.Count > 0;
            Window.GetWindow(this).Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            Window.GetWindow(this).Close();
        }
    }
}
