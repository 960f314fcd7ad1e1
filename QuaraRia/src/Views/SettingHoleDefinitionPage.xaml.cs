/*
 * Code-behind for a WPF page that edits one hole shape definition. Edits go to a working view
 * model copy, and a second copy is kept as the state handed back when the page is left. Changes to
 * the current hole (steps, colour, group) go through HoleDefinitionVM, and after each step change
 * the preview is rebuilt as one polygon plus one line per step. Saving puts the current hole back
 * into the definition list, copies the group and definition lists into GCSettings, writes the
 * settings file when a path is set and refreshes the return copy. Before leaving, the page checks
 * the dirty flag and offers to save. Step ids are kept as 1..n in list order, because both
 * new-step ids and preview polygon names depend on them.
 */
using QuaraRia.Models;
using QuaraRia.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;

namespace QuaraRia.Views
{
    /// <summary>
    /// SettingHoleDefinitionPage.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingHoleDefinitionPage : Page
    {
        /// <summary>
        /// Working copy that every handler edits; the constructor replaces this initial instance
        /// with one built from the view model passed in.
        /// </summary>
        DrillExpressSettingsViewModel EditSettingsVM = new DrillExpressSettingsViewModel();
        /// <summary>
        /// Snapshot given to the next page on navigation. It is only reassigned on save, copy,
        /// delete or just before opening the step editor, so Back hands the list page the last
        /// saved state rather than unsaved edits.
        /// </summary>
        DrillExpressSettingsViewModel ReturnSettingsVM = new DrillExpressSettingsViewModel();

        public SettingHoleDefinitionPage(DrillExpressSettingsViewModel deSettingsVM)
        {
            InitializeComponent();

            // Two separate view model objects are built from deSettingsVM: one to edit and one to
            // hand back, so the caller's object is not the one edited here.
            EditSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
            ReturnSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);

            GCDrillExpressCommonEvent.SwitchTheme(this, EditSettingsVM.GCDrillConfig.IsDarkMode);
            EditSettingsVM.HoleDefinitionVM.HoleGroupSortMode = -1;

            // カラーパレットの塗りつぶし
            for (int i = 0; i < EditSettingsVM.GCDrillConfig.ColorPalletDictionary.Count; i++)
            {
                SolidColorBrush colorPallet;
                // Keys are read as 0..Count-1; a missing key leaves colorPallet null, so that
                // button gets no background.
                EditSettingsVM.GCDrillConfig.ColorPalletDictionary.TryGetValue(i, out colorPallet);

                // カラーパレットボタン
                Button colorPalletButton = new Button();
                // FindResource throws if the style key cannot be found in the page's resource
                // lookup.
                colorPalletButton.Style = (Style)FindResource("ColorPalletButtonStyle");
                colorPalletButton.Background = colorPallet;
                colorPalletButton.BorderThickness = new Thickness(0);
                // The palette index is stored as DataContext so ColorPalletButton_Click can read
                // it back as the hole colour number.
                colorPalletButton.DataContext = i;

                // カラーパレットのグリッド配置
                int row = i / 10;
                // Ten buttons per row, so index 23 lands in row 2, column 3.
                int column = i % 10;
                Grid.SetRow(colorPalletButton, row);
                Grid.SetColumn(colorPalletButton, column);
                ColorPalletGrid.Children.Add(colorPalletButton);
            }

            // コンテキスト設定
            this.DataContext = EditSettingsVM;  // DrillExpressSettingsのデータコンテキスト設定

            // 穴段追加でハイライトされたので解除
            HoleStepListView.SelectedItem = null;

            // 穴段プレビュー描画
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
        }

        // 穴段プレビュー描画
        private void DrawingHolePreview(DefineHole defHole)
        {
            // 描画をクリア
            HolePreviewStepShapeStackPanel.Children.Clear();

            // 穴段の情報群
            List<HoleStepInfoAssign> holeStepList = HolePreviewModel.DrawingHolePreviewInHoleDefinition(defHole);

            // プレビュー倍率
            double previewRate = 1;

            // 描画の穴形状を積み立て
            foreach (HoleStepInfoAssign holeStep in holeStepList)
            {
                // 穴段の深さの高さ
                double stepPixel = holeStep.StepDepth * previewRate;

                // 穴段プレビュー矩形の描画
                DrawingHolePreviewStepPolygon(holeStep, previewRate);

                // 穴段プレビュー線の描画
                DrawingHolePreviewStepLine(stepPixel);
            }
        }

