/*
 * Builds one machining cycle of a hole step for display by copying the cycle's library operation
 * and toolpath group and wrapping each of its operation steps in an OpToolAssignViewModel.
 */
using QuaraRia.Models;
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴段の加工サイクル一つ（Opライブラリとツールパスグループ、その工程）
    /// </summary>
    public class StepAssignOpToolInfoViewModel : NotifyViewModelBase
    {
        public int Step { get; set; }
        public string CycleMcamOp { get; set; }
        /// <summary>ツールパスグループ名（null はサイクル未定義）</summary>
        public string CycleMcamGp { get; set; }
        public ObservableCollection<OpToolAssignViewModel> OpToolList { get; } = new ObservableCollection<OpToolAssignViewModel>();

        public StepAssignOpToolInfoViewModel()
        {
        }

        /// <summary>A cycle that no diameter range gave (null) stays undefined.</summary>
        public StepAssignOpToolInfoViewModel(CycleAssign cycle, HoleStepInfoAssign holeStep)
        {
            Step = holeStep.Step;
            // Step is set before this return, so a null cycle still keeps its step number while
            // both names stay null and OpToolList stays empty.
            if (cycle == null) return;
            CycleMcamOp = cycle.CycleMcamOp;
            CycleMcamGp = cycle.CycleMcamGp;
            foreach (Models.OpToolAssign opTool in cycle.OperationSteps)
                OpToolList.Add(new OpToolAssignViewModel(opTool));
        }
    }
}
