/*
 * Drives a settings page whose first tab edits top-level file and folder paths bound to this page,
 * while the second and third tabs host freshly created hole-standard and path-sort pages inside
 * SettingsFrame. Two view model copies are kept: EditSettingsVM is the working copy the handlers
 * read and write, and ReturnSettingsVM is the snapshot restored when the user discards changes.
 * Before the selected tab changes (PreviewMouseDown) or the page is left (Back, hole-definition
 * edit), unsaved changes on the tab being left raise a save/discard/cancel prompt. Path text boxes
 * show short names and show full paths only while focused. File and folder dialogs write the
 * chosen paths into both the settings and the top-page view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Newtonsoft.Json;
using System.IO;
using QuaraRia.ViewModels;
using System.Windows.Navigation;
using QuaraRia.Models;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace QuaraRia.Views
{
    /// <summary>
    /// Interaction logic for DrillExpressSettingsPage.xaml
    /// </summary>
    public partial class DrillExpressSettingsPage : Page
    {
        /// <summary>
        /// Working copy bound to the page. Handlers below replace this reference with a child
        /// page's DataContext or with a copy of ReturnSettingsVM, so code holding an older instance
        /// does not follow later edits.
        /// </summary>
        private DrillExpressSettingsViewModel EditSettingsVM = new DrillExpressSettingsViewModel();
        /// <summary>
        /// Snapshot of the last saved or accepted state. A discard (No) rebuilds EditSettingsVM
        /// from it, so it has to be refreshed each time changes are kept.
        /// </summary>
        private DrillExpressSettingsViewModel ReturnSettingsVM = new DrillExpressSettingsViewModel();
        /// <summary>
        /// Child pages shown in SettingsFrame for tabs 1 and 2. Each selection of those tabs
        /// creates a new instance, and the leave-tab checks read its DataContext to pick up edits
        /// made there.
        /// </summary>
        private SettingHoleStandardPage setStdPage;
        private SettingPathSortPage setSortPage;
        /// <summary>
        /// Index of the tab the user is on. It is recorded after each selection change and compared
        /// on the next tab click or Back press; 0 is the page's own settings tab.
        /// </summary>
        private int previousTabIndex = 0;

        public DrillExpressSettingsPage(DrillExpressSettingsViewModel deSettingsVM)
        {
            InitializeComponent();
            // The frame hosts only the tab 1 and tab 2 pages, so it stays hidden while the first
            // tab is shown.
            SettingsFrame.Visibility = Visibility.Collapsed;
            
            // Both fields are built from the caller's view model with the copy constructor rather
            // than sharing its reference.
            EditSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);
            ReturnSettingsVM = new DrillExpressSettingsViewModel(deSettingsVM);

            // Applies the light or dark theme from the configuration before the page is shown.
            GCDrillExpressCommonEvent.SwitchTheme(this, EditSettingsVM.GCDrillConfig.IsDarkMode);

            // TabControlの切り替えイベントを登録
            this.SettingsTabControl.SelectionChanged += SettingsTab_SelectionChanged;

            // The snapshot is rebuilt from the working copy, so at start the discard target
            // matches what the page binds to.
            ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
            this.DataContext = EditSettingsVM;

        }

        // 「戻る」ボタンを押したときの処理
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Unsaved top-tab edits: OK saves to file and Cancel stays on the page. Any other
            // answer goes on without restoring the snapshot.
            if (EditSettingsVM.TopPageVM.IsDirty)
            {
                MessageBoxResult mesResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow(this, EditSettingsVM.GCDrillConfig.IsDarkMode);
                // 変更を保存する
                if (mesResult == MessageBoxResult.OK)
                {
                    SaveEditSettingsViewModel();
                }
                else if (mesResult == MessageBoxResult.Cancel)
                    return;
            }

            // Leaving from the hole-standard tab: its edits live in the child page's view model
            // and are saved, discarded or adopted before navigating away.
            if (previousTabIndex == 1)
            {
                DrillExpressSettingsViewModel settingsVM = SettingsFrame.DataContext as DrillExpressSettingsViewModel;
                if (settingsVM.HoleStandardVM.CheckPropertyIsDirty())
                {
                    // 基準穴属性に変更があったとき
                    MessageBoxResult mesResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow(this, EditSettingsVM.GCDrillConfig.IsDarkMode);
                    // The page currently in the frame is taken to be the hole-standard page; the
                    // cast holds only while tab 1's page is displayed.
                    setStdPage = (SettingHoleStandardPage)SettingsFrame.NavigationService.Content;
                    // 変更を保存する
                    if (mesResult == MessageBoxResult.OK)
                    {
                        // Adopt the child page's view model as the working copy and let the page
                        // write it out. A new snapshot is then taken, so later discards return to
                        // this saved state.
                        EditSettingsVM = (DrillExpressSettingsViewModel)setStdPage.DataContext;
                        setStdPage.SaveEditSettingsViewModel();
                        ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
                    }
                    // 処理をキャンセルし元の画面に戻る（ここでは何もしない）
                    else if (mesResult == MessageBoxResult.Cancel)
                    {
                        // Marks the click as handled and stays on this page with the edits intact.
                        e.Handled = true;
                        return;
                    }
                    // データを保存せずに次の処理に移行する
                    else if (mesResult == MessageBoxResult.No)
                    {
                        // Discard: the working copy is rebuilt from the snapshot, dropping the
                        // child page's edits.
                        EditSettingsVM = new DrillExpressSettingsViewModel(ReturnSettingsVM);
                    }

                    if (mesResult == MessageBoxResult.OK || mesResult == MessageBoxResult.No)
                    {
                        // Clears the hole-standard dirty flag on whichever copy is now the working
                        // one, so a later check does not prompt again.
                        EditSettingsVM.HoleStandardVM.ResetPropertyIsDirty();
                    }
                }
                // 変更を保存しない場合は、DrillExpressSettingsViewModelを最新化する
                else
                {
                    // No pending changes: the child page's view model is still adopted and
                    // snapshotted. This relies on setStdPage having been set when tab 1 was
                    // selected.
                    EditSettingsVM = (DrillExpressSettingsViewModel)setStdPage.DataContext;
                    ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
                }
            }
            // Same sequence for the path-sort tab, using PathSortVM and setSortPage.
            if (previousTabIndex == 2)
            {
                DrillExpressSettingsViewModel settingsVM = SettingsFrame.DataContext as DrillExpressSettingsViewModel;
                if (settingsVM.PathSortVM.CheckPropertyIsDirty())
                {
                    // 加工経路ソート順に変更があったとき
                    MessageBoxResult mesResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow(this, EditSettingsVM.GCDrillConfig.IsDarkMode);
                    setSortPage = (SettingPathSortPage)SettingsFrame.NavigationService.Content;
                    // 変更を保存する
                    if (mesResult == MessageBoxResult.OK)
                    {
                        EditSettingsVM = (DrillExpressSettingsViewModel)setSortPage.DataContext;
                        setSortPage.SaveEditSettingsViewModel();
                        ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
                    }
                    // 処理をキャンセルし元の画面に戻る（ここでは何もしない）
                    else if (mesResult == MessageBoxResult.Cancel)
                    {
                        e.Handled = true;
                        return;
                    }
                    // データを保存せずに次の処理に移行する
                    else if (mesResult == MessageBoxResult.No)
                    {
                        EditSettingsVM = new DrillExpressSettingsViewModel(ReturnSettingsVM);
                    }

                    if (mesResult == MessageBoxResult.OK || mesResult == MessageBoxResult.No)
                    {
                        EditSettingsVM.PathSortVM.ResetPropertyIsDirty();
                    }
                }
                // 変更を保存しない場合は、DrillExpressSettingsViewModelを最新化する
                else
                {
                    EditSettingsVM = (DrillExpressSettingsViewModel)setSortPage.DataContext;
                    ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
                }

            }
            
            // A new TopPage is created on each return instead of going back through the navigation
            // journal.
            TopPage topPage = new TopPage();
            NavigationService.Navigate(topPage);
        }

        // 穴属性定義編集ボタンを押したときの処理
        private void EditHoleDefinitionButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike Back, answering No here restores the working copy from the snapshot before
            // the edit list receives it.
            if (EditSettingsVM.TopPageVM.IsDirty)
            {
                MessageBoxResult mesResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow(this, EditSettingsVM.GCDrillConfig.IsDarkMode);
                // 変更を保存する
                if (mesResult == MessageBoxResult.OK)
                {
                    SaveEditSettingsViewModel();
                }
                // データを保存せずに次の処理に移行する
                else if (mesResult == MessageBoxResult.No)
                {
                    EditSettingsVM = new DrillExpressSettingsViewModel(ReturnSettingsVM);
                }
                // 処理をキャンセルし元の画面に戻る（ここでは何もしない）
                else if (mesResult == MessageBoxResult.Cancel)
                    return;
            }
            // The edit-list page receives the current working copy, so saved or restored values
            // carry over to it.
            SettingHoleDefineEditList holeDefineEditPage = new SettingHoleDefineEditList(EditSettingsVM);
            NavigationService.Navigate(holeDefineEditPage);
        }

        // 設定タブが切り替わった時のイベントハンドラ
        private void SettingsTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // イベントの送信元からTabControlを取得する
            var tabControl = sender as TabControl;
            if (tabControl == null) return;

            // Tab 0 hides the frame and rebinds this page. The leave-tab checks may have replaced
            // EditSettingsVM with a child page's instance or a restored copy.
            if (tabControl.SelectedIndex == 0)
            {
                SettingsFrame.Visibility = Visibility.Collapsed;
                // 他のタブで置き換わった編集用モデルを表示する
                this.DataContext = EditSettingsVM;
            }
            else if (tabControl.SelectedIndex == 1)
            {
                // A new child page is built on every selection of tab 1 from the working copy as
                // it is at that moment. Edits from an earlier visit survive only through
                // EditSettingsVM.
                setStdPage = new SettingHoleStandardPage(SettingsFrame, EditSettingsVM);
                SettingsFrame.Navigate(setStdPage);
                SettingsFrame.Visibility = Visibility.Visible;
            }
            else if(tabControl.SelectedIndex == 2)
            {
                setSortPage = new SettingPathSortPage(SettingsFrame, EditSettingsVM);
                SettingsFrame.Navigate(setSortPage);
                SettingsFrame.Visibility = Visibility.Visible;
            }
            
            // Recorded last so that PreviewMouseDown and Back know which tab's changes to check
            // next.
            previousTabIndex = tabControl.SelectedIndex;
        }

        // タブ切り替えの事前チェック
        private void SettingsTabControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // イベントの送信元がTabControlではない場合は処理をスキップ
            var tabControl = sender as TabControl;
            // PreviewMouseDown fires before the TabControl changes its selection, so the prompt
            // can run first and Cancel can stop the switch.
            if (tabControl == null) return;

            // クリックされた要素からVisual Treeを遡ってTabItemを探す
            var dependencyObject = e.OriginalSource as DependencyObject;
            if (dependencyObject == null) return;
            // Walks up from the clicked element. A click that is not inside a TabItem yields null,
            // and nothing is checked.
            var clickedTabItem = FindVisualParent<TabItem>(dependencyObject);

            if (clickedTabItem != null)
            {
                // クリックされたタブのインデックスを取得
                int clickedTabIndex = tabControl.Items.IndexOf(clickedTabItem);
                
                // The dirty checks below use the view model bound to the frame, while saving and
                // adoption use the child page's DataContext.
                DrillExpressSettingsViewModel settingsVM = SettingsFrame.DataContext as DrillExpressSettingsViewModel;
                // 基本登録画面から切り替えるとき
                if (previousTabIndex == 0)
                {
                }
                // 基準穴属性画面から切り替えるとき
                else if(previousTabIndex == 1)
                {
                    if (settingsVM.HoleStandardVM.CheckPropertyIsDirty())
                    {
                        // 基準穴属性に変更があったとき
                        MessageBoxResult mesResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow(this, EditSettingsVM.GCDrillConfig.IsDarkMode);
                        setStdPage = (SettingHoleStandardPage)SettingsFrame.NavigationService.Content;
                        // 変更を保存する
                        if (mesResult == MessageBoxResult.OK)
                        {
                            EditSettingsVM = (DrillExpressSettingsViewModel)setStdPage.DataContext;
                            setStdPage.SaveEditSettingsViewModel();
                            ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
                        }
                        // 処理をキャンセルし元の画面に戻る（ここでは何もしない）
                        else if (mesResult == MessageBoxResult.Cancel)
                        {
                            // Handling the mouse press keeps the TabItem from selecting itself,
                            // and the index is reset to the tab being left, so the user stays with
                            // their edits.
                            e.Handled = true;
                            tabControl.SelectedIndex = previousTabIndex;
                            return;
                        }
                        // データを保存せずに次の処理に移行する
                        else if (mesResult == MessageBoxResult.No)
                        {
                            EditSettingsVM = new DrillExpressSettingsViewModel(ReturnSettingsVM);
                        }

                        if (mesResult == MessageBoxResult.OK || mesResult == MessageBoxResult.No)
                        {
                            // Accepted switch: the target tab becomes the new starting point
                            // before the selection is changed below.
                            previousTabIndex = clickedTabIndex;
                            EditSettingsVM.HoleStandardVM.ResetPropertyIsDirty();
                        }
                    }
                    // 変更を保存しない場合は、DrillExpressSettingsViewModelを最新化する
                    else
                    {
                        // No pending changes: the child page's view model is adopted and
                        // snapshotted, the same as in Back.
                        EditSettingsVM = (DrillExpressSettingsViewModel)setStdPage.DataContext;
                        ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
                    }
                }
                // 加工経路ソート順画面から切り替えるとき
                else if (previousTabIndex == 2)
                {
                    if (settingsVM.PathSortVM.CheckPropertyIsDirty())
                    {
                        // 加工経路ソート順に変更があったとき
                        MessageBoxResult mesResult = GCDrillExpressCommonEvent.SaveOrDeleteConfirmMessageBoxShow(this,EditSettingsVM.GCDrillConfig.IsDarkMode);
                        setSortPage = (SettingPathSortPage)SettingsFrame.NavigationService.Content;
                        // 変更を保存する
                        if (mesResult == MessageBoxResult.OK)
                        {
                            // Unlike tab 1, saving here calls the path-sort view model's
                            // WriteSettings directly rather than the child page's save method.
                            EditSettingsVM = (DrillExpressSettingsViewModel)setSortPage.DataContext;
                            // 加工経路ソート順を最新化し、EditSettingsVMに保存する。
                            EditSettingsVM.PathSortVM.WriteSettings();
                            ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
                        }
                        // 処理をキャンセルし元の画面に戻る（ここでは何もしない）
                        else if (mesResult == MessageBoxResult.Cancel)
                        {
                            e.Handled = true;
                            tabControl.SelectedIndex = previousTabIndex;
                            return;
                        }
                        // データを保存せずに次の処理に移行する
                        else if (mesResult == MessageBoxResult.No)
                        {
                            EditSettingsVM = new DrillExpressSettingsViewModel(ReturnSettingsVM);
                        }

                        if (mesResult == MessageBoxResult.OK || mesResult == MessageBoxResult.No)
                        {
                            previousTabIndex = clickedTabIndex;
                            EditSettingsVM.PathSortVM.ResetPropertyIsDirty();
                        }
                    }
                    // 変更を保存しない場合は、DrillExpressSettingsViewModelを最新化する
                    else
                    {
                        EditSettingsVM = (DrillExpressSettingsViewModel)setSortPage.DataContext;
                        ReturnSettingsVM = new DrillExpressSettingsViewModel(EditSettingsVM);
                    }
                }
                
                // Selecting the clicked tab raises SelectionChanged, which builds the new child
                // page from the now-current EditSettingsVM. Example: the user has edits on tab 1,
                // clicks tab 2 and answers No. The snapshot is restored, the flag is reset, and
                // previousTabIndex becomes 2. The new path-sort page then starts from the restored
                // copy.
                SettingsTabControl.SelectedIndex = clickedTabIndex;
            }
        }

        /// <summary>
        /// Returns the nearest ancestor of type T, starting from the parent, so the child itself is
        /// never returned. At the root, where GetParent gives null, it returns null.
        /// </summary>
        private T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (true)
            {
                DependencyObject parentObject = VisualTreeHelper.GetParent(child);
                if (parentObject == null) return null;

                T parent = parentObject as T;
                if (parent != null)
                    return parent;

                child = parentObject;
            }
        }

        // 入力ボックスにフォーカスが当たったとき
        private void SetttingTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus replaces the short display name with the full stored path, chosen by the box's
            // Name. A box with any other name keeps its current text.
            TextBox inTextBox = (TextBox)sender;
            // フルパスに書き換える。
            string textBoxContent = inTextBox.Text;
            if (inTextBox.Name == "HoleDefinitionFileTextBox")
                textBoxContent = EditSettingsVM.GCDrillGVal.SettingFilePath;
            else if (inTextBox.Name == "MachineDefinitionFileTextBox")
                textBoxContent = EditSettingsVM.GCDrillGVal.GCSettings.machine_definition;
            else if (inTextBox.Name == "ToolLibraryFileTextBox")
                textBoxContent = EditSettingsVM.GCDrillGVal.GCSettings.tool_library_definition;
            else if (inTextBox.Name == "OpLibRootFolderTextBox")
                textBoxContent = EditSettingsVM.GCDrillGVal.GCSettings.op_library_folder;
            inTextBox.Text = textBoxContent;
            // Puts the caret at the end of the full path without selecting any text.
            inTextBox.Select(textBoxContent.Length, 0);
            inTextBox.Focus();
        }

        // 入力ボックスからフォーカスが外れたとき
        private void SettingTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box writes the typed text, whatever it contains, back to the setting
            // named by the box before the display is shortened.
            TextBox inTextBox = (TextBox)sender;
            string inPath = inTextBox.Text;
            if (inTextBox.Name == "HoleDefinitionFileTextBox")
                EditSettingsVM.GCDrillGVal.SettingFilePath = inPath;
            else if (inTextBox.Name == "MachineDefinitionFileTextBox")
                EditSettingsVM.GCDrillGVal.GCSettings.machine_definition = inPath;
            else if (inTextBox.Name == "ToolLibraryFileTextBox")
                EditSettingsVM.GCDrillGVal.GCSettings.tool_library_definition = inPath;

            else if (inTextBox.Name == "OpLibRootFolderTextBox")
                EditSettingsVM.GCDrillGVal.GCSettings.op_library_folder = inPath;

            // フォーカスが外れたとき、テキストボックスをファイル名、またはパス有ディレクトリ名に戻す。
            if (inTextBox.Name == "OpLibRootFolderTextBox")
            {
                // An existing folder is shown through CutSharedPath and an existing file by name
                // only, for example C:\Lib\drill.txt as drill.txt. A path that does not exist is
                // left as typed so it stays visible.
                if (Directory.Exists(inPath))
                    inTextBox.Text = GCDrillExpressGetFilePath.CutSharedPath(inPath);
                else
                    inTextBox.Text = inPath;
            }
            else
            {
                if (File.Exists(inPath))
                    inTextBox.Text = System.IO.Path.GetFileName(inPath);
                else
                    inTextBox.Text = inPath;
            }
        }

        // 穴定義ファイルを開くボタンを押したとき
        private void OpenHoleDefinitionButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Passed by ref so the model can replace the working-copy instance itself, not only
            // its contents.
            DrillExpressSettingsModel.OpenHoleDefinitionFile(this, ref EditSettingsVM);
        }

        // 穴定義ファイルコピー作成ボタンを押したとき
        private void CopyFileButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same by-ref hand-off for making a copy of the hole-definition file.
            DrillExpressSettingsModel.CopyHoleDefinitionFile(ref EditSettingsVM);
        }

        // ファイル選択ボタンを押したとき
        private void SelectFileButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            TextBox tb = new TextBox();
            // OpenFileDialogのインスタンスを生成
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            // タイトル
            string dialogTitle = "ファイルを選択";
            // フィルタ
            string dialogFilter = "テキストファイル(*.txt)|*.txt|全てのファイル(*.*)|*.*";
            // 初期表示ディレクトリ
            string dialogInitialDir = "";
            // デフォルトのファイル名の欄
            string dialogFileName = "";

            // Dialog settings are picked by button name or TabIndex, but the chosen path is stored
            // by TabIndex alone. The button's TabIndex therefore has to be 1 or 2 for the
            // selection to be kept.
            if (btn.Name == "MachineDefinitionSelectButton" || btn.TabIndex == 1)
            {
                dialogTitle = "マシン定義ファイルを選択";
                dialogFilter = "Mill/VMC/HMCファイル(*.mcam-mmd;*.mmd-9;*.mmd-8;*.mmd-7;*.mmd-6;*.mmd-5;*.mmd)|*.mcam-mmd;*.mmd-9;*.mmd-8;*.mmd-7;*.mmd-6;*.mmd-5;*.mmd";
                // Opens in the folder of the file currently set.
                dialogInitialDir = Path.GetDirectoryName(EditSettingsVM.GCDrillGVal.GCSettings.machine_definition);
                tb = (TextBox)SettindStackPanel.FindName("MachineDefinitionFileTextBox");
            }
            else if (btn.Name == "ToolLibrarySelectButton" || btn.TabIndex == 2)
            {
                dialogTitle = "工具ライブラリファイルを選択";
                dialogFilter = "Mastercam 工具ファイル(*.tooldb;*tools-9;*.tools-8;*.tools-7;*.tools-6;*.tools-5;*.tools)|*.tooldb;*.tools-9;*.tools-8;*.tools-7;*.tools-6;*.tools-5;*.tools";
                dialogInitialDir = Path.GetDirectoryName(EditSettingsVM.GCDrillGVal.GCSettings.tool_library_definition);
                tb = (TextBox)SettindStackPanel.FindName("ToolLibraryFileTextBox");
            }

            dialog.Title = dialogTitle;
            dialog.Filter = dialogFilter;
            dialog.FileName = dialogFileName;
            dialog.InitialDirectory = dialogInitialDir;
            // Only an existing file can be confirmed.
            dialog.CheckFileExists = true;

            bool? result = dialog.ShowDialog();

            // Cancelling or closing the dialog leaves every setting unchanged.
            if (result != true)
            {
                // キャンセルされた場合
                return;
            }

            dialogFileName = dialog.FileName;
            if (btn.TabIndex == 1)
            {
                // The full path goes into the settings, and the top-page view model gets the same
                // value for display.
                EditSettingsVM.GCDrillGVal.GCSettings.machine_definition = dialogFileName;
                EditSettingsVM.TopPageVM.MachineDefFile = dialogFileName;
            }
            else if (btn.TabIndex == 2)
            {
                EditSettingsVM.GCDrillGVal.GCSettings.tool_library_definition = dialogFileName;
                EditSettingsVM.TopPageVM.ToolLibFile = dialogFileName;
            }
        }

        // フォルダ選択ボタンを押したとき
        private void SelectFolderButton_Click(object sender, RoutedEventArgs e)
        {
            // The folder dialog is shown for the window that contains this page.
            var window = MainView.FindParentWindow(this);
            using (var dialog = new CommonOpenFileDialog()
            {
                Title = "Opライブラリのルートフォルダ選択",
                InitialDirectory = EditSettingsVM.GCDrillGVal.GCSettings.op_library_folder,
                IsFolderPicker = true
            })
            {
                if (dialog.ShowDialog(window) != CommonFileDialogResult.Ok)
                {
                    // キャンセルされた場合
                    return;
                }

                // The stored folder gets a trailing backslash, while the display value is built
                // from the path without it. Choosing D:\Ops stores D:\Ops\.
                EditSettingsVM.GCDrillGVal.GCSettings.op_library_folder = dialog.FileName + "\\";
                EditSettingsVM.TopPageVM.OpLibFolder = GCDrillExpressGetFilePath.CutSharedPath(dialog.FileName);
            }
        }

        // 設定の変更内容を保存ボタンを押したとき
        private void SaveSettingButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Nullable<bool> result = GCDrillExpressCommonEvent.SaveConfirmDialobShow(this,"穴属性定義の変更内容", 0, EditSettingsVM.GCDrillConfig.IsDarkMode);

            // True saves and false returns. Any other result, such as null, also ends without
            // saving.
            if (result == true)
            {
                // 保存する
                SaveEditSettingsViewModel();
            }
            else if (result == false)
            {
                return;
            }
        }

        // 保存処理
        private void SaveEditSettingsViewModel()
        {
            string filePath = EditSettingsVM.GCDrillGVal.SettingFilePath;
            // The settings are written only when a file path is set, but the dirty flag is cleared
            // and the completion message is shown either way.
            if (filePath != string.Empty)
                EditSettingsVM.GCDrillGVal.GCSettings.WriteSettings(filePath);
            EditSettingsVM.TopPageVM.IsDirty = false;

            GCDrillExpressCommonEvent.SaveCompletedDialogShow(this, "穴属性定義を保存しました", EditSettingsVM.GCDrillConfig.IsDarkMode);
        }
    }
}
