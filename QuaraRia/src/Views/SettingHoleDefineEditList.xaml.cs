/*
 * Drives a WPF page for editing the list of hole-shape definitions and their groups. It works on
 * EditSettingsVM, a copy of the incoming settings that is bound to the page. Navigation back
 * passes ReturnSettingsVM, a second copy that is refreshed only on save or before opening a
 * definition. Buttons add, copy, delete and reorder definitions, and manage groups through a
 * dialog placed over a dimmed overlay. One action runs Mastercam hole analysis and adds a
 * definition for each distinct unassigned hole shape. Saving copies the edited collections into
 * the global settings and writes them to the settings file.
 */
using QuaraRia.Models;
using QuaraRia.ViewModels;
using Mastercam.IO;
using Mastercam.IO.Interop;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuaraRia.Views;

public partial class SettingHoleDefineEditList : Page
{
  /// <summary>
  /// Working copy that the page binds to and edits. The constructor replaces this initial instance
  /// with a copy of the caller's model.
  /// </summary>
  private DrillExpressSettingsViewModel EditSettingsVM = new DrillExpressSettingsViewModel();
  /// <summary>
  /// Snapshot handed to the previous page on Back. Because it is refreshed only by a save or before
  /// opening a definition, unsaved edits in EditSettingsVM are not carried back.
  /// </summary>
  private DrillExpressSettingsViewModel ReturnSettingsVM = new DrillExpressSettingsViewModel();
  private Logger logger = new Logger();

  /// <summary>
  /// Takes the caller's settings model and builds two independent copies from it, so edits on this
  /// page stay separate until saved.
  /// </summary>
  public SettingHoleDefineEditList(DrillExpressSettingsViewModel deSettingsVM)
  {
    this.InitializeComponent();
    // Subscribed after InitializeComponent, so a selection set while the XAML loads does not run
    // the handler.
    this.SortHoleDefinitionComboBox.SelectionChanged += this.SortHoleDefinitionComboBox_SelectionChanged;
    // The group sort mode is reset on the caller's model before the copies are made, so both
    // copies start in sort mode 0.
    deSettingsVM.HoleDefinitionVM.HoleGroupSortMode = 0;
    this.EditSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
    this.ReturnSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
    GCDrillExpressCommonEvent.SwitchTheme<SettingHoleDefineEditList>(this, this.EditSettingsVM.GCDrillConfig.IsDarkMode);
    // Recomputes which definitions are visible from the group checkboxes before the model is bound
    // as DataContext.
    this.EditSettingsVM.HoleDefinitionVM.ResetHoleDefinitionVisible();
    this.DataContext = this.EditSettingsVM;
  }

  private void BackButton_Click(object sender, RoutedEventArgs e)
  {
    // OK saves and continues, Cancel stays on the page, and any other result goes back without
    // saving.
    if (this.EditSettingsVM.HoleDefinitionVM.CheckPropertyIsDirty())
    {
      MessageBoxResult messageBoxResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow<SettingHoleDefineEditList>(this, this.EditSettingsVM.GCDrillConfig.IsDarkMode);
      if (messageBoxResult == MessageBoxResult.OK)
      {
        this.SaveEditSettingsViewModel();
      }
      else
      {
        if (messageBoxResult == MessageBoxResult.Cancel)
          return;
      }
    }
    // ReturnSettingsVM holds the last saved state, or the incoming state if nothing was saved.
    DrillExpressSettingsPage page = new DrillExpressSettingsPage(this.ReturnSettingsVM);
    this.NavigationService.Navigate(page);
  }

  private void AddHoleDefineButton_Click(object sender, RoutedEventArgs e)
  {
    DefineHole newDefine = new DefineHole();
    // The new id is one past the current count, so a list of 3 gives the new definition id 4.
    newDefine.hole_id = this.EditSettingsVM.HoleDefinitionVM.HoleDefinitionList.Count + 1;
    newDefine.IsDirty = false;
    this.EditSettingsVM.HoleDefinitionVM.HoleDefinitionList.Add(newDefine);
    this.EditSettingsVM.HoleDefinitionVM.SortHoleDefinition();
  }

