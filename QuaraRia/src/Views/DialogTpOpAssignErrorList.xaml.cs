using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using QuaraRia.ViewModels;

namespace QuaraRia.Views
{
    /// <summary>
    /// Lists the steps that get no toolpath, writes them to a CSV file, and can take the user
    /// back to the assignment page.
    /// </summary>
    public partial class DialogTpOpAssignErrorList : Window
    {
        private List<TpOpAssignError> ErrorList = new List<TpOpAssignError>();
        private DrillExpressExecOperationsViewModel ExecOperationVM = new DrillExpressExecOperationsViewModel();

        public DialogTpOpAssignErrorList(List<TpOpAssignError> errorList, DrillExpressExecOperationsViewModel deExecOpVM, bool IsDarkMode)
        {
            InitializeComponent();
            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);
            ErrorList = errorList;
            ExecOperationVM = deExecOpVM;
            TpOpAssignErrorDataGrid.ItemsSource = ErrorList;
        }

        private void CsvOutputButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "CSV (*.csv)|*.csv";
            saveDialog.FileName = "TpOpAssignError.csv";
            if (saveDialog.ShowDialog(this) != true) return;

            List<string> lines = new List<string> { "穴グループ,段,エラー内容" };
            foreach (TpOpAssignError error in ErrorList)
                lines.Add(string.Join(",", new[] { error.HoleAssign.HoleName, error.Step.ToString(), error.ErrorMessage }.Select(CsvField)));
            File.WriteAllLines(saveDialog.FileName, lines, Encoding.UTF8);
        }

        /// <summary>Quotes a field, doubling its quotes; messages hold line breaks.</summary>
        private static string CsvField(string text) => "\"" + (text ?? "").Replace("\"", "\"\"") + "\"";

        /// <summary>
        /// The preview page behind this dialog gives way to the assignment page of the same
        /// groups.
        /// </summary>
        private void BackToAssignPageButton_Click(object sender, RoutedEventArgs e)
        {
            if (Owner is MainView mainView && mainView.MainFrame.Content is DrillExpressTpOperationPreviewPage previewPage)
                mainView.MainFrame.Navigate(new DrillExpressAssignHoleDefinitionPage(previewPage.SettingsVM, ExecOperationVM));
            DialogResult = true;
        }
    }
}
