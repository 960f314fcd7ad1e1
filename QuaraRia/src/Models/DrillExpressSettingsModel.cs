/*
 * Loads drill hole definition and toolpath sort settings into the settings view models, and lets
 * the user open or duplicate those setting files through file dialogs. It also checks each
 * referenced operation library against what the definitions recorded. The open and copy methods
 * persist the chosen paths to the JSON config and, when they build a new view model, hand it back
 * through the ref parameter. The library checks send each path to CompareOperationLibrary, which
 * reads groups natively through SearchOperationLibrary and collects findings in one OpLibUpdateLog
 * written at the end. A static cache maps palette indices to WPF brushes.
 */
using Mastercam.IO;
using Microsoft.Win32;
using Mastercam.Support;
using System.Runtime.InteropServices;
using QuaraRia.ExternCppAPI;
using QuaraRia.ViewModels;
using QuaraRia.Views;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuaraRia.Models
{
    public class DrillExpressSettingsModel
    {

        /// <summary>
        /// Static cache shared by all callers and keyed by palette index. It stays empty until
        /// GetColorPalletDictionary runs, which GetColorRGBfromPalletDictionary triggers on its
        /// first lookup.
        /// </summary>
        public static Dictionary<int, SolidColorBrush> ColorPalletDictionary = new Dictionary<int, SolidColorBrush>();

        /// <summary>
        /// Rebuilds the settings view model in place from the files the config points to: hole
        /// definitions, groups and standard items from config.HoleDefinition, and sort conditions
        /// from config.SortDefinition. The ref is not reassigned here, so the caller's instance
        /// comes back filled.
        /// </summary>
        public static void GetHoleDefinitionSettings(GCDrillExpressConfig deConfig, ref DrillExpressSettingsViewModel deSettingsVM)
        {
            deSettingsVM.GCDrillGVal = new GCDrillGlobalValues();
            // Reads the hole definition file named in the config. Every value copied into
            // TopPageVM below comes from this load, except the sort file path, which comes
            // straight from the config.
            deSettingsVM.GCDrillGVal = new GCDrillGlobalValues(deConfig.HoleDefinition);
            deSettingsVM.TopPageVM.DefinitionComm = deSettingsVM.GCDrillGVal.GCSettings.definition_comment;
            deSettingsVM.TopPageVM.HoleDefFile = deSettingsVM.GCDrillGVal.SettingFilePath;
            deSettingsVM.TopPageVM.MachineDefFile = deSettingsVM.GCDrillGVal.GCSettings.machine_definition;
            deSettingsVM.TopPageVM.ToolLibFile = deSettingsVM.GCDrillGVal.GCSettings.tool_library_definition;
            deSettingsVM.TopPageVM.OpLibFolder = deSettingsVM.GCDrillGVal.GCSettings.op_library_folder;
            deSettingsVM.TopPageVM.PathSortFile = deConfig.SortDefinition;
            deSettingsVM.TopPageVM.HoleStdFile = null;

            // The sort path is set before ReadSettings so that the reload reads the file chosen in
            // the config.
            deSettingsVM.PathSortVM.PathSortFilePath = deConfig.SortDefinition;
            deSettingsVM.PathSortVM.ReadSettings();

            SettingHoleStandardViewModel holeStdVM = new SettingHoleStandardViewModel();
            holeStdVM.StandardFilePath = null;

            // Fresh collections are created on each call, so lists left over from a previously
            // loaded file are dropped rather than merged.
            deSettingsVM.HoleDefinitionVM.HoleDefinitionList = new ObservableCollection<DefineHole>();
            deSettingsVM.HoleDefinitionVM.HoleDefGroupList = new ObservableCollection<HoleDefGroup>();
            deSettingsVM.HoleStandardVM.HoleStandardItems = new ObservableCollection<StandardItem>();
            // The hole definition page keeps its own copy of the file path and comment, taken from
            // TopPageVM after it was filled above.
            deSettingsVM.HoleDefinitionVM.holeDefFile = deSettingsVM.TopPageVM.HoleDefFile;
            deSettingsVM.HoleDefinitionVM.holeDefComm = deSettingsVM.TopPageVM.DefinitionComm;

            foreach (DefineHole defHole in deSettingsVM.GCDrillGVal.GCSettings.HoleDefinition)
            {
                deSettingsVM.HoleDefinitionVM.HoleDefinitionList.Add(defHole);
            }

            // Every group is made visible. A group is deletable only when its id is not 0 and no
            // hole definition names it. For example, group id 3 named A, with one hole whose
            // hole_def_group is A, ends with IsDeletableGroup false, as does group id 0 with no
            // holes.
            foreach (HoleDefGroup hdGrp in deSettingsVM.GCDrillGVal.GCSettings.HoleDefGroup)
            {
                hdGrp.IsVisibleGroup = true;
                if (hdGrp.hole_group_id == 0)
                {
                    hdGrp.IsDeletableGroup = false;
                }
                else
                {
                    hdGrp.IsDeletableGroup = true;
                }

                foreach (DefineHole defHole in deSettingsVM.GCDrillGVal.GCSettings.HoleDefinition)
                {
                    // Holes are matched to groups by name, not by id. One match is enough to block
                    // deletion, so the loop stops there.
                    if (defHole.hole_def_group == hdGrp.hole_group_name)
                    {
                        hdGrp.IsDeletableGroup = false;
                        break;
                    }
                }
                deSettingsVM.HoleDefinitionVM.HoleDefGroupList.Add(hdGrp);
            }

            foreach (var item in deSettingsVM.GCDrillGVal.GCSettings.HoleStandardItems)
            {

                // std_enum_style is derived from std_style by converting that value to its integer
                // and back to EnumStdStyle.
                item.std_enum_style = EnumConvertHelper.GetEnumValueFromInt<EnumStdStyle>(
                    EnumConvertHelper.GetEnumIntFromValue<EnumStdStyle>(item.std_style));
                deSettingsVM.HoleStandardVM.HoleStandardItems.Add(item);
            }

            deSettingsVM.SetStandardItemEditableStd();

            // Both dirty resets run after all the loading steps, so every change made while
            // filling the lists above comes before the reset.
            deSettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();
            deSettingsVM.HoleStandardVM.ResetPropertyIsDirty();
        }

        /// <summary>
        /// Reference-file overload: loads only the hole definitions of the given path into the
        /// reference view model. Groups, standards and the config are left untouched.
        /// </summary>
        public static void GetHoleDefinitionSettings(string filePath, ref ReferenceHoleDefinitionViewModel refHoleDefVM)
        {
            GCDrillGlobalValues gcDrillGVal = new GCDrillGlobalValues(filePath);
            refHoleDefVM.refHoleDefFile = filePath;
            refHoleDefVM.HoleDefinitionList = gcDrillGVal.GCSettings.HoleDefinition;
        }

        /// <summary>
        /// Lets the user pick another hole definition file and switches to it only if the file
        /// holds at least one hole definition. On success, the page's DataContext and the caller's
        /// SettingsVM (through ref) both move to a newly built view model, and the config JSON is
        /// rewritten. On cancel or an empty file, neither is changed.
        /// </summary>
        public static void OpenHoleDefinitionFile<T>(T page, ref DrillExpressSettingsViewModel SettingsVM) where T : Page
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            string dialogTitle = "穴属性定義ファイルを選択";
            string filter = "穴属性定義ファイル(*.hldef)|*.hldef";
            string fileName = Path.GetFileName(SettingsVM.GCDrillGVal.SettingFilePath);
            string settingPath;
            // The dialog opens in the folder of the current file when that file exists, otherwise
            // in the shared settings folder. GetSharedPath's result is concatenated directly, so
            // the subfolder joins correctly only when that path ends with a separator.
            if (File.Exists(SettingsVM.GCDrillGVal.SettingFilePath))
            { settingPath = Path.GetDirectoryName(SettingsVM.GCDrillGVal.SettingFilePath); }
            else
            { settingPath = GCDrillExpressGetFilePath.GetSharedPath() + @"Lantedor\GCDrillExpress\Settings\"; }

            openFileDialog.Title = dialogTitle;
            openFileDialog.Filter = filter;
            openFileDialog.FileName = fileName;
            openFileDialog.InitialDirectory = settingPath;
            openFileDialog.CheckFileExists = true;

            bool? flg = openFileDialog.ShowDialog();
            // A null or false result means the user cancelled, which leaves everything unchanged.
            if (flg != true) { return; }
            fileName = openFileDialog.FileName;
            // Checked again even though CheckFileExists is set, so the file must still exist at
            // this point before loading.
            if (File.Exists(fileName))
            {
                // The work is done on a separate view model built from the current one, so a file
                // without hole definitions never reaches the page.
                DrillExpressSettingsViewModel deSettingsVM = new DrillExpressSettingsViewModel(SettingsVM);
                deSettingsVM.GCDrillConfig.HoleDefinition = openFileDialog.FileName;
                deSettingsVM.GCDrillGVal.SettingFilePath = fileName;
                deSettingsVM.TopPageVM.HoleDefFile = fileName;
                GetHoleDefinitionSettings(deSettingsVM.GCDrillConfig, ref deSettingsVM);
                // An empty definition list is the only rejection case. For example, a file whose
                // HoleDefinition list has 0 entries shows the error dialog and keeps the old file
                // in use.
                if (deSettingsVM.HoleDefinitionVM.HoleDefinitionList.Count > 0)
                {
                    page.DataContext = SettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);

                    //ファイルパス保存
                    string standardConfigPath = GCDrillExpressGetFilePath.GetConfigFailePath();
                    // Saves the whole config, so the new hole definition path is the one
                    // GetHoleDefinitionSettings receives on the next load.
                    GCDrillExportJson.ExpJsonGeneric<GCDrillExpressConfig>(standardConfigPath, SettingsVM.GCDrillConfig);
                    SettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();
                }
                else
                {
                    GCDrillExpressCommonEvent.ErrorMessageDialogShow(page, "穴属性定義ファイルエラー", "選択したファイルには穴形状定義が\nありません", SettingsVM.GCDrillConfig.IsDarkMode, false);
                }
            }
        }

        /// <summary>
        /// Duplicates the current hole definition under a name the user picks and makes the copy
        /// the active file. For example, holes.hldef proposes holes_Copy.hldef in the same folder.
        /// </summary>
        public static void CopyHoleDefinitionFile(ref DrillExpressSettingsViewModel SettingsVM)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "穴属性定義ファイルを複製";
            saveFileDialog.Filter = "穴属性定義ファイル(*.hldef)|*.hldef";
            string fileName = System.IO.Path.GetFileNameWithoutExtension(SettingsVM.GCDrillGVal.SettingFilePath);
            string settingPath = System.IO.Path.GetDirectoryName(SettingsVM.GCDrillGVal.SettingFilePath);
            saveFileDialog.InitialDirectory = settingPath;
            saveFileDialog.FileName = fileName + "_Copy.hldef";
            // The dialog has already asked about overwriting, so the write below overwrites.
            saveFileDialog.OverwritePrompt = true;

            bool? flg = saveFileDialog.ShowDialog();
            if (flg != true) { return; }
            string newFileName = saveFileDialog.FileName;
            // The copy takes the settings as edited, unsaved ones included, and is reloaded from
            // disk, so later edits go to the new file and not to the source.
            SettingsVM.GCDrillGVal.GCSettings.WriteSettings(newFileName);
            SettingsVM.GCDrillGVal = new GCDrillGlobalValues(newFileName);
            SettingsVM.GCDrillConfig.HoleDefinition = newFileName;
            SettingsVM.TopPageVM.HoleDefFile = newFileName;

            // Saving the config makes the copy the file opened next time. The dirty flags are
            // cleared afterwards because the in-memory settings now match the file just written.
            string standardConfigPath = GCDrillExpressGetFilePath.GetConfigFailePath();
            GCDrillExportJson.ExpJsonGeneric<GCDrillExpressConfig>(standardConfigPath, SettingsVM.GCDrillConfig);
            SettingsVM.TopPageVM.IsDirty = false;
            SettingsVM.HoleDefinitionVM.ResetPropertyIsDirty();

        }

        /// <summary>
        /// Switches the toolpath sort file. Unlike the hole definition variant, it accepts any
        /// existing file without checking its contents. The config is saved before the reload, so
        /// its sort path already points at the new file when GetHoleDefinitionSettings reads it.
        /// </summary>
        public static void OpenSortDefinitionFile<T>(T page, ref DrillExpressSettingsViewModel SettingsVM) where T : Page
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            string dialogTitle = "ツールパスソート条件ファイルを選択";
            string filter = "ツールパスソート条件(*.srtdef)|*.srtdef";
            string fileName = Path.GetFileName(SettingsVM.PathSortVM.PathSortFilePath);
            string settingPath;
            if (File.Exists(SettingsVM.PathSortVM.PathSortFilePath))
            { settingPath = Path.GetDirectoryName(SettingsVM.PathSortVM.PathSortFilePath); }
            else
            { settingPath = GCDrillExpressGetFilePath.GetSharedPath() + @"Lantedor\GCDrillExpress\Settings\"; }

            openFileDialog.Title = dialogTitle;
            openFileDialog.Filter = filter;
            openFileDialog.FileName = fileName;
            openFileDialog.InitialDirectory = settingPath;
            openFileDialog.CheckFileExists = true;

            bool? flg = openFileDialog.ShowDialog();
            if (flg != true) { return; }
            fileName = openFileDialog.FileName;
            if (File.Exists(fileName))
            {
                DrillExpressSettingsViewModel deSettingsVM = new DrillExpressSettingsViewModel(SettingsVM);

                deSettingsVM.GCDrillConfig.SortDefinition = openFileDialog.FileName;
                deSettingsVM.TopPageVM.PathSortFile = fileName;

                string standardConfigPath = GCDrillExpressGetFilePath.GetConfigFailePath();
                deSettingsVM.GCDrillConfig.SortDefinition = fileName;
                GCDrillExportJson.ExpJsonGeneric<GCDrillExpressConfig>(standardConfigPath, deSettingsVM.GCDrillConfig);

                // The reload rebuilds the hole definition, group and standard lists from the
                // files, so unsaved edits in those lists are not carried into the new view model.
                GetHoleDefinitionSettings(deSettingsVM.GCDrillConfig, ref deSettingsVM);
                page.DataContext = SettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
            }
        }

        /// <summary>
        /// Duplicates the sort file by copying the file on disk, not the in-memory settings. The
        /// copy, and the ReadSettings that follows, therefore reflect only what was last saved.
        /// </summary>
        public static void CopySortDefinitionFile(ref DrillExpressSettingsViewModel SettingsVM)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "ツールパスソート条件ファイルを複製";
            saveFileDialog.Filter = "ツールパスソート条件(*.srtdef)|*.srtdef";
            string fileName = System.IO.Path.GetFileNameWithoutExtension(SettingsVM.PathSortVM.PathSortFilePath);
            string settingPath = System.IO.Path.GetDirectoryName(SettingsVM.PathSortVM.PathSortFilePath);
            saveFileDialog.InitialDirectory = settingPath;
            saveFileDialog.FileName = fileName + "_Copy.srtdef";
            saveFileDialog.OverwritePrompt = true;

            bool? flg = saveFileDialog.ShowDialog();
            if (flg != true) { return; }
            string newFileName = saveFileDialog.FileName;
            // The third argument lets File.Copy overwrite an existing target, matching the
            // overwrite prompt the dialog has already shown.
            File.Copy(SettingsVM.PathSortVM.PathSortFilePath, newFileName, true);
            SettingsVM.PathSortVM.PathSortFilePath = newFileName;
            SettingsVM.PathSortVM.ReadSettings();
            SettingsVM.GCDrillConfig.SortDefinition = newFileName;
            SettingsVM.TopPageVM.PathSortFile = newFileName;


            // Saved after the view models change, so the config names the copy as the active sort
            // file.
            string standardConfigPath = GCDrillExpressGetFilePath.GetConfigFailePath();
            GCDrillExportJson.ExpJsonGeneric<GCDrillExpressConfig>(standardConfigPath, SettingsVM.GCDrillConfig);
        }

        /// <summary>
        /// Compares every operation library referenced by the loaded hole definitions. It covers
        /// each hole, each step, and the ranges of both the normal feature and the added chamfer,
        /// for cycles with and without the tool. The returned flag comes from the
        /// CheckPropertyIsOpLibUpdated calls on steps and holes, not from CompareOperationLibrary's
        /// return value, which is not used here.
        /// </summary>
        public static bool CheckOpLibraryUpdated(string opLibFolder, ref SettingHoleDefinitionViewModel deSettings)
        {
            bool isDirty = false;
            string opLibFolderPath = opLibFolder;
            string opLibPath;

            OpLibUpdateLog opLibUpdateLog = new OpLibUpdateLog();
            opLibUpdateLog.SettingFileName = Path.GetFileName(deSettings.holeDefFile);

            foreach (DefineHole defHole in deSettings.HoleDefinitionList)
            {
                foreach (DefineStep defStep in defHole.hole_step)
                {
                    foreach (DefineRange defRange in defStep.step_feature.feature_range)
                    {
                        if (defRange.exist_tool_cycle.cycle_mcamop != null)
                        {
                            // The path is a plain concatenation, so the folder must end with a
                            // separator: folder Lib\ and name a give Lib\a, but folder Lib gives
                            // Liba.
                            opLibPath = opLibFolderPath + defRange.exist_tool_cycle.cycle_mcamop;
                            // The two flags only choose the log label: false marks normal
                            // machining, and true marks the cycle for when the tool exists.
                            CompareOperationLibrary(opLibPath, defHole, defStep, defRange, defRange.exist_tool_cycle, false, true, ref opLibUpdateLog);
                        }

                        if (defRange.no_exist_tool_cycle.cycle_mcamop != null)
                        {
                            opLibPath = opLibFolderPath + defRange.no_exist_tool_cycle.cycle_mcamop;
                            CompareOperationLibrary(opLibPath, defHole, defStep, defRange, defRange.no_exist_tool_cycle, false, false, ref opLibUpdateLog);
                        }
                    }

                    // The same checks for the added chamfer ranges, with the chamfer flag set to
                    // true.
                    foreach (DefineRange defRange in defStep.add_chamfer_cycle.feature_range)
                    {
                        if (defRange.exist_tool_cycle.cycle_mcamop != null)
                        {
                            opLibPath = opLibFolderPath + defRange.exist_tool_cycle.cycle_mcamop;
                            CompareOperationLibrary(opLibPath, defHole, defStep, defRange, defRange.exist_tool_cycle, true, true, ref opLibUpdateLog);
                        }

                        if (defRange.no_exist_tool_cycle.cycle_mcamop != null)
                        {
                            opLibPath = opLibFolderPath + defRange.no_exist_tool_cycle.cycle_mcamop;
                            CompareOperationLibrary(opLibPath, defHole, defStep, defRange, defRange.no_exist_tool_cycle, true, false, ref opLibUpdateLog);
                        }
                    }

                    // 段目OpLibが変更されていたら、trueを返す
                    if (defStep.CheckPropertyIsOpLibUpdated()) isDirty = true;
                }

                // 段目の下層OpLibが変更されていたら、trueを返す
                if (defHole.CheckPropertyIsOpLibUpdated()) isDirty = true;
            }
            // Written once after the whole walk, so one run produces a single log block for this
            // definition file.
            opLibUpdateLog.OutputErrorLog();
            return isDirty;
        }

        /// <summary>
        /// Same comparison as CheckOpLibraryUpdated, but limited to the step currently selected in
        /// HoleDefinitionVM, with the folder taken from the loaded settings. It returns nothing, so
        /// results show only in the cycles' flags and in the log.
        /// </summary>
        public static void SearchOperationLibraryInitialize(DrillExpressSettingsViewModel deSettingsVM)
        {
            string opLibFolderPath = deSettingsVM.GCDrillGVal.GCSettings.op_library_folder;
            string opLibPath = string.Empty;

            OpLibUpdateLog opLibUpdateLog = new OpLibUpdateLog();
            opLibUpdateLog.SettingFileName = Path.GetFileName(deSettingsVM.GCDrillGVal.SettingFilePath);


            DefineStep defStep = deSettingsVM.HoleDefinitionVM.DefStep;
            foreach (DefineRange defRange in defStep.step_feature.feature_range)
            {
                if (defRange.exist_tool_cycle.cycle_mcamop != null)
                {
                    opLibPath = opLibFolderPath + defRange.exist_tool_cycle.cycle_mcamop;
                    CompareOperationLibrary(opLibPath, deSettingsVM.HoleDefinitionVM.DefHole, defStep, defRange, defRange.exist_tool_cycle, false, true, ref opLibUpdateLog);
                }

                if (defRange.no_exist_tool_cycle.cycle_mcamop != null)
                {
                    opLibPath = opLibFolderPath + defRange.no_exist_tool_cycle.cycle_mcamop;
                    CompareOperationLibrary(opLibPath, deSettingsVM.HoleDefinitionVM.DefHole, defStep, defRange, defRange.no_exist_tool_cycle, false, false, ref opLibUpdateLog);
                }
            }

            foreach (DefineRange defRange in defStep.add_chamfer_cycle.feature_range)
            {
                if (defRange.exist_tool_cycle.cycle_mcamop != null)
                {
                    opLibPath = opLibFolderPath + defRange.exist_tool_cycle.cycle_mcamop;
                    CompareOperationLibrary(opLibPath, deSettingsVM.HoleDefinitionVM.DefHole, defStep, defRange, defRange.exist_tool_cycle, true, true, ref opLibUpdateLog);
                }

                if (defRange.no_exist_tool_cycle.cycle_mcamop != null)
                {
                    opLibPath = opLibFolderPath + defRange.no_exist_tool_cycle.cycle_mcamop;
                    CompareOperationLibrary(opLibPath, deSettingsVM.HoleDefinitionVM.DefHole, defStep, defRange, defRange.no_exist_tool_cycle, true, false, ref opLibUpdateLog);
                }
            }
            opLibUpdateLog.OutputErrorLog();
        }

        /// <summary>
        /// Checks one cycle's library against what the cycle recorded and returns true when it
        /// logged a problem. The tests run in order and stop at the first that decides: missing
        /// file, version mismatch, unchanged timestamp, changed group count, changed group name or
        /// toolpath count, and finally the tool and cycle type of each toolpath. IsOpLibUpdated is
        /// only ever set to true here, never cleared.
        /// </summary>
        public static bool CompareOperationLibrary(string opLibPath, DefineHole defHole, DefineStep defStep, DefineRange defRange, DefineCycle defCycle, bool IsAddChamf, bool IsExistTool, ref OpLibUpdateLog opLibUpdateLog)
        {
            bool isCompareErrorOccurred = false;

            // Null when the file does not exist. The shown callers build opLibPath by
            // concatenation, which never yields null, so for them the next test means the file is
            // missing.
            var lastModified = GetFileModifiedDateTime(opLibPath);
            Logger logger = new Logger();

            // OpLibのラストアップデート日付が取得できなかった時
            if (opLibPath != null && !lastModified.HasValue)
            {
                // A missing file is flagged as updated and logged together with the definition it
                // belongs to, followed by an empty line that separates entries.
                defCycle.IsOpLibUpdated = true;

                opLibUpdateLog.NoExistOpLibFile.Add("対象穴属性定義:" + SetDefinitionLogString(defHole, defStep, defRange, IsAddChamf, IsExistTool));
                opLibUpdateLog.NoExistOpLibFile.Add("Opライブラリ:" + opLibPath);
                opLibUpdateLog.NoExistOpLibFile.Add("");
                isCompareErrorOccurred = true;
                return isCompareErrorOccurred;
            }

            // Only major versions are compared. The Mastercam name loses its parentheses and the
            // text before the first dot is parsed, so (7.1) becomes 7.1 and then 7. Without a dot
            // or a numeric prefix, the version stays 0.
            int opLibVersion = FileManager.MastercamFileVersion(opLibPath);
            string mastercamVersionName = Mastercam.IO.FileManager.MastercamExeVersionName();
            mastercamVersionName = mastercamVersionName.Replace("(", "").Replace(")", "");

            int mastercamVersion = 0;
            int dotIndex = mastercamVersionName.IndexOf('.');
            if (dotIndex != -1)
            {
                string substring = mastercamVersionName.Substring(0, dotIndex);

                if (Int32.TryParse(substring, out int majorVersion))
                {
                    mastercamVersion = majorVersion;
                }
            }

            // Version mismatches are logged by path only, without the definition text. They return
            // true without setting IsOpLibUpdated or the stored timestamp.
            if (opLibVersion < mastercamVersion)
            {
                opLibUpdateLog.NotVersionUpOpLibFile.Add("Opライブラリ:" + opLibPath);
                isCompareErrorOccurred = true;
                return isCompareErrorOccurred;
            }
            if (opLibVersion > mastercamVersion)
            {
                opLibUpdateLog.MismatchVersionOpLibFile.Add("Opライブラリ:" + opLibPath);
                isCompareErrorOccurred = true;
                return isCompareErrorOccurred;
            }

            // ラストアップデート日付が一致している時
            if (lastModified == defCycle.McamOpLastModified)
                return isCompareErrorOccurred;

            // Re-reads the library's groups through the native API. Groups are then compared by
            // position in the order SearchOperationLibrary returns them.
            ObservableCollection<OpLibGroupInfoViewModel> opLibGrpList = SearchOperationLibrary(opLibPath);
            // グループ数が異なっていた時
            if (opLibGrpList.Count != defCycle.opLibGrpList.Count)
            {
                defCycle.IsOpLibUpdated = true;
                return isCompareErrorOccurred;
            }

            // 各グループを確認
            for (int gc = 0; gc < opLibGrpList.Count; gc++)
            {
                // Groups are compared by index, so a reordering counts as a change even when the
                // names are the same. A change in name or toolpath count logs that group and
                // returns at once.
                if (defCycle.opLibGrpList[gc].OpLibGroupName != opLibGrpList[gc].OpLibGroupName
                    || defCycle.opLibGrpList[gc].OpLibTpList.Count != opLibGrpList[gc].OpLibTpList.Count)
                {
                    defCycle.IsOpLibUpdated = true;

                    opLibUpdateLog.TpGroupChangedOpLibFile.Add("対象穴属性定義:" + SetDefinitionLogString(defHole, defStep, defRange, IsAddChamf, IsExistTool));
                    opLibUpdateLog.TpGroupChangedOpLibFile.Add("Opライブラリ:" + opLibPath);
                    opLibUpdateLog.TpGroupChangedOpLibFile.Add("ツールパスグループ名:" + defCycle.opLibGrpList[gc].OpLibGroupName);
                    opLibUpdateLog.TpGroupChangedOpLibFile.Add("");

                    isCompareErrorOccurred = true;
                    return isCompareErrorOccurred;
                }

                List<int> tpLibNum = new List<int>();

                // グループ内のツールパスを確認
                for (int tc = 0; tc < opLibGrpList[gc].OpLibTpList.Count; tc++)
                {                    // 工具、サイクルタイプのどちらかが異なっている時
                    if (defCycle.opLibGrpList[gc].OpLibTpList[tc].op_tool_type != opLibGrpList[gc].OpLibTpList[tc].op_tool_type
                        || defCycle.opLibGrpList[gc].OpLibTpList[tc].op_cycle_type != opLibGrpList[gc].OpLibTpList[tc].op_cycle_type)
                    {
                        defCycle.IsOpLibUpdated = true;
                        tpLibNum.Add(tc + 1);
                    }
                }

                if (tpLibNum.Count > 0)
                {
                    string tmpLogStr = "ツールパスグループ内工程番号:";
                    foreach (var numStr in tpLibNum)
                    {
                        tmpLogStr += numStr.ToString() + ",";
                    }

                    opLibUpdateLog.TpSettingsChangedOpLibFile.Add("対象穴属性定義:" + SetDefinitionLogString(defHole, defStep, defRange, IsAddChamf, IsExistTool));
                    opLibUpdateLog.TpSettingsChangedOpLibFile.Add("Opライブラリ:" + opLibPath);
                    opLibUpdateLog.TpSettingsChangedOpLibFile.Add("ツールパスグループ名:" + defCycle.opLibGrpList[gc].OpLibGroupName);
                    opLibUpdateLog.TpSettingsChangedOpLibFile.Add(tmpLogStr);
                    opLibUpdateLog.TpSettingsChangedOpLibFile.Add("");
                    isCompareErrorOccurred = true;
                }
            }

            // The timestamp is stored only when the walk reaches the end, even if toolpath
            // differences were logged. An unchanged file is then skipped by the timestamp test on
            // the next call.
            defCycle.McamOpLastModified = lastModified;
            return isCompareErrorOccurred;
        }

        /// <summary>
        /// Builds the one-line label used in the log from hole id and comment, step id with its
        /// step suffix and comment, normal or added chamfer, the diameter range as min~max, and
        /// whether the cycle is the tool-exists one. For example, hole_id 3, step_id 2 and range 5
        /// to 10 give a line containing 3, 2段目 and 5~10.
        /// </summary>
        public static string SetDefinitionLogString(DefineHole defHole, DefineStep defStep, DefineRange defRange, bool IsAddChamf, bool IsExistTool)
        {
            string logStr = "";
            logStr = "穴形状定義ID:" + defHole.hole_id + " " + defHole.hole_comment + " " + defStep.step_id + "段目 " + defStep.step_comment + " ";
            if (!IsAddChamf) logStr += "通常加工 "; else logStr += "追加面取り ";
            logStr += defRange.range_min_diam + "~" + defRange.range_max_diam + " ";
            if (IsExistTool) logStr += "工具有工程"; else logStr += "工具無工程";

            return logStr;
        }

        /// <summary>
        /// GetOpLibraryTpCount takes the path and returns the toolpath count, then each toolpath is
        /// read by index alone. The info calls therefore depend on the count call made just before
        /// for the same path. Toolpaths are grouped by GroupId, with groups in order of first
        /// appearance.
        /// </summary>
        public static ObservableCollection<OpLibGroupInfoViewModel> SearchOperationLibrary(string opLibPath)
        {
            GCDrillExternCppAPI.GetOpLibraryTpCount(opLibPath, out int getProcessCount);

            ObservableCollection<OpLibGroupInfoViewModel> opLibGrpList = new ObservableCollection<OpLibGroupInfoViewModel>();
            for (int processIdx = 0; processIdx < getProcessCount; processIdx++)
            {
                OpLibInfo opLibInfo = new OpLibInfo();

                GCDrillExternCppAPI.GetOpLibraryTpInfomation(processIdx, opLibInfo);

                bool isExistGroup = false;
                // Group ids are unique in the list because a new group is added only when no match
                // was found, so at most one group takes each toolpath.
                foreach (OpLibGroupInfoViewModel gropuInfo in opLibGrpList)
                {
                    if (gropuInfo.OpLibGroupId == opLibInfo.GroupId)
                    {
                        isExistGroup = true;

                        // A toolpath added to an existing group gets op_id equal to its 1-based
                        // position; for example, a group holding 2 gives the next toolpath op_id
                        // 3. The first toolpath of a new group keeps whatever DefineOpTool set.
                        DefineOpTool defineOpTool = new DefineOpTool(opLibInfo);
                        defineOpTool.op_id = gropuInfo.OpLibTpList.Count + 1;
                        gropuInfo.OpLibTpList.Add(defineOpTool);
                    }
                }
                if (!isExistGroup)
                {
                    OpLibGroupInfoViewModel opLibGrpInfo = new OpLibGroupInfoViewModel();
                    opLibGrpInfo.OpLibGroupId = opLibInfo.GroupId;
                    opLibGrpInfo.OpLibGroupName = opLibInfo.GroupName;

                    DefineOpTool defineOpTool = new DefineOpTool(opLibInfo);

                    opLibGrpInfo.OpLibTpList.Add(defineOpTool);
                    opLibGrpList.Add(opLibGrpInfo);
                }
            }

            return opLibGrpList;
        }

        /// <summary>
        /// Rebuilds the palette cache from Mastercam's color table, one brush per index from 0 to
        /// GetColorCount minus 1, keeping each color's alpha. The static field is emptied first and
        /// replaced only once the new dictionary is complete.
        /// </summary>
        public static Dictionary<int, SolidColorBrush> GetColorPalletDictionary()
        {
            ColorPalletDictionary = new Dictionary<int, SolidColorBrush>();
            Dictionary<int, SolidColorBrush> colorDictionary = new Dictionary<int, SolidColorBrush>();
            int totalColorNum = Mastercam.Support.Colors.GetColorCount();
            for (int idx = 0; idx < totalColorNum; idx++)
            {
                System.Drawing.Color getColor = Mastercam.Support.Colors.GetColorAtIndex((byte)idx);

                SolidColorBrush colorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(getColor.A, getColor.R, getColor.G, getColor.B));
                colorDictionary.Add(idx, colorBrush);
                Mastercam.Support.Colors.GetColorAtIndex((byte)idx);
            }
            ColorPalletDictionary = colorDictionary;
            return colorDictionary;
        }

        /// <summary>
        /// Looks up a palette index, filling the cache on first use. An id not in the palette
        /// returns null, since TryGetValue leaves the brush at its default. If the palette has no
        /// colors, the cache stays empty and is rebuilt on every call.
        /// </summary>
        public static SolidColorBrush GetColorRGBfromPalletDictionary(int colorId)
        {
            if (ColorPalletDictionary.Count < 1)
            {
                ColorPalletDictionary = GetColorPalletDictionary();
            }

            SolidColorBrush getSolidColorBrush;
            ColorPalletDictionary.TryGetValue(colorId, out getSolidColorBrush);
            return getSolidColorBrush;
        }

        /// <summary>
        /// Returns the file's last write time in local time, or null when the file does not exist.
        /// CompareOperationLibrary treats that null as the missing-library case.
        /// </summary>
        public static DateTime? GetFileModifiedDateTime(string filePath)
        {
            DateTime? lastModified;

            if (File.Exists(filePath))
            {
                lastModified = File.GetLastWriteTime(filePath);

            }
            else
            {
                lastModified = null;
            }

            return lastModified;
        }

    }


    /*
     * OpLibの情報を取得するための構造体
     */
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public class OpLibInfo
    {
        // 基本設定OPIDを取得
        private int opId;
        /// <summary>
        /// With sequential layout, the fields in declaration order, beginning with opId above, form
        /// the structure that the native GetOpLibraryTpInfomation fills. Reordering or adding
        /// fields changes what it writes into; the properties below take no part in the layout.
        /// </summary>
        private int groupId;
        /// <summary>
        /// GroupName is marshaled as an inline buffer of 256 UTF-16 characters, terminator
        /// included, so the native side sees a fixed-size field.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string GroupName;
        private int toolTypeNum;
        private int cycleTypeNum;

        public int OpId { get => opId; set => opId = value; }
        public int GroupId { get => groupId; set => groupId = value; }
        public int ToolTypeNum { get => toolTypeNum; set => toolTypeNum = value; }
        public int CycleTypeNum { get => cycleTypeNum; set => cycleTypeNum = value; }
    }

    /*
     * OpLib更新ログ
     */
    public class OpLibUpdateLog
    {
        /// <summary>
        /// Collects ready-made log lines for each problem category while libraries are compared.
        /// The definition-related categories end each entry with an empty line.
        /// </summary>
        public string SettingFileName { get; set; } = "";
        public List<string> NoExistOpLibFile { get; set; } = new List<string>();
        /// <summary>
        /// The two version lists hold only the library path for each entry, with no separating
        /// empty line.
        /// </summary>
        public List<string> NotVersionUpOpLibFile { get; set; } = new List<string>();
        public List<string> MismatchVersionOpLibFile { get; set; } = new List<string>();
        public List<string> TpGroupChangedOpLibFile { get; set; } = new List<string>();
        public List<string> TpSettingsChangedOpLibFile { get; set; } = new List<string>();

        /// <summary>
        /// Writes all collected lines in one LogList call, in a fixed order: header, missing files,
        /// older libraries, newer libraries, changed groups, changed toolpaths. Each non-empty
        /// category gets its heading, its lines and an empty line. Nothing is written when every
        /// list is empty.
        /// </summary>
        public void OutputErrorLog()
        {
            Logger logger = new Logger();
            List<LogString> opLibErrorLogList = new List<LogString>();

            // OpLibにエラーがあるなら、穴属性定義ファイル名を出力
            if (SettingFileName != "" && (NoExistOpLibFile.Count > 0 || NotVersionUpOpLibFile.Count > 0 || MismatchVersionOpLibFile.Count > 0 || TpGroupChangedOpLibFile.Count > 0 || TpSettingsChangedOpLibFile.Count > 0))
            {
                opLibErrorLogList.Add(new LogString("##### 設定ファイル エラー #####", false));
                opLibErrorLogList.Add(new LogString("", false));
                opLibErrorLogList.Add(new LogString("----- 穴属性定義ファイル：" + SettingFileName + " -----", false));
            }

            // Opライブラリのファイルがない場合
            if (NoExistOpLibFile.Count > 0)
            {
                opLibErrorLogList.Add(new LogString("Opライブラリがフォルダ内に存在しません", false));
                foreach (var str in NoExistOpLibFile)
                {
                    opLibErrorLogList.Add(new LogString(str, false));
                }
                opLibErrorLogList.Add(new LogString("", false));
            }

            // Opライブラリが古い場合
            if (NotVersionUpOpLibFile.Count > 0)
            {
                opLibErrorLogList.Add(new LogString("Opライブラリがアップデートされていません", false));
                foreach (var str in NotVersionUpOpLibFile)
                {
                    opLibErrorLogList.Add(new LogString(str, false));
                }
                opLibErrorLogList.Add(new LogString("", false));
            }

            // Opライブラリが新しい場合
            if (MismatchVersionOpLibFile.Count > 0)
            {
                opLibErrorLogList.Add(new LogString("使用中のMastercamよりも新しいバージョンのファイルがOpライブラリに設定されています", false));
                foreach (var str in MismatchVersionOpLibFile)
                {
                    opLibErrorLogList.Add(new LogString(str, false));
                }
                opLibErrorLogList.Add(new LogString("", false));
            }

            // ツールパスのグループ編成が変更されている
            if (TpGroupChangedOpLibFile.Count > 0)
            {
                opLibErrorLogList.Add(new LogString("Opライブラリ内のツールパスグループが更新されています", false));
                foreach (var str in TpGroupChangedOpLibFile)
                {
                    opLibErrorLogList.Add(new LogString(str, false));
                }
                opLibErrorLogList.Add(new LogString("", false));
            }

            // ツールパス設定が変更されている
            if (TpSettingsChangedOpLibFile.Count > 0)
            {
                opLibErrorLogList.Add(new LogString("Opライブラリ内ツールパスグループの工具タイプ もしくは 加工方法が変更されています", false));
                foreach (var str in TpSettingsChangedOpLibFile)
                {
                    opLibErrorLogList.Add(new LogString(str, false));
                }
                opLibErrorLogList.Add(new LogString("", false));
            }

            if (opLibErrorLogList.Count > 0)
            {
                logger.LogList(opLibErrorLogList);
            }
        }
    }
}