  private void AddHoleDefFromAnalyzeButton_Click(object sender, RoutedEventArgs e)
  {
    if (this.EditSettingsVM.HoleDefinitionVM.CheckPropertyIsDirty())
    {
      MessageBoxResult messageBoxResult = GCDrillExpressCommonEvent.DrillExpressMessageBoxShow<SettingHoleDefineEditList>(this, "変更確認", "編集内容が保存されていません。保存しますか？", this.EditSettingsVM.GCDrillConfig.IsDarkMode);
      if (messageBoxResult == MessageBoxResult.OK)
      {
        this.SaveEditSettingsViewModel();
      }
      else
      {
        if (messageBoxResult == MessageBoxResult.Cancel)
          return;
      }
    }
    MessageBoxResult addConfirmResult = GCDrillExpressCommonEvent.DrillExpressMessageBoxShow<SettingHoleDefineEditList>(this, "穴形状定義追加", "穴形状解析を実行して未定義の穴形状定義を追加します。\nよろしいですか？", this.EditSettingsVM.GCDrillConfig.IsDarkMode);
    if (addConfirmResult != MessageBoxResult.OK)
      return;
    SelectionManager.UnselectAllGeometry();
    // The save prompt appears only when the Mastercam file has unsaved changes. A null result,
    // from an unchanged file or from a dialog that returns null, lets the analysis go ahead. True
    // saves the file first, and false stops.
    bool? saveResult = !GlobalFunctionCLI.CheckFileDBChangedCLI() ? null : GCDrillExpressCommonEvent.SaveConfirmDialobShow<SettingHoleDefineEditList>(this, "Mastercamファイルの変更", 0, this.EditSettingsVM.GCDrillConfig.IsDarkMode);
    if (saveResult.HasValue)
    {
      if (saveResult == true)
      {
        // A failed save of the Mastercam file stops the action before the analysis runs.
        if (!FileManager.Save())
          return;
      }
      else
        return;
    }
    HoleGroupList analyzedHoleGroupList = new HoleGroupList();
    ToolPlaneList tlPlaneList = new ToolPlaneList();
    DrillExpressExecOperationsViewModel execOperationVM = new DrillExpressExecOperationsViewModel();
    List<LogString> MessageList = new List<LogString>();
    MessageList.Add(new LogString("--------------------------------------------------", false));
    MessageList.Add(new LogString("未定義の穴形状追加を実行 => 穴形状解析を実行:" + GCDrillExpressGetFilePath.GetMcamFileName(), true));
    // Fills analyzedHoleGroupList and tlPlaneList in place from the cylinder search settings.
    AnalysisHoleGroupsModel.AnalyzeCylinderModelAndToolPlane(this.EditSettingsVM.GCDrillConfig.SearchHoleSettings, ref analyzedHoleGroupList, ref tlPlaneList);
    MessageList.Add(new LogString(string.Format("{0}パターンの{1}を検出", analyzedHoleGroupList.HoleGroups.Count, "穴グループ"), false));
    execOperationVM.TlPlaneList = tlPlaneList;
    // Matches each found hole group against the current definitions and builds the solid, plane
    // and hole tree in execOperationVM.
    HoleAssignOperationModel.AssignOperationModel(this.EditSettingsVM, analyzedHoleGroupList, tlPlaneList, ref execOperationVM);
    List<DefineHole> addedDefinitions = new List<DefineHole>();
    foreach (HoleGroupAssignSolidViewModel groupAssignSolidViewModel in execOperationVM.HoleGrp_AssignTree)
    {
      foreach (HoleGroupAssignPlaneViewModel sldPlane in groupAssignSolidViewModel.SldPlaneList)
      {
        foreach (HoleGroupAssignViewModel planeHole in sldPlane.PlaneHoleList)
        {
          // Only holes that no definition was assigned to become candidate definitions.
          if (planeHole.HoleAssignMode == EnumHoleAssignMode.NoAssign)
          {
            DefineHole unDefine = new DefineHole();
            int stepId = 0;
            // Steps are taken from the first geometry of the hole only, so each candidate hole
            // needs at least one geometry.
            foreach (HoleStepInfoAssign holeStepInfoAssign in planeHole.HoleGeometries[0].HoleSteps)
            {
              DefineStep defineStep = new DefineStep();
              // A taper angle under 1E-06 counts as a straight step and anything larger counts as
              // a cone.
              if (holeStepInfoAssign.Taper_Angle < 1E-06)
                defineStep.step_is_cone = false;
              else
                defineStep.step_is_cone = true;
              // A taper within 1E-06 of 45 degrees is marked as a chamfer. Other cones keep the
              // default shape type.
              if (Math.Abs(holeStepInfoAssign.Taper_Angle - 45.0) < 1E-06)
                defineStep.step_shape_type = "chamfer";
              defineStep.step_id = ++stepId;
              // Each new step gets one empty range for its feature and one for its added chamfer
              // cycle.
              DefineRange range0 = new DefineRange();
              DefineRange range1 = new DefineRange();
              defineStep.step_feature.feature_range.Add(range0);
              defineStep.add_chamfer_cycle.feature_range.Add(range1);
              unDefine.hole_step.Add(defineStep);
            }
            // The cylinder's color is used only when it differs from the solid's color. Otherwise
            // the color is set to 1.
            if (planeHole.SldColor != planeHole.CylColor)
              unDefine.hole_color = planeHole.CylColor;
            else
              unDefine.hole_color = 1;
            // Holes with no steps are never added.
            if (unDefine.HoleStepCount > 0)
            {
              // A candidate counts as a duplicate of an earlier addition only when the step count
              // and color match and every step has the same cone flag. For example, two 2-step
              // holes of color 5 with cone flags (false, true) collapse to one definition. Chamfer
              // type is not compared.
              bool isDuplicate = false;
              foreach (DefineHole defineHole in addedDefinitions)
              {
                if (unDefine.HoleStepCount == defineHole.HoleStepCount)
                {
                  int stepIndex = 0;
                  while (stepIndex < defineHole.HoleStepCount)
                  {
                    // When the colors differ, no step changes isDuplicate, so it stays false for
                    // this definition.
                    if (unDefine.hole_color == defineHole.hole_color)
                    {
                      if (unDefine.hole_step[stepIndex].step_is_cone == defineHole.hole_step[stepIndex].step_is_cone)
                        isDuplicate = true;
                      else
                      {
                        isDuplicate = false;
                        break;
                      }
                    }
                    ++stepIndex;
                  }
                }
                if (isDuplicate)
                  break;
              }
              if (!isDuplicate)
              {
                // Comments are numbered by the order of addition, so the third distinct shape gets
                // suffix 3.
                unDefine.hole_comment = "追加穴形状定義 " + (addedDefinitions.Count + 1).ToString();
                addedDefinitions.Add(unDefine);
              }
            }
          }
        }
      }
    }
    foreach (DefineHole defineHole in addedDefinitions)
    {
      // The count grows with each Add, so with 3 existing definitions two new ones get ids 4 and
      // 5.
      defineHole.hole_id = this.EditSettingsVM.HoleDefinitionVM.HoleDefinitionList.Count + 1;
      defineHole.IsDirty = false;
      this.EditSettingsVM.HoleDefinitionVM.HoleDefinitionList.Add(defineHole);
    }
    // The list is sorted even when nothing was added.
    this.EditSettingsVM.HoleDefinitionVM.SortHoleDefinition();
    if (addedDefinitions.Count > 0)
    {
      GCDrillExpressCommonEvent.SaveCompletedDialogShow<SettingHoleDefineEditList>(this, "穴形状定義の追加が完了しました", this.EditSettingsVM.GCDrillConfig.IsDarkMode);
      MessageList.Add(new LogString(addedDefinitions.Count.ToString() + "種類の穴形状定義を追加", false));
    }
    else
    {
      GCDrillExpressCommonEvent.SaveCompletedDialogShow<SettingHoleDefineEditList>(this, "未定義の穴形状はありませんでした", this.EditSettingsVM.GCDrillConfig.IsDarkMode);
      MessageList.Add(new LogString("未定義の穴形状はありませんでした", false));
    }
    // A blank log line separates this run from later entries.
    MessageList.Add(new LogString("", false));
    this.logger.LogList(MessageList);
  }