        // 穴段プレビュー矩形の描画
        private void DrawingHolePreviewStepPolygon(HoleStepInfoAssign hlStep, double dPreviewRate)
        {
            Polygon stpPolygon = new Polygon();
            // The step id is appended to the name so HolePreviewStepPolygon_MouseLeftButtonDown
            // can strip the same prefix and recover it; step 3 becomes HolePreviewStepPolygon3,
            // and both places must use the identical prefix.
            stpPolygon.Name = "HolePreviewStepPolygon" + hlStep.Step.ToString();
            stpPolygon.Style = (Style)FindResource("HolePreviewEditStepPolygonStyle");
            // The polygon outline comes from HolePreviewModel, scaled by the preview rate passed
            // in.
            stpPolygon.Points = HolePreviewModel.SetHolePreviewPolygonPointCollection(hlStep, dPreviewRate);

            // Bindingによる塗りつぶし色(カラーパレット番号から変換)
            Binding intBinding = new Binding("hole_color");
            // The binding source is the DefHole object current at draw time, so a new palette pick
            // or typed colour number recolours every step polygon without a redraw; the converter
            // turns the stored int into a brush.
            intBinding.Source = EditSettingsVM.HoleDefinitionVM.DefHole;
            intBinding.Converter = new IntToSolidColorBrushConverter();
            BindingOperations.SetBinding(stpPolygon, Shape.FillProperty, intBinding);

            HolePreviewStepShapeStackPanel.Children.Add(stpPolygon);
        }

        // 穴段プレビュー線の描画
        private void DrawingHolePreviewStepLine(double stepPixel)
        {
            // 穴段の底の高さ
            Line stpLine = new Line();
            // A horizontal rule 240 wide, added to the stack panel right after its step's polygon,
            // so it marks the bottom of that step.
            stpLine.X1 = 0;
            stpLine.X2 = 240;
            stpLine.Y1 = stpLine.Y2 = 0.5;
            stpLine.Style = (Style)FindResource("HolePreviewStepSolidDashedLineStyle");
            HolePreviewStepShapeStackPanel.Children.Add(stpLine);
        }

        // 穴段プレビューをクリックで、穴段編集ページに遷移する
        private void HolePreviewStepPolygon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 変更を保存していない場合は、確認ダイアログを出す
            if (EditSettingsVM.HoleDefinitionVM.CheckPropertyIsDirty())
            {
                // OK saves and continues, Cancel stays on the page, and any other answer continues
                // without writing the file; the step editor then still receives the unsaved
                // in-memory edits through the copy made below.
                MessageBoxResult msgResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow(this, EditSettingsVM.GCDrillConfig.IsDarkMode);

                if (msgResult == MessageBoxResult.OK)
                {
                    // 保存
                    SaveEditSettingsViewModel();
                }
                else if (msgResult == MessageBoxResult.Cancel)
                    return;
            }

            // The sender is always one of the step polygons created in
            // DrawingHolePreviewStepPolygon.
            Polygon stepPolygon = (Polygon)sender;
            string name = stepPolygon.Name.Replace("HolePreviewStepPolygon", "");
            // Recovers the step id from the polygon name, e.g. "HolePreviewStepPolygon3" gives "3"
            // and then 3.
            int defId = Convert.ToInt32(name);

            // 編集する穴段を登録
            DefineStep selectDefStep = new DefineStep();
            // The loop does not break, so the last step with a matching id wins; with no match the
            // editor receives the new empty DefineStep created above.
            foreach (DefineStep defstep in EditSettingsVM.HoleDefinitionVM.DefHole.hole_step)
            {
                if (defstep.step_id == defId)
                {
                    selectDefStep = defstep;        // 選択した穴段を登録できる
                }
            }

