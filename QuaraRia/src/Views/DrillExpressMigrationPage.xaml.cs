/*
 * Backs up or migrates hole-definition (.hldef) and sort-definition (.srtdef) settings files
 * between two folders chosen on this page. The constructor builds a working view model from the
 * caller's and fills an empty source folder from the remembered folder of the current mode. The
 * radio and folder-picker handlers keep a per-mode source and destination pair in step with that
 * view model. The action button validates both folders and asks for confirmation. It then runs
 * BackupSettings, which copies files into a timestamped folder and saves the chosen folders to the
 * config, or MigrationSettings, which rewrites each file for the running major version under the
 * destination.
 */
using QuaraRia.Models;
using QuaraRia.ViewModels;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Shapes;

namespace QuaraRia.Views
{
    /// <summary>
    /// DrillExpressMigrationPage.xaml の相互作用ロジック
    /// </summary>
    public partial class DrillExpressMigrationPage : Page
    {
        /// <summary>
        /// Replaced in the constructor by a view model built from the caller's, so all edits on
        /// this page go to that instance, which is also the page's DataContext.
        /// </summary>
        DrillExpressSettingsViewModel EditSettingsVM = new DrillExpressSettingsViewModel();

        /// <summary>
        /// Remembered folders for backup mode, seeded from the config; switching the mode radio
        /// buttons puts the last pair chosen for a mode back into the view model.
        /// </summary>
        private string BackupSrcDir = "";
        private string BackupDstDir = "";

        /// <summary>
        /// Remembered folders for migration mode: the source starts at a fixed shared settings
        /// folder and the destination at the folder holding the configured hole-definition file.
        /// </summary>
        private string MigrationSrcDir = "";
        private string MigrationDstDir = "";

        public DrillExpressMigrationPage(DrillExpressSettingsViewModel deSettingsVM)
        {
            InitializeComponent();
            // The page binds to this new view model rather than the one passed in; DataContext is
            // set only after the source default below is filled in.
            EditSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
            // バックアップ設定のディレクトリを取得
            BackupSrcDir = EditSettingsVM.GCDrillConfig.BackupSourceDir;
            BackupDstDir = EditSettingsVM.GCDrillConfig.BackupDestinationDir;

            // 移行設定のディレクトリを取得
            MigrationSrcDir = @"C:\Users\Public\Documents\Shared Mastercam 2025\Lantedor\GCDrillExpress\Settings\";
            // GetDirectoryName drops the file name and has no trailing separator, so a backslash
            // is appended to match the other folder strings, e.g. D:\Cfg\A.hldef gives D:\Cfg\.
            MigrationDstDir = System.IO.Path.GetDirectoryName(EditSettingsVM.GCDrillConfig.HoleDefinition) + "\\";

            // 移行元のディレクトリが未設定の場合、選択中のモードに応じたディレクトリを設定
            if (EditSettingsVM.SettingMigrationVM.SourceDirectry == "" && EditSettingsVM.SettingMigrationVM.bBackupMode)
            {
                // Only an empty source is defaulted; a source already held in the view model is
                // kept, and the destination is not set here at all.
                EditSettingsVM.SettingMigrationVM.SourceDirectry = BackupSrcDir;
            }
            else if (EditSettingsVM.SettingMigrationVM.SourceDirectry == "" && !EditSettingsVM.SettingMigrationVM.bBackupMode)
            {
                EditSettingsVM.SettingMigrationVM.SourceDirectry = MigrationSrcDir;
            }
            // The theme is applied from the config's dark-mode flag before the view model is
            // bound.
            GCDrillExpressCommonEvent.SwitchTheme<DrillExpressMigrationPage>(this, EditSettingsVM.GCDrillConfig.IsDarkMode);
            this.DataContext = EditSettingsVM;
        }
        /// <summary>
        /// 戻るボタンをクリックしたときのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // A new TopPage instance is created on each click and navigated to from this page's
            // frame.
            TopPage topPage = new TopPage();
            NavigationService.Navigate(topPage);
        }