  private void DefineHoleEditButton_Click(object sender, RoutedEventArgs e)
  {
    if (this.EditSettingsVM.HoleDefinitionVM.CheckPropertyIsDirty())
    {
      MessageBoxResult messageBoxResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow<SettingHoleDefineEditList>(this, this.EditSettingsVM.GCDrillConfig.IsDarkMode);
      if (messageBoxResult == MessageBoxResult.OK)
      {
        this.SaveEditSettingsViewModel();
      }
      else
      {
        if (messageBoxResult == MessageBoxResult.Cancel)
          return;
      }
    }
    // The clicked row's DefineHole becomes the definition to edit. The snapshot taken next carries
    // it to the definition page.
    DefineHole dataContext = (DefineHole) ((Button) sender).DataContext;
    this.EditSettingsVM.HoleDefinitionVM.DefHole = dataContext;
    this.ReturnSettingsVM = new DrillExpressSettingsViewModel(this.EditSettingsVM);
    SettingHoleDefinitionPage page = new SettingHoleDefinitionPage(this.ReturnSettingsVM);
    this.NavigationService.Navigate(page);
  }

  private void DefineHoleCopyButton_Click(object sender, RoutedEventArgs e)
  {
    Button button = (Button) sender;
    // Mode 1 of the confirmation dialog is used for copying. Both a null and a false result cancel
    // the copy.
    bool? dialogResult = GCDrillExpressCommonEvent.SaveConfirmDialobShow<SettingHoleDefineEditList>(this, "選択した穴形状定義", 1, this.EditSettingsVM.GCDrillConfig.IsDarkMode);
    if (!dialogResult.HasValue)
      return;
    if (dialogResult != true)
      return;
    DefineHole dataContext = (DefineHole) button.DataContext;
    // The copy constructor builds a new object, so the copy is added without sharing the selected
    // row's instance.
    DefineHole define = new DefineHole(dataContext);
    this.EditSettingsVM.HoleDefinitionVM.CopyHoleDefinition(define);
  }

