/*
 * Describes one operation to be created: a step of a hole group paired with an operation from the
 * operation library, with the tool found for it and the geometry of each hole. The copy
 * constructor gives a separate record that can be edited or reordered, and
 * ConvertTpOperationAssignToCLI reduces a record to the few values the host side needs to add the
 * operation. SortedTpId stays -1 until the record is placed in an operation list.
 */
using Mastercam.IO.Interop;
using QuaraRia.Models;
using System;
using System.Collections.Generic;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 作成する工程一件: 穴グループの穴段 × Opライブラリの工程、使う工具と加工対象
    /// </summary>
    public class TpOperationAssign
    {
        /// <summary>OperationList 内の位置。新規は -1（並べる前）</summary>
        public int SortedTpId { get; set; } = -1;

        // 穴グループ
        public int SldTag { get; set; }
        public string SldName { get; set; }
        public long HolePlane { get; set; }
        public string PlaneName { get; set; }
        public int GroupId { get; set; }
        public int AssignId { get; set; }
        public int CylColor { get; set; }
        public int DefHoleColor { get; set; }
        public double HoleAxis_X { get; set; }
        public double HoleAxis_Y { get; set; }
        public double HoleAxis_Z { get; set; }
        public string HoleName { get; set; }
        public string HoleCommnet { get; set; }
        public double HoleStartZ { get; set; }
        public bool IsThrough { get; set; }

        // 穴段
        public int Step { get; set; }
        public bool StepIsPredrillDiam { get; set; }
        public bool StepIsPredrillDepth { get; set; }
        public bool IsHoleEnd { get; set; }
        public double DiamTop { get; set; }
        public double DiamBtm { get; set; }
        public double PredrillDiam { get; set; }
        public double FinishDiam { get; set; }
        public double StepDepth { get; set; }
        public double CumuloDepth { get; set; }
        public double Taper_Angle { get; set; }
        public double Tip_Angle { get; set; }
        /// <summary>
        /// One entry per hole that this operation machines; ConvertTpOperationAssignToCLI sends one
        /// geometry per entry, in this order.
        /// </summary>
        public List<TpOpGeometry> StepGeometry { get; set; } = new List<TpOpGeometry>();

        // 加工サイクル
        public StandardAssign StdAssign { get; set; } = new StandardAssign();
        public bool IsAddChamfCycle { get; set; }
        public bool IsExistTlCycle { get; set; }
        public string CycleMcamOp { get; set; }
        public string CycleMcamGp { get; set; }
        public DateTime? McamOpLastModified { get; set; }
        public int GroupOpNum { get; set; }

        // 工程と工具
        public int OpId { get; set; }
        public int OpCycleType { get; set; }
        public bool IsFinishOp { get; set; }
        public int ClearanceInc { get; set; }
        public double ClearancePln { get; set; }
        public int RetractInc { get; set; }
        public double RetractPln { get; set; }
        public string OpToolSelect { get; set; }
        public string SearchMethod { get; set; }
        public double SearchDiam { get; set; }
        public int ToolTypeNum { get; set; }
        /// <summary>
        /// Starts as an empty tool rather than null, which matters because the copy constructor and
        /// ConvertTpOperationAssignToCLI read UseTool without a null check.
        /// </summary>
        public TpUseToolInfoViewModel UseTool { get; set; } = new TpUseToolInfoViewModel();
        public List<TpUseToolInfoViewModel> OtherTools { get; set; } = new List<TpUseToolInfoViewModel>();

        public TpOperationAssign()
        {
        }

        /// <summary>Copies every field; lists, standard and tool are new objects.</summary>
        public TpOperationAssign(TpOperationAssign src)
        {
            SortedTpId = src.SortedTpId;
            SldTag = src.SldTag;
            SldName = src.SldName;
            HolePlane = src.HolePlane;
            PlaneName = src.PlaneName;
            GroupId = src.GroupId;
            AssignId = src.AssignId;
            CylColor = src.CylColor;
            DefHoleColor = src.DefHoleColor;
            HoleAxis_X = src.HoleAxis_X;
            HoleAxis_Y = src.HoleAxis_Y;
            HoleAxis_Z = src.HoleAxis_Z;
            HoleName = src.HoleName;
            HoleCommnet = src.HoleCommnet;
            HoleStartZ = src.HoleStartZ;
            IsThrough = src.IsThrough;
            Step = src.Step;
            StepIsPredrillDiam = src.StepIsPredrillDiam;
            StepIsPredrillDepth = src.StepIsPredrillDepth;
            IsHoleEnd = src.IsHoleEnd;
            DiamTop = src.DiamTop;
            DiamBtm = src.DiamBtm;
            PredrillDiam = src.PredrillDiam;
            FinishDiam = src.FinishDiam;
            StepDepth = src.StepDepth;
            CumuloDepth = src.CumuloDepth;
            Taper_Angle = src.Taper_Angle;
            Tip_Angle = src.Tip_Angle;
            // A new list holding the same TpOpGeometry objects, so adding or removing holes in the
            // copy leaves the source alone, but editing a geometry's faces or points changes both.
            StepGeometry = new List<TpOpGeometry>(src.StepGeometry);
            // A null standard stays null in the copy; otherwise the copy gets its own
            // StandardAssign built from the source's.
            StdAssign = src.StdAssign == null ? null : new StandardAssign(src.StdAssign);
            IsAddChamfCycle = src.IsAddChamfCycle;
            IsExistTlCycle = src.IsExistTlCycle;
            CycleMcamOp = src.CycleMcamOp;
            CycleMcamGp = src.CycleMcamGp;
            McamOpLastModified = src.McamOpLastModified;
            GroupOpNum = src.GroupOpNum;
            OpId = src.OpId;
            OpCycleType = src.OpCycleType;
            IsFinishOp = src.IsFinishOp;
            ClearanceInc = src.ClearanceInc;
            ClearancePln = src.ClearancePln;
            RetractInc = src.RetractInc;
            RetractPln = src.RetractPln;
            OpToolSelect = src.OpToolSelect;
            SearchMethod = src.SearchMethod;
            SearchDiam = src.SearchDiam;
            ToolTypeNum = src.ToolTypeNum;
            // The tool in use becomes a separate object holding the same values, so changing the
            // copy's tool does not touch the source.
            UseTool = new TpUseToolInfoViewModel(src.UseTool);
            // Only the list is new; the alternative tools inside it are the same objects as the
            // source's.
            OtherTools = new List<TpUseToolInfoViewModel>(src.OtherTools);
        }

        /// <summary>
        /// What the host needs to add the operation: library file, group and operation, tool, plane,
        /// and the faces and step top centre of every hole.
        /// </summary>
        public static TpOperationAssignCLI ConvertTpOperationAssignToCLI(TpOperationAssign tpOpAssgn)
        {
            // Passes only the library operation and group, operation id, tool number and name and
            // the plane; diameters, depths, clearance and retract values stay on this side.
            TpOperationAssignCLI opCLI = new TpOperationAssignCLI
            {
                CycleMcamOp = tpOpAssgn.CycleMcamOp,
                CycleMcamGp = tpOpAssgn.CycleMcamGp,
                OpId = tpOpAssgn.OpId,
                ToolNum = tpOpAssgn.UseTool.ToolNum,
                ToolName = tpOpAssgn.UseTool.ToolName,
                HolePlane = tpOpAssgn.HolePlane
            };
            // Each geometry passes its faces and top centre only; the bottom centre is not sent.
            foreach (TpOpGeometry geom in tpOpAssgn.StepGeometry)
            {
                // The face ids go into a new list, so the CLI object shares no list with this
                // record.
                opCLI.StepGeometry.Add(new TpOpGeometryCLI
                {
                    FaceList = new List<int>(geom.FaceList),
                    StepTop_X = geom.StepTop_X,
                    StepTop_Y = geom.StepTop_Y,
                    StepTop_Z = geom.StepTop_Z
                });
            }
            return opCLI;
        }
    }
}
