using Mastercam.IO.Interop;
using QuaraRia.Models;
using System.Collections.Generic;
using System.Linq;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴グループ内の穴一つ: 穴段ごとの割当と、穴上側・穴底の中心
    /// </summary>
    public class HoleGeometryAssign : NotifyViewModelBase
    {
        /// <summary>グループ内の穴番号（1から）</summary>
        public int HoleNo { get; set; }
        public double HoleTop_X { get; set; }
        public double HoleTop_Y { get; set; }
        public double HoleTop_Z { get; set; }
        public double HoleBtm_X { get; set; }
        public double HoleBtm_Y { get; set; }
        public double HoleBtm_Z { get; set; }
        public double HoleTop_vz { get; set; }
        public double HoleBtm_vz { get; set; }
        public List<HoleStepInfoAssign> HoleSteps { get; set; } = new List<HoleStepInfoAssign>();

        private bool _IsHlGeoTpCreateChecked;
        public bool IsHlGeoTpCreateChecked
        {
            get { return _IsHlGeoTpCreateChecked; }
            set { SetProperty(ref _IsHlGeoTpCreateChecked, value); }
        }

        public HoleGeometryAssign()
        {
        }

        /// <summary>穴属性定義を割り当てた穴: ツールパス作成対象</summary>
        public HoleGeometryAssign(int holeNo, DefineHole defHole, HoleGeometry geom, List<StandardItem> stdItems)
            : this(holeNo, geom, geom.holesteps.Select(step => new HoleStepInfoAssign(defHole, step, stdItems)))
        {
            IsHlGeoTpCreateChecked = true;
        }

        /// <summary>穴属性定義なしの穴: ツールパス作成対象外</summary>
        public HoleGeometryAssign(int holeNo, HoleGeometry geom)
            : this(holeNo, geom, geom.holesteps.Select(step => new HoleStepInfoAssign(step)))
        {
        }

        /// <summary>
        /// The top centre is the first step's top and the bottom centre the last step's bottom; the
        /// bottom height is the top height less the cumulative depth of the last step.
        /// </summary>
        private HoleGeometryAssign(int holeNo, HoleGeometry geom, IEnumerable<HoleStepInfoAssign> steps)
        {
            HoleNo = holeNo;
            HoleSteps = steps.ToList();
            HoleTop_vz = geom.holetop_vz;
            HoleBtm_vz = geom.holetop_vz;
            if (HoleSteps.Count == 0) return;
            HoleStepInfoAssign top = HoleSteps.First(), btm = HoleSteps.Last();
            HoleTop_X = top.StepTop_X;
            HoleTop_Y = top.StepTop_Y;
            HoleTop_Z = top.StepTop_Z;
            HoleBtm_X = btm.StepBtm_X;
            HoleBtm_Y = btm.StepBtm_Y;
            HoleBtm_Z = btm.StepBtm_Z;
            HoleBtm_vz = geom.holetop_vz - btm.CumuloDepth;
        }

        /// <summary>The faces of the hole to highlight in colour and fit at rate.</summary>
        public static HoleFitFaceCLI ConvertHoleGeometryAssignToCLI(int color, double rate, HoleGeometryAssign geom)
        {
            HoleFitFaceCLI fitCLI = NewHoleFitFaceCLI(color, rate);
            AddStepFaces(fitCLI, geom, 0);
            return fitCLI;
        }

        internal static HoleFitFaceCLI NewHoleFitFaceCLI(int color, double rate)
        {
            return new HoleFitFaceCLI { Color = color, FitRate = rate };
        }

        /// <summary>Adds the faces of one step (step above 0) or of every step.</summary>
        internal static void AddStepFaces(HoleFitFaceCLI fitCLI, HoleGeometryAssign geom, int step)
        {
            foreach (HoleStepInfoAssign stepAssign in geom.HoleSteps)
            {
                if (step > 0 && stepAssign.Step != step) continue;
                foreach (HoleStepFace face in stepAssign.StepFaces)
                    fitCLI.FaceList.Add(face.face);
            }
        }
    }
}