  private void DefineHoleDeleteButton_Click(object sender, RoutedEventArgs e)
  {
    Button button = (Button) sender;
    DefineHole dataContext = (DefineHole) button.DataContext;
    bool? dialogResult = GCDrillExpressCommonEvent.DeleteConfirmDialobShow<SettingHoleDefineEditList>(this, "選択した穴形状定義", this.EditSettingsVM.GCDrillConfig.IsDarkMode);
    if (!dialogResult.HasValue)
      return;
    if (dialogResult != true)
      return;
    DefineHole defineHole = new DefineHole();
    // Looks up the definition by hole_id rather than by the row object. When no id matches, a new
    // empty DefineHole is passed to DeleteHoleDefinition.
    foreach (DefineHole hole in this.EditSettingsVM.HoleDefinitionVM.HoleDefinitionList)
    {
      if (hole.hole_id == dataContext.hole_id)
      {
        defineHole = hole;
        break;
      }
    }
    this.EditSettingsVM.HoleDefinitionVM.DeleteHoleDefinition(defineHole);
  }

  private void AllHoleGroupCheckBox_Cheked(object sender, RoutedEventArgs e)
  {
    // Sets every group visible. The individual checkbox handlers then keep the master checkbox in
    // sync.
    foreach (HoleDefGroup holeDefGroup in this.EditSettingsVM.HoleDefinitionVM.HoleDefGroupList)
      holeDefGroup.IsVisibleGroup = true;
  }

