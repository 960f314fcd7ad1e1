using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using QuaraRia.Models;
using QuaraRia.ViewModels;

namespace QuaraRia.Views
{
    /// <summary>
    /// DrillExpressTpOperationPreviewPage.xaml の相互作用ロジック
    /// </summary>
    public partial class DrillExpressTpOperationPreviewPage : Page
    {
        public bool IsDarkMode { get; set; }
        /// <summary>Some step got no toolpath; the caller then shows the error list.</summary>
        public bool IsLogOutput { get; private set; }
        internal DrillExpressSettingsViewModel SettingsVM { get; private set; } = new DrillExpressSettingsViewModel();
        private DrillExpressExecOperationsViewModel ExecOperationVM = new DrillExpressExecOperationsViewModel();
        private DrillExpressTpOperationListViewModel TpOpListVM = new DrillExpressTpOperationListViewModel();

        /// <summary>
        /// Builds the operations of the ticked groups from the tool search results, sorts them by
        /// the sort rules and shows them; the assignment log and the steps left without a
        /// toolpath go back through logs and errors.
        /// </summary>
        public DrillExpressTpOperationPreviewPage(DrillExpressSettingsViewModel deSettingsVM, DrillExpressExecOperationsViewModel deExecOpVM,
            ObservableCollection<OpToolSearch> toolSearchResult, ref List<LogString> logs, ref List<TpOpAssignError> errors)
        {
            InitializeComponent();
            SettingsVM = deSettingsVM;
            ExecOperationVM = deExecOpVM;
            IsDarkMode = SettingsVM.GCDrillConfig.IsDarkMode;
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);

            IsLogOutput = CreateTpOperationModel.SetSelectTooltoHoleGroup(SettingsVM.GCDrillGVal.GCSettings.op_library_folder,
                ExecOperationVM.HoleGrp_AssignTree, toolSearchResult, ref logs, out TpOperationList tpOpList, ref errors);
            TpOpListVM.TpOperations = CreateTpOperationModel.SortTpOperationList(SettingsVM, tpOpList);
            DataContext = TpOpListVM;
            // Checking the first order draws the tree and saves the list.
            SolidPlaneToolRadioButton.IsChecked = true;
        }

        // Tree templates of the four orders: 0 ソリッド>工具平面>工具, 1 ソリッド>工具>工具平面,
        // 2 工具>ソリッド>工具平面, 3 工具
        private static readonly string[] PreviewTreeTemplateKeys =
            { "SolidPlaneToolTemplate", "SolidToolPlaneTemplate", "ToolSolidPlaneTemplate", "ToolOperationTemplate" };

        /// <summary>
        /// Redraws the tree in the chosen order and saves the list in that order for the
        /// toolpath creation.
        /// </summary>
        private void RefreshPreview()
        {
            TpOpListVM.SetPreviewTree();
            TpOperationTreeView.ItemTemplate = (DataTemplate)FindResource(PreviewTreeTemplateKeys[TpOpListVM.PreviewMode]);
            TpOperationTreeView.ItemsSource = TpOpListVM.PreviewMode < 2 ? (IEnumerable)TpOpListVM.SolidTree : TpOpListVM.ToolTree;
            ChangeToolButton.IsEnabled = false;
            string jsonPath = GCDrillExpressGetFilePath.JsonTpOperationPath();
            if (jsonPath != string.Empty) GCDrillExportJson.ExpJsonGeneric(jsonPath, TpOpListVM.TpOperations);
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new DrillExpressAssignHoleDefinitionPage(SettingsVM, ExecOperationVM));
        }

        private void PreviewModeRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            TpOpListVM.PreviewMode = Convert.ToInt32(((RadioButton)sender).Tag);
            RefreshPreview();
        }

        private void TpOperationTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only an operation has a tool to change.
            if (TpOperationTreeView.SelectedItem is TpOperationViewModel opVM)
            {
                TpOpListVM.TpOperationInfo = new TpOperationInfoViewModel(opVM.TpOperation);
                ChangeToolButton.IsEnabled = true;
            }
            else
            {
                ChangeToolButton.IsEnabled = false;
            }
        }

        private void MoveUpButton_Click(object sender, RoutedEventArgs e) => MoveSelectedNode(true);

        private void MoveDownButton_Click(object sender, RoutedEventArgs e) => MoveSelectedNode(false);

        /// <summary>
        /// Moves the selected operation past its neighbour, or the selected tool, plane or solid
        /// block past the neighbouring block of its level, then redraws.
        /// </summary>
        private void MoveSelectedNode(bool IsMoveUpper)
        {
            object selected = TpOperationTreeView.SelectedItem;
            TpOperationList tpOpList = TpOpListVM.TpOperations;
            int previewMode = TpOpListVM.PreviewMode;
            if (selected is TpOperationViewModel opVM)
            {
                int moveId = opVM.OperNumber - 1;
                int destId = IsMoveUpper ? moveId - 1 : moveId + 1;
                if (destId < 0 || destId >= tpOpList.OperationList.Count) return;
                CreateTpOperationModel.MoveTpOperationByOperation(moveId, destId, ref tpOpList);
            }
            else if (selected is TpOperationToolViewModel toolVM)
                CreateTpOperationModel.MoveTpOperationByTool(toolVM, previewMode, IsMoveUpper, ref tpOpList);
            else if (selected is TpOperationPlaneViewModel planeVM)
                CreateTpOperationModel.MoveTpOperationByPlane(planeVM, previewMode, IsMoveUpper, ref tpOpList);
            else if (selected is TpOperationSolidViewModel solidVM)
                CreateTpOperationModel.MoveTpOperationBySolid(solidVM, previewMode, IsMoveUpper, ref tpOpList);
            else
                return;
            TpOpListVM.TpOperations = tpOpList;
            RefreshPreview();
        }

        /// <summary>
        /// Edits the sort rules in their own window; after "保存してソート" the operations are
        /// sorted again by the saved rules.
        /// </summary>
        private void SortButton_Click(object sender, RoutedEventArgs e)
        {
            DrillExpressTpSortSettingFrame sortFrame = new DrillExpressTpSortSettingFrame(new SettingPathSortPage(null, SettingsVM));
            MainView sortWindow = new MainView(sortFrame);
            sortWindow.Owner = MainView.FindParentWindow(this);
            sortWindow.ShowDialog();
            if (sortFrame.Result)
            {
                SettingsVM = sortFrame.ResetSettingsVM;
                TpOpListVM.TpOperations = CreateTpOperationModel.SortTpOperationList(SettingsVM, TpOpListVM.TpOperations);
                RefreshPreview();
            }
        }

        /// <summary>
        /// Picks another of the selected operation's candidate tools in its own window.
        /// </summary>
        private void ChangeToolButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(TpOperationTreeView.SelectedItem is TpOperationViewModel opVM)) return;
            DrillExpressTpOperationChangeTool changeToolPage = new DrillExpressTpOperationChangeTool(SettingsVM, TpOpListVM);
            MainView changeToolWindow = new MainView(changeToolPage);
            changeToolWindow.Owner = MainView.FindParentWindow(this);
            changeToolWindow.ShowDialog();
            if (changeToolPage.Result)
            {
                opVM.TpOperation.UseTool = changeToolPage.ChangeTool;
                RefreshPreview();
            }
        }
    }
}
