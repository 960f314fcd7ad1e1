/*
 * Holds the data models that link a hole step to a machining standard and to cycles of tool
 * operations, and converts them to and from the Mastercam interop CLI objects.
 * GetHoleStandardValue builds a StandardAssign for a hole step from a list of StandardItem
 * records. FeatureAssign picks the DefineRange whose diameter bounds contain the step's top
 * diameter and builds two CycleAssign objects from it, one with the exist-tool flag set and one
 * without. Each CycleAssign turns its DefineOpTool entries into OpToolAssign objects, which work
 * out their tool search method and diameter from a select word. OpToolSearch carries a
 * StandardAssign with a list of OpToolAssign across the CLI boundary, and recomputes thread leads
 * when it reads them in.
 */
using QuaraRia.ViewModels;
using Mastercam.IO;
using Mastercam.Math;
using Mastercam.Support;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QuaraRia.Models
{
    /// <summary>
    /// The standard chosen for one hole step: the header fields of the matched StandardItem and,
    /// for Table style, the values of the matched table row or of the fallback row.
    /// </summary>
    public class StandardAssign
    {
        public int StdId { get; set; }
        public int StdValId { get; set; }
        public string StdType { get; set; }
        public string StdName { get; set; }
        public string StdStyle { get; set; }              //Table, FixValue（固定値）, DiamRate（径に対する比率）, NOOP（無し）
        public string Norm { get; set; }
        public double Diam { get; set; }
        public double CenterDepth { get; set; }
        public double PreDrill_Diam { get; set; }
        public double PreDrill_Add { get; set; }
        public double Pitch { get; set; }
        public double CWidth { get; set; }
        public double StdConstValue { get; set; }       //StdStyle= FixValue or DiamRate
        public bool StdBoolPara0 { get; set; }           //Table Style used to Tap Operation (Thread(TRUE) or Tap(FALSE))
        public bool StdBoolPara1 { get; set; }           //Table Style used to Reamer Operation (IsExceedHole(TRUE) or not(FALSE))
        /// <summary>
        /// OpToolSearch.GetTapThreadLead reads this mode together with StdDoublePara1 and a tool's
        /// pitch and lead.
        /// </summary>
        public int StdIntPara1 { get; set; }            //FixValue or DiamRate Style: 0 is computed in PitchRate, 1 is computed in LEAD, 2 is computed in Pitch
        public double StdDoublePara1 { get; set; }      //FixValue or DiamRate Style: the rate of PitchRate or LEAD
        /// <summary>
        /// The default constructor sets this to true, so a result with no matching standard id, or
        /// of a non-table style, reads as matched. Only the Table branch of GetHoleStandardValue
        /// clears it first.
        /// </summary>
        public bool IsMatchStd { get; set; }

        /// <summary>
        /// StdStyle, StdIntPara1 and StdDoublePara1 are not assigned here, so StdStyle starts as
        /// null and the two numbers start at 0.
        /// </summary>
        public StandardAssign()
        {
            StdId = 0;
            StdValId = 0;
            Norm = "";
            Diam = 0;
            CenterDepth = 0;
            PreDrill_Diam = 0;
            PreDrill_Add = 0;
            Pitch = 0;
            CWidth = 0;
            StdType = "";
            StdName = "";
            StdConstValue = 0;
            StdBoolPara0 = false;
            StdBoolPara1 = false;
            IsMatchStd = true;
        }
        /// <summary>
        /// Copies every field one by one. Strings are immutable, so the new object shares no state
        /// that can change with the source.
        /// </summary>
        public StandardAssign(StandardAssign stdAssgn)
        {
            StdId = stdAssgn.StdId;
            StdValId = stdAssgn.StdValId;
            Norm = stdAssgn.Norm;
            Diam = stdAssgn.Diam;
            CenterDepth = stdAssgn.CenterDepth;
            PreDrill_Diam = stdAssgn.PreDrill_Diam;
            PreDrill_Add = stdAssgn.PreDrill_Add;
            Pitch = stdAssgn.Pitch;
            CWidth = stdAssgn.CWidth;
            StdType = stdAssgn.StdType;
            StdStyle = stdAssgn.StdStyle;
            StdName = stdAssgn.StdName;
            StdConstValue = stdAssgn.StdConstValue;
            StdBoolPara0 = stdAssgn.StdBoolPara0;
            StdBoolPara1 = stdAssgn.StdBoolPara1;
            StdIntPara1 = stdAssgn.StdIntPara1;
            StdDoublePara1 = stdAssgn.StdDoublePara1;
            IsMatchStd = stdAssgn.IsMatchStd;
        }
        /// <summary>
        /// Searches stdItems for the first item whose std_id equals stdid. If there is none, the
        /// result is the default object with StdId 0 and IsMatchStd true. When an item is found,
        /// its header fields are always copied. The style then decides whether table values, a
        /// constant, or nothing more is added.
        /// </summary>
        public static StandardAssign GetHoleStandardValue(HoleStepInfoAssign stepAssgn, bool IsAddChamf, int stdid, List<StandardItem> stdItems)
        {
            StandardAssign stdassign = new StandardAssign();
            double diam = stepAssgn.DiamTop;
            foreach (StandardItem stditem in stdItems)
            {
                if (stdid == stditem.std_id)
                {
                    stdassign.StdId = stditem.std_id;
                    stdassign.StdName = stditem.std_name;
                    stdassign.StdType = stditem.std_type;
                    stdassign.StdStyle = stditem.std_style;
                    stdassign.StdBoolPara0 = stditem.std_bool_para0;
                    stdassign.StdBoolPara1 = stditem.std_bool_para1;
                    stdassign.StdIntPara1 = stditem.std_int_para1;
                    stdassign.StdDoublePara1 = stditem.std_double_para1;

                    // The style strings are compared exactly and are case-sensitive. A style
                    // outside the compared values gets only the header fields.
                    if (stditem.std_style == "Table")
                    {
                        // Cleared before the search, so a table with no matching row is reported
                        // as not matched.
                        stdassign.IsMatchStd = false;

                        if (IsAddChamf == false)
                        {
                            foreach (StandardValue stdval in stditem.std_table_val)
                            {
                                // A pre-drill step is matched on the table's pre-drill diameter
                                // column, and any other step on the diameter column. The 1e-8
                                // tolerance makes this an equality test. The first matching row
                                // wins.
                                if ((stepAssgn.StepIsPredrillDiam == false && Math.Abs(stdval.diam - diam) < 0.00000001) ||
                                     (stepAssgn.StepIsPredrillDiam == true && Math.Abs(stdval.diam_pre_drill - diam) < 0.00000001))
                                {
                                    stdassign.StdValId = stdval.val_id;
                                    stdassign.Diam = stdval.diam;
                                    stdassign.CenterDepth = stdval.center_depth;
                                    stdassign.Norm = stdval.norm;
                                    stdassign.PreDrill_Diam = stdval.diam_pre_drill;
                                    stdassign.PreDrill_Add = stdval.add_pre_drill;
                                    stdassign.Pitch = stdval.pitch;
                                    stdassign.CWidth = stdval.cwidth;
                                    stdassign.IsMatchStd = true;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (IsAddChamf == true)
                            {
                                //Set Hole Standard Value
                                StandardValue stdval = new StandardValue();
                                foreach (StandardValue tableVal in stditem.std_table_val)
                                {
                                    // StdBoolPara1 chooses which step diameter is looked up: false
                                    // uses the finish diameter and true uses the pre-drill
                                    // diameter.
                                    if ((stdassign.StdBoolPara1 == false && Math.Abs(stepAssgn.FinishDiam - tableVal.diam) < 0.00000001) ||
                                         (stdassign.StdBoolPara1 == true && Math.Abs(stepAssgn.PredrillDiam - tableVal.diam) < 0.00000001))
                                    {
                                        stdval = new StandardValue(tableVal);
                                        break;
                                    }
                                }
                                // In the case that match diamter in std table can not found,
                                //   take the smallest table diameter greater than the finish diam (or the pre-drill diam),
                                //   otherwise take the largest table diameter
                                if (stdval.val_id == 0)
                                {
                                    // Example: table diameters 3, 4 and 5 with a finish diameter
                                    // of 4.2 and StdBoolPara1 false. The filter keeps only 5, so
                                    // row 5 is used. With a finish diameter of 6, no row is
                                    // greater, so the branch below takes the largest row, 5.
                                    List<StandardValue> sortStdList = stditem.std_table_val.Where(e => ((stdassign.StdBoolPara1 == false &&
                                                                                             e.diam > stepAssgn.FinishDiam) ||
                                                                                            (stdassign.StdBoolPara1 == true &&
                                                                                             e.diam > stepAssgn.PredrillDiam))).OrderBy(e => e.diam).ToList();
                                    if(sortStdList.Any())
                                    {
                                        stdval = new StandardValue(sortStdList.First());
                                    }
                                    else
                                    {
                                        // First() throws InvalidOperationException if the item's
                                        // table has no rows.
                                        StandardValue maxDiamStdVal = stditem.std_table_val.OrderByDescending(e => e.diam).First();
                                        stdval = new StandardValue(maxDiamStdVal);
                                    }
                                }
                                
                                // Only the row id, norm and cwidth come from the table row. The
                                // diameters come from the step, and center depth, pre-drill add
                                // and pitch are set to 0.
                                stdassign.StdValId = stdval.val_id;
                                stdassign.Diam = stepAssgn.FinishDiam;
                                stdassign.CenterDepth = 0;
                                stdassign.Norm = stdval.norm;
                                stdassign.PreDrill_Diam = stepAssgn.PredrillDiam;
                                stdassign.PreDrill_Add = 0;
                                stdassign.Pitch = 0;
                                stdassign.CWidth = stdval.cwidth;
                                stdassign.IsMatchStd = true;
                            }
                        }
                    }
                    else if (stditem.std_style == "FixValue" || stditem.std_style == "DiamRate")
                    {
                        stdassign.StdConstValue = stditem.std_const_val;
                        stdassign.IsMatchStd = true;
                    }

                    // Stops after the first item with a matching id, so any later items with the
                    // same id are ignored.
                    break;
                }
            }

            return stdassign;
        }

        /// <summary>
        /// Builds the model from the interop object. StdName is not read from it and stays null.
        /// </summary>
        public StandardAssign(Mastercam.IO.Interop.StandardAssignCLI stdAssgnCLI)
        {
            StdId = stdAssgnCLI.StdId;
            StdValId = stdAssgnCLI.StdValId;
            Norm = stdAssgnCLI.Norm;
            Diam = stdAssgnCLI.Diam;
            CenterDepth = stdAssgnCLI.CenterDepth;
            PreDrill_Diam = stdAssgnCLI.PreDrill_Diam;
            PreDrill_Add = stdAssgnCLI.PreDrill_Add;
            Pitch = stdAssgnCLI.Pitch;
            CWidth = stdAssgnCLI.CWidth;
            StdType = stdAssgnCLI.StdType;
            StdStyle = stdAssgnCLI.StdStyle;
            StdConstValue = stdAssgnCLI.StdConstValue;
            StdBoolPara0 = stdAssgnCLI.StdBoolPara0;
            StdBoolPara1 = stdAssgnCLI.StdBoolPara1;
            StdIntPara1 = stdAssgnCLI.StdIntPara1;
            StdDoublePara1 = stdAssgnCLI.StdDoublePara1;
            IsMatchStd = stdAssgnCLI.IsMatchStd;
        }
        /// <summary>
        /// A null input gives a freshly constructed CLI object. A null Norm is sent as an empty
        /// string, while the other strings are passed as they are. StdName is not transferred.
        /// </summary>
        public static Mastercam.IO.Interop.StandardAssignCLI ConvertStandardAssignToCLI(StandardAssign stdAssgn)
        {
            Mastercam.IO.Interop.StandardAssignCLI stdAssgnCLI = new Mastercam.IO.Interop.StandardAssignCLI();
            if (stdAssgn == null) return stdAssgnCLI;

            stdAssgnCLI.StdId = stdAssgn.StdId;
            stdAssgnCLI.StdValId = stdAssgn.StdValId;
            if (stdAssgn.Norm == null)
                stdAssgnCLI.Norm = "";
            else
                stdAssgnCLI.Norm = stdAssgn.Norm;
            stdAssgnCLI.Diam = stdAssgn.Diam;
            stdAssgnCLI.CenterDepth = stdAssgn.CenterDepth;
            stdAssgnCLI.PreDrill_Diam = stdAssgn.PreDrill_Diam;
            stdAssgnCLI.PreDrill_Add = stdAssgn.PreDrill_Add;
            stdAssgnCLI.Pitch = stdAssgn.Pitch;
            stdAssgnCLI.CWidth = stdAssgn.CWidth;
            stdAssgnCLI.StdType = stdAssgn.StdType;
            stdAssgnCLI.StdStyle = stdAssgn.StdStyle;
            stdAssgnCLI.StdConstValue = stdAssgn.StdConstValue;
            stdAssgnCLI.StdBoolPara0 = stdAssgn.StdBoolPara0;
            stdAssgnCLI.StdBoolPara1 = stdAssgn.StdBoolPara1;
            stdAssgnCLI.StdIntPara1 = stdAssgn.StdIntPara1;
            stdAssgnCLI.StdDoublePara1 = stdAssgn.StdDoublePara1;
            stdAssgnCLI.IsMatchStd = stdAssgn.IsMatchStd;

            return stdAssgnCLI;
        }
    }

    /// <summary>
    /// Holds the two cycles of a feature that fit one hole step: one used when a tool exists and
    /// one used when it does not.
    /// </summary>
    public class FeatureAssign
    {
        private bool IsExistTp { get; set; }
        public CycleAssign ExistToolCycle { get; set; }
        public CycleAssign NoExistToolCycle { get; set; }
        public FeatureAssign()
        {
            IsExistTp = false;
            ExistToolCycle = new CycleAssign();
            NoExistToolCycle = new CycleAssign();
        }

        /// <summary>
        /// Takes the first range that holds hlstep.diamtop. The test is min &lt;= d &lt; max, or d
        /// within 1e-6 of either bound, so both bounds count as inclusive. Example: with a range of
        /// 3 to 6, d = 6.0000005 still matches. If no range matches, both cycle properties stay
        /// null, because this constructor does not create empty cycles the way the default one
        /// does.
        /// </summary>
        public FeatureAssign(DefineFeature DefFeat, HoleStepInfo hlstep, StandardAssign StdAssign)
        {
            foreach (DefineRange defRange in DefFeat.feature_range)
            {
                //ExistTapTool
                if ((hlstep.diamtop - defRange.range_min_diam >= 0 &&
                     hlstep.diamtop - defRange.range_max_diam < 0) ||
                    (Math.Abs(hlstep.diamtop - defRange.range_min_diam) < 0.000001) ||
                    (Math.Abs(hlstep.diamtop - defRange.range_max_diam) < 0.000001))
                {
                    // The true flag lets the operations of the exist-tool cycle set NeedTaperAngle
                    // and NeedTipAngle. The no-exist cycle records the angles without those flags.
                    ExistToolCycle = new CycleAssign(defRange.exist_tool_cycle, hlstep, StdAssign, true);
                    NoExistToolCycle = new CycleAssign(defRange.no_exist_tool_cycle, hlstep, StdAssign, false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// One Mastercam cycle, with its operation and group names and its ordered operation steps.
    /// </summary>
    public class CycleAssign
    {
        public string CycleMcamOp { get; set; }
        public string CycleMcamGp { get; set; }
        public DateTime? McamOpLastModified { get; set; }
        public int OperationCount { get; set; }
        public List<OpToolAssign> OperationSteps { get; set; }

        public CycleAssign()
        {
            CycleMcamOp = null;
            CycleMcamGp = null;
            McamOpLastModified = null;
            OperationCount = 0;
            OperationSteps = new List<OpToolAssign>();
        }
        /// <summary>
        /// OperationCount, CycleMcamOp and CycleMcamGp must be assigned before the loop. Each
        /// OpToolAssign reads them from this object, and it marks itself as the finish operation by
        /// comparing its OpId with OperationCount.
        /// </summary>
        public CycleAssign(DefineCycle DefCycle, HoleStepInfo HlStep, StandardAssign StdAssign, bool IsExtTlCycle)
        {
            CycleMcamOp = DefCycle.cycle_mcamop;
            CycleMcamGp = DefCycle.cycle_mcamgp;
            McamOpLastModified = DefCycle.McamOpLastModified;
            OperationCount = DefCycle.operation_num;
            OperationSteps = new List<OpToolAssign>();
            foreach (DefineOpTool defOpTool in DefCycle.operation_step)
            {
                // Passes the object while it is still being built. Only the fields assigned above
                // are read through it.
                OpToolAssign opsteps = new OpToolAssign(defOpTool, HlStep, this, StdAssign, IsExtTlCycle);
                OperationSteps.Add(opsteps);
            }
        }
    }
    /// <summary>
    /// Wraps the search results in an ObservableCollection so that bound views are told about adds
    /// and removes.
    /// </summary>
    public class OpSearchToolsList
    {
        public ObservableCollection<OpToolSearch> SearchToolsList { get; set; }
        public OpSearchToolsList()
        {
            SearchToolsList = new ObservableCollection<OpToolSearch>();
        }
    }

    /// <summary>
    /// One tool-search request or result for a hole step: its group, assign id and step numbers,
    /// the standard applied, which cycle kind it uses, and the tools found for each operation.
    /// </summary>
    public class OpToolSearch
    {
        public int GroupId { get; set; }
        public int AssignId { get; set; }
        public int Step { get; set; }
        public StandardAssign StdAssign { get; set; }
        public bool IsExistTlCycle { get; set; }
        public bool IsAddChamfCycle { get; set; }
        public List<OpToolAssign> CycleToolList { get; set; }

        public OpToolSearch()
        {
            GroupId = 0;
            AssignId = 0;
            Step = 0;
            StdAssign = new StandardAssign();
            // By default the exist-tool cycle is selected and chamfering is off.
            IsExistTlCycle = true;
            IsAddChamfCycle = false;
            CycleToolList = new List<OpToolAssign>();
        }

        /// <summary>
        /// StdAssign is built first, because GetTapThreadLead needs it for each tool read
        /// afterwards. Each incoming ThreadLead is replaced by the value computed from it.
        /// </summary>
        public OpToolSearch(Mastercam.IO.Interop.OpToolSearchCLI opTlSrchCLI)
        {
            GroupId = opTlSrchCLI.GroupId;
            AssignId = opTlSrchCLI.AssignId;
            Step = opTlSrchCLI.Step;
            StdAssign = new StandardAssign(opTlSrchCLI.StdAssign);
            IsExistTlCycle = opTlSrchCLI.IsExistTlCycle;
            IsAddChamfCycle = opTlSrchCLI.IsAddChamfCycle;
            CycleToolList = new List<OpToolAssign>();
            foreach (Mastercam.IO.Interop.OpToolAssignCLI opTlAssgnCLI in opTlSrchCLI.CycleToolList)
            {
                OpToolAssign opTlAssgn = new OpToolAssign(opTlAssgnCLI);
                /////////////////////// Get Tap Thread Lead Value///////////////
                opTlAssgn.SelectedTool.ThreadLead = GetTapThreadLead(opTlAssgn.SelectedTool, StdAssign);
                foreach (TpUseToolInfoViewModel tlinfo in opTlAssgn.OtherTools)
                {
                    tlinfo.ThreadLead = GetTapThreadLead(tlinfo, StdAssign);
                }
                CycleToolList.Add(opTlAssgn);
            }
        }
        /// <summary>
        /// Example with pitch 1.5 and rate (StdDoublePara1) 2. With a lead of 0, or with mode 0,
        /// the result is 1.5 * 2 = 3. With mode 1 and lead 2.5, the result is 2.5. With mode 2 and
        /// lead 2, the result is 1.5 * 2 = 3. Any other mode with a non-zero lead returns 0.
        /// </summary>
        private static double GetTapThreadLead(TpUseToolInfoViewModel useTlVM, StandardAssign stdAssgn)
        {
            double thread_lead = 0;
            // A lead below 1e-6 counts as unset. It then falls back to pitch times rate, whatever
            // the mode is.
            if (useTlVM.ThreadLead < 0.000001 || stdAssgn.StdIntPara1 == 0)
            {
                thread_lead = useTlVM.ThreadPitch * stdAssgn.StdDoublePara1;
            }
            else if (stdAssgn.StdIntPara1 == 1)
            {
                thread_lead = useTlVM.ThreadLead;
            }
            else if (stdAssgn.StdIntPara1 == 2)
            {
                thread_lead = useTlVM.ThreadPitch * useTlVM.ThreadLead;
            }

            return thread_lead;
        }
        /// <summary>
        /// The standard and every operation in CycleToolList are converted through their own
        /// Convert methods, keeping their order.
        /// </summary>
        public static Mastercam.IO.Interop.OpToolSearchCLI ConvertOpToolSearchToCLI(OpToolSearch opTlSrch)
        {
            Mastercam.IO.Interop.OpToolSearchCLI opTlSrchCLI = new Mastercam.IO.Interop.OpToolSearchCLI();

            opTlSrchCLI.GroupId = opTlSrch.GroupId;
            opTlSrchCLI.AssignId = opTlSrch.AssignId;
            opTlSrchCLI.Step = opTlSrch.Step;
            opTlSrchCLI.StdAssign = new Mastercam.IO.Interop.StandardAssignCLI();
            opTlSrchCLI.StdAssign = StandardAssign.ConvertStandardAssignToCLI(opTlSrch.StdAssign);
            opTlSrchCLI.IsExistTlCycle = opTlSrch.IsExistTlCycle;
            opTlSrchCLI.IsAddChamfCycle = opTlSrch.IsAddChamfCycle;
            opTlSrchCLI.CycleToolList = new List<Mastercam.IO.Interop.OpToolAssignCLI>();
            foreach (OpToolAssign opTlAssgn in opTlSrch.CycleToolList)
            {
                Mastercam.IO.Interop.OpToolAssignCLI opTlAssgnCLI = new Mastercam.IO.Interop.OpToolAssignCLI();
                opTlAssgnCLI = OpToolAssign.ConvertOpToolAssignToCLI(opTlAssgn);
                opTlSrchCLI.CycleToolList.Add(opTlAssgnCLI);
            }

            return opTlSrchCLI;
        }
    }

    /// <summary>
    /// One operation of a cycle, with the criteria used to search the tool database for it and the
    /// tools that were found.
    /// </summary>
    public class OpToolAssign
    {
        public int OpId { get; set; }
        public string OpToolType { get; set; }
        public string OpToolSelect { get; set; }
        public int OpCycleType { get; set; }
        public bool IsFinishOp { get; set; }          //this operation is finish or not("true" means finish operation)
        public int ClearanceInc { get; set; }
        public double ClearancePln { get; set; }
        public int RetractInc { get; set; }
        public double RetractPln { get; set; }

        private int tooltype;
        /// <summary>
        /// The setter keeps ToolTypeStr in step with the number, using the name of the
        /// MCToolTypeJpn member. For a number with no member, Enum.ToObject does not throw, and
        /// ToString gives the number as digits.
        /// </summary>
        public int ToolTypeNum
        {
            get { return tooltype; }

            set
            {
                tooltype = value;
                ToolTypeStr = Enum.ToObject(typeof(MCToolTypeJpn), value).ToString();
            }
        }
        /// <summary>
        /// Not serialized. When the object is deserialized, it is rebuilt through the ToolTypeNum
        /// setter.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string ToolTypeStr { get; set; }

        public string SearchMethod { get; set; }    //PILOT_DIAM, TOOL_DIAM, MAX_DIAM, NONE
        public string CycleMcamOp { get; set; }     //Mcamcyc_CHAMFER = "ChamferOp"    // 面取り
        public string CycleMcamGp { get; set; }     //Mcamcyc_CHAMFER_GP = "ChamferGP" // 面取りGroup
        public double SearchDiam { get; set; }      //the tool diameter will be searched in tool database
        public double SearchMinDiam { get; set; }   //only exist tap tool case
        public double SearchMinDepth { get; set; }  //only exist tap tool case
        public bool NeedTaperAngle { get; set; }    //only exist tap tool case
        public double SearchTaperAngle { get; set; }
        public bool NeedTipAngle { get; set; }      //only exist tap tool case
        public double SearchTipAngle { get; set; }

        public TpUseToolInfoViewModel SelectedTool { get; set; }
        public List<TpUseToolInfoViewModel> OtherTools { get; set; }

        public OpToolAssign()
        {
            OpId = 0;
            OpToolType = "";
            OpToolSelect = "";
            OpCycleType = 0;
            IsFinishOp = false;
            ClearanceInc = 0;
            ClearancePln = 0;
            RetractInc = 0;
            RetractPln = 0;
            ToolTypeNum = 0;
            SearchMethod = "";
            CycleMcamOp = "";
            CycleMcamGp = "";
            SearchDiam = 0;
            SearchMinDiam = 0;
            SearchMinDepth = 0;
            NeedTaperAngle = false;
            SearchTaperAngle = 0;
            NeedTipAngle = false;
            SearchTipAngle = 0;
            SelectedTool = new TpUseToolInfoViewModel();
            OtherTools = new List<TpUseToolInfoViewModel>();

        }
        /// <summary>
        /// SelectedTool is rebuilt through its constructor. OtherTools gets a new list that holds
        /// the same item references, so changing an item through one object shows in the other.
        /// </summary>
        public OpToolAssign(OpToolAssign optlAssgn)
        {
            OpId = optlAssgn.OpId;
            OpToolType = optlAssgn.OpToolType;
            OpToolSelect = optlAssgn.OpToolSelect;
            OpCycleType = optlAssgn.OpCycleType;
            IsFinishOp = optlAssgn.IsFinishOp;
            ClearanceInc = optlAssgn.ClearanceInc;
            ClearancePln = optlAssgn.ClearancePln;
            RetractInc = optlAssgn.RetractInc;
            RetractPln = optlAssgn.RetractPln;
            ToolTypeNum = optlAssgn.ToolTypeNum;
            SearchMethod = optlAssgn.SearchMethod;
            CycleMcamOp = optlAssgn.CycleMcamOp;
            CycleMcamGp = optlAssgn.CycleMcamGp;
            SearchDiam = optlAssgn.SearchDiam;
            SearchMinDiam = optlAssgn.SearchMinDiam;
            SearchMinDepth = optlAssgn.SearchMinDepth;
            NeedTaperAngle = optlAssgn.NeedTaperAngle;
            SearchTaperAngle = optlAssgn.SearchTaperAngle;
            NeedTipAngle = optlAssgn.NeedTipAngle;
            SearchTipAngle = optlAssgn.SearchTipAngle;
            SelectedTool = new TpUseToolInfoViewModel(optlAssgn.SelectedTool);
            OtherTools = new List<TpUseToolInfoViewModel>();
            foreach (TpUseToolInfoViewModel tlInfo in optlAssgn.OtherTools)
            {
                OtherTools.Add(tlInfo);
            }
        }

        /// <summary>
        /// The constructor used when a cycle is built from its definition. The searched tools start
        /// empty and are filled later. Clearance and retract values stay 0.
        /// </summary>
        public OpToolAssign(DefineOpTool OpTool, HoleStepInfo HlStep, CycleAssign CycAssign, StandardAssign StdAssign, bool IsExtTlCycle)
        {
            OpId = OpTool.op_id;
            OpToolType = OpTool.op_tool_type;
            OpCycleType = OpTool.op_cycle_type;
            // The operation whose id equals the cycle's operation count is marked as the finish
            // operation.
            if (OpId == CycAssign.OperationCount)
                IsFinishOp = true;

            // The number is read from MCToolType by value, while the setter takes the display name
            // for the same number from MCToolTypeJpn.
            ToolTypeNum = EnumConvertHelper.GetEnumIntFromValue<MCToolType>(OpToolType);
            string mthsearch = "";
            double sdiam = 0;
            // If SetOpToolSelectStr returns early on null input, mthsearch stays empty and sdiam
            // stays 0, and OpToolSelect becomes null.
            OpToolSelect = SetOpToolSelectStr(OpTool.op_tool_select, HlStep, StdAssign,
                                              ref mthsearch, ref sdiam);
            SearchMethod = mthsearch;
            CycleMcamOp = CycAssign.CycleMcamOp;
            CycleMcamGp = CycAssign.CycleMcamGp;
            SearchDiam = sdiam;
            // Only a circular cycle gets a minimum diameter, which is the step's top diameter
            // rounded to 3 decimals. Other cycle types keep 0.
            if (OpCycleType == (int)MCCycleType.CYCLE_ID_CIR)
            {
                SearchMinDiam = Math.Round(HlStep.diamtop, 3, MidpointRounding.AwayFromZero);
            }
            SearchMinDepth = HlStep.CumuloDepth;
            // Both cycle kinds record the taper and tip angles. Only the exist-tool cycle sets the
            // Need flags that require them in the search.
            if (HlStep.taper_angle > 0.00000001)
            {
                if (IsExtTlCycle) NeedTaperAngle = true;
                SearchTaperAngle = HlStep.taper_angle;
            }
            if (HlStep.IsHoleEnd && HlStep.diambtm < 0.00000001)
            {
                if (IsExtTlCycle) NeedTipAngle = true;
                SearchTipAngle = HlStep.tip_angle;
            }
            SelectedTool = new TpUseToolInfoViewModel();
            OtherTools = new List<TpUseToolInfoViewModel>();
        }

        /// <summary>
        /// Checks for keywords in a fixed order: pilotdrill, SAME_OP_TOOL, MAX, PREDIAM, SAMEDIAM,
        /// then DIAM. The first match wins. The order matters because PREDIAM and SAMEDIAM both
        /// contain DIAM. It sets the search method and diameter through the ref parameters and
        /// returns the normalized select string.
        /// </summary>
        private string SetOpToolSelectStr(string OpSelectWord, HoleStepInfo hlstep, StandardAssign StdAssign,
                                          ref string SearchMethod, ref double SearchDiam)
        {
            if (OpSelectWord == null || StdAssign == null) return null;

            String search_select = OpSelectWord;
            double hl_diam = hlstep.diamtop;
            double hl_prediam = 0;
            // For the Table style, the diameters come from the matched standard row instead of the
            // step's top diameter. For any other style, the pre-drill diameter stays 0.
            if (StdAssign.StdStyle == "Table")
            {
                hl_diam = StdAssign.Diam;
                hl_prediam = StdAssign.PreDrill_Diam;
            }

            // For pilotdrill and SAME_OP_TOOL, SearchDiam is left as passed in, and the select
            // word is returned unchanged.
            if (search_select.IndexOf("pilotdrill") >= 0)
            {
                SearchMethod = "PILOT_DIAM";
            }
            else if (search_select.IndexOf("SAME_OP_TOOL") >= 0)
            {
                SearchMethod = "SAME_OP_TOOL";
            }
            else if (search_select.IndexOf("MAX") >= 0)
            {
                if (search_select.IndexOf("%step.diam%") >= 0)
                {
                    // Example: "MAX=%step.diam%*1.5" with a diameter of 8 parses "1.5" and gives
                    // 12, and the word becomes "MAX_DIAM=12". Double.Parse uses the current
                    // culture and throws FormatException if the text after the first '*' is not a
                    // number.
                    double mltplt = Double.Parse(search_select.Substring(search_select.IndexOf("*") + 1));
                    SearchDiam = Math.Round(hl_diam * mltplt, 3, MidpointRounding.AwayFromZero);
                    search_select = "MAX_DIAM=" + SearchDiam.ToString();
                }
                else
                {
                    SearchDiam = Math.Round(hl_diam, 3, MidpointRounding.AwayFromZero);
                    // A plain MAX word returns only the rounded number, with no "MAX_DIAM="
                    // prefix.
                    search_select = SearchDiam.ToString();
                }
                SearchMethod = "MAX_DIAM";
            }
            else
            {
                // If none of the three keywords is present, SearchDiam and SearchMethod keep their
                // incoming values. From the constructor that gives "DIAM=0" and an empty method.
                if (search_select.IndexOf("PREDIAM") >= 0)
                {
                    // This is 0 unless the standard is of Table style.
                    SearchDiam = Math.Round(hl_prediam, 3, MidpointRounding.AwayFromZero);
                    SearchMethod = "PRE_DIAM";
                }
                else if (search_select.IndexOf("SAMEDIAM") >= 0)
                {
                    SearchDiam = Math.Round(hl_diam, 3, MidpointRounding.AwayFromZero);
                    SearchMethod = "TOOL_DIAM";
                }
                else if (search_select.IndexOf("DIAM") >= 0)
                {
                    // Example: "DIAM=6.35" parses the text after the first '=' and gives a search
                    // diameter of 6.35.
                    double usediam = Double.Parse(search_select.Substring(search_select.IndexOf("=") + 1));
                    SearchDiam = Math.Round(usediam, 3, MidpointRounding.AwayFromZero);
                    SearchMethod = "TOOL_DIAM";
                }
                // ToString uses the current culture, so the decimal separator follows the
                // machine's settings.
                search_select = "DIAM=" + SearchDiam.ToString();
            }

            return search_select;
        }
        /// <summary>
        /// The interop object carries the clearance and retract increment flags as bools. They are
        /// stored here as 1 or 0.
        /// </summary>
        public OpToolAssign(Mastercam.IO.Interop.OpToolAssignCLI opTlAssgnCLI)
        {
            OpId = opTlAssgnCLI.OpId;
            OpToolType = opTlAssgnCLI.OpToolType;
            OpToolSelect = opTlAssgnCLI.OpToolSelect;
            OpCycleType = opTlAssgnCLI.OpCycleType;
            IsFinishOp = opTlAssgnCLI.IsFinishOp;
            ClearanceInc = (opTlAssgnCLI.ClearanceInc == true) ? 1 : 0;
            ClearancePln = opTlAssgnCLI.ClearancePln;
            RetractInc = (opTlAssgnCLI.RetractInc == true) ? 1 : 0;
            RetractPln = opTlAssgnCLI.RetractPln;
            ToolTypeNum = opTlAssgnCLI.ToolTypeNum;
            SearchMethod = opTlAssgnCLI.SearchMethod;
            CycleMcamOp = opTlAssgnCLI.CycleMcamOp;
            CycleMcamGp = opTlAssgnCLI.CycleMcamGp;
            SearchDiam = opTlAssgnCLI.SearchDiam;
            SearchMinDiam = opTlAssgnCLI.SearchMinDiam;
            SearchMinDepth = opTlAssgnCLI.SearchMinDepth;
            NeedTaperAngle = opTlAssgnCLI.NeedTaperAngle;
            SearchTaperAngle = opTlAssgnCLI.SearchTaperAngle;
            NeedTipAngle = opTlAssgnCLI.NeedTipAngle;
            SearchTipAngle = opTlAssgnCLI.SearchTipAngle;
            SelectedTool = new TpUseToolInfoViewModel(opTlAssgnCLI.SelectedTool);
            OtherTools = new List<TpUseToolInfoViewModel>();
            foreach (Mastercam.IO.Interop.ToolSearchResultCLI tlInfoCLI in opTlAssgnCLI.OtherTools)
            {
                OtherTools.Add(new TpUseToolInfoViewModel(tlInfoCLI));
            }
        }
        /// <summary>
        /// The clearance and retract values are not set on the CLI object. SelectedTool and
        /// OtherTools are sent as new empty objects rather than converted.
        /// </summary>
        public static Mastercam.IO.Interop.OpToolAssignCLI ConvertOpToolAssignToCLI(OpToolAssign opTlAssgn)
        {
            Mastercam.IO.Interop.OpToolAssignCLI opTlAssgnCLI = new Mastercam.IO.Interop.OpToolAssignCLI();
            opTlAssgnCLI.OpId = opTlAssgn.OpId;
            opTlAssgnCLI.OpToolType = opTlAssgn.OpToolType;
            opTlAssgnCLI.OpToolSelect = opTlAssgn.OpToolSelect;
            opTlAssgnCLI.OpCycleType = opTlAssgn.OpCycleType;
            opTlAssgnCLI.IsFinishOp = opTlAssgn.IsFinishOp;
            opTlAssgnCLI.ToolTypeNum = opTlAssgn.ToolTypeNum;
            opTlAssgnCLI.SearchMethod = opTlAssgn.SearchMethod;
            opTlAssgnCLI.CycleMcamOp = opTlAssgn.CycleMcamOp;
            opTlAssgnCLI.CycleMcamGp = opTlAssgn.CycleMcamGp;
            opTlAssgnCLI.SearchDiam = opTlAssgn.SearchDiam;
            opTlAssgnCLI.SearchMinDiam = opTlAssgn.SearchMinDiam;
            opTlAssgnCLI.SearchMinDepth = opTlAssgn.SearchMinDepth;
            opTlAssgnCLI.NeedTaperAngle = opTlAssgn.NeedTaperAngle;
            opTlAssgnCLI.SearchTaperAngle = opTlAssgn.SearchTaperAngle;
            opTlAssgnCLI.NeedTipAngle = opTlAssgn.NeedTipAngle;
            opTlAssgnCLI.SearchTipAngle = opTlAssgn.SearchTipAngle;
            opTlAssgnCLI.SelectedTool = new Mastercam.IO.Interop.ToolSearchResultCLI();
            opTlAssgnCLI.OtherTools = new List<Mastercam.IO.Interop.ToolSearchResultCLI>();

            return opTlAssgnCLI;
        }

    }

    /// <summary>
    /// Pairs a colour id with a list of integer face ids. It starts with id 0 and an empty list.
    /// </summary>
    public class ChangeColorFace
    {
        public int colorId { get; set; }
        public List<int> FaceList { get; set; }
        public ChangeColorFace()
        {
            colorId = 0;
            FaceList = new List<int>();
        }
    }
}
