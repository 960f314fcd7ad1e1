/*
 * Page for picking a replacement tool for a toolpath operation. The constructor applies the theme,
 * shows the tool library file, hides the tool detail grid and seeds ChangeTool from the
 * operation's current tool. Checking a radio button records that entry as the choice and enables
 * OK. OK closes the host window with Result true only after the save-confirm dialog agrees, while
 * Cancel closes it with Result false.
 */
using QuaraRia.ViewModels;
using QuaraRia.Views;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace QuaraRia.Views
{
    /// <summary>
    /// DrillExpressTpOperationChangeTool.xaml の相互作用ロジック
    /// </summary>
    public partial class DrillExpressTpOperationChangeTool : Page
    {
        /// <summary>
        /// Read by the caller after the window closes; it stays false unless the confirm dialog
        /// returns true.
        /// </summary>
        public bool Result { get; private set; } = false;
        public TpUseToolInfoViewModel ChangeTool { get; private set; } = null;
        private DrillExpressSettingsViewModel SettingsVM = new DrillExpressSettingsViewModel();
        private DrillExpressTpOperationListViewModel TpOpListVM = new DrillExpressTpOperationListViewModel();

        public DrillExpressTpOperationChangeTool(DrillExpressSettingsViewModel deSettingsVM, DrillExpressTpOperationListViewModel tpOpListVM)
        {
            this.InitializeComponent();
            this.SettingsVM = deSettingsVM;
            this.TpOpListVM = tpOpListVM;
            GCDrillExpressCommonEvent.SwitchTheme<DrillExpressTpOperationChangeTool>(this, this.SettingsVM.GCDrillConfig.IsDarkMode);
            // The tooltip holds the full library path, while the text block shows only its file
            // name.
            this.ToolLibraryFilePathToolTip.Content = this.SettingsVM.GCDrillGVal.GCSettings.tool_library_definition;
            this.ToolLibraryFileTextBlock.Text = System.IO.Path.GetFileName(this.SettingsVM.GCDrillGVal.GCSettings.tool_library_definition);
            this.ChangeToolInfoGrid.Visibility = Visibility.Hidden;
            this.ChangeTool = new TpUseToolInfoViewModel(this.TpOpListVM.TpOperationInfo.TpOpTool);
            this.DataContext = this.TpOpListVM;
        }

        private void ChangeToolSelectRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var btn = (RadioButton)sender;
            // The radio button's DataContext is the tool entry it represents, so the view model
            // and ChangeTool both get that same entry.
            this.TpOpListVM.ChangeToolInfo = (TpUseToolInfoViewModel)btn.DataContext;
            this.ChangeToolInfoGrid.Visibility = Visibility.Visible;
            this.ChangeTool = (TpUseToolInfoViewModel)btn.DataContext;
            this.ChangeToolOkButton.IsEnabled = true;
        }

        private void ChangeToolOkButton_Click(object sender, RoutedEventArgs e)
        {
            var saveSw = GCDrillExpressCommonEvent.SaveConfirmDialobShow<DrillExpressTpOperationChangeTool>(this, "ツールパスに割り当てる工具", 2, this.SettingsVM.GCDrillConfig.IsDarkMode);
            // If the dialog returns anything but true, the page stays open and keeps the current
            // selection.
            if (saveSw == true)
            {
                this.Result = true;
                Window.GetWindow(this).Close();
            }
        }

        private void ChangeToolCancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Result = false;
            Window.GetWindow(this).Close();
        }
    }
}
