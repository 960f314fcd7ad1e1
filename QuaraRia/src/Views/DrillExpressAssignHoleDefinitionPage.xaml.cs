/*
 * Runs the hole-definition page of the drilling workflow. On first construction it analyzes
 * cylinder solids and tool planes into hole groups, turns them into an assignment tree on
 * DrillExpressExecOperationsViewModel, and binds the page to that view model. The handlers all
 * edit that one shared view model: the text box and filter panel narrow which tree rows are
 * visible, modal dialogs change a group's tool plane or hole definition, and tri-state checkboxes
 * mark which solids, planes, groups and geometries get a toolpath. The preview button searches the
 * tool library for each checked group on a background task while a progress overlay advances, then
 * moves to the preview page and writes the collected log.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using QuaraRia.Models;
using QuaraRia.ViewModels;
using Mastercam.IO.Interop;


namespace QuaraRia.Views
{
    /// <summary>
    /// DrillExpressAssignHoleDefinitionPage.xaml の相互作用ロジック
    /// </summary>
    public partial class DrillExpressAssignHoleDefinitionPage : Page
    {
        /// <summary>
        /// Taken from the settings configuration in both constructors and passed to the theme
        /// switch, so the page and every dialog it opens use the same light or dark look.
        /// </summary>
        public bool IsDarkMode { get; set; }
        /// <summary>
        /// Analysis results, filled by reference in the first constructor; the second constructor
        /// keeps these empty initializer instances and relies on the view model it is given
        /// instead.
        /// </summary>
        HoleGroupList AnlsHlGrp = new HoleGroupList();
        ToolPlaneList AnlsTlPln = new ToolPlaneList();
        DrillExpressSettingsViewModel SettingsVM = new DrillExpressSettingsViewModel();
        /// <summary>
        /// The page's DataContext and the one state every handler reads and writes; the second
        /// constructor replaces it with an existing instance instead of building a new tree.
        /// </summary>
        DrillExpressExecOperationsViewModel ExecOperationVM = new DrillExpressExecOperationsViewModel();
        /// <summary>
        /// Tool search results for one preview run: recreated before each run, filled on the
        /// background task, then handed to the preview page.
        /// </summary>
        ObservableCollection<OpToolSearch> tlSearchResult = new ObservableCollection<OpToolSearch>();
        Logger logger = new Logger();
        /// <summary>
        /// Log lines for one preview run; they are only passed to the logger in the finally block
        /// of TpPreviewCreateProgress, so a run that stops early writes none of them.
        /// </summary>
        List<LogString> TpPreviewLogs = new List<LogString>();
        /// <summary>
        /// Builds the page from scratch: analyzes the current model, assigns hole definitions to
        /// the detected groups, prepares the filter state and binds the view model.
        /// </summary>
        public DrillExpressAssignHoleDefinitionPage(DrillExpressSettingsViewModel deSettingsVM)
        {
            InitializeComponent();

            AnlsHlGrp = new HoleGroupList();
            AnlsTlPln = new ToolPlaneList();
            ExecOperationVM = new DrillExpressExecOperationsViewModel();
            // Builds the page's own settings view model from the one passed in, and all
            // configuration reads on this page go through it.
            SettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);

            //円柱ソリッドおよび工具平面を解析し，穴グループを検出する
            List<LogString> logs = new List<LogString>();
            logs.Add(new LogString("--------------------------------------------------", false));
            logs.Add(new LogString("穴形状解析を実行:" + GCDrillExpressGetFilePath.GetMcamFileName(), true));
            // Reads the search settings and fills AnlsHlGrp and AnlsTlPln by reference; the group
            // count logged next is taken from the filled list, so zero groups still log as 0
            // patterns.
            AnalysisHoleGroupsModel.AnalyzeCylinderModelAndToolPlane(SettingsVM.GCDrillConfig.SearchHoleSettings,
                                                                       ref AnlsHlGrp, ref AnlsTlPln);
            // Set to true with no condition, so the assignment block below runs on every first
            // construction.
            bool isAnalyzed = true;
            LogString log = new LogString(AnlsHlGrp.HoleGroups.Count.ToString() + "パターンの穴グループを検出");
            logs.Add(log);
            logs.Add(new LogString(""));
            // The analysis log is written at once, separately from any later preview log.
            logger.LogList(logs);


            IsDarkMode = SettingsVM.GCDrillConfig.IsDarkMode;
            // Applied after InitializeComponent so that the named elements the theme switch may
            // touch already exist.
            GCDrillExpressCommonEvent.SwitchTheme<DrillExpressAssignHoleDefinitionPage>(this, IsDarkMode);

            if (isAnalyzed)
            {
                // Set before assignment so the tool-plane handlers can later look up each group's
                // original plane by its holeplane value in this same list.
                ExecOperationVM.TlPlaneList = AnlsTlPln;
                HoleAssignOperationModel.AssignOperationModel(SettingsVM, AnlsHlGrp, AnlsTlPln, ref ExecOperationVM);
            }
            // Order matters: the tree is sorted, filtered with an empty word under the filter that
            // exists now, and the popup list is reset; only then is HoleGroupFilter replaced by
            // one built from the finished tree.
            ExecOperationVM.SortHoleGroupAssign();
            ExecOperationVM.FilterHoleGroupAssignTreeVisiblity(string.Empty, ExecOperationVM.HoleGroupFilter);
            ExecOperationVM.FilterHoleGroupAssignTreePopupList(string.Empty);
            ExecOperationVM.HoleGroupFilter = new HoleGroupFilterViewModel(ExecOperationVM.HoleGrp_AssignTree);
            // Assigned last so bindings see the sorted, filtered tree and the new filter at once.
            DataContext = ExecOperationVM;
        }
        /// <summary>
        /// Rebuilds the page over an existing view model without running analysis again, keeping
        /// every assignment and checkbox state held in deExecOpVM.
        /// </summary>
        public DrillExpressAssignHoleDefinitionPage(DrillExpressSettingsViewModel deSettingsVM, DrillExpressExecOperationsViewModel deExecOpVM)
        {
            InitializeComponent();
            ExecOperationVM = deExecOpVM;
            SettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
            IsDarkMode = SettingsVM.GCDrillConfig.IsDarkMode;
            GCDrillExpressCommonEvent.SwitchTheme<DrillExpressAssignHoleDefinitionPage>(this, IsDarkMode);
            DataContext = ExecOperationVM;
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // A new TopPage is created, so none of this page's state goes with the navigation.
            TopPage topPage = new TopPage();
            NavigationService.Navigate(topPage);
        }
        private void AllFitButton_Click(object sender, RoutedEventArgs e)
        {
            Mastercam.IO.GraphicsManager.ScreenFitUnzoom(0.8);
        }
        /// <summary>
        /// Typing only refilters the popup suggestion list; the tree itself is refiltered on
        /// selection, on lost focus, on clearing or from the filter panel.
        /// </summary>
        private void HoleGroupFilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            // Trimmed, so a text of only spaces counts as empty: the placeholder shows again and
            // the popup is not opened.
            string word = textBox.Text.Trim();
            ExecOperationVM.FilterHoleGroupAssignTreePopupList(word);
            if (string.IsNullOrEmpty(word))
            {
                PlaceholderTextGrid.Visibility = Visibility.Visible;
                HoleGroupFilterRemoveTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                // With a non-empty word the remove mark takes the placeholder's place, and the
                // popup below opens so the matching names are visible while typing.
                PlaceholderTextGrid.Visibility = Visibility.Collapsed;
                HoleGroupFilterRemoveTextBlock.Visibility = Visibility.Visible;
            }
            //穴形状絞り込みポップアップの表示
            if (word != "" && word != null)
                HoleGroupFilterPopup.IsOpen = true;
        }
        /// <summary>
        /// Picking a suggestion copies its name into the text box and applies it to the tree at
        /// once.
        /// </summary>
        private void HoleGroupFilterListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (HoleGroupFilterListBox.SelectedItem != null)
            {
                HoleGroupAssignViewModel HlGrp = (HoleGroupAssignViewModel)HoleGroupFilterListBox.SelectedItem;
                // Setting Text fires TextChanged, which reopens the popup for a non-empty name;
                // closing it on the next line has to follow this assignment.
                HoleGroupFilterTextBox.Text = HlGrp.HoleName;
                HoleGroupFilterPopup.IsOpen = false;
                // A suggestion with an empty name puts the box back in its placeholder state, and
                // the tree filter below then runs with an empty word.
                if (string.IsNullOrEmpty(HlGrp.HoleName))
                {
                    PlaceholderTextGrid.Visibility = Visibility.Visible;
                    HoleGroupFilterRemoveTextBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    PlaceholderTextGrid.Visibility = Visibility.Collapsed;
                    HoleGroupFilterRemoveTextBlock.Visibility = Visibility.Visible;
                }
                ExecOperationVM.FilterHoleGroupAssignTreeVisiblity(HlGrp.HoleName, ExecOperationVM.HoleGroupFilter);
            }
        }
        /// <summary>
        /// While focused the box shows neither placeholder nor remove mark, and the suggestion
        /// popup opens even with no text.
        /// </summary>
        private void HoleGroupFilterTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            PlaceholderTextGrid.Visibility = Visibility.Collapsed;
            HoleGroupFilterRemoveTextBlock.Visibility = Visibility.Collapsed;
            HoleGroupFilterPopup.IsOpen = true;
        }
        private void HoleGroupFilterTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            HoleGroupFilterPopup.IsOpen = false;
            TextBox textBox = (TextBox)sender;
            // Reads the named text box directly; the cast sender above is not used for the text.
            string word = HoleGroupFilterTextBox.Text.Trim();
            // Only shows the remove mark; when the word is empty the placeholder stays hidden as
            // GotFocus left it.
            if (!string.IsNullOrEmpty(word))
                HoleGroupFilterRemoveTextBlock.Visibility = Visibility.Visible;
            // Leaving the box is one of the points where the typed word is applied to the tree.
            ExecOperationVM.FilterHoleGroupAssignTreeVisiblity(word, ExecOperationVM.HoleGroupFilter);
        }
        private void PlaceholderTextGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The placeholder sits over the text box, so clicking it hands focus to the box, which
            // runs GotFocus.
            HoleGroupFilterTextBox.Focus();
        }
        private void HoleGroupFilterRemoveTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing Text fires TextChanged, which resets the popup list; the tree filter is
            // reset separately below.
            HoleGroupFilterTextBox.Text = string.Empty;
            PlaceholderTextGrid.Visibility = Visibility.Visible;
            HoleGroupFilterRemoveTextBlock.Visibility = Visibility.Collapsed;
            ExecOperationVM.FilterHoleGroupAssignTreeVisiblity(string.Empty, ExecOperationVM.HoleGroupFilter);
        }
        private void ChangeToolPlaneSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // Acts on every group marked for change, all sharing the one tool plane picked in the
            // dialog.
            List<HoleGroupAssignViewModel> ChgSelectHolGrpAssVMList = ExecOperationVM.GetChangeSelectHoleGroupList();
            Window window = MainView.FindParentWindow(this);
            // An overlay covering the window's root Grid while the dialog is open; the cast
            // requires the window's content to be a Grid.
            Border overlayBorder = new Border();
            overlayBorder.Style = (System.Windows.Style)this.FindResource("GeneralDialogOverlayBorderStyle");
            Grid windowGrid = (Grid)window.Content;
            windowGrid.Children.Add(overlayBorder);
            DialogChangeAssignToolPlane dialog = new DialogChangeAssignToolPlane(ChgSelectHolGrpAssVMList,
                                                                                 SettingsVM.GCDrillConfig.IsDarkMode);
            dialog.Owner = window;
            //親ウインドウを基準に表示位置調整
            Point point = button.TransformToAncestor(this).Transform(new Point(0, 0));
            double x = point.X;
            double y = point.Y;
            double windowLeft = window.Left;
            double wondowTop = window.Top;
            dialog.Left = windowLeft + x;
            dialog.Top = wondowTop + y + 30;
            // ShowDialog returns a nullable bool, and only true applies the result; closing the
            // dialog any other way leaves the groups unchanged.
            if (dialog.ShowDialog() == true)
            {
                // The original plane is found through the group's current HolePlane, so the lookup
                // and coordinate conversion come before HoleGroupToolPlaneChange applies the new
                // plane; FirstOrDefault yields null when no plane matches.
                foreach (var hlAssignVM in ChgSelectHolGrpAssVMList)
                {
                    //工具平面を解析して求めた穴一覧のまとまりを把握
                    ToolPlaneInfo originalTlPln = ExecOperationVM.TlPlaneList.ToolPlanes.FirstOrDefault(TlPln => TlPln.holeplane == hlAssignVM.HolePlane);
                    //工具平面選択ダイアログから選択した工具平面
                    ToolPlaneInfo changeTlPln = dialog.SelectToolPlane;
                    //穴形状検索向けの座標系に変換された穴の座標を新座標平面に向けて変換する
                    HoleAssignOperationModel.ChangeToolPlaneConvertHoleCoordinates(originalTlPln, changeTlPln, hlAssignVM);
                    //穴グループの工具平面変更を穴属性定義画面に反映させる
                    ExecOperationVM.HoleGroupToolPlaneChange(hlAssignVM, changeTlPln, ExecOperationVM.TlPlaneList);
                    ExecOperationVM.IsChangeSelected = ExecOperationVM.IsChangeSelected;
                }
            }
            // Removed after every dialog result, so the page is usable again whether the dialog
            // was confirmed or not.
            windowGrid.Children.Remove(overlayBorder);
        }
        private void ChangeHoleAssignSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // The same selection list is later overwritten entry by entry with the chosen
            // definition from each group's own candidates.
            List<HoleGroupAssignViewModel> ChgHoleAssignVMList = ExecOperationVM.GetChangeSelectHoleGroupList();

            Window window = MainView.FindParentWindow(this);
            Border overlayBorder = new Border();
            overlayBorder.Style = (System.Windows.Style)this.FindResource("GeneralDialogOverlayBorderStyle");
            Grid windowGrid = (Grid)window.Content;
            windowGrid.Children.Add(overlayBorder);

            DialogChangeAssignHoleDefinition dialog = new DialogChangeAssignHoleDefinition(ChgHoleAssignVMList,
                                                                                           SettingsVM.GCDrillConfig.IsDarkMode);
            dialog.Owner = window;
            //親ウインドウを基準に表示位置調整
            Point point = button.TransformToAncestor(this).Transform(new Point(0, 0));
            double x = point.X;
            double y = point.Y;
            double windowLeft = window.Left;
            double wondowTop = window.Top;
            dialog.Left = windowLeft + x;
            dialog.Top = wondowTop + y + 30;

            if (dialog.ShowDialog() == true)
            {
                // For each selected group, the entry equal to the dialog's choice is found in that
                // group's HoleGroupAssignableList.
                for (int i = 0; i < ChgHoleAssignVMList.Count; i++)
                {
                    // If no candidate equals the dialog's choice, this new empty view model is
                    // what gets marked and passed on.
                    HoleGroupAssignViewModel Hl = new HoleGroupAssignViewModel();
                    foreach (HoleGroupAssignViewModel HlAssVM in ChgHoleAssignVMList[i].HoleGroupAssignableList)
                    {
                        if (dialog.HoleAssignVM.Equals(HlAssVM))
                        {
                            Hl = HlAssVM;
                            break;
                        }
                    }
                    // The chosen entry becomes a manual single definition and stays marked for
                    // change and checked, so the selection survives the replacement.
                    Hl.HoleAssignMode = EnumHoleAssignMode.Manual;
                    Hl.IsMultiDef = false;
                    Hl.IsChangeSelected = true;
                    Hl.IsCheckboxChecked = true;
                    ChgHoleAssignVMList[i] = Hl;
                    ExecOperationVM.HoleGroupAssignChange(ChgHoleAssignVMList[i]);
                }
                // Sorted once after all groups are changed, not per group.
                ExecOperationVM.SortHoleGroupAssign();
            }
            windowGrid.Children.Remove(overlayBorder);
        }
        /// <summary>
        /// Changes the tool plane of a whole plane row, moving every hole group under it.
        /// </summary>
        private void ChangeToolPlaneButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // The button sits inside a plane row, so its DataContext is that plane's view model.
            HoleGroupAssignPlaneViewModel PlaneVM = (HoleGroupAssignPlaneViewModel)button.DataContext;

            Window window = MainView.FindParentWindow(this);
            //ダイアログ表示中は穴属性定義ページのボタンを無効化するためにするための背景板
            Border overlayBorder = new Border();
            overlayBorder.Style = (System.Windows.Style)this.FindResource("GeneralDialogOverlayBorderStyle");
            Grid windowGrid = (Grid)window.Content;
            windowGrid.Children.Add(overlayBorder);
            DialogChangeAssignToolPlane dialog = new DialogChangeAssignToolPlane(PlaneVM,
                                                                                 SettingsVM.GCDrillConfig.IsDarkMode);
            dialog.Owner = window;
            //親ウインドウを基準に表示位置調整
            Point point = button.TransformToAncestor(this).Transform(new Point(0, 0));
            double x = point.X;
            double y = point.Y;
            double windowLeft = window.Left;
            double wondowTop = window.Top;
            dialog.Left = windowLeft + x;
            dialog.Top = wondowTop + y + 30;
            // The original plane is looked up by PlaneId before PlaneId is overwritten with the
            // new plane's holeplane; swapping these steps would look up the new plane instead.
            if (dialog.ShowDialog() == true)
            {
                //工具平面を解析して求めた穴一覧のまとまりを把握
                ToolPlaneInfo originalTlPln = ExecOperationVM.TlPlaneList.ToolPlanes.FirstOrDefault(TlPln => TlPln.holeplane == PlaneVM.PlaneId);
                //工具平面選択ダイアログから選択した工具平面
                ToolPlaneInfo changeTlPln = dialog.SelectToolPlane;
                //工具平面変更
                PlaneVM.PlaneId = changeTlPln.holeplane;
                PlaneVM.PlaneName = changeTlPln.planename;
                foreach (var HlAssignViewModel in PlaneVM.PlaneHoleList)
                {
                    //穴の座標を座標系に向けて変換
                    HoleAssignOperationModel.ChangeToolPlaneConvertHoleCoordinates(originalTlPln, changeTlPln, HlAssignViewModel);
                }
                // Called after the new id and name are set and every group's coordinates are
                // converted.
                ExecOperationVM.MergeToolPlaneHoleGroups(PlaneVM, ExecOperationVM);
            }
            windowGrid.Children.Remove(overlayBorder);
        }
        /// <summary>
        /// Changes the tool plane of one hole group through the same lookup, conversion and update
        /// steps as the multi-selection handler.
        /// </summary>
        private void HoleToolPlaneButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            // The button sits inside a hole-group row, so its DataContext is that group's view
            // model.
            HoleGroupAssignViewModel hlAssignVM = (HoleGroupAssignViewModel)button.DataContext;

            Window window = MainView.FindParentWindow(this);
            Border overlayBorder = new Border();
            overlayBorder.Style = (System.Windows.Style)this.FindResource("GeneralDialogOverlayBorderStyle");
            Grid windowGrid = (Grid)window.Content;
            windowGrid.Children.Add(overlayBorder);
            DialogChangeAssignToolPlane dialog = new DialogChangeAssignToolPlane(hlAssignVM, SettingsVM.GCDrillConfig.IsDarkMode);
            dialog.Owner = window;
            //親ウインドウを基準に表示位置調整
            Point point = button.TransformToAncestor(this).Transform(new Point(0, 0));
            double x = point.X;
            double y = point.Y;
            double windowLeft = window.Left;
            double wondowTop = window.Top;
            dialog.Left = windowLeft + x;
            dialog.Top = wondowTop + y + 30;
            if (dialog.ShowDialog() == true)
            {
                //工具平面を解析して求めた穴一覧のまとまりを把握
                ToolPlaneInfo originalTlPln = ExecOperationVM.TlPlaneList.ToolPlanes.FirstOrDefault(TlPln => TlPln.holeplane == hlAssignVM.HolePlane);
                //工具平面選択ダイアログから選択した工具平面
                ToolPlaneInfo changeTlPln = dialog.SelectToolPlane;
                //穴形状検索向けの座標系に変換された穴の座標を新座標平面に向けて変換する
                HoleAssignOperationModel.ChangeToolPlaneConvertHoleCoordinates(originalTlPln, changeTlPln, hlAssignVM);
                //穴グループの工具平面変更を穴属性定義画面に反映させる
                ExecOperationVM.HoleGroupToolPlaneChange(hlAssignVM, changeTlPln, ExecOperationVM.TlPlaneList);
            }
            windowGrid.Children.Remove(overlayBorder);
        }
        /// <summary>
        /// Replaces one group's hole definition with the one chosen in the dialog.
        /// </summary>
        private void HoleAssignButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            HoleGroupAssignViewModel hlAssignVM = (HoleGroupAssignViewModel)button.DataContext;

            Window window = MainView.FindParentWindow(this);
            Border overlayBorder = new Border();
            overlayBorder.Style = (System.Windows.Style)this.FindResource("GeneralDialogOverlayBorderStyle");
            Grid windowGrid = (Grid)window.Content;
            windowGrid.Children.Add(overlayBorder);

            DialogChangeAssignHoleDefinition dialog = new DialogChangeAssignHoleDefinition(hlAssignVM, SettingsVM.GCDrillConfig.IsDarkMode);
            dialog.Owner = window;
            //親ウインドウを基準に表示位置調整
            Point point = button.TransformToAncestor(this).Transform(new Point(0, 0));
            double x = point.X;
            double y = point.Y;
            double windowLeft = window.Left;
            double wondowTop = window.Top;
            dialog.Left = windowLeft + x;
            dialog.Top = wondowTop + y + 30;
            if (dialog.ShowDialog() == true)
            {
                // The dialog's result, not the row's current object, is what gets passed to the
                // view model below.
                HoleGroupAssignViewModel addHoleAssignVM = dialog.HoleAssignVM;
                addHoleAssignVM.HoleAssignMode = EnumHoleAssignMode.Manual;
                addHoleAssignVM.IsMultiDef = false;
                //#99　手動⇒統一定義へ変更時や全選択解除⇒辞典へ変更時に赤文字の選択チェックマークが外れる
                //変更するコンボボックスリストが頭出し状態になるので変更をしたつもりがないのに選択解除になる
                addHoleAssignVM.IsChangeSelected = hlAssignVM.IsChangeSelected;
                addHoleAssignVM.IsCheckboxChecked = hlAssignVM.IsCheckboxChecked;
                // Reassigns only the local variable; the tree changes only through
                // HoleGroupAssignChange.
                hlAssignVM = addHoleAssignVM;
                ExecOperationVM.HoleGroupAssignChange(hlAssignVM);
                // Sorting runs after each change, since the new definition can change where the
                // group belongs in the order.
                ExecOperationVM.SortHoleGroupAssign();

            }
            windowGrid.Children.Remove(overlayBorder);
        }
        private void DetailEditButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            HoleGroupAssignViewModel hlAssignVM = (HoleGroupAssignViewModel)button.DataContext;
            //穴グループに属する穴形状モデルに定義されているフェイス番号をリスト化
            List<int> FaceList = new List<int>();
            //フェイスリストを作る処理
            foreach (HoleGeometryAssign geoAssign in hlAssignVM.HoleGeometries)
            {
                foreach (HoleStepInfoAssign step in geoAssign.HoleSteps)
                {
                    foreach (HoleStepFace face in step.StepFaces)
                    {
                        FaceList.Add(face.face);
                    }
                }
            }

            //穴属性詳細編集画面に遷移
            DrillExpressAssignHoleDetailPage detail = new DrillExpressAssignHoleDetailPage(SettingsVM, ExecOperationVM, hlAssignVM);
            // The detail page receives this page's own SettingsVM and ExecOperationVM objects
            // together with the chosen group.
            NavigationService.Navigate(detail);
        }        

        #region ヘッダ部
        /// <summary>
        /// Starts a toolpath preview run; returns early without writing the preview log if the
        /// library update dialog is cancelled or there are no hole groups.
        /// </summary>
        private async void CreateTpPreviewButton_Click(object sender, RoutedEventArgs e)
        {
            // A fresh list per run, so the log from an earlier run is not written again.
            TpPreviewLogs = new List<LogString>();
            TpPreviewLogs.Add(new LogString("--------------------------------------------------", false));
            TpPreviewLogs.Add(new LogString("ツールパスプレビュー作成の実行", true));
            //#88　フェイスに定義された色による色分けのON/OFF
            if (ExecOperationVM.IsChangeCylinderColor)
            {
                // Recolors solid faces only when the option is on, and records that in
                // CylinderColorChanged, which the hole selection handler reads.
                HoleAssignOperationModel.ChangeSolidFaceColor(ExecOperationVM.HoleGrp_AssignTree);
                TpPreviewLogs.Add(new LogString("穴属性定義の色番号で各フェイスの色を変更", false));
                ExecOperationVM.CylinderColorChanged = true;
            }
            //ツールパスプレビュー作成で必要な工具を工具ライブラリから検索して，穴属性定義に割り当てる
            TpPreviewLogs.Add(new LogString(""));
            TpPreviewLogs.Add(new LogString("穴属性定義の割当結果から工具の検索 開始", true));
            // The library path comes from the global settings; only its file name is logged.
            string toolLibFile = SettingsVM.GCDrillGVal.GCSettings.tool_library_definition;
            string toolLibFileName = System.IO.Path.GetFileName(toolLibFile);
            TpPreviewLogs.Add(new LogString("工具ライブラリ：" + toolLibFileName, false));
            TpPreviewLogs.Add(new LogString(""));
            // Checks, from the current assignment tree, whether library definitions have been
            // updated; an empty list skips the dialog.
            List<UpdatedOpLibInfo> updatedOpLibInfos = CreateTpOperationModel.CheckOpLibUpdate(SettingsVM, ExecOperationVM.HoleGrp_AssignTree);
            //穴属性定義を変更した結果，更新された工具ライブラリ定義が存在する場合は一覧ダイアログを表示し，キャンセルされたら中断する
            if (updatedOpLibInfos.Count > 0)
            {
                DialogUpdatedOpLibraryList dialogUpdatedOpLibrary = new DialogUpdatedOpLibraryList(updatedOpLibInfos, SettingsVM.GCDrillConfig.IsDarkMode);
                Window window = MainView.FindParentWindow(this);
                dialogUpdatedOpLibrary.Owner = window;
                GCDrillExpressCommonEvent.SetDialogCenterWindow(window, ref dialogUpdatedOpLibrary);
                // Only an explicit false stops the run; the entries logged so far are dropped.
                if (dialogUpdatedOpLibrary.ShowDialog() == false)
                    return;
            }
            // Both counters are reset before the search starts, so a second run begins from zero.
            TpToolSearchBorder.DataContext = ExecOperationVM;
            ExecOperationVM.CurrGrpCount = 0;
            ExecOperationVM.ProgressValue = 0;
            // With no hole groups the search is skipped, which also keeps HoleGrpCount from being
            // used as a divisor; the overlay is not shown and no navigation takes place.
            if (ExecOperationVM.HoleGrpCount > 0)
            {
                // Shows the progress overlay bound to ExecOperationVM just before the background
                // search begins.
                TpToolSearchBorder.Visibility = Visibility.Visible;
                tlSearchResult = new ObservableCollection<OpToolSearch>();
                // Awaited, so the click handler stays on the UI thread while the search runs and
                // resumes there for navigation.
                await TpPreviewCreateProgress();
            }

        }
        /// <summary>
        /// Runs the search, then always moves to the preview page, writes the log and, when asked,
        /// shows the assignment-error list.
        /// </summary>
        private async Task TpPreviewCreateProgress()
        {
            try
            {
                // A cancellation is swallowed here, so navigation still happens with whatever
                // results were gathered.
                await CreateTpPreviewProgress();
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                //ツールパスプレビュー作成に必要な工具の検索
                TpPreviewLogs.Add(new LogString("工具検索結果から穴属性定義に工具を割り当て 開始", true));
                TpPreviewLogs.Add(new LogString(""));
                List<LogString> ToolAssignLogs = new List<LogString>();
                //エラー充当したオペレーションについてログ出力するか選択するダイアログ用の構造体や変数
                List<TpOpAssignError> errorTlAssgnList = new List<TpOpAssignError>();
                // The preview page constructor receives both lists by reference; the
                // tool-assignment log and errors it writes into them are read below.
                DrillExpressTpOperationPreviewPage tpOpPreviewPage = new DrillExpressTpOperationPreviewPage(SettingsVM, ExecOperationVM, tlSearchResult,
                                                                                                        ref ToolAssignLogs, ref errorTlAssgnList);

                // Navigation is requested before the log is written and before the error dialog is
                // shown.
                NavigationService.Navigate(tpOpPreviewPage);
                TpPreviewLogs.AddRange(ToolAssignLogs);
                TpPreviewLogs.Add(new LogString("ツールパスプレビューを表示"));
                TpPreviewLogs.Add(new LogString(""));
                logger.LogList(TpPreviewLogs);

                // The preview page decides through IsLogOutput whether the list of operations that
                // failed tool assignment is shown.
                if (tpOpPreviewPage.IsLogOutput == true)
                {
                    //充当エラー対象のオペレーションリストを表示＆CSV出力「穴属性定義ページへ戻るボタン」を残す
                    DialogTpOpAssignErrorList dialogTpOpAssginError = new DialogTpOpAssignErrorList(errorTlAssgnList, ExecOperationVM, SettingsVM.GCDrillConfig.IsDarkMode);
                    Window window = MainView.FindParentWindow(this);
                    dialogTpOpAssginError.Owner = window;
                    GCDrillExpressCommonEvent.SetDialogCenterWindow(window, ref dialogTpOpAssginError);
                    // The main window is minimized while the modal error list is open and restored
                    // when it closes.
                    window.WindowState = WindowState.Minimized;
                    dialogTpOpAssginError.ShowDialog();
                    window.WindowState = WindowState.Normal;
                }

            }
        }
        /// <summary>
        /// Searches the tool library for each checked hole group on a worker thread and advances
        /// the progress bar by one step per group.
        /// </summary>
        private async Task CreateTpPreviewProgress()
        {
            // Each hole group is worth an equal share of 100: with 4 groups each step adds 25;
            // callers run this only when HoleGrpCount is above zero.
            double progress = 100d / ExecOperationVM.HoleGrpCount;
            // The work runs on a thread-pool thread, so the UI stays responsive and the progress
            // overlay can repaint.
            await Task.Run(async () =>
            {
                // Walks the tree solid, then plane, then hole group; each group counts toward
                // progress, checked or not.
                foreach (HoleGroupAssignSolidViewModel sldAssignVM in ExecOperationVM.HoleGrp_AssignTree)
                {
                    foreach (HoleGroupAssignPlaneViewModel plAssignVM in sldAssignVM.SldPlaneList)
                    {
                        foreach (HoleGroupAssignViewModel hlAssignVM in plAssignVM.PlaneHoleList)
                        {
                            // IsHlGrpTpCreateChecked is a nullable bool, so only a group that is
                            // fully checked is searched; a partly checked group counts as skipped.
                            if (hlAssignVM.IsHlGrpTpCreateChecked == true)
                            {
                                //穴グループに対してツールパスプレビュー作成に必要な工具を工具ライブラリから検索する
                                ObservableCollection<OpToolSearch> holeTlSearchRsult = CreateTpOperationModel.SearchOpToolfromToolLibraryEachHoleGroup(SettingsVM.GCDrillGVal.GCSettings.tool_library_definition, SettingsVM, hlAssignVM);
                                // Each group's results are appended in tree order to the shared
                                // collection handed to the preview page.
                                if (holeTlSearchRsult.Count > 0)
                                    foreach (OpToolSearch item in holeTlSearchRsult)
                                        tlSearchResult.Add(item);
                            }
                            else
                                Thread.Sleep(50);
                            ExecOperationVM.CurrGrpCount++;
                            // Caps a single step at 100; with one group, the step is exactly 100.
                            progress = Math.Min(progress, 100);
                            // ProgressValue is bound to the overlay, so its update is sent to the
                            // UI thread through the Dispatcher and awaited before the next group.
                            await Dispatcher.InvokeAsync(() => { ExecOperationVM.ProgressValue = ExecOperationVM.ProgressValue + progress; });
                        }
                    }
                }

                // A short pause after the last group before control returns for navigation.
                Thread.Sleep(50);
            });
        }
        #endregion

        #region イベント
        /// <summary>
        /// Checking a box only needs the states above it recomputed, starting from the box itself.
        /// </summary>
        private void TpCreateCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            Expander expander = VisualTreeHelperWrapper.FindAncestor<Expander>(checkBox);
            TpCreateCheckBox_CheckChanged(checkBox);
        }
        private void TpCreateCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // For plane and hole-group boxes the nearest Expander is the row's own, so the walk
            // moves one level up to the Expander whose children include this row.
            CheckBox checkBox = (CheckBox)sender;
            Expander expander = VisualTreeHelperWrapper.FindAncestor<Expander>(checkBox);
            if (checkBox.Name == "PlnTpCreateCheckBox" || checkBox.Name == "HlGrpTpCreateCheckBox")
                expander = VisualTreeHelperWrapper.FindVisualParent<Expander>(expander);
            // The Expander overload recomputes that level and keeps moving up through parent
            // Expanders.
            TpCreateCheckBox_CheckChanged(expander);
        }
        /// <summary>
        /// Recomputes the tri-state of every row above a checked box, choosing the start level from
        /// the box's name; a name not listed changes nothing.
        /// </summary>
        private void TpCreateCheckBox_CheckChanged(CheckBox checkBox)
        {
            //それぞれの切り替えボタンに対しに合わせて，上位にある行を加工対象に含める処理
            Expander thisExpander = VisualTreeHelperWrapper.FindAncestor<Expander>(checkBox);
            HoleGroupAssignSolidViewModel sldAssignVM = new HoleGroupAssignSolidViewModel();
            HoleGroupAssignPlaneViewModel pnlAssignVM = new HoleGroupAssignPlaneViewModel();
            // The case labels must match the checkbox names set in the markup; a renamed box falls
            // to default and its parent rows are not updated.
            switch (checkBox.Name)
            {
                // A plane box: its nearest Expander is the plane row, so the parent Expander's
                // header holds the solid whose state is recomputed from its planes.
                case "PlnTpCreateCheckBox":
                    thisExpander = VisualTreeHelperWrapper.FindVisualParent<Expander>(thisExpander);
                    sldAssignVM = ((FrameworkElement)thisExpander.Header).DataContext as HoleGroupAssignSolidViewModel;
                    sldAssignVM.IsSldTpCreateChecked = UpdateTpCreateCheckBox(sldAssignVM.SldPlaneList, nameof(HoleGroupAssignPlaneViewModel.IsPlnTpCreateChecked));
                    break;
                // A hole-group box: the plane is recomputed from its groups first, and then the
                // solid from its planes, because the plane result feeds the solid.
                case "HlGrpTpCreateCheckBox":
                    thisExpander = VisualTreeHelperWrapper.FindVisualParent<Expander>(thisExpander);
                    pnlAssignVM = ((FrameworkElement)thisExpander.Header).DataContext as HoleGroupAssignPlaneViewModel;
                    pnlAssignVM.IsPlnTpCreateChecked = UpdateTpCreateCheckBox(pnlAssignVM.PlaneHoleList, nameof(HoleGroupAssignViewModel.IsHlGrpTpCreateChecked));
                    //工具平面レベルの判定が変わるので，さらに上位の行も更新する
                    thisExpander = VisualTreeHelperWrapper.FindVisualParent<Expander>(thisExpander);
                    sldAssignVM = ((FrameworkElement)thisExpander.Header).DataContext as HoleGroupAssignSolidViewModel;
                    sldAssignVM.IsSldTpCreateChecked = UpdateTpCreateCheckBox(sldAssignVM.SldPlaneList, nameof(HoleGroupAssignPlaneViewModel.IsPlnTpCreateChecked));
                    break;
                // A geometry box sits inside a hole-group Expander, so three levels are recomputed
                // in turn: group, plane, solid.
                case "HlGeoTpCreateCheckBox":
                    HoleGroupAssignViewModel hlGrpAssignVM = ((FrameworkElement)thisExpander.Header).DataContext as HoleGroupAssignViewModel;
                    hlGrpAssignVM.IsHlGrpTpCreateChecked = UpdateTpCreateCheckBox(hlGrpAssignVM.HoleGeometries, nameof(HoleGeometryAssign.IsHlGeoTpCreateChecked));
                    thisExpander = VisualTreeHelperWrapper.FindVisualParent<Expander>(thisExpander);
                    pnlAssignVM = ((FrameworkElement)thisExpander.Header).DataContext as HoleGroupAssignPlaneViewModel;
                    pnlAssignVM.IsPlnTpCreateChecked = UpdateTpCreateCheckBox(pnlAssignVM.PlaneHoleList, nameof(HoleGroupAssignViewModel.IsHlGrpTpCreateChecked));
                    thisExpander = VisualTreeHelperWrapper.FindVisualParent<Expander>(thisExpander);
                    sldAssignVM = ((FrameworkElement)thisExpander.Header).DataContext as HoleGroupAssignSolidViewModel;
                    sldAssignVM.IsSldTpCreateChecked = UpdateTpCreateCheckBox(sldAssignVM.SldPlaneList, nameof(HoleGroupAssignPlaneViewModel.IsPlnTpCreateChecked));
                    break;
                default:
                    break;
            }
        }
        //チェックが外れた場合はエクスパンダー単位で上位の行の切り替えを更新する
        private void TpCreateCheckBox_CheckChanged(Expander expander)
        {
            switch (expander.Name)
            {
                // The top level: nothing above it is updated.
                case "SolidLevelExpander":
                    HoleGroupAssignSolidViewModel sldAssignVM = ((FrameworkElement)expander.Header).DataContext as HoleGroupAssignSolidViewModel;
                    sldAssignVM.IsSldTpCreateChecked = UpdateTpCreateCheckBox(sldAssignVM.SldPlaneList, nameof(HoleGroupAssignPlaneViewModel.IsPlnTpCreateChecked));
                    break;
                case "PlaneLevelExpander":
                    HoleGroupAssignPlaneViewModel pnlAssignVM = ((FrameworkElement)expander.Header).DataContext as HoleGroupAssignPlaneViewModel;
                    bool? isPlnTpCreateChecked = UpdateTpCreateCheckBox(pnlAssignVM.PlaneHoleList, nameof(HoleGroupAssignViewModel.IsHlGrpTpCreateChecked));
                    pnlAssignVM.IsPlnTpCreateChecked = isPlnTpCreateChecked;
                    // The state always climbs to the next level, as on check.
                    //子要素の状態によって親の要素を更新（ExpanderにExpanderをネスト）
                    Expander sldExpander = VisualTreeHelperWrapper.FindVisualParent<Expander>(expander);
                    TpCreateCheckBox_CheckChanged(sldExpander);
                    break;
                // A hole-group Expander recomputes from its geometries and then passes its parent
                // plane Expander up the chain.
                case "HlGrpLevelExpander":
                    HoleGroupAssignViewModel hlGrpAssignVM = ((FrameworkElement)expander.Header).DataContext as HoleGroupAssignViewModel;
                    bool? isHlGrpTpCreateChecked = UpdateTpCreateCheckBox(hlGrpAssignVM.HoleGeometries, nameof(HoleGeometryAssign.IsHlGeoTpCreateChecked));
                    hlGrpAssignVM.IsHlGrpTpCreateChecked = isHlGrpTpCreateChecked;
                    Expander pnlExpander = VisualTreeHelperWrapper.FindVisualParent<Expander>(expander);
                    TpCreateCheckBox_CheckChanged(pnlExpander);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Folds child checkbox states into a parent tri-state by reading the named property of
        /// each item through reflection: all false gives false, any item not true gives null, all
        /// true gives true.
        /// </summary>
        private bool? UpdateTpCreateCheckBox<T>(ObservableCollection<T> items, string propertyName)
        {
            // Example: children [true, false] or [true, null] give null, [true, true] give true,
            // [false, false] give false; an empty list counts as all false and gives false.
            bool? parentIsChecked = false;
            var itemVMs = items;
            //子要素がすべてOFFならOFF
            if (itemVMs != null && itemVMs.All(item => (bool?)item.GetType().GetProperty(propertyName).GetValue(item) == false))
            {
                parentIsChecked = false;
            }
            //ONでない子要素が含まれていれば未確定
            else if (itemVMs != null && itemVMs.Any(item => (bool?)item.GetType().GetProperty(propertyName).GetValue(item) != true))
            {
                // A null child counts as not true, so one partly checked child leaves the parent
                // undetermined.
                parentIsChecked = null;
            }
            //ここまで到達したら全ての子要素がチェックONになっている
            else
            {
                // Reached only when every child is true, so this gives true; for a null collection
                // the conditional access gives null.
                parentIsChecked = itemVMs?.All(item => (bool?)item.GetType().GetProperty(propertyName).GetValue(item) == true);
            }
            return parentIsChecked;
        }
        private void FilterSettingIconBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the filter settings panel; its filter is applied when the panel closes.
            FilterSettingOverrayBorder.Visibility = Visibility.Visible;
        }
        private void FilterSettingOverrayBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking outside the panel closes it and applies the current text together with the
            // panel's filter settings to the tree.
            FilterSettingOverrayBorder.Visibility = Visibility.Collapsed;
            ExecOperationVM.FilterHoleGroupAssignTreeVisiblity(HoleGroupFilterTextBox.Text, ExecOperationVM.HoleGroupFilter);
        }
        private void FilterSettingBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the panel's background moves keyboard focus from any text box inside it to
            // the next element.
            Border border = (Border)sender;

            var textBoxes = VisualTreeHelperWrapper.FindVisualChildren<TextBox>(border);
            foreach (TextBox textBox in textBoxes)
            {
                if (textBox.IsKeyboardFocusWithin)
                {
                    textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
            // Marking the event handled stops it bubbling to ancestor elements, so their MouseDown
            // handlers do not run for clicks on the panel.
            e.Handled = true;
        }
        /// <summary>
        /// Clears the visibility of every plane in the filter, not only the one whose box was
        /// unchecked.
        /// </summary>
        private void PlaneFilterCheckBox_Uncheked(object sender, RoutedEventArgs e)
        {
            //平面切り替えチェックボックス全OFF
            foreach (var check in ExecOperationVM.HoleGroupFilter.FilterPlaneList)
                check.IsPlaneVisible = false;
        }
        private void HoleGroupFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // Same effect as clicking outside the panel: close it and apply the filter to the
            // tree.
            FilterSettingOverrayBorder.Visibility = Visibility.Collapsed;
            ExecOperationVM.FilterHoleGroupAssignTreeVisiblity(HoleGroupFilterTextBox.Text, ExecOperationVM.HoleGroupFilter);
        }
        private void HoleGroupFilterResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Resetting does not close the panel or refilter the tree on its own; that happens
            // when the panel closes.
            ExecOperationVM.ResetHoleGroupFilter();
        }
        /// <summary>
        /// 選択した穴グループまたは穴形状のフェイスを色分け表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HoleSelectRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Builds face-highlighting data for the selected row and draws it in the graphics
            // view; a radio button with another name returns without drawing.
            HoleFitFaceCLI HoleFitFace = new HoleFitFaceCLI();
            RadioButton radio = (RadioButton)sender;
            HoleGeometryAssign HlGeom = new HoleGeometryAssign();
            HoleGroupAssignViewModel HlAss = new HoleGroupAssignViewModel();
            // A hole-group row highlights every face of the group, using the group's defined
            // color.
            if (radio.Name == "HoleGroupLevelRadioButton")
            {
                HlAss = radio.DataContext as HoleGroupAssignViewModel;
                HoleFitFace = HoleGroupAssignViewModel.ConvertHoleGroupAssignViewModelToCLI(HlAss.DefHoleColor, 0.8, HlAss, 0);
            }
            else if (radio.Name == "HoleGeometryRadioButton")
            {
                // A geometry row has no group of its own, so the group, and its color, come from
                // the header of the nearest enclosing Expander.
                HlGeom = radio.DataContext as HoleGeometryAssign;
                Expander expander = VisualTreeHelperWrapper.FindAncestor<Expander>(radio);
                HlAss = ((FrameworkElement)expander.Header).DataContext as HoleGroupAssignViewModel;
                HoleFitFace = HoleGeometryAssign.ConvertHoleGeometryAssignToCLI(HlAss.DefHoleColor, 0.25, HlGeom);
            }
            else
                return;
            HoleFitFaceCLI.HoleGeometryFitCLI(HoleFitFace);
            // Repainted after the highlight so the change shows at once.
            Mastercam.IO.GraphicsManager.Repaint();
            //色変更していなければデータ変更されていない扱いにする
            if (!ExecOperationVM.CylinderColorChanged)
                GlobalFunctionCLI.SetDBUnchangedCLI();
        }
        /// <summary>
        /// Any checked group means at least one row is selected for change.
        /// </summary>
        private void HoleAssignCheckBox_Cheked(object sender, RoutedEventArgs e)
        {
            ExecOperationVM.IsChangeSelected = true;
        }
        /// <summary>
        /// Recomputes the page-level flag by scanning every group in the tree after one box is
        /// cleared.
        /// </summary>
        private void HoleAssignCheckBox_Uncheked(object sender, RoutedEventArgs e)
        {
            bool isSelectedChg = false;
            foreach (HoleGroupAssignSolidViewModel SldAssignVM in ExecOperationVM.HoleGrp_AssignTree)
                foreach (HoleGroupAssignPlaneViewModel PnlAssignVM in SldAssignVM.SldPlaneList)
                    foreach (HoleGroupAssignViewModel HlAssignVM in PnlAssignVM.PlaneHoleList)
                        if (HlAssignVM.IsChangeSelected)
                        {
                            isSelectedChg = true;
                            // Leaves only the innermost loop; the outer loops keep scanning, but
                            // the flag stays true once set.
                            break;
                        }
            ExecOperationVM.IsChangeSelected = isSelectedChg;
        }
        #endregion
    }
}