  private void AllHoleGroupCheckBox_Unchecked(object sender, RoutedEventArgs e)
  {
    foreach (HoleDefGroup holeDefGroup in this.EditSettingsVM.HoleDefinitionVM.HoleDefGroupList)
      holeDefGroup.IsVisibleGroup = false;
  }

  private void HoleGroupCheckBox_Checked(object sender, RoutedEventArgs e)
  {
    // Recomputes the three-state master checkbox from all groups, then refreshes which definitions
    // are shown.
    this.AllHoleGroupCheckBox.IsChecked = this.UpdateAllHoleGroupCheckBox<HoleDefGroup>(this.EditSettingsVM.HoleDefinitionVM.HoleDefGroupList, "IsVisibleGroup");
    this.EditSettingsVM.HoleDefinitionVM.ResetHoleDefinitionVisible();
  }

  private void HoleGroupCheckBox_Unchecked(object sender, RoutedEventArgs e)
  {
    this.AllHoleGroupCheckBox.IsChecked = this.UpdateAllHoleGroupCheckBox<HoleDefGroup>(this.EditSettingsVM.HoleDefinitionVM.HoleDefGroupList, "IsVisibleGroup");
    this.EditSettingsVM.HoleDefinitionVM.ResetHoleDefinitionVisible();
  }

  /// <summary>
  /// Reads the named bool property of each item by reflection. It returns false when none are true,
  /// null for a mix or a null collection, and true when all are true. For example, [true, false]
  /// gives null. An empty collection gives false because All is true on no items.
  /// </summary>
  private bool? UpdateAllHoleGroupCheckBox<T>(ObservableCollection<T> items, string propertyName)
  {
    bool? allChecked;
    if (items != null && items.All(item => (bool?) item.GetType().GetProperty(propertyName).GetValue(item) == false))
      allChecked = false;
    else if (items != null && items.Any(item => (bool?) item.GetType().GetProperty(propertyName).GetValue(item) != true))
    {
      allChecked = null;
    }
    else
    {
      if (items == null)
      {
        allChecked = null;
      }
      else
        allChecked = items.All(item => (bool?) item.GetType().GetProperty(propertyName).GetValue(item) == true);
    }
    return allChecked;
  }

  private void SortHoleGroupComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
  {
    ComboBox comboBox = (ComboBox) sender;
    this.EditSettingsVM.HoleDefinitionVM.HoleGroupSortMode = comboBox.SelectedIndex;
  }

  private void AddHoleDefinitionGroup_Click(object sender, RoutedEventArgs e)
  {
    Button elOrigin = (Button) sender;
    // Dims the window by adding an overlay border to the root Grid of the window. The cast
    // requires the window content to be a Grid.
    Window window = MainView.FindParentWindow(this);
    Border overlayBorder = new Border();
    overlayBorder.Style = (Style) this.FindResource("GeneralDialogOverlayBorderStyle");
    Grid content = (Grid) window.Content;
    content.Children.Add(overlayBorder);
    HoleDefGroup newgroup = new HoleDefGroup();
    DialogSettingHoleGroupName holeGroupName = new DialogSettingHoleGroupName(this.EditSettingsVM, newgroup);
    holeGroupName.Owner = window;
    // The button's offset is taken relative to this page and added to the window origin. The
    // dialog opens 32 units below the button.
    Point point = elOrigin.TransformToAncestor(this).Transform(new Point(0.0, 0.0));
    double x = point.X;
    double y = point.Y;
    double left = window.Left;
    double top = window.Top;
    holeGroupName.Left = left + x;
    holeGroupName.Top = top + y + 32.0;
    if (holeGroupName.ShowDialog() == true)
      this.EditSettingsVM.HoleDefinitionVM.AddGroup(holeGroupName.SetHoleGroup);
    content.Children.Remove(overlayBorder);
  }

