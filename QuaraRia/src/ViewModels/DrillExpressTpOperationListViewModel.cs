/*
 * Holds the operation list for a toolpath preview and builds one of two display trees from it,
 * either solid-first or tool-first, as chosen by PreviewMode. It also carries the operation shown
 * in detail and the tool picked for a tool change. SetPreviewTree must be called after
 * TpOperations or PreviewMode changes, because neither of those setters notifies or rebuilds
 * anything.
 */
using QuaraRia.Models;
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// ツールパスプレビューのモデル: 工程の並び、表示順のツリー、選択した工程と替える工具
    /// </summary>
    public class DrillExpressTpOperationListViewModel : NotifyViewModelBase
    {
        public TpOperationList TpOperations { get; set; } = new TpOperationList();

        /// <summary>表示順 0:ソリッド>平面>工具 1:ソリッド>工具>平面 2:工具>ソリッド>平面 3:工具のみ</summary>
        public int PreviewMode { get; set; }

        private ObservableCollection<TpOperationSolidViewModel> _SolidTree = new ObservableCollection<TpOperationSolidViewModel>();
        /// <summary>表示順 0, 1 のツリー</summary>
        public ObservableCollection<TpOperationSolidViewModel> SolidTree
        {
            get { return _SolidTree; }
            set { SetProperty(ref _SolidTree, value); }
        }

        private ObservableCollection<TpOperationToolViewModel> _ToolTree = new ObservableCollection<TpOperationToolViewModel>();
        /// <summary>表示順 2, 3 のツリー</summary>
        public ObservableCollection<TpOperationToolViewModel> ToolTree
        {
            get { return _ToolTree; }
            set { SetProperty(ref _ToolTree, value); }
        }

        private TpOperationInfoViewModel _TpOperationInfo = new TpOperationInfoViewModel();
        public TpOperationInfoViewModel TpOperationInfo
        {
            get { return _TpOperationInfo; }
            set { SetProperty(ref _TpOperationInfo, value); }
        }

        /// <summary>
        /// Unlike the other view-model members this starts null, so it reads null until a tool is
        /// chosen.
        /// </summary>
        private TpUseToolInfoViewModel _ChangeToolInfo;
        /// <summary>工具変更で選択中の工具</summary>
        public TpUseToolInfoViewModel ChangeToolInfo
        {
            get { return _ChangeToolInfo; }
            set { SetProperty(ref _ChangeToolInfo, value); }
        }

        /// <summary>Rebuilds the tree of PreviewMode from the operation list; the other tree is emptied.</summary>
        public void SetPreviewTree()
        {
            // Modes 0 and 1 fill SolidTree, and any other value empties it. For example, mode 2
            // gives an empty SolidTree and a ToolTree from SetToolSolidPlaneTree.
            SolidTree = PreviewMode == 0 ? CreateTpOperationModel.SetSolidPlaneToolTree(TpOperations)
                : PreviewMode == 1 ? CreateTpOperationModel.SetSolidToolPlaneTree(TpOperations)
                : new ObservableCollection<TpOperationSolidViewModel>();
            // Modes 2 and 3 fill ToolTree, so a value outside 0 to 3 leaves both trees empty.
            ToolTree = PreviewMode == 2 ? CreateTpOperationModel.SetToolSolidPlaneTree(TpOperations)
                : PreviewMode == 3 ? CreateTpOperationModel.SetToolOnlyTree(TpOperations)
                : new ObservableCollection<TpOperationToolViewModel>();
        }
    }
}