        /// <summary>
        /// モード選択のラジオボタンが操作された時に発火するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MigrationModeRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Runs when a mode radio button is checked; both view-model folders are overwritten
            // with the remembered pair for the newly selected mode, so each mode shows its own
            // last choice.
            if (EditSettingsVM.SettingMigrationVM.bBackupMode)
            {
                EditSettingsVM.SettingMigrationVM.SourceDirectry = BackupSrcDir;
                EditSettingsVM.SettingMigrationVM.DestinationDirectry = BackupDstDir;
            }
            else
            {
                EditSettingsVM.SettingMigrationVM.SourceDirectry = MigrationSrcDir;
                EditSettingsVM.SettingMigrationVM.DestinationDirectry = MigrationDstDir;
            }
        }

        /// <summary>
        /// フォルダ選択ボタンを押したら発火するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // The owner window is looked up so the folder dialog opens modally over it.
            Window window = MainView.FindParentWindow(this);
            // Both select buttons share this handler; the branch is chosen by the button's Name,
            // and any other name does nothing.
            Button button = (Button)sender;
            // クリックされたボタンのNameに応じて処理を分岐
            if (button.Name == "MigrationSourceSelectButton")
            {
                using (CommonOpenFileDialog dialog = new CommonOpenFileDialog())
                {
                    // ダイアログのタイトルを変更
                    dialog.Title = "設定移行元のフォルダ選択";
                    dialog.InitialDirectory = EditSettingsVM.SettingMigrationVM.SourceDirectry;
                    // ファイル選択では無く、フォルダー選択モードにする
                    dialog.IsFolderPicker = true;
                    // Cancelling leaves both the view model and the remembered folders unchanged.
                    if (dialog.ShowDialog(window) != CommonFileDialogResult.Ok)
                    {
                        return;
                    }
                    // ディレクトリの末尾に"\\"を追加
                    EditSettingsVM.SettingMigrationVM.SourceDirectry = dialog.FileName + "\\";
                    // The picked folder is also stored in the current mode's remembered field, so
                    // a later switch away and back restores it instead of the earlier default.
                    if (EditSettingsVM.SettingMigrationVM.bBackupMode)
                    {
                        BackupSrcDir = EditSettingsVM.SettingMigrationVM.SourceDirectry;
                    }
                    else
                    {
                        MigrationSrcDir = EditSettingsVM.SettingMigrationVM.SourceDirectry;
                    }
                }
            }
            else if (button.Name == "MigrationDestinationSelectButton")
            {
                using (CommonOpenFileDialog dialog = new CommonOpenFileDialog())
                {
                    // ダイアログのタイトルを変更
                    dialog.Title = "設定移行先のフォルダ選択";
                    dialog.InitialDirectory = EditSettingsVM.SettingMigrationVM.DestinationDirectry;
                    // ファイル選択では無く、フォルダー選択モードにする
                    dialog.IsFolderPicker = true;
                    if (dialog.ShowDialog(window) != CommonFileDialogResult.Ok)
                    {
                        return;
                    }
                    // ディレクトリの末尾に"\\"を追加
                    EditSettingsVM.SettingMigrationVM.DestinationDirectry = dialog.FileName + "\\";
                    // Same per-mode bookkeeping as the source branch, applied to the destination.
                    if (EditSettingsVM.SettingMigrationVM.bBackupMode)
                    {
                        BackupDstDir = EditSettingsVM.SettingMigrationVM.DestinationDirectry;
                    }
                    else
                    {
                        MigrationDstDir = EditSettingsVM.SettingMigrationVM.DestinationDirectry;
                    }
                }
            }
        }

        /// <summary>
        /// 「バックアップ」ボタン or 「移行」ボタンを押したら発火するイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MigrationSettingButton_Click(object sender, RoutedEventArgs e)
        {
            // Validation shows its own error dialogs, so a false result simply stops here.
            if (!CheckMigrationDirectory()) return;
            // Nothing runs unless the confirmation returns true; false and null both cancel.
            bool? result = GCDrillExpressCommonEvent.SaveConfirmDialobShow<DrillExpressMigrationPage>(this, "設定ファイル", 3, EditSettingsVM.GCDrillConfig.IsDarkMode);
            if (result == true)
            {
                if (EditSettingsVM.SettingMigrationVM.bBackupMode)
                {
                    // The config's backup folders are updated and written after BackupSettings
                    // returns, even if it stopped early or caught an error, because it reports
                    // problems only through dialogs and the log.
                    BackupSettings();
                    EditSettingsVM.GCDrillConfig.BackupSourceDir = EditSettingsVM.SettingMigrationVM.SourceDirectry;
                    EditSettingsVM.GCDrillConfig.BackupDestinationDir = EditSettingsVM.SettingMigrationVM.DestinationDirectry;
                    string configfilepath = GCDrillExpressGetFilePath.GetConfigFailePath();
                    GCDrillExportJson.ExpJsonGeneric<GCDrillExpressConfig>(configfilepath, EditSettingsVM.GCDrillConfig);
                }
                else
                {
                    // Migration leaves the config's stored backup folders as they were.
                    MigrationSettings();
                }
            }
        }

        /// <summary>
        /// 設定移行の際、ディレクトリが存在するか不正な値が入っていないかを確認
        /// </summary>
        /// <returns></returns>
        private bool CheckMigrationDirectory()
        {
            // Both checks always run, so one click can show up to two error dialogs before false
            // is returned.
            bool result = true;
            if (!Directory.Exists(EditSettingsVM.SettingMigrationVM.SourceDirectry) || EditSettingsVM.SettingMigrationVM.SourceDirectry == "")
            {
                GCDrillExpressCommonEvent.ErrorMessageDialogShow<DrillExpressMigrationPage>(this, "設定移行エラー", "移行元のフォルダがありません", EditSettingsVM.GCDrillConfig.IsDarkMode, false);
                result = false;
            }
            if (!Directory.Exists(EditSettingsVM.SettingMigrationVM.DestinationDirectry) || EditSettingsVM.SettingMigrationVM.DestinationDirectry == "")
            {
                GCDrillExpressCommonEvent.ErrorMessageDialogShow<DrillExpressMigrationPage>(this, "設定移行エラー", "移行先のフォルダがありません", EditSettingsVM.GCDrillConfig.IsDarkMode, false);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 設定ファイルのバックアップを行う
        /// </summary>
        private void BackupSettings()
        {
            // Log lines are collected in LogList and written in one call at the end, including
            // after a caught exception; the early return for a missing hole file writes nothing.
            Logger logger = new Logger();
            List<LogString> LogList = new List<LogString>();
            string SrcDir = EditSettingsVM.SettingMigrationVM.SourceDirectry;
            string DstDir = EditSettingsVM.SettingMigrationVM.DestinationDirectry;
            bool isCompleted = false;
            try
            {
                // Both searches recurse into subfolders; having no hole file aborts before any
                // folder is created, while having no sort file is allowed.
                string[] HoleFiles = Directory.GetFiles(EditSettingsVM.SettingMigrationVM.SourceDirectry, "*.hldef", SearchOption.AllDirectories);
                string[] SortFiles = Directory.GetFiles(EditSettingsVM.SettingMigrationVM.SourceDirectry, "*.srtdef", SearchOption.AllDirectories);
                if (HoleFiles.Length == 0)
                {
                    GCDrillExpressCommonEvent.ErrorMessageDialogShow<DrillExpressMigrationPage>(this, "設定ファイル移行", "移行元フォルダに穴属性定義ファイルがありません\nバックアップ処理を中断します", EditSettingsVM.GCDrillConfig.IsDarkMode, true);
                    return;
                }

                LogList.Add(new LogString("--------------------------------------------------", false));
                LogList.Add(new LogString("設定ファイルのバックアップを開始", true));

                // Only the major part of the running assembly's version is used, appended to the
                // shared-folder prefix to form MCamDir, e.g. a major of 26 yields a folder name
                // ending in 26.
                Assembly assembly = Assembly.GetExecutingAssembly();
                Version version = assembly.GetName().Version;
                int MCamVersion = version.Major;

                // 正規表現のパターンを定義
                string sharedMcamPathPattern = @"C:\\Users\\Public\\Documents\\Shared Mastercam 20\d{2}\\(.*)";
                string sharedMcamFolderPattern = @"Shared Mastercam 20\d{2}";
                string MCamDir = "Shared Mastercam " + MCamVersion;
                string MCamPath = @"C:\Users\Public\Documents\" + MCamDir + "\\";

                string relativePath = "";
                string destPath = "";
                if (!Directory.Exists(DstDir))
                {
                    Directory.CreateDirectory(DstDir);
                }
                // バックアップ用のフォルダを作成
                string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                // Each run gets its own Backup_ subfolder named by local time to the second; it is
                // created implicitly by the CreateDirectory calls made for each copied file.
                string backupFolder = System.IO.Path.Combine(DstDir, "Backup_" + timestamp);
                string destSettingsPath = "";

                // SrcDirに"Shared Mastercam 20XX"の形式で、XX部分が任意の数字情報が含まれるかを確認
                Match match = Regex.Match(SrcDir, sharedMcamPathPattern);
                // Computed before the success check; on no match Value is empty, LastIndexOf
                // returns -1 and the offset is only used if the match succeeded. For "...\Shared
                // Mastercam 2025\Lantedor\" the offset points just past "2025\".
                int indexOffset = (match.Value.LastIndexOf("Shared Mastercam 20")) + ("Shared Mastercam 20XX" + "\\").Length;
                // Under a versioned shared folder, the source is placed below a folder with the
                // current version's name, e.g. ...\Shared ...2023\X\ goes to Backup_...\Shared
                // ...<major>\X\; otherwise the drive root is stripped and the rest kept, e.g.
                // D:\Cfg\ goes to Backup_...\Cfg\.
                if (match.Success)
                {
                    relativePath = SrcDir.Substring(indexOffset); // インデックスをオフセット分だけずらす
                    destSettingsPath = System.IO.Path.Combine(backupFolder, MCamDir, relativePath.TrimStart(System.IO.Path.DirectorySeparatorChar));
                }
                else
                {
                    // 相対パスを計算し、バックアップ先のパスを作成
                    relativePath = System.IO.Path.GetFullPath(SrcDir).Substring(System.IO.Path.GetPathRoot(SrcDir).Length);
                    destSettingsPath = System.IO.Path.Combine(backupFolder, relativePath);
                }

                OpLibUpdateLog opLog = new OpLibUpdateLog();

                // Collects hole, machine and tool-library file paths without duplicates; it is
                // never cleared, so every hole-file pass copies all paths gathered so far again,
                // relying on overwrite.
                HashSet<string> HoleAndSortFilePathList = new HashSet<string>();

                foreach (string holeFile in HoleFiles)
                {
                    LogList.Add(new LogString("----- 穴属性定義ファイル：" + holeFile + " -----", false));
                    GCDrillExpressSettings GCDrillSetting = new GCDrillExpressSettings();
                    // Machine and tool-library paths are taken as read from the hole file; each is
                    // copied only if it exists, and missing ones are skipped without a message.
                    GCDrillExpressSettings.ReadSettings(holeFile, ref GCDrillSetting);

                    // 穴属性定義ファイル、マシン定義ファイル、工具参照ファイルを追加
                    HoleAndSortFilePathList.Add(holeFile);
                    HoleAndSortFilePathList.Add(GCDrillSetting.machine_definition);
                    HoleAndSortFilePathList.Add(GCDrillSetting.tool_library_definition);

                    // それぞれのファイルを目的のディレクトリにコピー
                    foreach (string FilePath in HoleAndSortFilePathList)
                    {
                        if (File.Exists(FilePath))
                        {
                            // Each copy mirrors its path relative to SrcDir, e.g. SrcDir C:\S\ and
                            // file C:\S\Sub\a.hldef give destSettingsPath\Sub\a.hldef; a file
                            // elsewhere on the same drive gets '..' segments and lands outside
                            // destSettingsPath.
                            relativePath = GetRelativePath(SrcDir, FilePath);
                            destPath = System.IO.Path.Combine(destSettingsPath, relativePath);
                            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destPath));
                            // Overwrite is on, which the repeated copies from the accumulated set
                            // depend on.
                            File.Copy(FilePath, destPath, true);
                        }
                    }

                    // オペレーションライブラリをバックアップ用のフォルダへコピー
                    if (!GCDrillSetting.op_library_folder.EndsWith("\\"))
                    {
                        // Ending the folder in a backslash makes the substring below and the else
                        // branch both yield folder paths.
                        GCDrillSetting.op_library_folder += "\\";
                    }
                    string srcOPLibFolderPath = GCDrillSetting.op_library_folder;
                    string dstOPLibFolderPath = "";

                    // 正規表現で、穴属性定義のオペレーションライブラリパスがC:\Users\Public\Documents\Shared Mastercam 20XX\で始まり、XXが数字という条件を満たすか確認し、条件を満たしたら、バックアップ用フォルダにもSrcDirと同じオペレーションライブラリフォルダ以下のフォルダを作り保存
                    Match opLibMatch = Regex.Match(srcOPLibFolderPath, sharedMcamPathPattern);
                    Match opLibSharedMCamMatch = Regex.Match(srcOPLibFolderPath, sharedMcamFolderPattern);
                    // Unlike the settings folder, a versioned shared op-library folder keeps its
                    // original folder name, e.g. ...\Shared ...2023\Lib\ goes to Backup_...\Shared
                    // ...2023\Lib\; any other path loses its colons and is placed whole, e.g.
                    // D:\Lib\ goes to Backup_...\D\Lib\.
                    if (opLibMatch.Success && opLibSharedMCamMatch.Success)
                    {
                        // The fixed-length literal skips the shared folder name plus its
                        // backslash, which matches because the folder pattern always matches
                        // exactly four digits after the prefix.
                        string addOpLibRelativePath = srcOPLibFolderPath.Substring(opLibSharedMCamMatch.Index + "Shared Mastercam 20XX\\".Length);
                        dstOPLibFolderPath = System.IO.Path.Combine(backupFolder, opLibSharedMCamMatch.Value, addOpLibRelativePath.TrimStart(System.IO.Path.DirectorySeparatorChar));
                    }
                    else
                    {
                        // 相対パスを計算し、バックアップ先のパスを作成
                        string trimSrcPath = srcOPLibFolderPath.Replace(":", ""); // :を削除
                        dstOPLibFolderPath = System.IO.Path.Combine(backupFolder, trimSrcPath);
                    }

                    // オペレーションライブラリのバックアップ
                    HashSet<string> copiedOpLibPathlist = new HashSet<string> { };
                    // A new set is passed for each hole file, so an op-library folder referenced
                    // by several hole files is copied again for each of them.
                    GCDrillFileOperation.CopyAllFilesAndDirectories(srcOPLibFolderPath, dstOPLibFolderPath, ref copiedOpLibPathlist );
                }
                // Sort files are copied as they are, using the same relative layout under
                // destSettingsPath as the hole files.
                foreach (string sortFile in SortFiles)
                {
                    LogList.Add(new LogString("----- ツールパスソート条件ファイル：" + sortFile + " -----", false));
                    // それぞれのファイルを目的のディレクトリにコピー
                    if (File.Exists(sortFile))
                    {
                        relativePath = GetRelativePath(SrcDir, sortFile);
                        destPath = System.IO.Path.Combine(destSettingsPath, relativePath);
                        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destPath));
                        File.Copy(sortFile, destPath, true);
                    }
                }
                // Reached only when every copy finished; any exception skips it, so neither the
                // completion dialog nor the completion log line appears.
                isCompleted = true;
            }
            catch (Exception ex)
            {
                // A failure is shown and logged, and the backup is not reported as complete.
                Console.WriteLine("エラーが発生しました: " + ex.Message);
                LogList.Add(new LogString("設定ファイルのバックアップを中断: " + ex.Message, true));
                GCDrillExpressCommonEvent.ErrorMessageDialogShow<DrillExpressMigrationPage>(this, "設定ファイルバックアップ", "バックアップ中にエラーが発生しました\nバックアップ処理を中断します", EditSettingsVM.GCDrillConfig.IsDarkMode, true);
            }
            if (isCompleted)
            {
                GCDrillExpressCommonEvent.SaveCompletedDialogShow<DrillExpressMigrationPage>(this, "設定ファイルのバックアップが完了しました", EditSettingsVM.GCDrillConfig.IsDarkMode);
                LogList.Add(new LogString("設定ファイルのバックアップが完了", true));
            }
            // A blank entry separates this run from the next one in the log.
            LogList.Add(new LogString("", false));
            logger.LogList(LogList);
        }

        /// <summary>
        /// 設定ファイルの移行を行う
        /// </summary>
        private void MigrationSettings()
        {
            // Unlike the backup, each log line is written immediately as it happens.
            Logger logger = new Logger();

            string SrcDir = EditSettingsVM.SettingMigrationVM.SourceDirectry;
            string DstDir = EditSettingsVM.SettingMigrationVM.DestinationDirectry;
            bool isCompleted = false;

            try
            {
                // A source holding only the default hole file passes this check and then migrates
                // no hole files, since that file is skipped below.
                string[] HoleFiles = Directory.GetFiles(EditSettingsVM.SettingMigrationVM.SourceDirectry, "*.hldef", SearchOption.AllDirectories);
                string[] SortFiles = Directory.GetFiles(EditSettingsVM.SettingMigrationVM.SourceDirectry, "*.srtdef", SearchOption.AllDirectories);
                if (HoleFiles.Length == 0)
                {
                    GCDrillExpressCommonEvent.ErrorMessageDialogShow<DrillExpressMigrationPage>(this, "設定ファイル移行", "移行元フォルダに穴属性定義ファイルがありません\nファイル移行処理を中断します", EditSettingsVM.GCDrillConfig.IsDarkMode, true);
                    return;
                }
                logger.Log(new LogString("設定ファイルの移行を開始", true));

                Assembly assembly = Assembly.GetExecutingAssembly();
                Version version = assembly.GetName().Version;
                int MCamVersion = version.Major;
                string relativePath = "";
                string destSetPath = "";
                bool bHoleAdrErrLog = false;
                bool bSortAdrErrLog = false;
                OpLibUpdateLog opLog = new OpLibUpdateLog();

                // holeは"*.hldef"の個数分だけループする
                foreach (string file in HoleFiles)
                {
                    // DefaultHoleDefinition.hldefの場合は移行しない
                    if (file == SrcDir + "DefaultHoleDefinition.hldef")
                    {
                        // The default files are matched by exact string only directly in SrcDir,
                        // which works when SrcDir ends in a backslash as the picker and the fixed
                        // default provide; copies in subfolders are migrated.
                        continue;
                    }

                    relativePath = GetRelativePath(SrcDir, file);
                    // Each file is written to the same relative place under DstDir, e.g.
                    // SrcDir\Sub\a.hldef goes to DstDir\Sub\a.hldef.
                    destSetPath = System.IO.Path.Combine(DstDir, relativePath);

                    GCDrillExpressSettings GCDrillSetting = new GCDrillExpressSettings();
                    GCDrillExpressSettings.ReadSettings(file, ref GCDrillSetting);
                    // Every versioned shared-folder name in the three referenced paths is
                    // rewritten to the running major, e.g. a major of 2026 turns ...\Shared
                    // ...2023\Lib into ...\Shared ...2026\Lib, and file_version takes the same
                    // number.
                    string pattern = @"Shared Mastercam 20\d{2}";
                    string replacement = "Shared Mastercam " + MCamVersion;
                    GCDrillSetting.file_version = MCamVersion;
                    GCDrillSetting.machine_definition = Regex.Replace(GCDrillSetting.machine_definition, pattern, replacement);
                    GCDrillSetting.tool_library_definition = Regex.Replace(GCDrillSetting.tool_library_definition, pattern, replacement);
                    GCDrillSetting.op_library_folder = Regex.Replace(GCDrillSetting.op_library_folder, pattern, replacement);
                    if (!GCDrillSetting.op_library_folder.EndsWith("\\"))
                    {
                        GCDrillSetting.op_library_folder += "\\";
                    }
                    // OpLibFolder already points at the rewritten location, so the comparisons
                    // below open operation files from the current-version folder.
                    string OpLibFolder = GCDrillSetting.op_library_folder;

                    // A new log per hole file, named after the output file, receives what the
                    // comparisons record.
                    opLog = new OpLibUpdateLog();
                    opLog.SettingFileName = System.IO.Path.GetFileName(destSetPath);

                    bool bExistCycleUpdated = false;
                    bool bNoExistCycleUpdated = false;
                    // Every range of each step's features and of its chamfer cycle is compared
                    // with its operation file, for both cycles; the two boolean arguments differ
                    // by list (feature or chamfer) and by cycle (existing or missing tool), and a
                    // cycle without an operation file name is skipped.
                    foreach (DefineHole dfHole in GCDrillSetting.HoleDefinition)
                    {
                        foreach (DefineStep dStep in dfHole.hole_step)
                        {
                            foreach (DefineRange dfRange in dStep.step_feature.feature_range)
                            {
                                // オペレーションライブラリの更新が無い場合は処理を飛ばす
                                if (dfRange.exist_tool_cycle.cycle_mcamop != null)
                                {
                                    // オペレーションライブラリのファイルパスをMCam20の形式に
                                    string opLibfile = OpLibFolder + dfRange.exist_tool_cycle.cycle_mcamop;
                                    bExistCycleUpdated = DrillExpressSettingsModel.CompareOperationLibrary(opLibfile, dfHole, dStep, dfRange, dfRange.exist_tool_cycle, false, true, ref opLog);
                                }
                                if (dfRange.no_exist_tool_cycle.cycle_mcamop != null)
                                {
                                    string opLibfile = OpLibFolder + dfRange.no_exist_tool_cycle.cycle_mcamop;
                                    bNoExistCycleUpdated = DrillExpressSettingsModel.CompareOperationLibrary(opLibfile, dfHole, dStep, dfRange, dfRange.no_exist_tool_cycle, false, false, ref opLog);
                                }
                                // Any update found sets the flag that raises the error-log dialog
                                // after all files are written.
                                if (bExistCycleUpdated | bNoExistCycleUpdated) bSortAdrErrLog = true;
                            }

                            foreach (DefineRange dfRange in dStep.add_chamfer_cycle.feature_range)
                            {
                                // オペレーションライブラリの更新が無い場合は処理を飛ばす
                                if (dfRange.exist_tool_cycle.cycle_mcamop != null)
                                {
                                    // オペレーションライブラリのファイルパスをMCam20の形式に
                                    string opLibfile = OpLibFolder + dfRange.exist_tool_cycle.cycle_mcamop;
                                    bExistCycleUpdated = DrillExpressSettingsModel.CompareOperationLibrary(opLibfile, dfHole, dStep, dfRange, dfRange.exist_tool_cycle, true, true, ref opLog);
                                }
                                if (dfRange.no_exist_tool_cycle.cycle_mcamop != null)
                                {
                                    string opLibfile = OpLibFolder + dfRange.no_exist_tool_cycle.cycle_mcamop;
                                    bNoExistCycleUpdated = DrillExpressSettingsModel.CompareOperationLibrary(opLibfile, dfHole, dStep, dfRange, dfRange.no_exist_tool_cycle, true, false, ref opLog);
                                }
                                if (bExistCycleUpdated | bNoExistCycleUpdated) bSortAdrErrLog = true;
                            }
                            // Steps and holes report their own update state, which raises the same
                            // dialog.
                            if (dStep.CheckPropertyIsOpLibUpdated()) bHoleAdrErrLog = true;
                        }
                        if (dfHole.CheckPropertyIsOpLibUpdated()) bHoleAdrErrLog = true;
                    }

                    // ログ出力　オペレーションライブラリの定義情報が更新されたログがあったら、エラーログファイルにデータを出力
                    opLog.OutputErrorLog();

                    // The error log is output first; the settings file is still written when
                    // updates were logged.
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destSetPath));
                    GCDrillSetting.WriteSettings(destSetPath);
                }

                // Sort files follow the same skip rule and relative layout as the hole files.
                foreach (string file in SortFiles)
                {
                    // DefaultSortDefinition.srtdefの場合は移行しない
                    if (file == SrcDir + "DefaultSortDefinition.srtdef")
                    {
                        continue;
                    }

                    relativePath = GetRelativePath(SrcDir, file);
                    destSetPath = System.IO.Path.Combine(DstDir, relativePath);

                    // The file is read from its source path, its version set to the running major,
                    // then the same view model is pointed at the destination and written.
                    SettingPathSortViewModel psVM = new SettingPathSortViewModel();
                    psVM.PathSortFilePath = file;
                    psVM.ReadSettings();
                    psVM.Version = MCamVersion;
                    psVM.PathSortFilePath = destSetPath;
                    psVM.WriteSettings();
                }

                // One dialog covers the whole run and appears before the completion dialog.
                if (bHoleAdrErrLog | bSortAdrErrLog)
                {
                    GCDrillExpressCommonEvent.ErrorMessageDialogShow<DrillExpressMigrationPage>(this, "設定ファイル移行", "移行処理の一部にエラーログが出力されました", EditSettingsVM.GCDrillConfig.IsDarkMode, true);
                }
                isCompleted = true;
            }
            catch (Exception ex)
            {
                // A failure is shown and logged, and the migration is not reported as complete.
                Console.WriteLine("エラーが発生しました: " + ex.Message);
                logger.Log(new LogString("設定ファイルの移行を中断: " + ex.Message, true));
                GCDrillExpressCommonEvent.ErrorMessageDialogShow<DrillExpressMigrationPage>(this, "設定ファイル移行", "移行中にエラーが発生しました\nファイル移行処理を中断します", EditSettingsVM.GCDrillConfig.IsDarkMode, true);
            }

            // 設定ファイルを読み直す
            GCDrillExpressSettings reloadedSettings = new GCDrillExpressSettings();
            // Runs after success or a caught exception, but not after the early return, reloading
            // the settings file the app is using so its in-memory settings match the disk.
            GCDrillExpressSettings.ReadSettings(EditSettingsVM.GCDrillGVal.SettingFilePath, ref reloadedSettings);
            EditSettingsVM.GCDrillGVal.GCSettings = reloadedSettings;

            // The top page's dirty flag is cleared whether or not migration completed.
            EditSettingsVM.TopPageVM.IsDirty = false;
            if (!isCompleted) return;
            GCDrillExpressCommonEvent.SaveCompletedDialogShow<DrillExpressMigrationPage>(this, "設定ファイルを移行しました", EditSettingsVM.GCDrillConfig.IsDarkMode);
            logger.Log(new LogString("設定ファイルの移行が完了", true));
        }

        /// <summary>
        /// リレーティブパスを計算する関数
        /// </summary>
        /// <param name="basePath"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        static string GetRelativePath(string basePath, string targetPath)
        {
            // Both paths get a trailing separator so the base is treated as a folder; the result's
            // trailing separator is trimmed, e.g. C:\S and C:\S\Sub\a.hldef give Sub\a.hldef, and
            // unescaping turns %20 back into spaces.
            Uri baseUri = new Uri(AppendDirectorySeparatorChar(basePath));
            Uri targetUri = new Uri(AppendDirectorySeparatorChar(targetPath));
            Uri relativeUri = baseUri.MakeRelativeUri(targetUri);
            string relativePath = Uri.UnescapeDataString(relativeUri.ToString());
            return relativePath.Replace('/', System.IO.Path.DirectorySeparatorChar).TrimEnd(System.IO.Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// パスの末尾にディレクトリ区切り文字を付与する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        static string AppendDirectorySeparatorChar(string path)
        {
            // Appends only when missing, so input already ending in the separator comes back
            // unchanged and an empty string becomes just the separator.
            if (!path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                return path + System.IO.Path.DirectorySeparatorChar.ToString();
            }
            return path;
        }
    }
}