  private void HoleGroupEdit_Click(object sender, RoutedEventArgs e)
  {
    Button button = (Button) sender;
    HoleDefGroup dataContext = (HoleDefGroup) button.DataContext;
    Window window = MainView.FindParentWindow(this);
    Border overlayBorder = new Border();
    overlayBorder.Style = (Style) this.FindResource("GeneralDialogOverlayBorderStyle");
    Grid content = (Grid) window.Content;
    content.Children.Add(overlayBorder);
    // The dialog receives the existing group object. The edited result comes back through
    // SetHoleGroup.
    DialogSettingHoleGroupName holeGroupName = new DialogSettingHoleGroupName(this.EditSettingsVM, dataContext);
    holeGroupName.Owner = window;
    Point point = button.TransformToAncestor(this).Transform(new Point(0.0, 0.0));
    double x = point.X;
    double y = point.Y;
    double left = window.Left;
    double top = window.Top;
    holeGroupName.Left = left + x;
    holeGroupName.Top = top + y + 32.0;
    if (holeGroupName.ShowDialog() == true)
      this.EditSettingsVM.HoleDefinitionVM.EditGroup(holeGroupName.SetHoleGroup);
    content.Children.Remove(overlayBorder);
  }

  private void HoleGroupDelete_Click(object sender, RoutedEventArgs e)
  {
    Button button = (Button) sender;
    HoleDefGroup dataContext = (HoleDefGroup) button.DataContext;
    bool? dialogResult = GCDrillExpressCommonEvent.DeleteConfirmDialobShow<SettingHoleDefineEditList>(this, "選択した穴定義グループ", this.EditSettingsVM.GCDrillConfig.IsDarkMode);
    if (!dialogResult.HasValue)
      return;
    if (dialogResult != true)
      return;
    // Null and false results from the dialog both keep the group.
    this.EditSettingsVM.HoleDefinitionVM.DeleteGroup(dataContext);
  }

  private void SortHoleDefinitionComboBox_SelectionChanged(
    object sender,
    SelectionChangedEventArgs e)
  {
    ComboBox comboBox = (ComboBox) sender;
    this.EditSettingsVM.HoleDefinitionVM.HoleDefSortMode = comboBox.SelectedIndex;
    // Drag reordering is allowed only in sort mode 0 with the master group checkbox fully checked,
    // that is, with the whole list shown in id order.
    if (comboBox.SelectedIndex == 0)
    {
      if (this.AllHoleGroupCheckBox.IsChecked == true)
      {
        this.HoleDefinitionListBox.AllowDrop = true;
        return;
      }
    }
    this.HoleDefinitionListBox.AllowDrop = false;
  }

  private void HoleDefinitionListBox_DragOver(object sender, DragEventArgs e)
  {
    // Scrolls the list during a drag only when the dragged data is a ListBoxItem.
    if (!e.Data.GetDataPresent(typeof (ListBoxItem)))
      return;
    ListBox listBox = sender as ListBox;
    GCDrillExpressCommonEvent.ListBoxScrollToVerticalOffset<ListBox>(listBox, e);
  }

  private void HoleDefinitionListView_Drop(object sender, DragEventArgs e)
  {
    // Renumbers hole_id from 1 in the current order of the collection, so the id order matches the
    // order shown after the drop.
    int holeId = 0;
    foreach (DefineHole holeDefinition in this.EditSettingsVM.HoleDefinitionVM.HoleDefinitionList)
    {
      ++holeId;
      holeDefinition.hole_id = holeId;
    }
    this.EditSettingsVM.HoleDefinitionVM.SortHoleDefinition();
    this.HoleDefinitionListBox.SelectedItem = null;
  }

