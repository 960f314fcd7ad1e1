/*
 * Edits one step of a hole definition on a working copy of the drill settings, draws a preview of
 * the hole's steps, and saves changes to the hole list and the settings file. The constructor
 * builds EditSettingsVM, which is bound to the page and receives the edits, and ReturnSettingsVM,
 * which is handed to the next page on navigation and is refreshed only by a save. Most handlers
 * copy DefStep into DefHole with UpdateHoleStep before redrawing from DefHole. The diameter ranges
 * of the step or of the added chamfer, picked by SelectedFeatureIndex 0 or 1, can be split,
 * resized or removed. Their cycles can reference operation library files, which are reloaded and
 * matched against the operations already held.
 */
using QuaraRia.Models;
using QuaraRia.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace QuaraRia.Views
{
    /// <summary>
    /// SettingHoleStepEditPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingHoleStepEditPage : Page
    {
        /// <summary>
        /// One-shot signal from ReferenceOpLibraryButton_Click to TpGroupComboBox_SelectionChanged.
        /// While it is true, the group handler rebuilds the operation list even when the selection
        /// change removed no item. The group handler clears it once it finds a selected item.
        /// </summary>
        private bool IsChangeRefOpLib { get; set; } = false;
        /// <summary>
        /// Working copy bound as the page's DataContext. Every edit handler, preview drawing and
        /// save reads and writes this instance. The constructor replaces the initial value.
        /// </summary>
        private DrillExpressSettingsViewModel EditSettingsVM = new DrillExpressSettingsViewModel();
        /// <summary>
        /// Instance passed to the next page on Back or on a preview click. Until
        /// SaveEditSettingsViewModel rebuilds it from EditSettingsVM, it holds the settings as they
        /// were received, so leaving without saving drops the edits.
        /// </summary>
        private DrillExpressSettingsViewModel ReturnSettingsVM = new DrillExpressSettingsViewModel();
        /// <summary>
        /// Dialog state for the tool selection window. EditSelectToolButton_Click replaces it on
        /// each click, so no state carries over between dialogs.
        /// </summary>
        private DialogOpToolSelectViewModel opToolSelectVM = new DialogOpToolSelectViewModel();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="deSettingsVM"></param>
        public SettingHoleStepEditPage(DrillExpressSettingsViewModel deSettingsVM)
        {
            // Must run before anything else here, because the following steps use named elements
            // from the XAML, such as the preview panels and FeatureSelectTab.
            InitializeComponent();
            // DrillExpressSettingsViewModelインスタンス(deSettingsVM)を複製(Clone)して編集用モデル(EditSettingsVM)として保持
            EditSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
            // A second instance built from the same input, kept apart from the working copy. It is
            // what Back returns when nothing has been saved.
            ReturnSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
            // The theme follows the dark mode flag of the working copy, and every dialog opened
            // from this page passes the same flag.
            GCDrillExpressCommonEvent.SwitchTheme<SettingHoleStepEditPage>(this, EditSettingsVM.GCDrillConfig.IsDarkMode);

            //UI表示用プレビュー図表示
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);

            // イベントハンドラを登録
            this.FeatureSelectTab.SelectionChanged += FeatureSelectTab_SelectionChanged;
            // 選択穴定義用穴形状名・範囲操作定義初期化
            EditSettingsVM.HoleDefinitionVM.DefCycle = new DefineCycle();
            // 選択穴定義をDataContextに入れる
            this.DataContext = EditSettingsVM;
            // 穴形状選択用規格名ComboBoxのItemの表示切替
            RefreshStandardNameComboBoxItem(EditSettingsVM.HoleDefinitionVM.DefStep.step_standard_type);
            // 入力値の変更を破棄
            EditSettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();
            // Starts false, so group combo boxes that fire during loading act only when their
            // selection change actually removed an item.
            IsChangeRefOpLib = false;

            // Opライブラリを事前に取得
            DrillExpressSettingsModel.SearchOperationLibraryInitialize(EditSettingsVM);

            //工具無用加工操作定義許可フラグ
            foreach (DefineRange range in EditSettingsVM.HoleDefinitionVM.DefStep.step_feature.feature_range)
            {
                // A range counts as having a no-tool cycle when that cycle already holds at least
                // one operation. A count of zero leaves the flag as it was loaded.
                if (range.no_exist_tool_cycle.operation_num > 0) range.is_define_no_tool_cycle = true;
            }
            foreach (DefineRange range in EditSettingsVM.HoleDefinitionVM.DefStep.add_chamfer_cycle.feature_range)
            {
                // Same rule for the ranges of the added chamfer feature.
                if (range.no_exist_tool_cycle.operation_num > 0) range.is_define_no_tool_cycle = true;
            }
        }

        /// <summary>
        /// 戻るボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region Event - BackButton_Click
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // 編集画面で入力値が変更されているか判定
            if (EditSettingsVM.HoleDefinitionVM.CheckPropertyIsDirty())
            {
                // 保存してOpen元画面に戻る/保存しないで戻る/キャンセルするメッセージ表示
                var result = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow<SettingHoleStepEditPage>(this, EditSettingsVM.GCDrillConfig.IsDarkMode);
                // OK saves and then navigates. Cancel stays on the page. Any other result
                // navigates without saving, and because ReturnSettingsVM was not refreshed, the
                // unsaved edits are dropped.
                if (result == MessageBoxResult.OK)
                {
                    // 編集された値をModelに保存する
                    SaveEditSettingsViewModel();
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }
            // 穴形状定義画面に戻る
            var returnPage = new SettingHoleDefinitionPage(ReturnSettingsVM);
            // ReturnSettingsVM reflects the last save made on this page, or the received settings
            // if there was none.
            NavigationService.Navigate(returnPage);
        }
        #endregion

        /// <summary>
        /// 穴形状定義データ保存ボタン Clickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region Event - SaveHoleStepButton_Click
        private void SaveHoleStepButton_Click(object sender, RoutedEventArgs e)
        {
            // 保存確認メッセージダイアログ表示
            bool? dlgResult = GCDrillExpressCommonEvent.SaveConfirmDialobShow<SettingHoleStepEditPage>(this, "穴形状定義", 0, EditSettingsVM.GCDrillConfig.IsDarkMode);
            // Only an explicit true saves. A false or null result, such as closing the dialog,
            // leaves everything unsaved and dirty.
            if (dlgResult == true)
            {
                SaveEditSettingsViewModel();
            }
        }

        /// <summary>
        /// 編集されたデータを適切な場所に格納
        /// </summary>
        private void SaveEditSettingsViewModel()
        {
            // 選択している穴形状の穴定義を更新
            UpdateHoleStep();
            // 編集された穴定義Stepをリストに格納する
            for (int i = 0; i < EditSettingsVM.HoleDefinitionVM.HoleDefinitionList.Count; i++)
            {
                // UpdateHoleStep has just copied DefStep into DefHole, so the hole stored here
                // carries the edited step. Every entry with the same hole_id is replaced, and if
                // none matches, the list keeps its old hole.
                if (EditSettingsVM.HoleDefinitionVM.HoleDefinitionList[i].hole_id == EditSettingsVM.HoleDefinitionVM.DefHole.hole_id)
                {
                    EditSettingsVM.HoleDefinitionVM.HoleDefinitionList[i] = EditSettingsVM.HoleDefinitionVM.DefHole;
                }
            }
            // Opライブラリから参照されたOPが更新されているか判定
            EditSettingsVM.HoleDefinitionVM.DefStep.CheckPropertyIsOpLibUpdated();
            // Runs after DefHole has been stored in the list and before the dirty flags are reset,
            // so the library update state is settled on the objects being written.
            EditSettingsVM.HoleDefinitionVM.DefHole.CheckPropertyIsOpLibUpdated();
            // 穴形状定義入力値の変更を破棄
            EditSettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();
            // 入力された穴定義一覧リストを定義に上書きする
            EditSettingsVM.GCDrillGVal.GCSettings.HoleDefinition = new List<DefineHole>(EditSettingsVM.HoleDefinitionVM.HoleDefinitionList);
            // 編集したドリルエキスパートサイクル設定ファイルの保存
            string saveFilePath = EditSettingsVM.GCDrillGVal.SettingFilePath;
            // An empty file path skips only the write to disk. The in-memory settings,
            // ReturnSettingsVM and the completion dialog are still updated and shown.
            if (saveFilePath != string.Empty)
                EditSettingsVM.GCDrillGVal.GCSettings.WriteSettings(saveFilePath);
            // 編集を保存した設定をReturnに引き渡すデータに格納する
            ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
            // 保存完了ダイアログ表示
            GCDrillExpressCommonEvent.SaveCompletedDialogShow<SettingHoleStepEditPage>(this, "穴形状定義を保存しました", EditSettingsVM.GCDrillConfig.IsDarkMode);
        }
        #endregion

        /// <summary>
        /// 穴形状定義IDから穴定義を取得し、穴形状プレビュー図を作成
        /// </summary>
        /// <param name="defHole"></param>
        #region Drawing - Hole Preview
        private void DrawingHolePreview(DefineHole defHole)
        {
            // 穴形状プレビュー表示用StackPanelの子要素を一旦削除
            HolePreviewStepShapeStackPanel.Children.Clear();
            // Both panels are cleared first, because each redraw adds one polygon, one line and
            // one border per step, and without clearing the shapes would pile up.
            HolePreviewStepSelectedStackPanel.Children.Clear();

            // Step単位の穴形状描画用リストを取得
            var hlInfoAssigns = HolePreviewModel.DrawingHolePreviewInHoleDefinition(defHole);
            // 穴形状とその下側にステップ位置にあたる線分を表示
            double dPreviewRate = 1; // 半径1mmの円が1Pixelになっている
            // Scale is one pixel per millimetre, and the selection border is one pixel taller than
            // the step. For example, a step with StepDepth 12 gets a border Height of 13.
            foreach (var hlStep in hlInfoAssigns)
            {
                double stepPixel = hlStep.StepDepth * dPreviewRate + 1;
                DrawingHolePreviewStepPolygon(hlStep, dPreviewRate);
                DrawingHolePreviewStepLine(stepPixel);
                DrawingHolePreviewSelectedBorder(hlStep, stepPixel);
            }
        }
        /// <summary>
        /// 穴形状描画用ポリゴンを描画
        /// </summary>
        /// <param name="hlStep"></param>
        /// <param name="dPreviewRate"></param>
        private void DrawingHolePreviewStepPolygon(HoleStepInfoAssign hlStep, double dPreviewRate)
        {
            // List<HlStep>から穴形状描画用ポリゴンを作成
            Polygon polygon = new Polygon();
            // The step number is encoded in the name. HolePreviewStepPolygon_MouseLeftButtonDown
            // strips this exact prefix to recover the step id, so the prefix must stay identical
            // in both places.
            polygon.Name = "HolePreviewStepPolygon" + hlStep.Step.ToString();
            polygon.Style = (Style)FindResource("HolePreviewEditStepPolygonStyle");
            // The polygon's points come from HolePreviewModel, scaled by the same rate used for
            // the step depth.
            polygon.Points = HolePreviewModel.SetHolePreviewPolygonPointCollection(hlStep, dPreviewRate);
            // データバインディングをコードビハインドで作成するコード（Pathメンバ名とプロパティ名(ここ以外)がかぶらないと使えない）
            var hole_colorBinding = new Binding("hole_color");
            // The fill is bound to hole_color on the DefHole present at drawing time through a
            // converter. A colour change on that object repaints the polygon without a redraw.
            hole_colorBinding.Source = EditSettingsVM.HoleDefinitionVM.DefHole;
            hole_colorBinding.Converter = new IntToSolidColorBrushConverter();
            BindingOperations.SetBinding(polygon, Shape.FillProperty, hole_colorBinding);
            // 図を格納
            HolePreviewStepShapeStackPanel.Children.Add(polygon);
        }
        /// <summary>
        /// ステップ位置を示す線分を描画
        /// </summary>
        /// <param name="stepPixel"></param>
        private void DrawingHolePreviewStepLine(double stepPixel)
        {
            // 線分を作成
            Line line = new Line();
            line.X1 = 0;
            line.X2 = 240;
            line.Y1 = line.Y2 = 0.5;
            line.Style = (Style)FindResource("HolePreviewStepSolidDashedLineStyle");

            // 図を格納
            HolePreviewStepShapeStackPanel.Children.Add(line);
        }
        /// <summary>
        /// 選択された穴形状を描画
        /// </summary>
        /// <param name="hlStep"></param>
        /// <param name="stepPixel"></param>
        private void DrawingHolePreviewSelectedBorder(HoleStepInfoAssign hlStep, double stepPixel)
        {
            // BorderオブジェクトHolePreviewStepPolygon生成
            Border border = new Border();
            // Named with the step number like the polygon, and sized to the step's pixel height so
            // it lines up beside the step's polygon.
            border.Name = "HolePreviewSelectedStepBorder" + hlStep.Step.ToString();
            border.Height = stepPixel;
            // Made visible only for the step whose step_id equals DefStep's. Other borders keep
            // whatever Visibility the style gives them.
            border.Style = (Style)FindResource("HolePreviewSelectedStepBorderStyle");
            // 編集中の穴形状Stepと一致する場合のみBorderをVisible
            if (hlStep.Step == EditSettingsVM.HoleDefinitionVM.DefStep.step_id) border.Visibility = Visibility.Visible;

            // 図を格納
            HolePreviewStepSelectedStackPanel.Children.Add(border);
        }
        #endregion

        /// <summary>
        /// 編集中の穴形状Stepを穴定義に反映
        /// </summary>
        private void UpdateHoleStep()
        {
            // Replaces the first step in DefHole with the same step_id as DefStep and stops. If no
            // step matches, DefHole is left unchanged, and the preview drawn afterwards will not
            // show the edit.
            for (int i = 0; i < EditSettingsVM.HoleDefinitionVM.DefHole.hole_step.Count; i++)
            {
                if (EditSettingsVM.HoleDefinitionVM.DefHole.hole_step[i].step_id == EditSettingsVM.HoleDefinitionVM.DefStep.step_id)
                {
                    EditSettingsVM.HoleDefinitionVM.DefHole.hole_step[i] = EditSettingsVM.HoleDefinitionVM.DefStep;
                    return;
                }
            }
        }

        /// <summary>
        /// プレビュー表示から穴形状Stepを選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HolePreviewStepPolygon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 編集画面で入力値が変更されているか判定
            if (EditSettingsVM.HoleDefinitionVM.CheckPropertyIsDirty())
            {
                // Same choice as the Back button: save, discard or stay. Cancel leaves the current
                // step selected.
                var result = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow<SettingHoleStepEditPage>(this, EditSettingsVM.GCDrillConfig.IsDarkMode);
                if (result == MessageBoxResult.OK)
                {
                    // 編集された値をModelに保存する
                    SaveEditSettingsViewModel();
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // クリックされたPolygonのNameから穴形状StepIDを取得
            Polygon polygon = (Polygon)sender;
            // Recovers the step id from the name given in DrawingHolePreviewStepPolygon. For
            // example, a polygon named HolePreviewStepPolygon3 gives 3.
            string strStepId = polygon.Name.Replace("HolePreviewStepPolygon", "");
            int intStepId = Convert.ToInt32(strStepId);

            // The step is looked up in ReturnSettingsVM, which is either the data just saved or
            // the data as received, so discarded edits are not carried over. If several steps
            // match, the last one wins. If none matches, the new page edits a fresh DefineStep.
            DefineStep tmpDefineStep = new DefineStep();
            foreach (var step in ReturnSettingsVM.HoleDefinitionVM.DefHole.hole_step)
            {
                if (step.step_id == intStepId)
                {
                    tmpDefineStep = step;
                }
            }
            // 穴形状Stepに上書きする
            ReturnSettingsVM.HoleDefinitionVM.DefStep = tmpDefineStep;

            // 選択した穴定義を編集する画面へ遷移
            var editPage = new SettingHoleStepEditPage(ReturnSettingsVM);
            // Opening a new page runs the constructor again on ReturnSettingsVM. That re-clones
            // the settings, resets the dirty flags and redraws the preview with the new step
            // selected.
            NavigationService.Navigate(editPage);
        }

        /// <summary>
        /// Step途中形状を円すいにするチェックボックス切替
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region Event - ConeCheckBox_Checked/Unchecked
        private void HoleStepIsConeCheckBox_Cheked(object sender, RoutedEventArgs e)
        {
            // StepはTaperかChamferどちらかを選択し、両方のチェックを外すことはできない
            if (EditSettingsVM.HoleDefinitionVM.DefStep.step_shape_type != "chamfer")
                EditSettingsVM.HoleDefinitionVM.DefStep.step_shape_type = "taper";
        }

        /// <summary>
        /// Unchecking the cone box makes the step a cylinder whatever it was before. The step is
        /// then copied into DefHole and the preview is redrawn from it.
        /// </summary>
        private void HoleStepIsConeCheckBox_Uncheked(object sender, RoutedEventArgs e)
        {
            // Written before UpdateHoleStep, because the preview is drawn from DefHole and not
            // from DefStep.
            EditSettingsVM.HoleDefinitionVM.DefStep.step_shape_type = "cylinder";
            UpdateHoleStep();
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
        }

        /// <summary>
        /// The shape type itself is not set here. This handler only copies DefStep into DefHole and
        /// redraws, so the preview shows DefStep's current values.
        /// </summary>
        private void StepIsTaperRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            UpdateHoleStep();
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
        }
        /// <summary>
        /// A chamfer step cannot also carry an added chamfer step, so that flag is cleared before
        /// the step is copied and redrawn.
        /// </summary>
        private void StepIsChamferRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Chamferの場合は拡張Stepをチェックできない
            EditSettingsVM.HoleDefinitionVM.DefStep.step_add_chamf = false;
            UpdateHoleStep();
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
        }
        #endregion

        /// <summary>
        /// 穴加工工程Stepの操作設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region Event - Check/UnCheck AddChamfCheck
        private void AddChamfCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Copies the step with its new added-chamfer state into DefHole and redraws the
            // preview.
            UpdateHoleStep();
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
        }
        /// <summary>
        /// Switches back to the step feature tab with index 0 before the copy and redraw, so later
        /// range edits do not target the chamfer ranges.
        /// </summary>
        private void AddChamfCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            // 拡張ステップを使わない場合は拡張ステップの穴形状指定を解除する
            EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex = 0;
            UpdateHoleStep();
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
        }
        #endregion

        #region Event - SelectionChanged FeatureSelectTab
        /// <summary>
        /// Index 0 shows standards of the step's own standard type, and index 1 shows the chamfer
        /// standards. Any other index leaves the list of names as it was.
        /// </summary>
        private void FeatureSelectTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // TabControlの選択が切り替わり、itempanel内の子要素が置き換わるので初期化する
            if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 0)
            {
                RefreshStandardNameComboBoxItem(EditSettingsVM.HoleDefinitionVM.DefStep.step_standard_type);
            }
            else if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 1)
            {
                RefreshStandardNameComboBoxItem("CHAMFER");
            }
            // ラジオボタンの選択をクリアして穴指定系項目を非表示にする
            GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.StepRangeFeatureItemsControl);
            // Both range lists lose their radio selection, and DefCycle becomes an empty cycle, so
            // no cycle from the previous tab stays shown.
            GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.AddChamferFeatureItemsControl);
            EditSettingsVM.HoleDefinitionVM.DefCycle = new DefineCycle();
        }
        #endregion

        /// <summary>
        /// 選択された穴加工形状複数の規格名ItemをVisibleにして、それ以外はそれ以外をHiddenにする
        /// </summary>
        /// <param name="stdName"></param>
        #region 規格名表示切替
        private void RefreshStandardNameComboBoxItem(string stdName)
        {
            // TryParse is case-sensitive and its result is not checked. If the name does not
            // parse, eStdType holds the enum's default value, and only items of that type stay
            // visible.
            EnumStdType eStdType;
            Enum.TryParse(stdName, out eStdType);

            // Every standard item is visited, so exactly the items whose type equals the parsed
            // type end up visible and all others are hidden.
            foreach (StandardItem stdItem in EditSettingsVM.HoleStandardVM.HoleStandardItems)
            {
                if (eStdType == stdItem.std_enum_type)
                {
                    stdItem.IsVisible = true;
                }
                else
                {
                    stdItem.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Shared by the step's standard type combo box and the added chamfer's type combo box,
        /// which are told apart by Name further down.
        /// </summary>
        private void StandardTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;

            // The visible names are refreshed from DefStep as it is when the event fires.
            if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 0)
                RefreshStandardNameComboBoxItem(EditSettingsVM.HoleDefinitionVM.DefStep.step_standard_type);
            else if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 1)
                RefreshStandardNameComboBoxItem("CHAMFER");

            // Combo box positions are taken as enum values starting at 1. For example, selecting
            // the third entry, index 2, gives value 3. No selection, index -1, gives 0.
            int slctINDEX = comboBox.SelectedIndex + 1;
            int rmvINDEX = 0;
            // rmvINDEX stays 0 when nothing was deselected, as on the first selection during
            // loading. This keeps the stored standard id from being overwritten at load time.
            if (e.RemovedItems.Count > 0) rmvINDEX = comboBox.Items.IndexOf(e.RemovedItems[0]) + 1;

            int std_id = 0;
            // std_id becomes the id of the first standard item, in list order, whose type matches
            // the selected one. It stays 0 when no item matches.
            foreach (StandardItem stdItem in EditSettingsVM.HoleStandardVM.HoleStandardItems)
            {
                if (EnumConvertHelper.GetEnumValueFromInt<EnumStdType>(slctINDEX) == stdItem.std_enum_type)
                {
                    if (std_id == 0) std_id = stdItem.std_id;
                }
            }

            // The id is written only on a real change between two entries. For example, moving
            // from the second entry to the third gives slctINDEX 3 and rmvINDEX 2, so
            // step_standard_id takes the first id of type 3.
            if (comboBox.Name == "StandardTypeListComboBox" && slctINDEX != rmvINDEX && rmvINDEX != 0)
            {
                EditSettingsVM.HoleDefinitionVM.DefStep.step_standard_id = std_id;
            }
            else if (comboBox.Name == "AddChamfTypeListComboBox" && slctINDEX != rmvINDEX && rmvINDEX != 0)
            {
                EditSettingsVM.HoleDefinitionVM.DefStep.add_chamf_standard_id = std_id;
            }

            // Runs whether or not an id was written, so the preview always follows the current
            // DefStep.
            UpdateHoleStep();
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
        }

        /// <summary>
        /// Shared by the step's and the added chamfer's name combo boxes, which are told apart by
        /// Name.
        /// </summary>
        private void StandardNameListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            string cbx_name = comboBox.Name;
            var value = comboBox.SelectedItem;
            string text = string.Empty;
            if (value != null)
            {
                // Reads the display text through reflection on the property named by
                // DisplayMemberPath. The text ends up null when that property or its value is
                // missing.
                text = comboBox.SelectedItem.GetType().GetProperty(comboBox.DisplayMemberPath)?.GetValue(comboBox.SelectedItem)?.ToString();
            }
            // A cleared selection stores an empty string. A combo box with any other name changes
            // nothing.
            switch (cbx_name)
            {
                case "StandardNameListComboBox":
                    EditSettingsVM.HoleDefinitionVM.DefStep.step_standard = text;
                    break;
                case "AddChamfNameListComboBox":
                    EditSettingsVM.HoleDefinitionVM.DefStep.add_chamf_standard = text;
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 直径範囲の操作定義ラジオボタン選択時、選択した操作定義を表示する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region Event - OpLibrary Settings
        private void FeatureCycleRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Shared by the radio buttons for the exist-tool and the no-exist-tool cycle of each
            // range. Their DataContext is the range they belong to.
            RadioButton radioButton = (RadioButton)sender;
            // DefCycle操作定義クラスを初期値に再パース
            EditSettingsVM.HoleDefinitionVM.DefCycle = new DefineCycle();
            // 未選択テキストをHiddenにする
            this.SelectFeatureCycleTextBlock.Visibility = Visibility.Hidden;
            // ラジオボタンのDataContextをFeatureRange操作定義DefRangeに格納
            DefineRange defRange = (DefineRange)radioButton.DataContext;
            // DefRange always follows the clicked range, even when the button name matches neither
            // case and DefCycle stays empty.
            EditSettingsVM.HoleDefinitionVM.DefRange = defRange;
            // DefCycle is pointed at the cycle that matches the button's name, and that cycle is
            // what the cycle detail area shows.
            switch (radioButton.Name)
            {
                case "ExistToolRadioButton":
                    EditSettingsVM.HoleDefinitionVM.DefCycle = EditSettingsVM.HoleDefinitionVM.DefRange.exist_tool_cycle;
                    break;
                case "NoExistToolRadioButton":
                    EditSettingsVM.HoleDefinitionVM.DefCycle = EditSettingsVM.HoleDefinitionVM.DefRange.no_exist_tool_cycle;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Opライブラリ参照変更ボタン Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReferenceOpLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's name decides which cycle of the range is re-referenced. An unknown name
            // leaves defCyc as a fresh cycle, so the changes land on no range.
            Button button = (Button)sender;
            DefineRange defineRange = button.DataContext as DefineRange;
            ComboBox tpGroupComboBox = new ComboBox();
            DefineCycle defCyc = new DefineCycle();
            switch (button.Name)
            {
                case "RefOpLibExistToolButton":
                    defCyc = defineRange.exist_tool_cycle;
                    break;
                case "RefOpLibNoExistToolButton":
                    defCyc = defineRange.no_exist_tool_cycle;
                    break;
                default:
                    break;
            }
            string rootFolder = EditSettingsVM.GCDrillGVal.GCSettings.op_library_folder;
            // Stored library paths are relative to the library root folder. The full path is the
            // root text followed by the stored part, and an empty stored part gives just the root.
            string cycleMcamOpFilePath = rootFolder + defCyc.cycle_mcamop;

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = "オペレーションライブラリファイルを選択";
            dlg.Filter = "Opライブラリ対象ファイル(*.mcam;*.mcam-operations)|*.mcam;*.mcam-operations|Mastercam ファイル(*.mcam)|*.mcam|Masetrcam オペレーションファイル(*.mcam-operations)|*.mcam-operations";
            dlg.FileName = System.IO.Path.GetFileName(cycleMcamOpFilePath);
            // With no stored path the dialog opens at its default folder. Otherwise it opens in
            // the folder of the current file, with that file preselected.
            dlg.InitialDirectory = cycleMcamOpFilePath == "" ? "" : System.IO.Path.GetDirectoryName(cycleMcamOpFilePath);
            dlg.CheckFileExists = true;
            bool? result = dlg.ShowDialog();
            // Anything but OK changes nothing. The following check rejects an empty root folder,
            // and also a file whose full path does not contain the root folder text anywhere.
            if (result != true)
            {
                // ファイル選択してキャンセルした場合は何もしない
                return;
            }
            else if (rootFolder == "" || dlg.FileName.IndexOf(rootFolder) < 0)
            { 
                // Opライブラリルートフォルダ外のファイルが選択された場合(ルートフォルダ未設定を含む)はエラー表示
                GCDrillExpressCommonEvent.ErrorMessageLongDialogShow<SettingHoleStepEditPage>(this, "フォルダ設定エラー", "Opライブラリルートフォルダ外のファイルが選択されています\nOpライブラリルートフォルダを変更してください", EditSettingsVM.GCDrillConfig.IsDarkMode, false);
                return;
            }
            // ラジオボタンの選択をクリアして穴指定系項目を非表示にする
            GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.StepRangeFeatureItemsControl);
            // The radio selection is cleared before the cycle is changed, so the detail area does
            // not show the cycle while it is being rebuilt.
            GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.AddChamferFeatureItemsControl);

            // A different file means a new reference. The same file means a refresh: the file is
            // read again and the operations already held are carried over where they still match.
            if (cycleMcamOpFilePath != dlg.FileName)
            {
                // Opライブラリ参照変更時
                cycleMcamOpFilePath = dlg.FileName;
                // Lets the group combo box rebuild its operations on the next selection change,
                // even though no item was removed from it.
                IsChangeRefOpLib = true; // TpGroupListを切り替えた場合は以降のcomboが空でも作動させる

                // Every occurrence of the root text is removed. For example, root D:\Ops\ and file
                // D:\Ops\drill\a.mcam give drill\a.mcam.
                defCyc.cycle_mcamop = cycleMcamOpFilePath.Replace(rootFolder, string.Empty);
                defCyc.opLibGrpList = DrillExpressSettingsModel.SearchOperationLibrary(cycleMcamOpFilePath);
                // The first group is selected and its operation count is taken. If the file has no
                // groups, operation_num and cycle_mcamgp keep their previous values.
                if (defCyc.opLibGrpList.Count > 0)
                {
                    defCyc.operation_num = defCyc.opLibGrpList[0].OpLibTpList.Count;
                    tpGroupComboBox.SelectedValue = defCyc.opLibGrpList[0].OpLibGroupName;
                    defCyc.cycle_mcamgp = defCyc.opLibGrpList[0].OpLibGroupName;
                }
            }
            else
            {
                // Opライブラリキャッシュ更新時(ファイルパスは変更しなかったが、存在判定はしたい場合）
                string selectedGpName = defCyc.cycle_mcamgp;
                // The group that was selected is remembered first, because opLibGrpList is
                // replaced further down.
                ObservableCollection<OpLibGroupInfoViewModel> reNewOpLibGrpList = DrillExpressSettingsModel.SearchOperationLibrary(cycleMcamOpFilePath);
                // step_cycle_group.TpGroupNameに格納されているOpTpとstep_cycle_group.OpTpを置き換える
                foreach (var reNewGpForEachOrg in reNewOpLibGrpList)
                {
                    // Each reloaded group is compared with every group held before that has the
                    // same name. Reloaded groups with no old counterpart keep exactly what was
                    // just read from the file.
                    foreach (var orgGpInfo in defCyc.opLibGrpList)
                    {
                        // OpLibグループ名とTP総数が一致するグループを判定してOpTp(メモリ上に読んだOp情報）を上書き更新
                        if (orgGpInfo.OpLibGroupName == reNewGpForEachOrg.OpLibGroupName && orgGpInfo.OpLibTpList.Count == reNewGpForEachOrg.OpLibTpList.Count)
                        {
                            // OpTp(メモリ上に読んだOp情報）を上書き更新
                            for (int y = 0; y < reNewGpForEachOrg.OpLibTpList.Count; y++)
                            {
                                // With equal counts, operations are compared position by position.
                                // Only the tool selection is carried over, and only where the tool
                                // type and cycle type match at that position.
                                if (orgGpInfo.OpLibTpList[y].op_tool_type == reNewGpForEachOrg.OpLibTpList[y].op_tool_type &&
                                     orgGpInfo.OpLibTpList[y].op_cycle_type == reNewGpForEachOrg.OpLibTpList[y].op_cycle_type)
                                {
                                    // 工具選択情報はメモリ上に読んだOP情報から引き継ぐ
                                    reNewGpForEachOrg.OpLibTpList[y].op_tool_select = orgGpInfo.OpLibTpList[y].op_tool_select;
                                }
                            }
                        }
                        // OpLibグループ名が等しく、データを引き継ぐことのできないTp情報がある（Tpが増やされたり減らされたりしている）場合は個別に突き合わせが必要
                        else if (orgGpInfo.OpLibGroupName == reNewGpForEachOrg.OpLibGroupName && orgGpInfo.OpLibTpList.Count != reNewGpForEachOrg.OpLibTpList.Count)
                        {
                            // 基準Opのほうが多い → 対象Opが減らされている場合
                            if (orgGpInfo.OpLibTpList.Count < reNewGpForEachOrg.OpLibTpList.Count)
                            {
                                int tmpId = 0;
                                int iShift = 0;

                                // The reloaded group has more operations than the held one. iShift
                                // counts reloaded operations that matched nothing so far, so later
                                // old ids line up again. For example, with old A1 B2 C3 and
                                // reloaded A1 X2 B3 C4, X finds no match and shifts by 1, and then
                                // B3 matches old B2 and C4 matches old C3.
                                for (int i = 0; i < reNewGpForEachOrg.OpLibTpList.Count; i++)
                                {
                                    // 降られるはずのOpLibTpのIDを一時的に保存
                                    tmpId = reNewGpForEachOrg.OpLibTpList[i].op_id;
                                    bool isApplied = false;
                                    for (int j = 0; j < orgGpInfo.OpLibTpList.Count; j++)
                                    {
                                        // An old operation matches when its id plus the shift
                                        // equals the new id and both the tool type and the cycle
                                        // type agree. The whole old object then takes the slot,
                                        // and the new id is restored onto it.
                                        if (reNewGpForEachOrg.OpLibTpList[i].op_id == orgGpInfo.OpLibTpList[j].op_id + iShift &&
                                            reNewGpForEachOrg.OpLibTpList[i].op_tool_type == orgGpInfo.OpLibTpList[j].op_tool_type &&
                                            reNewGpForEachOrg.OpLibTpList[i].op_cycle_type == orgGpInfo.OpLibTpList[j].op_cycle_type)
                                        {
                                            // 新基準のmcamとmcamopとの比較を行いIDが一致しているOpLibTpList(OPKey)について、OpLibTpList情報を上書き
                                            reNewGpForEachOrg.OpLibTpList[i] = orgGpInfo.OpLibTpList[j];
                                            // IDを一時保存していた値に戻した上で上書きする(基準OPのTpの総数が多い場合、ここでIDが+に上書きされるため)
                                            reNewGpForEachOrg.OpLibTpList[i].op_id = tmpId;
                                            isApplied = true;
                                            break;
                                        }
                                    }
                                    // Unmatched operations add one to the shift, and the shift
                                    // never decreases. Once an operation is missed, every later
                                    // match needs the old id to be offset by the number of misses
                                    // so far.
                                    if (!isApplied) iShift++;
                                }
                            }
                            // 基準Opと同じ、または少ない → 対象OPが増やされている場合
                            else if (orgGpInfo.OpLibTpList.Count > reNewGpForEachOrg.OpLibTpList.Count)
                            {
                                int tmpId = 0;
                                int iShift = 0;

                                // The held group has more operations, so old operations are walked
                                // and looked for in the reloaded list. For example, old A1 B2 C3
                                // against reloaded A1 C2: B2 finds no match and shifts by 1, then
                                // C3 matches the reloaded C2.
                                for (int i = 0; i < orgGpInfo.OpLibTpList.Count; i++)
                                {
                                    bool isApplied = false;
                                    for (int j = 0; j < reNewGpForEachOrg.OpLibTpList.Count; j++)
                                    {
                                        // 降られるはずのOpLibTpのIDを一時的に保存
                                        tmpId = reNewGpForEachOrg.OpLibTpList[j].op_id;
                                        if (orgGpInfo.OpLibTpList[i].op_id == reNewGpForEachOrg.OpLibTpList[j].op_id + iShift &&
                                            orgGpInfo.OpLibTpList[i].op_tool_type == reNewGpForEachOrg.OpLibTpList[j].op_tool_type &&
                                            orgGpInfo.OpLibTpList[i].op_cycle_type == reNewGpForEachOrg.OpLibTpList[j].op_cycle_type)
                                        {
                                            // 新基準のmcamとmcamopとの比較を行いIDが一致しているOpLibTpList(OPKey)について、OpLibTpList情報を上書き
                                            reNewGpForEachOrg.OpLibTpList[j] = orgGpInfo.OpLibTpList[i];
                                            // IDを一時保存していた値に戻した上で上書きする(基準OPのTpの総数が多い場合、ここでIDが+に上書きされるため)
                                            reNewGpForEachOrg.OpLibTpList[j].op_id = tmpId;
                                            isApplied = true;
                                            break;
                                        }
                                    }
                                    if (!isApplied) iShift++;
                                }
                            }
                            // Only groups whose operation count changed update operation_num here.
                            // With equal counts it keeps its previous value.
                            defCyc.operation_num = reNewGpForEachOrg.OpLibTpList.Count;
                        }
                    }
                }
                // The reloaded list replaces the held one even where nothing matched, so
                // operations missing from the file disappear from the cycle.
                defCyc.opLibGrpList = reNewOpLibGrpList;
                bool hasSelectedGp = false;
                foreach (var reNewGp in reNewOpLibGrpList)
                {
                    // Opライブラリ中にTp選択していたグループが残っているか
                    if (reNewGp.OpLibGroupName == selectedGpName)
                    {
                        // The group that was selected survives the refresh, so it stays selected.
                        IsChangeRefOpLib = true; // TpGroupListを切り替えた場合は以降のcomboが空でも作動させる
                        tpGroupComboBox.SelectedValue = selectedGpName;
                        defCyc.cycle_mcamgp = selectedGpName;
                        hasSelectedGp = true;
                        break;
                    }
                }
                // Opライブラリ中にTp選択していたグループが消えていた場合
                if (!hasSelectedGp)
                {
                    // The selected group is gone, so the first group is taken instead. If the file
                    // now has no groups, cycle_mcamgp keeps the old name.
                    IsChangeRefOpLib = true;
                    if (defCyc.opLibGrpList.Count > 0)
                    {
                        tpGroupComboBox.SelectedValue = defCyc.opLibGrpList[0].OpLibGroupName;
                        defCyc.cycle_mcamgp = defCyc.opLibGrpList[0].OpLibGroupName;
                    }
                }
            }

            // 編集モードのフラグをリセット
            defCyc.IsOpLibUpdated = false;
            // 参照したOpライブラリファイルの更新日時を保持
            defCyc.McamOpLastModified = DrillExpressSettingsModel.GetFileModifiedDateTime(cycleMcamOpFilePath);

            // HoleStepの穴指定範囲リストにdefineRangeを上書きする
            ObservableCollection<DefineRange> defRangeOrgList = new ObservableCollection<DefineRange>();
            // The range is written back into the list of whichever feature is currently selected,
            // found by range_id. An index other than 0 or 1 writes back nowhere.
            if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 0)
            {
                defRangeOrgList = EditSettingsVM.HoleDefinitionVM.DefStep.step_feature.feature_range;
            }
            else if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 1)
            {
                defRangeOrgList = EditSettingsVM.HoleDefinitionVM.DefStep.add_chamfer_cycle.feature_range;
            }
            for (int i = 0; i < defRangeOrgList.Count; i++)
            {
                if (defRangeOrgList[i].range_id == defineRange.range_id)
                {
                    defRangeOrgList[i] = defineRange;
                }
            }
            // Opライブラリから参照されたOPが更新されているか判定
            EditSettingsVM.HoleDefinitionVM.DefStep.CheckPropertyIsOpLibUpdated();
            // Runs after the range is back in the step's list, so the update check sees the new
            // library timestamp and state.
            EditSettingsVM.HoleDefinitionVM.DefHole.CheckPropertyIsOpLibUpdated();

            // ラジオボタンの選択を未選択にして穴操作定義を非表示にする
            GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.StepRangeFeatureItemsControl);
            GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.AddChamferFeatureItemsControl);
            // DefCycle is emptied here, but the radio toggle below selects a cycle again straight
            // away.
            EditSettingsVM.HoleDefinitionVM.DefCycle = new DefineCycle();
            // 未選択テキストをVisibleにする
            this.SelectFeatureCycleTextBlock.Visibility = Visibility.Visible;
            // ラジオボタンのDataContextを変更したらView上をリフレッシュしたとて表示が自動的に更新されないのでラジオボタンをオンオフする
            Grid gridAncestor = VisualTreeHelperWrapper.FindAncestor<Grid>(button);
            // Searches the radio buttons inside the nearest Grid above the clicked button, which
            // is the row of the range just changed.
            var radioButtons = VisualTreeHelperWrapper.FindVisualChildren<RadioButton>(gridAncestor);
            RadioButton radioButton = radioButtons.FirstOrDefault();
            radioButton.IsChecked = false;
            // Unchecking and rechecking raises Checked again, which reruns
            // FeatureCycleRadioButton_Checked. That handler reloads DefCycle from the changed
            // range and hides the not-selected text again.
            radioButton.IsChecked = true;
            // DataContext.DefCycle.opLibGrpListのItemsをUpdateして操作定義を一時表示する
            this.UpdateLayout();
        }
        /// <summary>
        /// 操作定義グループの選択変更時、操作定義リストを選択したグループの操作で置き換える
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TpGroupComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shared by the exist-tool and no-exist-tool group combo boxes of each range. Their
            // DataContext is the range.
            ComboBox comboBox = (ComboBox)sender;
            DefineRange defineRange = comboBox.DataContext as DefineRange;
            DefineCycle defCyc = new DefineCycle();
            if (defineRange == null) return;
            // Acts on a change made by the user, which removes an item, or on the one-shot flag
            // after a library change. Selections that only come from binding during loading are
            // ignored.
            if (e.RemovedItems.Count > 0 || IsChangeRefOpLib)
            {
                switch (comboBox.Name)
                {
                    case "ExistToolTpGroupComboBox":
                        defCyc = defineRange.exist_tool_cycle;
                        break;
                    case "NoExistToolTpGroupComboBox":
                        defCyc = defineRange.no_exist_tool_cycle;
                        break;
                    default:
                        break;
                }
                // The flag is cleared only once a group is actually selected, so a library change
                // that fires first with an empty selection still has its one rebuild left.
                if (comboBox.SelectedItem == null) return;
                IsChangeRefOpLib = false;
                OpLibGroupInfoViewModel tpGroup = (OpLibGroupInfoViewModel)comboBox.SelectedItem;
                // The cycle's operation list is rebuilt from scratch from the chosen group, and
                // operation_num is set to the group's count. For example, a group with 4
                // operations gives operation_num 4.
                defCyc.operation_step = new List<DefineOpTool>();
                foreach (var op in tpGroup.OpLibTpList)
                {
                    defCyc.operation_step.Add(op);
                }
                defCyc.operation_num = tpGroup.OpLibTpList.Count;

                // TpGroup(操作定義リスト)を切り替えた場合
                // ラジオボタンの選択をクリアして穴指定系項目を非表示にする
                GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.StepRangeFeatureItemsControl);
                GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.AddChamferFeatureItemsControl);
                // Same reset as after a library change: the selection is cleared, and the radio
                // toggle below reselects the first cycle of the range, so the detail area shows
                // the new operations.
                EditSettingsVM.HoleDefinitionVM.DefCycle = new DefineCycle();
                // 未選択テキストをVisibleにする
                this.SelectFeatureCycleTextBlock.Visibility = Visibility.Visible;
                // ラジオボタンのDataContextを変更したらView上をリフレッシュしたとて表示が自動的に更新されないのでラジオボタンをオンオフする
                Grid gridAncestor = VisualTreeHelperWrapper.FindAncestor<Grid>(comboBox);
                var radioButtons = VisualTreeHelperWrapper.FindVisualChildren<RadioButton>(gridAncestor);
                RadioButton radioButton = radioButtons.FirstOrDefault();
                radioButton.IsChecked = false;
                radioButton.IsChecked = true;
                // DataContext.DefCycle.opLibGrpListのItemsをUpdateして操作定義を一時表示する
                this.UpdateLayout();
            }
        }
        /// <summary>
        /// 掘りきり可能サイクルを登録ボタン Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddNoExitToolCycle_Click(object sender, RoutedEventArgs e)
        {
            // The no-tool cycle starts as a cycle built from the range's exist-tool cycle. Its
            // library file is cleared, so a file has to be chosen for it separately.
            Button button = (Button)sender;
            DefineRange defineRange = button.DataContext as DefineRange;
            DefineCycle noExistToolCycle = new DefineCycle(defineRange.exist_tool_cycle);
            noExistToolCycle.cycle_mcamop = null;
            defineRange.no_exist_tool_cycle = noExistToolCycle;
            // Set here because operation_num may still be zero, and then the constructor's check
            // would not have marked the range.
            defineRange.is_define_no_tool_cycle = true;
        }
        #endregion

        /// <summary>
        /// FeatureRange操作定義(フィーチャ定義)を削除ボタン Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 
        #region Event - Remove Feature Range Button
        private void RemoveFeatureRangeButton_Click(object sender, RoutedEventArgs e)
        {
            // The DataContext of the row's button is the range to remove. The list is chosen by
            // the tab currently selected, and an index other than 0 or 1 removes nothing.
            Button button = (Button)sender;
            DefineRange defRange = button.DataContext as DefineRange;
            ObservableCollection<DefineRange> defRangeOrgList = new ObservableCollection<DefineRange>();

            // StepFeatureかChamferFeatureか判定
            if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 0)
            {
                defRangeOrgList = EditSettingsVM.HoleDefinitionVM.DefStep.step_feature.feature_range;
                // The collection itself is changed inside the helper, so the removal reaches the
                // step's own range list even though only a local variable is passed by reference.
                RemoveFeatureRangeFromList(ref defRangeOrgList, defRange);
            }
            else if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 1)
            {
                defRangeOrgList = EditSettingsVM.HoleDefinitionVM.DefStep.add_chamfer_cycle.feature_range;
                RemoveFeatureRangeFromList(ref defRangeOrgList, defRange);
            }
        }
        /// <summary>
        /// 削除した直径範囲の値を前の直径範囲に引き渡して、直径範囲情報を上詰めする
        /// </summary>
        /// <param name="defineRangeList"></param>
        /// <param name="RemoveRange"></param>
        private void RemoveFeatureRangeFromList(ref ObservableCollection<DefineRange> defineRangeList, DefineRange RemoveRange)
        {
            // The last remaining range cannot be removed, so a step always keeps at least one
            // diameter range.
            if (defineRangeList.Count == 1)
            {
                // 削除対象の直径範囲が一つの場合は削除処理エラー
                GCDrillExpressCommonEvent.ErrorMessageDialogShow<SettingHoleStepEditPage>(this, "削除不可", "直径範囲定義が1つしかない場合\n削除できません", EditSettingsVM.GCDrillConfig.IsDarkMode, false);
                return;
            }
            else
            {
                // 削除確認メッセージダイアログ表示
                bool? dlgResult = GCDrillExpressCommonEvent.DeleteConfirmDialobShow<SettingHoleStepEditPage>(this, "選択した直径範囲", EditSettingsVM.GCDrillConfig.IsDarkMode);
                // Only an explicit false stops here. A null result goes on to remove the range.
                if (dlgResult == false)
                    return;

                // Assumes range_id numbers the list 1 to n. For example, with 1:[0–5],
                // 2:[5.0001–10] and 3:[10.0001–100000], removing 2 makes range 1 end at 10 and
                // renumbers range 3 as 2.
                DefineRange tmpRange = null;
                // 削除前に後ろにくる直径範囲の最大値に削除する直径範囲の最大値で上書きする
                foreach (var range in defineRangeList)
                {
                    // The range before the removed one takes over its maximum (the next one its
                    // minimum when the first is removed), so the remaining ranges still cover the
                    // same diameters with no gap.
                    if (range.range_id == RemoveRange.range_id - 1)
                    {
                        range.range_max_diam = RemoveRange.range_max_diam;
                    }
                    // Removing the first range leaves no range before it, so range 2 takes over
                    // its minimum instead. For example, removing 1:[0–5] makes the next range
                    // start at 0.
                    if (RemoveRange.range_id == 1 && range.range_id == 2)
                        range.range_min_diam = RemoveRange.range_min_diam;
                    if (range.range_id == RemoveRange.range_id)
                    {
                        tmpRange = range;
                    }
                    // 削除する直径範囲より直径レンジIDが後ろのもの
                    if (range.range_id > RemoveRange.range_id)
                    {
                        // Each range's id is compared before it is decremented, and the removed
                        // range's own id never changes during the loop, so every comparison uses
                        // the original numbering.
                        range.range_id -= 1;
                    }
                }
                // ラジオボタンの選択をクリアして穴指定系項目を非表示にする
                GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.StepRangeFeatureItemsControl);
                GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.AddChamferFeatureItemsControl);
                // The radio selection and DefCycle are cleared before the range is removed, so the
                // detail area does not keep showing a cycle of the removed range.
                EditSettingsVM.HoleDefinitionVM.DefCycle = new DefineCycle();
                // 未選択テキストをVisibleにする
                this.SelectFeatureCycleTextBlock.Visibility = Visibility.Visible;
                this.UpdateLayout();

                // The range is removed after its neighbours have taken over its limits.
                defineRangeList.Remove(tmpRange);
            }

        }
        /// <summary>
        /// 工具無用加工操作定義を削除ボタン Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteNoExistToolCycleButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the range whose no-tool cycle is being deleted.
            Button button = (Button)sender;
            // 削除確認メッセージダイアログ表示
            bool? dlgResult = GCDrillExpressCommonEvent.DeleteConfirmDialobShow<SettingHoleStepEditPage>(this, "選択した工具無用加工定義", EditSettingsVM.GCDrillConfig.IsDarkMode);
            // Only an explicit true deletes. The range then gets an empty no-tool cycle, and its
            // flag is cleared, matching the constructor's rule that an empty cycle counts as not
            // defined.
            if (dlgResult == true)
            {
                DefineRange defRange = button.DataContext as DefineRange;
                defRange.no_exist_tool_cycle = new DefineCycle();
                defRange.is_define_no_tool_cycle = false;
                // ラジオボタンの選択をクリアして穴指定系項目を非表示にする
                GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.StepRangeFeatureItemsControl);
                GCDrillExpressCommonEvent.ClearRadioButtonsSelection(this.AddChamferFeatureItemsControl);
                EditSettingsVM.HoleDefinitionVM.DefCycle = new DefineCycle();
                // 未選択テキストをVisibleにする
                this.SelectFeatureCycleTextBlock.Visibility = Visibility.Visible;
                this.UpdateLayout();
            }
        }
        #endregion

        /// <summary>
        /// 工具形状選択ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region Event - Tool Select On Op Operation
        private void EditSelectToolButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the operation whose tool is being chosen. It is handed
            // to a fresh dialog state.
            Button button = (Button)sender;
            // 工具形状選択共通メインダイアログ初期化
            opToolSelectVM = new DialogOpToolSelectViewModel();
            // 工具形状選択共通用変数に値を渡す
            opToolSelectVM.defineOpTool = (DefineOpTool)button.DataContext;

            DialogOpToolSelectWindow opToolSelectDialog = new DialogOpToolSelectWindow(opToolSelectVM, EditSettingsVM.GCDrillConfig.IsDarkMode);

            // A dimming overlay is added to the parent window's root Grid while the dialog is open
            // and removed after it closes.
            Window parentWindow = MainView.FindParentWindow(this);
            // 親Windowを半透明にする
            Border overlay = new Border();
            overlay.Style = (Style)FindResource("GeneralDialogOverlayBorderStyle");
            // overlay を親WindowのコンテンツにBorderを上書きして追加する
            var parentGrid = (Grid)parentWindow.Content;
            parentGrid.Children.Add(overlay);

            // 親Windowの情報を取得
            double parentLeft = parentWindow.Left;
            double parentTop = parentWindow.Top;
            double parentWidth = parentWindow.Width;
            double parentHeight = parentWindow.Height;
            opToolSelectDialog.Owner = parentWindow;
            // 子Windowの情報を取得
            double childWidth = opToolSelectDialog.Width;
            double childHeight = opToolSelectDialog.Height;
            // 子Windowの左上角座標を計算して指定
            double newX = parentLeft + parentWidth - childWidth - 25.0;
            double newY = parentTop + parentHeight - childHeight - 25.0;
            opToolSelectDialog.Left = newX;
            opToolSelectDialog.Top = newY;

            // ダイアログを表示
            opToolSelectDialog.ShowDialog();

            // 親Windowの半透明を解除する
            parentGrid.Children.Remove(overlay);
        }
        #endregion

        /// <summary>
        /// 穴加工範囲を編集ボタン Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region Event - EditFeatureRangeButton_Click

        private void EditFeatureRangeButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the range editing area and rebuilds its labels and separators from the
            // currently selected feature.
            EditHoleFeatureGrid.Visibility = Visibility.Visible;
            // TextBlockオブジェクトを削除して、DataContextの直径Infomationから再構成
            EditFeatureRangeAreaViewRefresh();
        }
        /// <summary>
        /// DataContextの直径Infomationから再構成
        /// </summary>
        private void EditFeatureRangeAreaViewRefresh()
        {
            // TextBlockオブジェクトを削除して、DataContextに入力されている操作定義から再構成
            AddFeatureRangeTextBlockGrid.Children.Clear();
            // Both grids are cleared first, because they are rebuilt from the range list on every
            // refresh, including after each split or resize.
            RangeSeparatorButtonGrid.Children.Clear();
            if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 0)
            {
                AddFeatureRangeTextBlock(EditSettingsVM.HoleDefinitionVM.DefStep.step_feature.feature_range, AddFeatureRangeTextBlockGrid);
                AddFeatureRangeSeparatorButton(EditSettingsVM.HoleDefinitionVM.DefStep.step_feature.feature_range, RangeSeparatorButtonGrid);
            }
            else if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 1)
            {
                AddFeatureRangeTextBlock(EditSettingsVM.HoleDefinitionVM.DefStep.add_chamfer_cycle.feature_range, AddFeatureRangeTextBlockGrid);
                AddFeatureRangeSeparatorButton(EditSettingsVM.HoleDefinitionVM.DefStep.add_chamfer_cycle.feature_range, RangeSeparatorButtonGrid);
            }
        }
        /// <summary>
        /// Adds one clickable label per range, centred in equal slots across a width of 290.
        /// Clicking a label splits that range.
        /// </summary>
        private void AddFeatureRangeTextBlock(ObservableCollection<DefineRange> defineRangeList, Grid grid)
        {
            foreach (var def in defineRangeList)
            {
                // AddFeatureRangeTextBlockを動的にRangeID数分生成する（直径範囲全域に数値TextBlockを表示）
                int intId = def.range_id;
                // Both operands are integers, so the division drops the fraction before it becomes
                // a double. For example, 3 ranges give slots of 96, not 96.67.
                double ctlWidth = 290 / defineRangeList.Count;
                // Left margin at the slot's centre. For example, with 3 ranges the label of range
                // 2 sits at 96 + 48 = 144.
                double dblMrgnLft = ctlWidth * (intId - 1) + ctlWidth / 2;
                TextBlock textblock = new TextBlock();
                textblock.Name = "AddFeatureRangeText" + def.range_id.ToString();
                textblock.Margin = new Thickness(dblMrgnLft, 0, 0, 0);
                textblock.Style = (Style)FindResource("AddFeatureRangeTextBlockStyle");
                textblock.DataContext = def;
                grid.Children.Add(textblock);
            }
        }

        /// <summary>
        /// Adds one separator button between each pair of neighbouring ranges. Its text is the
        /// lower range's maximum, and clicking it lets that maximum be edited.
        /// </summary>
        private void AddFeatureRangeSeparatorButton(ObservableCollection<DefineRange> defineRangeList, Grid grid)
        {
            foreach (var def in defineRangeList)
            {
                int intId = def.range_id;
                // The range whose id equals the count is the last one and has no boundary after
                // it, so n ranges give n − 1 buttons.
                if (intId == defineRangeList.Count) break;
                // SeparatorButtonを動的に操作定義格納用RangeID数分を生成する（直径範囲間にボタンを表示）
                double ctlWidth = 290 / defineRangeList.Count;
                // For example, with 3 ranges the slot width is 96. Range 1 gives (96 − 145) × 2 =
                // −98, and range 2 gives (192 − 145) × 2 = 94.
                double dblMrgnLft = ((intId * ctlWidth) - 145) * 2;
                Button button = new Button();
                button.Name = "RangeSeparatorButton" + def.range_id.ToString();
                button.Margin = new Thickness(dblMrgnLft, 0, 0, 0);
                button.Style = (Style)FindResource("RangeSeparatorButtonStyle");
                button.DataContext = def;

                // DataContextのrange_max_diamをButtonのContentにデータバインドさせてコードビハインドに作る
                var binding = new Binding("range_max_diam");
                button.SetBinding(Button.ContentProperty, binding);

                grid.Children.Add(button);
            }
        }

        /// <summary>
        /// 穴加工範囲を編集ボタン OK
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditFeatureRangeButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Closing the editing area also hides any input error left from the last resize.
            EditHoleFeatureGrid.Visibility = Visibility.Hidden;
            InputValueErrorGrid.Visibility = Visibility.Hidden;
        }
        #endregion

        /// <summary>
        /// EditGrid上のAddFeatureRangeTextBlockクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        #region Event - AddFeatureRangeTextBlock_MouseLeftButtonDown
        private void AddFeatureRangeText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The label's DataContext is the range to split. The split builds a new list, which is
            // assigned back to the feature's range property.
            TextBlock textBlock = (TextBlock)sender;
            DefineRange defineRange = textBlock.DataContext as DefineRange;
            int searchId = defineRange.range_id;

            ObservableCollection<DefineRange> defRangeOrgList = new ObservableCollection<DefineRange>();
            if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 0)
            {
                defRangeOrgList = EditSettingsVM.HoleDefinitionVM.DefStep.step_feature.feature_range;
                AddFeatureRangeFromExistRangeValue(ref defRangeOrgList, searchId);
                EditSettingsVM.HoleDefinitionVM.DefStep.step_feature.feature_range = defRangeOrgList;
            }
            else if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 1)
            {
                defRangeOrgList = EditSettingsVM.HoleDefinitionVM.DefStep.add_chamfer_cycle.feature_range;
                AddFeatureRangeFromExistRangeValue(ref defRangeOrgList, searchId);
                EditSettingsVM.HoleDefinitionVM.DefStep.add_chamfer_cycle.feature_range = defRangeOrgList;
            }
            // Redraws the labels and separators, because a split changes the number of ranges and
            // so every slot width.
            EditFeatureRangeAreaViewRefresh();
        }
        /// <summary>
        /// 元の直径範囲の間に新しい直径範囲を挟む
        /// </summary>
        /// <param name="defineRangeList"></param>
        /// <param name="searchId"></param>
        private void AddFeatureRangeFromExistRangeValue(ref ObservableCollection<DefineRange> defineRangeList, int searchId)
        {
            // Builds a new list in which the clicked range is split in two and every range is
            // renumbered 1 to n in order.
            ObservableCollection<DefineRange> newDefRangeList = new ObservableCollection<DefineRange>();

            int iCount = 0;
            foreach (var defRange in defineRangeList)
            {
                iCount += 1;
                double minRangeDiam = defRange.range_min_diam;
                if (searchId == defRange.range_id)
                {
                    DefineRange splitAddDefRange = new DefineRange(defRange);
                    splitAddDefRange.range_id = iCount;
                    // The open last range, with a maximum above 99998, gets a new range 10 wide
                    // above its floored minimum. For example, 10.0001 to 100000 splits at 20, and
                    // the rest runs from 20.0001.
                    if (splitAddDefRange.range_max_diam > 99998)
                    {
                        // 最終値の100,000の前に割り込ませる場合
                        splitAddDefRange.range_max_diam = Math.Floor(minRangeDiam) + 10;
                    }
                    else
                    {
                        // Otherwise the split is at half the maximum when that lies above the
                        // minimum, so 0 to 10 splits at 5. If not, it is at the midpoint of the
                        // floored minimum and the maximum, so 6 to 10 splits at 8.
                        if ((defRange.range_max_diam / 2) > minRangeDiam)
                        {
                            splitAddDefRange.range_max_diam = Math.Round(defRange.range_max_diam / 2, 4);
                        }
                        else
                        {
                            splitAddDefRange.range_max_diam = Math.Round((defRange.range_max_diam + Math.Floor(minRangeDiam)) / 2, 4);
                        }
                    }
                    newDefRangeList.Add(splitAddDefRange);
                    iCount += 1;
                    // The upper part starts 0.0001 above the new split, which is the gap used
                    // between all neighbouring ranges.
                    minRangeDiam = Math.Round(splitAddDefRange.range_max_diam + 0.0001, 4);
                }
                // Both parts of a split are built from the original range, so both start with its
                // cycle settings. Ranges that were not split are rebuilt here too, with only their
                // ids renumbered.
                DefineRange extendDefRange = new DefineRange(defRange);
                extendDefRange.range_id = iCount;
                extendDefRange.range_min_diam = minRangeDiam;
                newDefRangeList.Add(extendDefRange);
            }
            // Replaces the caller's variable, and the caller then assigns the new list to the
            // feature.
            defineRangeList = newDefRangeList;
        }
        /// <summary>
        /// 直径範囲修正・穴指定変更ボタンをHidden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RangeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // While a boundary is being typed, the OK button and the range labels are hidden, so
            // no split or close can happen in the middle of an edit.
            InputValueErrorGrid.Visibility = Visibility.Hidden;
            EditFeatureRangeButtonOK.Visibility = Visibility.Hidden;
            AddFeatureRangeTextBlockGrid.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// フィーチャ範囲を修正し直径範囲を調節
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RangeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Commits a typed maximum for the range of the clicked separator and moves the next
            // range's minimum with it. The input is rounded to 4 decimals.
            TextBox rangeMaxDiamTextBox = (TextBox)sender;
            rangeMaxDiamTextBox.Visibility = Visibility.Hidden;
            InputValueErrorGrid.Visibility = Visibility.Hidden;

            // ボタンの親要素を取得
            Button parentBtn = FindParentButton(rangeMaxDiamTextBox);
            if (parentBtn != null)
            {
                var toggleBtn = FindToggleButton(parentBtn);
                if (toggleBtn != null)
                {
                    // Unchecks and re-enables the toggle that RangeSeparatorToggleButton_Click
                    // disabled when editing began.
                    toggleBtn.IsChecked = false;
                    toggleBtn.IsEnabled = true;
                }
            }
            // 入力値の文字を丸める。数値でなければ範囲は変えない
            if (!double.TryParse(rangeMaxDiamTextBox.Text, out double typedVal))
            {
                ShowInputValueErrorMessage("数値を入力してください");
                EditFeatureRangeButtonOK.Visibility = Visibility.Visible;
                AddFeatureRangeTextBlockGrid.Visibility = Visibility.Visible;
                EditFeatureRangeAreaViewRefresh();
                return;
            }
            double inputVal = Math.Round(typedVal, 4);

            // TextBoxの親要素(STEP値を格納したボタンのDataContext）を取得
            var parentBtn_DataContext = parentBtn.DataContext as DefineRange;
            ObservableCollection<DefineRange> originalRangeList;
            if (EditSettingsVM.HoleDefinitionVM.DefStep.SelectedFeatureIndex == 1)
            {
                originalRangeList = EditSettingsVM.HoleDefinitionVM.DefStep.add_chamfer_cycle.feature_range;
            }
            else
            {
                originalRangeList = EditSettingsVM.HoleDefinitionVM.DefStep.step_feature.feature_range;
            }
            DefineRange returnDefRange = new DefineRange();
            // Relies on the list being ordered by range_id, so the edited range is found before
            // the one after it. If the edited range is rejected, the loop stops before the next
            // range is touched.
            foreach (var def in originalRangeList)
            {
                // 変更したボタンのRange_IDと一致する範囲であれば更新可能は範囲確認用の最大値と比較する
                if (def.range_id == parentBtn_DataContext.range_id)
                {
                    // The new maximum must be more than 0.0001 above the range's own minimum, so
                    // the range keeps a non-empty width.
                    if ((def.range_min_diam + 0.0001) < inputVal)
                    {
                        returnDefRange = def;
                    }
                    else
                    {
                        ShowInputValueErrorMessage("入力値が小さすぎます");
                        break;
                    }
                }
                else if (def.range_id == parentBtn_DataContext.range_id + 1)
                {
                    // 閾値より小さければ範囲更新可能
                    if (def.range_max_diam > inputVal)
                    {
                        returnDefRange.range_max_diam = inputVal;
                        def.range_min_diam = Math.Round(inputVal + 0.0001, 4);
                    }
                    else
                    {
                        ShowInputValueErrorMessage("入力値が大きすぎます");
                        break;
                    }
                }
            }

            // The OK button and labels come back and the view is redrawn, whether or not the value
            // was accepted.
            EditFeatureRangeButtonOK.Visibility = Visibility.Visible;
            AddFeatureRangeTextBlockGrid.Visibility = Visibility.Visible;
            EditFeatureRangeAreaViewRefresh();
        }
        /// <summary>
        /// Shows the message in the shared error area, which stays visible until the next focus,
        /// resize or OK.
        /// </summary>
        private void ShowInputValueErrorMessage(string message)
        {
            ErrorTextBlock.Text = message;
            InputValueErrorGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// RangeTextBox(直径範囲修正用TextBox）ロードイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RangeDoubleTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The editing TextBox sits inside a separator Button, and its handler is hooked to
            // that Button once.
            TextBox textBox = (TextBox)sender;

            // ボタンの親要素を取得
            Button parentButton = FindParentButton(textBox);
            // Tag marks a TextBox whose button already has the handler, so a later load adds none.
            if (parentButton != null && textBox.Tag == null)
            {
                textBox.Tag = parentButton;
                // The Button's Click fires when its inner ToggleButton is clicked, because the
                // Click event bubbles up, and this is what reveals the editing TextBox. The
                // handler is attached at the TextBox's first load only.
                parentButton.Click += (s, args) =>
                {
                    // イベントを発火させる
                    textBox.Visibility = Visibility.Visible;
                    // Focus lets the value be typed straight away. Leaving the box then raises
                    // RangeTextBox_LostFocus, which commits the value and hides the box again.
                    textBox.Focus();
                };
            }
        }

        /// <summary>
        /// Walks up the visual tree to the nearest Button. It returns null when none is found
        /// before the root.
        /// </summary>
        private Button FindParentButton(DependencyObject child)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is Button))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as Button;
        }
        /// <summary>
        /// Depth-first search in child order. Each child is tested before its own children, so the
        /// first ToggleButton found is returned. CheckBox and RadioButton derive from ToggleButton
        /// and would match too. It returns null when there is none.
        /// </summary>
        private ToggleButton FindToggleButton(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is ToggleButton)
                {
                    return (ToggleButton)child;
                }
                // 再帰的に ToggleButton を探索
                ToggleButton result = FindToggleButton(child);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// 直径範囲区切りトグルボタン Click
        /// </summary>
        private void RangeSeparatorToggleButton_Click(object sender, RoutedEventArgs e)
        {
            // The toggle stays disabled while its TextBox is being edited. RangeTextBox_LostFocus
            // finds it through FindToggleButton and enables it again.
            ToggleButton toggleButton = (ToggleButton)sender;
            // TextBoxを押すと同時にGridの他のコントロールを非Enableにする
            toggleButton.IsEnabled = false;
        }
        #endregion

    }
}
