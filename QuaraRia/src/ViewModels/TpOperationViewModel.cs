/*
 * Pairs one operation to create with the number shown for it in the preview tree; the number is
 * stored as given, and the operation is referenced, not copied.
 */
namespace QuaraRia.ViewModels
{
    /// <summary>
    /// ツールパスプレビューのツリーの工程一件（OperNumber は1から、OperNumber-1 が SortedTpId）
    /// </summary>
    public class TpOperationViewModel : NotifyViewModelBase
    {
        public int OperNumber { get; set; }
        public TpOperationAssign TpOperation { get; set; }

        public TpOperationViewModel()
        {
        }

        public TpOperationViewModel(TpOperationAssign tpOpAssign, int operNumber)
        {
            TpOperation = tpOpAssign;
            OperNumber = operNumber;
        }
    }
}