  private void SaveHoleDefinitionList_Click(object sender, RoutedEventArgs e)
  {
    // Mode 0 of the confirmation dialog is used here. Only a true result saves.
    bool? dialogResult = GCDrillExpressCommonEvent.SaveConfirmDialobShow<SettingHoleDefineEditList>(this, "穴属性定義", 0, this.EditSettingsVM.GCDrillConfig.IsDarkMode);
    if (!dialogResult.HasValue)
      return;
    if (dialogResult == true)
      this.SaveEditSettingsViewModel();
  }

  private void SaveEditSettingsViewModel()
  {
    // The dirty flags are cleared before the collections are copied out. Later dirty checks then
    // compare against this saved state.
    this.EditSettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();
    this.EditSettingsVM.HoleDefinitionVM.CheckColorAndStepCountOverlap();
    // New lists are made from the observable collections, so later additions or removals in the
    // editor do not change the stored settings lists.
    this.EditSettingsVM.GCDrillGVal.GCSettings.HoleDefGroup = new List<HoleDefGroup>(this.EditSettingsVM.HoleDefinitionVM.HoleDefGroupList);
    this.EditSettingsVM.GCDrillGVal.GCSettings.HoleDefinition = new List<DefineHole>(this.EditSettingsVM.HoleDefinitionVM.HoleDefinitionList);
    this.EditSettingsVM.GCDrillGVal.GCSettings.definition_comment = this.EditSettingsVM.HoleDefinitionVM.holeDefComm;
    this.EditSettingsVM.TopPageVM.DefinitionComm = this.EditSettingsVM.HoleDefinitionVM.holeDefComm;
    this.EditSettingsVM.TopPageVM.IsDirty = false;
    string settingFilePath = this.EditSettingsVM.GCDrillGVal.SettingFilePath;
    // When the settings path is empty, the settings are updated in memory only and nothing is
    // written to disk.
    if (settingFilePath != string.Empty)
      this.EditSettingsVM.GCDrillGVal.GCSettings.WriteSettings(settingFilePath);
    // Refreshes the snapshot used by Back, so saved edits are carried to the previous page.
    this.ReturnSettingsVM = new DrillExpressSettingsViewModel(this.EditSettingsVM);
    GCDrillExpressCommonEvent.SaveCompletedDialogShow<SettingHoleDefineEditList>(this, string.Format("{0}を保存しました", "穴属性定義"), this.EditSettingsVM.GCDrillConfig.IsDarkMode);
  }

  private void UpdateOpLibButton_Click(object sender, RoutedEventArgs e)
  {
    bool opLibUpdate = false;
    // A local logger is used for this action instead of the page's logger field.
    Logger logger = new Logger();
    logger.Log(new LogString("Opライブラリの更新を確認", true));
    // The update check marks the edited definition model itself, so the list shows the results.
    SettingHoleDefinitionViewModel definitionVM = this.EditSettingsVM.HoleDefinitionVM;
    // Returns whether any operation library in the configured folder has been updated.
    opLibUpdate = DrillExpressSettingsModel.CheckOpLibraryUpdated(this.EditSettingsVM.GCDrillGVal.GCSettings.op_library_folder, ref definitionVM);
    this.EditSettingsVM.HoleDefinitionVM.SortHoleDefinition();
    if (opLibUpdate)
    {
      // Updates are reported through the error-style dialog. Only the no-update case writes a
      // second log line.
      GCDrillExpressCommonEvent.ErrorMessageDialogShow<SettingHoleDefineEditList>(this, "Opライブラリ更新確認", "更新されているOpライブラリがあります", this.EditSettingsVM.GCDrillConfig.IsDarkMode, true);
    }
    else
    {
      GCDrillExpressCommonEvent.SaveCompletedDialogShow<SettingHoleDefineEditList>(this, "Opライブラリの更新は\nありませんでした", this.EditSettingsVM.GCDrillConfig.IsDarkMode);
      logger.Log(new LogString("Opライブラリの更新はありませんでした", true));
    }
  }
}
