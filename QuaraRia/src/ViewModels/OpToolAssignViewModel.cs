/*
 * Display row for one operation. The constructor copies the id, tool type text, tool selection and
 * finish flag from a Models.OpToolAssign, and turns its integer cycle type into EnumCycleType's
 * description text through EnumConvertHelper.
 */
using QuaraRia.Models;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 加工サイクル内の工程一件の表示: 工程番号、加工方法、工具タイプ、工具選択条件
    /// </summary>
    public class OpToolAssignViewModel : NotifyViewModelBase
    {
        public int OpId { get; set; }
        public string CycleType { get; set; }
        public string ToolType { get; set; }
        public string OpToolSelect { get; set; }
        public bool IsFinishOp { get; set; }

        public OpToolAssignViewModel()
        {
        }

        public OpToolAssignViewModel(Models.OpToolAssign opTool)
        {
            OpId = opTool.OpId;
            CycleType = EnumConvertHelper.GetEnumDescriptionFromInt<EnumCycleType>(opTool.OpCycleType);
            ToolType = opTool.ToolTypeStr;
            OpToolSelect = opTool.OpToolSelect;
            IsFinishOp = opTool.IsFinishOp;
        }
    }
}