            // 穴段編集ページに遷移する
            EditSettingsVM.HoleDefinitionVM.DefStep = selectDefStep;
            // The step edit page works on a fresh copy of the working view model that carries the
            // chosen DefStep.
            ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
            SettingHoleStepEditPage settingHoleStepEdit = new SettingHoleStepEditPage(ReturnSettingsVM);
            NavigationService.Navigate(settingHoleStepEdit);
        }

        #region 穴形状定義編集ページの入出力ボタンイベント

        // 戻るボタン(編集一覧ページに戻る)
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // 変更を保存していない場合は、確認ダイアログを出す
            if (EditSettingsVM.HoleDefinitionVM.CheckPropertyIsDirty())
            {
                // Same three-way prompt as the preview click: OK saves, Cancel stays, any other
                // answer leaves without saving.
                MessageBoxResult msgResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow(this, EditSettingsVM.GCDrillConfig.IsDarkMode);

                if (msgResult == MessageBoxResult.OK)
                {
                    // 保存
                    SaveEditSettingsViewModel();
                }
                else if (msgResult == MessageBoxResult.Cancel)
                    return;
            }

            // ReturnSettingsVM still holds the last saved state, so edits the user declined to
            // save are dropped here.
            SettingHoleDefineEditList settingPage = new SettingHoleDefineEditList(ReturnSettingsVM);
            NavigationService.Navigate(settingPage);    // 穴形状定義の編集一覧ページに遷移
        }

        // ヘッダボタンの穴形状定義ページの変更保存処理
        private void SaveHoleDefinitionButton_Click(object sender, RoutedEventArgs e)
        {
            // 確認ダイアログを出す
            bool? result = GCDrillExpressCommonEvent.SaveConfirmDialobShow<SettingHoleDefinitionPage>(this, "穴形状定義", 0, EditSettingsVM.GCDrillConfig.IsDarkMode);     // 0：穴形状定義を保存(はい)、1：穴形状をコピーしてよいか確認(はい)

            // 穴形状定義ページのEditSettingVM変数の値で、設定INIファイルを更新する
            if (result == true)
            {
                // Only an explicit yes saves; false or null from the dialog leaves everything
                // unchanged.
                SaveEditSettingsViewModel();
            }
        }

        // 入出力ボタンの変更を保存するメソッド
        private void SaveEditSettingsViewModel()
        {
            // DefHoleの情報を、穴形状定義リストに入れ込む
            UpdateDefineHole();

            // グループを表示する
            foreach (HoleDefGroup holeDefGroup in EditSettingsVM.HoleDefinitionVM.HoleDefGroupList)
            {
                // Groups are matched to the hole by name; the edited hole's group is made visible
                // in the group list.
                if (holeDefGroup.hole_group_name == EditSettingsVM.HoleDefinitionVM.DefHole.hole_def_group)
                {
                    holeDefGroup.IsVisibleGroup = true;
                }
            }

            // 穴面の色を登録する
            EditSettingsVM.HoleDefinitionVM.CheckColorAndStepCountOverlap();

            // プロパティの変更を削除する(初期値に戻す)
            EditSettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();

            // 設定用INIファイルを上書きする(設定INIファイルパスはgvalから)
            EditSettingsVM.GCDrillGVal.GCSettings.HoleDefGroup = new List<HoleDefGroup>(EditSettingsVM.HoleDefinitionVM.HoleDefGroupList);
            // HoleDefinitionList already holds DefHole because UpdateDefineHole ran first. New
            // lists are built so GCSettings holds its own list objects, though the items are the
            // same objects as in the view model.
            EditSettingsVM.GCDrillGVal.GCSettings.HoleDefinition = new List<DefineHole>(EditSettingsVM.HoleDefinitionVM.HoleDefinitionList);
            string sSetFileName = EditSettingsVM.GCDrillGVal.SettingFilePath;
            // With an empty path the settings change only in memory and nothing is written.
            if (sSetFileName != string.Empty) EditSettingsVM.GCDrillGVal.GCSettings.WriteSettings(sSetFileName);      // 設定INIファイルに書き込む

            // 戻り用のViewModelを更新する
            ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);

            // 変更を保存したことのダイアログを出す
            GCDrillExpressCommonEvent.SaveCompletedDialogShow(this, "穴形状定義を保存しました", EditSettingsVM.GCDrillConfig.IsDarkMode);
        }

        // 穴形状定義リストの更新
        private void UpdateDefineHole()
        {
            // Finds the first list entry with the same hole_id and replaces it with the DefHole
            // object itself, so afterwards the list and DefHole share one object; if no id
            // matches, the list is left unchanged.
            for (int i=0; i < EditSettingsVM.HoleDefinitionVM.HoleDefinitionList.Count; i++)
            {
                if (EditSettingsVM.HoleDefinitionVM.HoleDefinitionList[i].hole_id == EditSettingsVM.HoleDefinitionVM.DefHole.hole_id)
                {
                    EditSettingsVM.HoleDefinitionVM.HoleDefinitionList[i] = EditSettingsVM.HoleDefinitionVM.DefHole;
                    break;
                }
            }
        }

        #endregion

        #region 穴形状定義編集ページの追加ボタンイベント

        // 穴段追加ボタン
        private void AddHoleStepButton_Click(object sender, RoutedEventArgs e)
        {
            // 新しい穴段を作成する
            DefineStep stepAdd = new DefineStep();
            // The next id is count+1, e.g. three steps give id 4. This stays unique because
            // deletion and drop renumber the steps to 1..n.
            stepAdd.step_id = EditSettingsVM.HoleDefinitionVM.DefHole.hole_step.Count + 1;

            // 各パネルの追加
            DefineRange aDefRange = new DefineRange();
            // One empty DefineRange each for the step feature and the added chamfer cycle, so
            // neither range list starts empty.
            DefineRange aDefRange2 = new DefineRange();
            stepAdd.step_feature.feature_range.Add(aDefRange);
            stepAdd.add_chamfer_cycle.feature_range.Add(aDefRange2);
            // The preview is redrawn after the step is added, so the new step appears in it.
            EditSettingsVM.HoleDefinitionVM.AddStepToDefHole(stepAdd);

            // 穴段プレビュー描画
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
        }

        // 穴形状定義から穴段を追加
        private void AddHoleStepByRefferingButton_Click(object sender, RoutedEventArgs e)
        {
            // 参照する穴形状選択用のウィジェットを呼び出し
            SettingHoleStepReferencePage holeStepRefWidget = new SettingHoleStepReferencePage(EditSettingsVM);

            // The reference page is hosted in a MainView owned by this page's window. ShowDialog
            // blocks until that window closes, and only then are Result and SelectStepList read.
            MainView mainView = new MainView(holeStepRefWidget);
            Window oParentWin = MainView.FindParentWindow(this); // ページを持っているウィンドウを取得
            mainView.Owner = oParentWin;
            mainView.ShowDialog();

            // 選択した穴段を反映する
            if (holeStepRefWidget.Result)
            {
                foreach (DefineStep refStep in holeStepRefWidget.SelectStepList)
                {
                    // 選択した穴段を、編集している穴形状定義に挿入
                    DefineStep selectStep = new DefineStep(refStep);
                    // The step count is re-read on each pass, so ids follow on from the existing
                    // steps as hole_step grows; the id is set on the new DefineStep, leaving
                    // refStep untouched.
                    selectStep.step_id = EditSettingsVM.HoleDefinitionVM.DefHole.hole_step.Count + 1;
                    EditSettingsVM.HoleDefinitionVM.AddStepToDefHole(selectStep);
                }

                // 穴段プレビュー描画
                DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
            }
        }

        #endregion

        #region 穴形状定義編集ページの定義選択・編集ボタンイベント

        // 穴形状定義のグループ選択を変更
        private void SetHoleDefGroupComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            // `as` yields null when nothing is selected, which the null check below allows for.
            HoleDefGroup holeDefGroup = comboBox.SelectedItem as HoleDefGroup;

            // 穴形状定義に選択したグループを登録
            UpdateDefineHole();

            // ここで変更されたグループは削除できない
            if (holeDefGroup != null)
            {
                // The group now chosen for this hole is marked as not deletable.
                holeDefGroup.IsDeletableGroup = false;
            }

            // 他のグループに選択を変更した場合は、変更前のグループを削除できるか確認する
            HoleDefGroup prevHoleDefGroup = new HoleDefGroup();
            // RemovedItems is empty on a first selection; prevHoleDefGroup then stays the new
            // HoleDefGroup created above.
            if (e.RemovedItems.Count > 0)
            {
                prevHoleDefGroup = e.RemovedItems[0] as HoleDefGroup;
            }

            // なしから「なし」以外に変更した場合、処理を終了する
            if (prevHoleDefGroup.hole_group_id == 0) return;

            // 変更前のグループの穴形状定義があるか確認する
            bool bExistGroup = false;
            // Stops at the first definition that still names the previous group; membership is
            // matched by group name, not id.
            foreach (DefineHole dHole in EditSettingsVM.HoleDefinitionVM.HoleDefinitionList)
            {
                if (prevHoleDefGroup.hole_group_name == dHole.hole_def_group)
                {
                    bExistGroup = true;
                    break;
                }
            }

            // 変更前の穴形状定義のグループが、もうないグループの場合は、グループ一覧から削除できる
            if (!bExistGroup)
            {
                // Only a group that no definition refers to any more is marked deletable, and the
                // group list is then re-sorted.
                prevHoleDefGroup.IsDeletableGroup = true;
                EditSettingsVM.HoleDefinitionVM.SortHoleDefGroups();
            }
        }

        #endregion

        #region 穴形状定義編集ページの色選択ボタンイベント

        // Overlayをクリックしたら終了するように
        private void SelectColorOverrayBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // カラーパレットを非表示にする
            SelectColorOverrayBorder.Visibility = Visibility.Collapsed;
        }

        // カラーパレット選択ボーダーの「CatchMouse」(他の操作不可)
        private void SelectColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the mouse-down handled stops it from bubbling further, so an enclosing
            // handler such as the overlay's close handler does not run for clicks on the palette
            // itself.
            e.Handled = true;
        }

        // 穴形状の色を選択するカラーパレットを表示する
        private void SelectColorButton_Click(object sender, RoutedEventArgs e)
        {
            // The overlay is closed again by a click outside the palette, a palette pick or the
            // cancel button.
            SelectColorOverrayBorder.Visibility = Visibility.Visible;
        }

        // カラーパレットボタンの押下で、穴形状の色を変更する
        private void ColorPalletButton_Click(object sender, RoutedEventArgs e)
        {
            // 押下されたボタン
            Button colorPalletButton = (Button)sender;

            // 穴形状の色を押下されたボタンの色にする
            EditSettingsVM.HoleDefinitionVM.DefHole.hole_color = (int)colorPalletButton.DataContext;

            // 穴段編集のうち、他の穴段とカラーがかぶっていないか確認する
            DefineHole editHole = EditSettingsVM.HoleDefinitionVM.DefHole;
            // The hole is passed by ref after hole_color has been set from the button's stored
            // palette index, so the overlap check sees the new colour; the step polygons recolour
            // through their Fill binding.
            EditSettingsVM.HoleDefinitionVM.CheckColorAndStepCountOverlap(ref editHole);

            // カラーパレットを非表示にする
            SelectColorOverrayBorder.Visibility = Visibility.Collapsed;
        }

        // 穴形状の色選択をキャンセルする
        private void SelectColorPalletCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // カラーパレットを非表示にするだけでいい
            SelectColorOverrayBorder.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region 穴形状定義編集ページの穴形状定義設定ボタンイベント

        // 新規穴形状定義グループを登録する
        private void AddHoleDefGroup_Click(object sender, RoutedEventArgs e)
        {
            Button holeDefGroupAddButton = (Button)sender;

            // メインウィンドウ(穴形状定義ページのウィンドウ)を取得
            Window mainWin = MainView.FindParentWindow(this);

            //不透明効果を出す
            Border overlayBorder = new Border();
            overlayBorder.Style = (Style)FindResource("GeneralDialogOverlayBorderStyle");

            //メインウィンドウのGridにOverlayを追加し不透明効果を出す
            Grid MainWindowBaseGrid = (Grid)mainWin.Content;
            // The window content is cast to Grid and the dimming border is added on top; it is
            // removed after the dialog closes, whatever the result.
            MainWindowBaseGrid.Children.Add(overlayBorder);

            // （ウィジェットの登録）
            // 大もとの穴形状定義用のデータ
            HoleDefGroup holeDefGroup = new HoleDefGroup();

            // 穴形状定義グループを選択する用のウィジェットを呼び出し
            DialogSettingHoleGroupName dialogSettingHoleGroupName = new DialogSettingHoleGroupName(EditSettingsVM, holeDefGroup);
            dialogSettingHoleGroupName.Owner = mainWin;

            //子ウィンドウの開始位置はコントロールの位置から出す
            Point targetOffset = holeDefGroupAddButton.TransformToAncestor(this).Transform(new Point(0, 0));
            double targetOffsetX = targetOffset.X;
            double targetOffsetY = targetOffset.Y;
            double mainWinX = mainWin.Left;
            double mainWinY = mainWin.Top;
            double activeObjWidth = holeDefGroupAddButton.ActualWidth;
            double activeObjHeight = holeDefGroupAddButton.ActualHeight;
            // Window position plus button offset, e.g. a window at (100, 50) and a button at (300,
            // 20) give Left 400 and Top 102 with the extra 32.
            dialogSettingHoleGroupName.Left = mainWinX + targetOffsetX;
            dialogSettingHoleGroupName.Top = mainWinY + targetOffsetY + 32;  // + 32はヘッダーボタン分

            //穴形状定義グループを選択する用のウィジェットを開く
            bool? groupDialogResult = dialogSettingHoleGroupName.ShowDialog();
            // Only on OK is the group from the dialog added and the hole assigned to it by name.
            if (groupDialogResult == true)
            {
                // 穴形状定義グループを登録する
                EditSettingsVM.HoleDefinitionVM.AddGroup(dialogSettingHoleGroupName.SetHoleGroup);
                EditSettingsVM.HoleDefinitionVM.DefHole.hole_def_group = dialogSettingHoleGroupName.SetHoleGroup.hole_group_name;
            }

            // 不透明効果を取り除く
            MainWindowBaseGrid.Children.Remove(overlayBorder);
        }

        // 直接数値を入力してフォーカスを外した場合も色の重なりを確認する
        private void HoleColorTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // 穴形状定義
            DefineHole editHole = EditSettingsVM.HoleDefinitionVM.DefHole;
            // Runs the same overlap check as a palette pick, for a colour number typed directly
            // into the box.
            EditSettingsVM.HoleDefinitionVM.CheckColorAndStepCountOverlap(ref editHole);
        }

        #endregion

        #region 穴形状定義編集ページの穴段の編集削除ボタンイベント(穴/リブ段編集ボタン(削除・並び替えボタン))

        // 穴形状定義編集ページ「穴段編集ボタン」
        private void HoleStepEditButton_Click(object sender, RoutedEventArgs e)
        {
            // 変更を保存していない場合は、確認ダイアログを出す
            if (EditSettingsVM.HoleDefinitionVM.CheckPropertyIsDirty())
            {
                // OK saves, Cancel stays, any other answer goes on to the step editor without
                // saving.
                MessageBoxResult msgResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow(this, EditSettingsVM.GCDrillConfig.IsDarkMode);

                if (msgResult == MessageBoxResult.OK)
                {
                    // 保存
                    SaveEditSettingsViewModel();
                }
                else if (msgResult == MessageBoxResult.Cancel)
                    return;
            }

            // 押下された穴段編集ボタン
            Button stepEditButton = (Button)sender;

            // 編集する穴段を登録
            DefineStep selectDefStep = (DefineStep)stepEditButton.DataContext;

            // 「穴/リブ段編集ページ」に遷移する
            EditSettingsVM.HoleDefinitionVM.DefStep = selectDefStep;

            // The button's DataContext is its step row; a fresh copy of the working view model
            // carrying that DefStep is handed to the step editor.
            ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
            SettingHoleStepEditPage settingHoleStepEdit = new SettingHoleStepEditPage(ReturnSettingsVM);
            NavigationService.Navigate(settingHoleStepEdit);
        }

        // 穴形状定義編集ページ「穴段削除ボタン」
        private void HoleStepDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // 押下された穴段削除ボタン
            Button stepDeleteButton = (Button)sender;

            // 編集穴形状に該当する穴段を登録
            DefineStep selectDefStep = (DefineStep)stepDeleteButton.DataContext;

            // 確認ダイアログを出す
            bool? result = GCDrillExpressCommonEvent.DeleteConfirmDialobShow(this, "選択した穴段", EditSettingsVM.GCDrillConfig.IsDarkMode);     // 穴形状定義編集ページの「穴段」内の「穴/リブ段一覧」削除の文脈

            // Only on yes: the step is removed, colours are re-checked, the steps are renumbered
            // and the preview is redrawn.
            if (result == true)
            {
                // 穴形状定義編集ページの一時穴形状定義から、該当する穴段を削除
                EditSettingsVM.HoleDefinitionVM.DefHole.hole_step.Remove(selectDefStep);

                // 穴段編集のうち、他の穴段とカラーがかぶっていないか確認する
                EditSettingsVM.HoleDefinitionVM.CheckColorAndStepCountOverlap();

                // 穴段編集の穴段順序を更新
                int holeStepOrder = 0;
                // Renumbers the remaining steps 1..n in list order, e.g. deleting step 2 of 1-4
                // leaves ids 1, 2, 3. This keeps the count+1 rule in AddHoleStepButton_Click
                // unique and the polygon names in step with the list.
                foreach (DefineStep dStep in EditSettingsVM.HoleDefinitionVM.DefHole.hole_step)
                {
                    holeStepOrder += 1;
                    dStep.step_id = holeStepOrder;
                }

                // 穴段プレビュー描画
                DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
            }
        }

        // 穴形状定義編集ページ「穴段ドロップ」（穴段の並び替え）
        private void HoleStepListView_Drop(object sender, DragEventArgs e)
        {
            // dropがあったらリストの順番でstepIdを振りなおす
            int holeStepOrder = 0;
            // Ids are reassigned from the current order of hole_step, so the redraw below names
            // the polygons by the new ids; a step moved to the top becomes step 1.
            foreach (DefineStep dStep in EditSettingsVM.HoleDefinitionVM.DefHole.hole_step)
            {
                holeStepOrder += 1;
                dStep.step_id = holeStepOrder;
            }

            // ハイライトの解除
            HoleStepListView.SelectedItem = null;

            // 穴段プレビュー描画
            DrawingHolePreview(EditSettingsVM.HoleDefinitionVM.DefHole);
        }

        // 穴段ドラッグ時にリストのスクロールを自動で切り替える
        private void HoleStepListView_DragOver(object sender, DragEventArgs e)
        {
            // リスト項目のドラッグ中のみ
            if (e.Data.GetDataPresent(typeof(ListBoxItem)))
            {
                // Scrolling is worked out from the list box and the drag position.
                ListBox listBox = sender as ListBox;

                // ドラッグ時にスクロールを自動切り替え(呼び出し元（sender）とドラッグ座標（e）から取得可能)
                GCDrillExpressCommonEvent.ListBoxScrollToVerticalOffset(listBox, e);
            }
        }

        #endregion

        #region 穴形状定義編集ページの穴形状定義削除コピー保存ボタンイベント(穴形状定義のコピー・削除ボタン)

        private void CopyHoleDefinitionButton_Click(object sender, RoutedEventArgs e)
        {
            // Stays null when there are no unsaved changes, so the save prompt is skipped and the
            // flow goes straight to the copy prompt.
            bool? confirmResult = null;
            // 変更を保存していない場合は、確認ダイアログを出す
            if (EditSettingsVM.HoleDefinitionVM.CheckPropertyIsDirty())
            {
                confirmResult = GCDrillExpressCommonEvent.SaveConfirmDialobShow(this, "穴形状定義", 0, EditSettingsVM.GCDrillConfig.IsDarkMode);     // 0：穴形状定義を保存(はい)
            }

            // 変更を保存しない場合はそのまま抜ける
            if (confirmResult == false)
            {
                // An explicit no abandons the whole copy; yes saves first; a null answer goes on
                // to the copy prompt without saving.
                return;
            }

            // 変更を保存する場合は、「穴形状定義ページのEditSettingVM変数の値」で、設定INIファイルを更新する
            else if (confirmResult == true)
            {
                // 入出力ボタンの変更を保存するメソッド
                SaveEditSettingsViewModel();
            }

            // 編集している穴形状定義を取得
            DefineHole holeDef = EditSettingsVM.HoleDefinitionVM.DefHole;

            // 確認ダイアログを出す
            confirmResult = GCDrillExpressCommonEvent.SaveConfirmDialobShow(this, "表示している穴形状定義", 1, EditSettingsVM.GCDrillConfig.IsDarkMode);     // 1：穴形状をコピーしてよいか確認

            // 穴形状をコピーする
            if (confirmResult == true)
            {
                // 編集している穴形状定義のコピーを作成する
                DefineHole copyHoleDef = new DefineHole(holeDef);

                // 穴形状定義リストにコピーした穴形状定義を追加
                EditSettingsVM.HoleDefinitionVM.CopyHoleDefinition(copyHoleDef);

                // プロパティの変更を削除する(初期値に戻す)
                EditSettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();

                // 設定用INIファイルを上書きする(設定INIファイルパスはgvalから)
                EditSettingsVM.GCDrillGVal.GCSettings.HoleDefGroup = new List<HoleDefGroup>(EditSettingsVM.HoleDefinitionVM.HoleDefGroupList);
                // The settings are written as in SaveEditSettingsViewModel, but without
                // UpdateDefineHole, the group visibility step or the colour check.
                EditSettingsVM.GCDrillGVal.GCSettings.HoleDefinition = new List<DefineHole>(EditSettingsVM.HoleDefinitionVM.HoleDefinitionList);
                string sSetFileName = EditSettingsVM.GCDrillGVal.SettingFilePath;
                if (sSetFileName != string.Empty) EditSettingsVM.GCDrillGVal.GCSettings.WriteSettings(sSetFileName);      // 設定INIファイルに書き込む

                // 戻り用のViewModelを更新する
                ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);

                // ページ遷移（穴形状定義編集ページを開き直す）
                SettingHoleDefinitionPage settingPage = new SettingHoleDefinitionPage(EditSettingsVM);
                // The page is rebuilt from EditSettingsVM, and its constructor makes its own
                // copies; it shows whatever HoleDefinitionVM holds as DefHole after
                // CopyHoleDefinition.
                NavigationService.Navigate(settingPage);
            }
        }

        private void DeleteHoleDefinitionButton_Click(object sender, RoutedEventArgs e)
        {
            // 編集している穴形状定義を取得
            DefineHole holeDef = EditSettingsVM.HoleDefinitionVM.DefHole;

            // 確認ダイアログを出す
            bool? result = GCDrillExpressCommonEvent.DeleteConfirmDialobShow(this, "表示している穴形状定義", EditSettingsVM.GCDrillConfig.IsDarkMode);     // 穴形状定義を削除してよいか確認

            // 穴形状定義を削除する
            if (result == true)
            {
                // 穴形状定義の一覧から、同じ穴形状定義を見つけて、該当する穴形状定義を削除
                DefineHole deleteHoleDef = new DefineHole();
                // Matches by hole_id; if nothing matches, DeleteHoleDefinition receives the fresh
                // DefineHole created above.
                foreach (DefineHole dHole in EditSettingsVM.HoleDefinitionVM.HoleDefinitionList)
                {
                    if (dHole.hole_id == holeDef.hole_id)
                    {
                        deleteHoleDef = dHole;
                        break;
                    }
                }
                EditSettingsVM.HoleDefinitionVM.DeleteHoleDefinition(deleteHoleDef);

                // プロパティの変更を削除する(初期値に戻す)
                EditSettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();

                // 設定用INIファイルを上書きする(設定INIファイルパスはgvalから)
                EditSettingsVM.GCDrillGVal.GCSettings.HoleDefGroup = new List<HoleDefGroup>(EditSettingsVM.HoleDefinitionVM.HoleDefGroupList);
                // The settings are written the same way as in the copy path, with the list as it
                // stands after the deletion.
                EditSettingsVM.GCDrillGVal.GCSettings.HoleDefinition = new List<DefineHole>(EditSettingsVM.HoleDefinitionVM.HoleDefinitionList);
                string sSetFileName = EditSettingsVM.GCDrillGVal.SettingFilePath;
                if (sSetFileName != string.Empty) EditSettingsVM.GCDrillGVal.GCSettings.WriteSettings(sSetFileName);      // 設定INIファイルに書き込む

                // 戻り用のViewModelを更新する
                ReturnSettingsVM = EditSettingsVM;

                // ページ遷移
                SettingHoleDefineEditList settingPage = new SettingHoleDefineEditList(ReturnSettingsVM);
                // ReturnSettingsVM was set to the working view model object itself, not a copy, so
                // the list page receives the same instance this page edited.
                NavigationService.Navigate(settingPage);
            }
        }

        #endregion
    }
}
