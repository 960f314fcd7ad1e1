/*
 * Represents one hole group together with one candidate hole definition assigned to it, including
 * the group's solid, plane, counts, depth, axis and holes. Equality uses only the definition
 * colour, comment and step count, so instances from different groups compare equal when they carry
 * the same definition. The hash code is built from the same three members to keep hashed
 * collections consistent. The toolpath checkbox pushes true or false down to each hole, and the
 * static converter gathers the faces of all holes for highlighting.
 */
using Mastercam.IO.Interop;
using Newtonsoft.Json;
using QuaraRia.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴グループと、それに割り当てた穴属性定義（候補一件）。
    /// Two instances are equal when they stand for the same definition (colour, comment, step
    /// count), whatever the group: the dialogs find the same definition in another group's
    /// candidate list this way.
    /// </summary>
    public class HoleGroupAssignViewModel : NotifyViewModelBase
    {
        /// <summary>グループ内の候補番号 1..n（0 は穴属性定義なし）</summary>
        public int AssignId { get; set; }
        public int GroupId { get; set; }
        public int SldTag { get; set; } = -1;
        public int SldColor { get; set; }
        public long HolePlane { get; set; } = -1;
        public string SolidPlaneInfo { get; set; }
        public int CylColor { get; set; }
        public int HoleCount { get; set; }
        public int StepCount { get; set; }
        public double Depth { get; set; }
        public double HoleAxis_X { get; set; }
        public double HoleAxis_Y { get; set; }
        public double HoleAxis_Z { get; set; }
        public double HoleTop_vz { get; set; }
        public bool IsThrough { get; set; }
        public string HoleCommnet { get; set; }
        /// <summary>穴属性定義の色（-1 は定義なし）</summary>
        public int DefHoleColor { get; set; } = -1;
        public ObservableCollection<HoleGeometryAssign> HoleGeometries { get; set; } = new ObservableCollection<HoleGeometryAssign>();

        /// <summary>グループの全候補（自身を含む）。自身を含むため JSON には出さない</summary>
        [JsonIgnore]
        public List<HoleGroupAssignViewModel> HoleGroupAssignableList { get; set; } = new List<HoleGroupAssignViewModel>();

        /// <summary>変更先として選べる工具平面（解析結果のリストを共有）</summary>
        [JsonIgnore]
        public List<ToolPlaneInfo> ToolPlaneAssignableList { get; private set; } = new List<ToolPlaneInfo>();

        private string _HoleName;
        public string HoleName
        {
            get { return _HoleName; }
            set { SetProperty(ref _HoleName, value); }
        }

        private EnumHoleAssignMode _HoleAssignMode = EnumHoleAssignMode.NoAssign;
        public EnumHoleAssignMode HoleAssignMode
        {
            get { return _HoleAssignMode; }
            set { SetProperty(ref _HoleAssignMode, value); }
        }

        private bool _IsMultiDef;
        /// <summary>候補が複数あり色で決まらなかった自動割当</summary>
        public bool IsMultiDef
        {
            get { return _IsMultiDef; }
            set { SetProperty(ref _IsMultiDef, value); }
        }

        private bool _IsLock;
        /// <summary>色一致で決まった割当</summary>
        public bool IsLock
        {
            get { return _IsLock; }
            set { SetProperty(ref _IsLock, value); }
        }

        private bool _IsChangeSelected;
        /// <summary>一括変更の対象として選択</summary>
        public bool IsChangeSelected
        {
            get { return _IsChangeSelected; }
            set { SetProperty(ref _IsChangeSelected, value); }
        }

        private bool _IsCheckboxChecked;
        public bool IsCheckboxChecked
        {
            get { return _IsCheckboxChecked; }
            set { SetProperty(ref _IsCheckboxChecked, value); }
        }

        /// <summary>
        /// Starts false, unlike the plane and solid rows, which start true. The initial value goes
        /// straight to the field, so no cascade runs at construction.
        /// </summary>
        private bool? _IsHlGrpTpCreateChecked = false;
        /// <summary>
        /// ツールパス作成対象。true/false は配下の穴形状にも設定し、null（一部）は配下を変えない。
        /// </summary>
        public bool? IsHlGrpTpCreateChecked
        {
            get { return _IsHlGrpTpCreateChecked; }
            set
            {
                // The cascade runs only on a real change to true or false. value.Value is read
                // after the null check, so a null stores the mixed state without touching the
                // holes.
                if (!SetProperty(ref _IsHlGrpTpCreateChecked, value) || value == null) return;
                foreach (HoleGeometryAssign geom in HoleGeometries)
                    geom.IsHlGeoTpCreateChecked = value.Value;
            }
        }

        private bool _IsVisible = true;
        /// <summary>絞り込みで表示されるか</summary>
        public bool IsVisible
        {
            get { return _IsVisible; }
            set { SetProperty(ref _IsVisible, value); }
        }

        public void SetAssinableToolPlaneList(ToolPlaneList tlPlaneList)
        {
            ToolPlaneAssignableList = tlPlaneList.ToolPlanes;
        }

        public override bool Equals(object obj)
        {
            // The three members are settable, so they must not change while an instance sits in a
            // hashed collection, or it will be filed under its old hash.
            return obj is HoleGroupAssignViewModel other && DefHoleColor == other.DefHoleColor
                && HoleCommnet == other.HoleCommnet && StepCount == other.StepCount;
        }

        public override int GetHashCode()
        {
            // Example: colour 2 and step count 3 give 2*397 = 794, then 794 ^ 3 = 793, then 793 *
            // 397 = 314821, which is XORed with the comment's hash. A null comment hashes as an
            // empty string.
            return (DefHoleColor * 397 ^ StepCount) * 397 ^ (HoleCommnet ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// The faces of every hole of the group to highlight in colour and fit at rate; a step above 0
        /// limits them to that step.
        /// </summary>
        public static HoleFitFaceCLI ConvertHoleGroupAssignViewModelToCLI(int color, double rate, HoleGroupAssignViewModel hlGrpAssign, int step)
        {
            // Creates the face set once and adds each hole's faces to it. A step of 0 or below
            // takes every step, and a step that no hole has adds nothing.
            HoleFitFaceCLI fitCLI = HoleGeometryAssign.NewHoleFitFaceCLI(color, rate);
            foreach (HoleGeometryAssign geom in hlGrpAssign.HoleGeometries)
                HoleGeometryAssign.AddStepFaces(fitCLI, geom, step);
            return fitCLI;
        }
    }
}
