/*
 * Builds the tool view for one step of a hole group. The constructor finds the step in the first
 * geometry that has the same Step number and wraps four cycles in their own view models: drilling
 * with an existing tool, drilling with no existing tool, chamfering with an existing tool, and
 * chamfering with no existing tool. It also sets flags for the cycles that are defined. Switching
 * tabs changes which of the four view models is bound as Visible_OpToolInfo.
 */
using QuaraRia.ViewModels;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuaraRia.Views
{
    /// <summary>
    /// DrillExpressAssignStepOpToolsPage.xaml 的互動邏輯
    /// </summary>
    public partial class DrillExpressAssignStepOpToolsPage : Page
    {
        private DrillExpressExecStepOpToolViewModel StepOpToolVM = new DrillExpressExecStepOpToolViewModel();
        private DrillExpressExecOperationsViewModel ExecOperationVM = new DrillExpressExecOperationsViewModel();
        private HoleGroupAssignViewModel HoleAssignVM = new HoleGroupAssignViewModel();

        public DrillExpressAssignStepOpToolsPage(DrillExpressExecOperationsViewModel deExecOpVM, HoleGroupAssignViewModel hlAssignVM, HoleStepInfoAssign holestep, bool IsDarkMode)
        {
            this.InitializeComponent();
            //最上方選取設面區
            ExecOperationVM = deExecOpVM;
            HoleAssignVM = hlAssignVM;

            GCDrillExpressCommonEvent.SwitchTheme(this, IsDarkMode);

            StepOpToolVM = new DrillExpressExecStepOpToolViewModel();
            int assignId = hlAssignVM.GroupId;
            //孔群內設定
            foreach (HoleStepInfoAssign selectStep in hlAssignVM.HoleGeometries[0].HoleSteps)
            {

                // Steps are matched by Step number, and the values are then read from the passed
                // step, not from the list item.
                if (selectStep.Step == holestep.Step)
                {
                    StepOpToolVM.Step = holestep.Step;
                    StepOpToolVM.StepComment = holestep.StepComment;

                    //Drill_ExistTool
                    StepAssignOpToolInfoViewModel spToolVM = new StepAssignOpToolInfoViewModel();
                    ObservableCollection<OpToolAssignViewModel> opToolList = new ObservableCollection<OpToolAssignViewModel>();

                    spToolVM = new StepAssignOpToolInfoViewModel(holestep.StepCycle.ExistToolCycle, holestep);
                    StepOpToolVM.DrillOp_ExistTool = spToolVM;
                    //Drill_NoExistTool
                    spToolVM = new StepAssignOpToolInfoViewModel(holestep.StepCycle.NoExistToolCycle, holestep);
                    StepOpToolVM.DrillOp_NoExistTool = spToolVM;

                    // The no-existing-tool drilling option counts as defined only when its cycle
                    // has a CycleMcamGp.
                    if (spToolVM.CycleMcamGp != null)
                        StepOpToolVM.IsDefined_NoExistTool = true;

                    //AddChamf
                    StepOpToolVM.IsDefined_AddChamf = holestep.StepAddChamf;
                    //AddChamf_ExistTool
                    spToolVM = new StepAssignOpToolInfoViewModel(holestep.AddChamferCycle.ExistToolCycle, holestep);
                    StepOpToolVM.AddChamf_ExistTool = spToolVM;
                    //AddChamf_NoExistTool
                    spToolVM = new StepAssignOpToolInfoViewModel(holestep.AddChamferCycle.NoExistToolCycle, holestep);
                    StepOpToolVM.AddChamf_NoExistTool = spToolVM;

                    // The no-existing-tool chamfer option also requires the step's chamfer option
                    // to be enabled.
                    if (spToolVM.CycleMcamGp != null && holestep.StepAddChamf)
                        StepOpToolVM.IsDefined_AddChamf_NoExistTool = true;
                }
            }
            // Starts on the first tab, drilling with an existing tool.
            StepOpToolVM.Visible_OpToolInfo = StepOpToolVM.DrillOp_ExistTool;
            this.DataContext = StepOpToolVM;
        }

        private void StepOpToolSelectTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectTabItemIndex = StepOpToolSelectTab.SelectedIndex;
            // The tab indexes 0 to 3 map in order to drill with an existing tool, drill with no
            // existing tool, chamfer with an existing tool and chamfer with no existing tool. Any
            // other index leaves the current view unchanged.
            if(selectTabItemIndex == 0)
            {
                StepOpToolVM.Visible_OpToolInfo = StepOpToolVM.DrillOp_ExistTool;
            }
            else if(selectTabItemIndex == 1)
            {
                StepOpToolVM.Visible_OpToolInfo = StepOpToolVM.DrillOp_NoExistTool;
            }
            else if(selectTabItemIndex == 2)
            {
                StepOpToolVM.Visible_OpToolInfo = StepOpToolVM.AddChamf_ExistTool;
            }
            else if(selectTabItemIndex == 3)
            {
                StepOpToolVM.Visible_OpToolInfo = StepOpToolVM.AddChamf_NoExistTool;
            }
        }
    }
}
