/*
 * Loads an operation's tool-selection string into the view model, lets the user change the
 * selection type, and writes a rebuilt string back when Save is clicked. The constructor and the
 * combo box handler both parse through ToolSelectTypeSelect, which sets selectType, the numeric
 * fields and which numeric boxes are visible. SaveButton_Click writes strings in the same
 * "NAME=value" form that the parser reads. All state lives in the shared view model, and
 * defineOpTool.op_tool_select changes only on Save.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using QuaraRia.ViewModels;
using QuaraRia.Models;

namespace QuaraRia.Views
{
    /// <summary>
    /// Dialog that sets how an operation selects its tool
    /// </summary>
    public partial class DialogOpToolSelectWindow : Window
    {
        /// <summary>
        /// Tool selection view model
        /// </summary>
        public DialogOpToolSelectViewModel OpToolSelectVM { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opToolSelectVM">DialogOpToolSelectViewModel</param>
        /// <param name="IsDarkMode">true for dark mode</param>
        public DialogOpToolSelectWindow(DialogOpToolSelectViewModel opToolSelectVM,
                                        bool IsDarkMode)
        {
            InitializeComponent();

            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);

            OpToolSelectVM = opToolSelectVM;
            string optoolselect = opToolSelectVM.defineOpTool.op_tool_select;

            // Parsing runs before DataContext is assigned, so the bindings start from the parsed
            // type and values.
            ToolSelectTypeSelect(optoolselect);

            DataContext = OpToolSelectVM;
        }

        /// <summary>
        /// Save button click
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            // Types other than FIXDIAM and MAXDIAM are saved as the bare enum name. For example,
            // fixedToolDiam 6 gives "FIXDIAM=6", and coeffToolDiam 0.8 gives
            // "MAXDIAM=%step.diam%*0.8".
            var seltype = OpToolSelectVM.selectType.ToString();

            switch (OpToolSelectVM.selectType)
            {
                case EnumOpToolSelectType.FIXDIAM:
                    seltype = seltype + "=" + OpToolSelectVM.fixedToolDiam.ToString();
                    break;
                case EnumOpToolSelectType.MAXDIAM:
                    seltype = seltype + "=%step.diam%*" + OpToolSelectVM.coeffToolDiam.ToString();
                    break;
            }

            // Cancel never reaches this line, so the stored string stays unchanged when the dialog
            // is dismissed.
            OpToolSelectVM.defineOpTool.op_tool_select = seltype;
        }

        /// <summary>
        /// Cancel button click
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Tool selection type changed
        /// </summary>
        private void OpToolSelectComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = (ComboBox)sender;

            var optlseltype = OpToolSelectVM.defineOpTool.op_tool_select;

            // If the stored string already contains the picked name, it is parsed again so its
            // saved number is kept. Otherwise the bare name is parsed, which sets the number to 0.
            if (optlseltype.IndexOf(combobox.SelectedItem.ToString(), StringComparison.OrdinalIgnoreCase)
                >= 0)
            {
                ToolSelectTypeSelect(optlseltype);
            }
            else
            {
                var seltypeitem = combobox.SelectedItem.ToString();
                ToolSelectTypeSelect(seltypeitem);
            }
        }

        /// <summary>
        /// Applies a tool selection setting to the view model
        /// </summary>
        private void ToolSelectTypeSelect(string tlseltype)
        {
            // Every enum name found in the string, ignoring case, is applied in turn, so the last
            // match in enum order decides the result.
            foreach (EnumOpToolSelectType val in Enum.GetValues(typeof(EnumOpToolSelectType)))
            {
                if (tlseltype.IndexOf(val.ToString(), StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    OpToolSelectVM.selectType = val;

                    // visibility Collapsed
                    OpToolSelectVM.VisPilotOpNum = Visibility.Collapsed;
                    OpToolSelectVM.VisFixedToolDiam = Visibility.Collapsed;
                    OpToolSelectVM.VisCoeffToolDiam = Visibility.Collapsed;

                    // Stripping the name and markers leaves only the number, e.g.
                    // "MAXDIAM=%step.diam%*0.8" gives "0.8". The name is matched in any letter case.
                    var tmptool = System.Text.RegularExpressions.Regex.Replace(tlseltype, val.ToString(), "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    if (tmptool == "") tmptool = "0";
                    tmptool = tmptool.Replace("%step.diam%", "");
                    tmptool = tmptool.Replace("*", "");
                    tmptool = tmptool.Replace("=", "");
                    tmptool = tmptool.Replace(" : ", "");

                    // Only FIXDIAM and MAXDIAM show a numeric box and store a value. For any other
                    // type, all three boxes stay collapsed and the stripped remainder is ignored.
                    switch (val)
                    {
                        case EnumOpToolSelectType.FIXDIAM:
                            OpToolSelectVM.VisFixedToolDiam = Visibility.Visible;
                            OpToolSelectVM.fixedToolDiam = Convert.ToDouble(tmptool);
                            break;
                        case EnumOpToolSelectType.MAXDIAM:
                            OpToolSelectVM.VisCoeffToolDiam = Visibility.Visible;
                            OpToolSelectVM.coeffToolDiam = Convert.ToDouble(tmptool);
                            break;
                    }
                }
            }
        }
    }
}
