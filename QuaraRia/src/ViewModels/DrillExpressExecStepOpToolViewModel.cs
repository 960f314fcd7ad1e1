/*
 * Holds the operation and tool choice for one hole step. It covers the step's cut and its added
 * chamfer, each in a with-tool and a no-tool variant, and also holds the cycle currently shown.
 * Only Visible_OpToolInfo raises change notification, so replacing any other member does not
 * refresh bound views.
 */
namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴段の工程・工具ページのモデル: 穴段加工と追加面取りの工具有／工具無サイクルと表示中のサイクル
    /// </summary>
    public class DrillExpressExecStepOpToolViewModel : NotifyViewModelBase
    {
        public int Step { get; set; }
        public string StepComment { get; set; }
        public StepAssignOpToolInfoViewModel DrillOp_ExistTool { get; set; } = new StepAssignOpToolInfoViewModel();
        public StepAssignOpToolInfoViewModel DrillOp_NoExistTool { get; set; } = new StepAssignOpToolInfoViewModel();
        public StepAssignOpToolInfoViewModel AddChamf_ExistTool { get; set; } = new StepAssignOpToolInfoViewModel();
        public StepAssignOpToolInfoViewModel AddChamf_NoExistTool { get; set; } = new StepAssignOpToolInfoViewModel();
        public bool IsDefined_NoExistTool { get; set; }
        public bool IsDefined_AddChamf { get; set; }
        public bool IsDefined_AddChamf_NoExistTool { get; set; }

        /// <summary>
        /// This starts as its own empty instance, separate from the four cycles, so there is
        /// something to bind before a tab is chosen.
        /// </summary>
        private StepAssignOpToolInfoViewModel _Visible_OpToolInfo = new StepAssignOpToolInfoViewModel();
        /// <summary>選択中のタブのサイクル</summary>
        public StepAssignOpToolInfoViewModel Visible_OpToolInfo
        {
            get { return _Visible_OpToolInfo; }
            set { SetProperty(ref _Visible_OpToolInfo, value); }
        }
    }
}
