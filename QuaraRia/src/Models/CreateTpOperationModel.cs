/*
 * Turns hole-group machining assignments into an ordered, editable list of toolpath operations.
 * CheckOpLibUpdate walks the checked solid, plane and hole-group tree and reports
 * operation-library files that are missing or whose toolpath groups changed.
 * SearchOpToolfromToolLibraryEachHoleGroup builds up to four cycle searches per hole step and runs
 * them against a tool library. SetSelectTooltoHoleGroup merges those results per group and step,
 * chooses the with-tool or without-tool cycle for normal and chamfer machining, and expands the
 * choice into one TpOperationAssign per library operation. SortTpOperationList orders that list
 * and numbers SortedTpId from 0. The Set…Tree methods group the list into preview trees whose
 * 1-based OperNumber matches SortedTpId + 1, and the Move… methods rely on that match to swap
 * operations and renumber them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections;
using Mastercam.IO.Interop;
using QuaraRia.ViewModels;
using Mastercam.IO;
using static Mastercam.GeometryUtility.CompressorUtils;

namespace QuaraRia.Models
{
    /// <summary>
    /// Holds no state of its own: every method is static and works only on the view models,
    /// settings and lists passed in, so the caller decides the order of search, assignment,
    /// sorting, tree building and moving.
    /// </summary>
    public class CreateTpOperationModel
    {
        #region Check Operation Libraries Update

        /// <summary>
        /// Returns one UpdatedOpLibInfo per cycle whose library file needs attention. For every
        /// step it checks the normal and chamfer cycles, each in its with-tool and without-tool
        /// variant. Only nodes whose create checkbox is set at all three levels (solid, plane, hole
        /// group) are visited, and an unchecked parent hides its whole subtree. An empty tree, or a
        /// tree with nothing checked, gives an empty list.
        /// </summary>
        public static List<UpdatedOpLibInfo> CheckOpLibUpdate(DrillExpressSettingsViewModel deSettingsVM, ObservableCollection<HoleGroupAssignSolidViewModel> HoleGrp_AssignTree)
        {
            // IsUpdatedOpLibFile joins this folder to each cycle's stored file name by plain
            // concatenation, so the value is used exactly as the settings hold it.
            string OpLibFolder = deSettingsVM.GCDrillGVal.GCSettings.op_library_folder;
            List<UpdatedOpLibInfo> upOpDatas = new List<UpdatedOpLibInfo>();

            foreach (HoleGroupAssignSolidViewModel SldAssign in HoleGrp_AssignTree)
            {
                if (SldAssign.IsSldTpCreateChecked == false) continue;
                foreach (HoleGroupAssignPlaneViewModel PlnAssign in SldAssign.SldPlaneList)
                {
                    if (PlnAssign.IsPlnTpCreateChecked == false) continue;
                    foreach (HoleGroupAssignViewModel HlGrpAssgn in PlnAssign.PlaneHoleList)
                    {
                        if (HlGrpAssgn.IsHlGrpTpCreateChecked == false) continue;
                        // Steps are read from the group's first hole geometry only, so every group
                        // visited here must hold at least one geometry; that geometry's steps
                        // stand for the whole group.
                        foreach (HoleStepInfoAssign HlStepAssgn in HlGrpAssgn.HoleGeometries[0].HoleSteps)
                        {
                            //穴段加工/工具有工程
                            UpdatedOpLibInfo upOpDataExistTl = new UpdatedOpLibInfo();
                            // These four fields are set once here. The other three records below
                            // inherit them, because each is built from this one through the
                            // UpdatedOpLibInfo(UpdatedOpLibInfo) constructor.
                            upOpDataExistTl.DefHoleColor = HlGrpAssgn.DefHoleColor;
                            upOpDataExistTl.DefineHoleComment = HlGrpAssgn.HoleCommnet;
                            upOpDataExistTl.StepCount = HlGrpAssgn.StepCount;
                            upOpDataExistTl.Step = HlStepAssgn.Step;

                            // IsUpdatedOpLibFile writes the relative library path and the two
                            // cycle flags into the record before returning. Contains then relies
                            // on UpdatedOpLibInfo's own equality to keep a matching record from
                            // being added twice.
                            if (IsUpdatedOpLibFile(OpLibFolder, HlGrpAssgn, HlStepAssgn, HlStepAssgn.StepCycle.ExistToolCycle, true, false, ref upOpDataExistTl))
                                if (!upOpDatas.Contains(upOpDataExistTl)) upOpDatas.Add(upOpDataExistTl);

                            //穴段加工/工具無工程
                            UpdatedOpLibInfo upOpDataNoExistTl = new UpdatedOpLibInfo(upOpDataExistTl);

                            if (IsUpdatedOpLibFile(OpLibFolder, HlGrpAssgn, HlStepAssgn, HlStepAssgn.StepCycle.NoExistToolCycle, false, false, ref upOpDataNoExistTl))
                                if (!upOpDatas.Contains(upOpDataNoExistTl)) upOpDatas.Add(upOpDataNoExistTl);

                            //追加面取り/工具有工程
                            UpdatedOpLibInfo upOpDataAddChamfExistTl = new UpdatedOpLibInfo(upOpDataExistTl);

                            // The chamfer cycles use the same test. The two trailing flags only
                            // label the result and the log text; they do not change what is
                            // checked.
                            if (IsUpdatedOpLibFile(OpLibFolder, HlGrpAssgn, HlStepAssgn, HlStepAssgn.AddChamferCycle.ExistToolCycle, true, true, ref upOpDataAddChamfExistTl))
                                if (!upOpDatas.Contains(upOpDataAddChamfExistTl)) upOpDatas.Add(upOpDataAddChamfExistTl);

                            //追加面取り/工具無工程
                            UpdatedOpLibInfo upOpDataAddChamfNoExistTl = new UpdatedOpLibInfo(upOpDataExistTl);

                            if (IsUpdatedOpLibFile(OpLibFolder, HlGrpAssgn, HlStepAssgn, HlStepAssgn.AddChamferCycle.NoExistToolCycle, false, true, ref upOpDataAddChamfNoExistTl))
                                if (!upOpDatas.Contains(upOpDataAddChamfNoExistTl)) upOpDatas.Add(upOpDataAddChamfNoExistTl);
                        }
                    }
                }
            }
            // Records come out in tree order. Within a step they follow the order with-tool,
            // without-tool, chamfer with-tool, chamfer without-tool, and each appears only when
            // its check returned true.
            return upOpDatas;
        }
        /// <summary>
        /// Returns true when the library file is missing, when its timestamp differs and the
        /// recorded toolpath group changed its operation count, tool type or cycle type, or when
        /// that group is gone. A cycle that is missing (no range holds the step diameter) or has no
        /// recorded timestamp is treated as unassigned and never reported. A differing timestamp
        /// alone with no content change returns false. Details go to the log only when something
        /// is reported.
        /// </summary>
        private static bool IsUpdatedOpLibFile(string OpLibFolder, HoleGroupAssignViewModel HoleGrp, HoleStepInfoAssign HoleStep, CycleAssign cycleassgn, bool IsExistToolCycle, bool IsAddChamfCycle, ref UpdatedOpLibInfo upOpLibInfo)
        {
            //以下のアップデートを検査する
            //Opライブラリが不在
            //Opライブラリ内のCycleが更新された
            //Opライブラリ内のCycleに変更がないが、工具タイプや加工方法が変更された。
            bool ret = false;
            // Messages collect in a local list and reach the Logger in one LogList call at the
            // end, and only when the result is true. A cycle that passes the check writes nothing
            // to the log.
            Logger uplogger = new Logger();
            List<LogString> log = new List<LogString>();

            string OpLibFullPath;
            // Returns before the record is touched, so the caller's object keeps the path and
            // flags it was created with. The caller skips adding it because the result is false.
            if (cycleassgn == null || cycleassgn.McamOpLastModified == null) return false;
            // No separator is inserted between the two parts. The path is a usable file path only
            // when the folder value ends with a separator or the stored name begins with one.
            OpLibFullPath = OpLibFolder + cycleassgn.CycleMcamOp;
            // A null modification time from GetFileModifiedDateTime is read as the file being
            // absent. This branch reports the cycle without searching the library.
            if (DrillExpressSettingsModel.GetFileModifiedDateTime(OpLibFullPath) == null)
            {
                //Opライブラリがフォルダ内にありません
                log.Add(new LogString("Opライブラリがフォルダ内に存在しません", false));
                // Each log entry follows one pattern: the cause, the hole-group step from
                // SetAssignDefLogString, the library path, and a blank line that separates
                // entries.
                log.Add(new LogString("対象穴グループ工程:" + SetAssignDefLogString(HoleGrp, HoleStep, IsAddChamfCycle, IsExistToolCycle), false));
                log.Add(new LogString("Opライブラリ:" + OpLibFullPath, false));
                log.Add(new LogString("", false));
                ret = true;
            }
            else if (cycleassgn.McamOpLastModified != DrillExpressSettingsModel.GetFileModifiedDateTime(OpLibFullPath))
            {
                // The library is searched only in this branch, so a cycle whose timestamp is
                // unchanged costs no library read.
                ObservableCollection<OpLibGroupInfoViewModel> opLib = DrillExpressSettingsModel.SearchOperationLibrary(OpLibFullPath);
                bool IsFoundTpGp = false;
                foreach (OpLibGroupInfoViewModel OpLibGp in opLib)
                {
                    //Opライブラリ内のツールパスグループが更新されている
                    if (cycleassgn.CycleMcamGp == OpLibGp.OpLibGroupName && cycleassgn.OperationSteps.Count != OpLibGp.OpLibTpList.Count)
                    {
                        log.Add(new LogString("Opライブラリ内のツールパスグループが更新されています", false));
                        log.Add(new LogString("対象穴グループ工程:" + SetAssignDefLogString(HoleGrp, HoleStep, IsAddChamfCycle, IsExistToolCycle), false));
                        log.Add(new LogString("Opライブラリ:" + OpLibFullPath, false));
                        log.Add(new LogString("", false));
                        ret = true;
                        IsFoundTpGp = true;
                        break;
                    }

                    //Opライブラリ内に定義されている工具種類が更新されている
                    if (cycleassgn.CycleMcamGp == OpLibGp.OpLibGroupName)
                    {
                        IsFoundTpGp = true;
                        List<int> iCycleIndex = new List<int>();
                        for (int i = 0; i < OpLibGp.OpLibTpList.Count; i++)
                        {
                            if (cycleassgn.OperationSteps[i].OpToolType != OpLibGp.OpLibTpList[i].op_tool_type || cycleassgn.OperationSteps[i].OpCycleType != OpLibGp.OpLibTpList[i].op_cycle_type)
                            {
                                // The loop keeps going after a mismatch, so the log lists every
                                // changed position and not just the first one.
                                ret = true;
                                iCycleIndex.Add(i + 1);
                            }
                        }
                        if (iCycleIndex.Count > 0)
                        {
                            log.Add(new LogString("Opライブラリ内ツールパスグループの工具タイプ もしくは 加工方法が変更されています", false));
                            log.Add(new LogString("対象穴グループ工程:" + SetAssignDefLogString(HoleGrp, HoleStep, IsAddChamfCycle, IsExistToolCycle), false));
                            log.Add(new LogString("Opライブラリ:" + OpLibFullPath, false));
                            log.Add(new LogString("ツールパスグループ名:" + cycleassgn.CycleMcamGp, false));
                            string strIndex = "ツールパスグループ内工程番号:";
                            foreach (int index in iCycleIndex)
                            {
                                // Every number gets a trailing comma, so positions 2 and 3 print
                                // as "2,3," after the label.
                                strIndex += index.ToString() + ",";
                            }
                            log.Add(new LogString(strIndex, false));
                            log.Add(new LogString("", false));
                        }
                    }
                }

                //Opライブラリ内にツールパスグループが見つからない
                if (IsFoundTpGp == false)
                {
                    log.Add(new LogString("Opライブラリ内に穴属性定義に設定しているツールパスグループがありませんでした", false));
                    log.Add(new LogString("対象穴グループ工程:" + SetAssignDefLogString(HoleGrp, HoleStep, IsAddChamfCycle, IsExistToolCycle), false));
                    log.Add(new LogString("Opライブラリ:" + OpLibFullPath, false));
                    log.Add(new LogString("ツールパスグループ名:" + cycleassgn.CycleMcamGp, false));
                    log.Add(new LogString("", false));                    
                    ret = true;
                }
            }

            if (ret) uplogger.LogList(log);

            // Replace removes every occurrence of the folder text. The result is the path relative
            // to the library folder, which is the stored name that was concatenated above.
            upOpLibInfo.OpLibPath = OpLibFullPath.Replace(OpLibFolder, "");
            // Both flags are written whether the result is true or false, so the caller can tell
            // which of the four cycles the record describes.
            upOpLibInfo.IsExistToolCycle = IsExistToolCycle;
            upOpLibInfo.IsAddChamfCycle = IsAddChamfCycle;

            return ret;
        }
        #endregion

        #region Assign Operation Libraries by HoleGroup

        /// <summary>
        /// 穴グループ工程のログ表示用文字列を作成する
        /// </summary>
        /// <param name="HoleGrp"></param>
        /// <param name="HoleStep"></param>
        /// <param name="IsAddChamf"></param>
        /// <param name="IsExistTool"></param>
        public static string SetAssignDefLogString(HoleGroupAssignViewModel HoleGrp, HoleStepInfoAssign HoleStep, bool IsAddChamf, bool IsExistTool)
        {
            // Builds the step label used in log lines from the hole name, the step number with its
            // suffix, the step comment, the normal or chamfer label and the with-tool or
            // without-tool label, separated by spaces. For hole "H1", step 2, comment "M6" and a
            // normal with-tool cycle the result is "H1 2段目 M6 通常加工 工具有工程".
            string ret = "";
            ret = HoleGrp.HoleName + " " + HoleStep.Step.ToString() + "段目 " + HoleStep.StepComment + " ";
            if (IsAddChamf == false) ret += "通常加工 ";
            else ret += "追加面取り ";

            if (IsExistTool) ret += "工具有工程";
            else ret += "工具無工程";

            return ret;
        }
        /// <summary>
        /// Adds one OpToolSearch for a cycle to the shared list. Each entry is tagged with group,
        /// assignment, step and both cycle flags so the result can be matched back after the tool
        /// search. A null cycle, or one with no operations, adds nothing, so a step contributes
        /// between zero and four entries.
        /// </summary>
        private static void SetCycleAssign(int groupid, int assignid, HoleStepInfoAssign HoleStep, string OpDirectry,
         CycleAssign featureAssign, bool IsExistTool, bool IsAddChamf, ref ObservableCollection<OpToolSearch> listtlsearch)
        {
            if (featureAssign == null || featureAssign.OperationCount == 0) return;
            OpToolSearch tlsrchgr = new OpToolSearch();
            tlsrchgr.GroupId = groupid;
            tlsrchgr.AssignId = assignid;
            tlsrchgr.Step = HoleStep.Step;
            // Normal cycles search against the step's standard value; chamfer cycles search
            // against the separate chamfer standard value.
            if (IsAddChamf == false) tlsrchgr.StdAssign = HoleStep.StepStdValue;
            else tlsrchgr.StdAssign = HoleStep.AddChamfStdValue;
            tlsrchgr.IsExistTlCycle = IsExistTool;
            tlsrchgr.IsAddChamfCycle = IsAddChamf;
            foreach (OpToolAssign tltmp in featureAssign.OperationSteps)
            {
                //Opリブラリパスを追加したツールパス割当を作成する
                OpToolAssign tpasgn = new OpToolAssign(tltmp);
                // Joining the folder and the relative path can double the separator, so a doubled
                // backslash is collapsed to one, except the leading one of a network path.
                tpasgn.CycleMcamOp = System.Text.RegularExpressions.Regex.Replace(OpDirectry + tltmp.CycleMcamOp, @"(?<=.)\\\\", @"\");

                tlsrchgr.CycleToolList.Add(tpasgn);
            }
            // listtlsearch is passed by ref but only appended to, so the caller's collection grows
            // across the four calls made for each step.
            listtlsearch.Add(tlsrchgr);
        }

        #endregion

        #region Select and Set Tool to HoleGroupAssign

        /// <summary>
        /// 穴グループ加工 割当データから、工具管理データベースから工具情報を取得する
        /// </summary>
        /// <param name="toolLibPath"></param>
        /// <param name="deSettingsVM"></param>
        /// <param name="HoleGrp"></param>
        /// <returns></returns>
        public static ObservableCollection<OpToolSearch> SearchOpToolfromToolLibraryEachHoleGroup(string toolLibPath,
            DrillExpressSettingsViewModel deSettingsVM, HoleGroupAssignViewModel HoleGrp)
        {
            // Runs the tool search for one hole group in three passes. It first collects the cycle
            // searches, then runs each one through the CLI tool-library search, and finally
            // converts the results back and stamps the tool library path on every chosen and
            // candidate tool. Results keep the order in which the searches were collected.
            ObservableCollection<OpToolSearch> tlSearchTmp = new ObservableCollection<OpToolSearch>();
            ObservableCollection<OpToolSearch> ret = new ObservableCollection<OpToolSearch>();
            // Its SearchToolsList receives the converted results and is returned to the caller as
            // ret.
            OpSearchResultToolsList tlSearchList = new OpSearchResultToolsList();

            string opLibDir = deSettingsVM.GCDrillGVal.GCSettings.op_library_folder;

            // Steps come from the group's first geometry only, so the group needs at least one
            // geometry. Each step makes four calls in a fixed order: normal with-tool, normal
            // without-tool, chamfer with-tool, chamfer without-tool.
            foreach (HoleStepInfoAssign HoleStep in HoleGrp.HoleGeometries[0].HoleSteps)
            {
                SetCycleAssign(HoleGrp.GroupId, HoleGrp.AssignId, HoleStep, opLibDir, HoleStep.StepCycle.ExistToolCycle, true, false, ref tlSearchTmp);
                SetCycleAssign(HoleGrp.GroupId, HoleGrp.AssignId, HoleStep, opLibDir, HoleStep.StepCycle.NoExistToolCycle, false, false, ref tlSearchTmp);
                SetCycleAssign(HoleGrp.GroupId, HoleGrp.AssignId, HoleStep, opLibDir, HoleStep.AddChamferCycle.ExistToolCycle, true, true, ref tlSearchTmp);
                SetCycleAssign(HoleGrp.GroupId, HoleGrp.AssignId, HoleStep, opLibDir, HoleStep.AddChamferCycle.NoExistToolCycle, false, true, ref tlSearchTmp);
            }

            // All searches are converted and run before any result is converted back, so the later
            // loops see a complete set.
            List<OpToolSearchCLI> tlSearchCLI = new List<OpToolSearchCLI>();
            foreach (OpToolSearch stmp in tlSearchTmp)
            {
                // Each search is converted into its CLI form, filled through the ref parameter of
                // the library search, and then kept in tlSearchCLI.
                OpToolSearchCLI tmpOpTlSearch = OpToolSearch.ConvertOpToolSearchToCLI(stmp);

                // The selected tool and the candidate lists read further down come from this call.
                OpToolSearchCLI.SearchToolfromToolLibraryCLI(toolLibPath, ref tmpOpTlSearch);

                tlSearchCLI.Add(tmpOpTlSearch);
            }
            // Converting back through the OpToolSearch(OpToolSearchCLI) constructor keeps the
            // search order, so results line up with the order in which the cycles were collected.
            foreach (OpToolSearchCLI stmp in tlSearchCLI)
            {
                OpToolSearch tmpOpTlSearch = new OpToolSearch(stmp);
                tlSearchList.SearchToolsList.Add(tmpOpTlSearch);
            }

            // ret now refers to the same collection as SearchToolsList, so the path updates below
            // are visible through the returned value.
            ret = tlSearchList.SearchToolsList;

            //穴段ごとの工具選択結果の表示
            foreach (OpToolSearch search in tlSearchList.SearchToolsList)
            {
                foreach (OpToolAssign assgn in search.CycleToolList)
                {
                    // Both the selected tool and every candidate get the tool library path, so
                    // whichever tool ends up in use carries the library it came from.
                    assgn.SelectedTool.ToolLibPath = toolLibPath;  //選択工具にもToolLibPathを設定
                    foreach (TpUseToolInfoViewModel optool in assgn.OtherTools)
                    {
                        optool.ToolLibPath = toolLibPath; //OtherToolにもToolLibPathを設定
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 穴グループにツールを割り当てて、統合リストを返す
        /// </summary>
        /// <param name="opLibDir"></param>
        /// <param name="HoleAssignTree"></param>
        /// <param name="ToolSearchResult"></param>
        /// <param name="listMessages"></param>
        /// <param name="tpOperationList"></param>
        /// <param name="errorTlAssgnList"></param>
        /// <returns></returns>
        public static bool SetSelectTooltoHoleGroup(string opLibDir, ObservableCollection<HoleGroupAssignSolidViewModel> HoleAssignTree, 
            ObservableCollection<OpToolSearch> ToolSearchResult, ref List<LogString> listMessages, out TpOperationList tpOperationList, ref List<TpOpAssignError> errorTlAssgnList)
        {
            // Assignment runs for every checked step even after errors. The return value is true
            // when any step or chamfer hit an error, and tpOperationList still holds every
            // operation that could be assigned. Dialog text goes to listMessages, and each failing
            // step adds one TpOpAssignError to errorTlAssgnList.
            tpOperationList = new TpOperationList();
            ObservableCollection<TpOperationAssign> listTpOpAssign = new ObservableCollection<TpOperationAssign>();

            //パス作成は実行するが、エラーがある場合はエラー報告を実行したい。
            bool isErrorResult = false;
            // isErrorThis is reset for each step, while isErrorResult only ever changes from false
            // to true and becomes the return value.
            bool isErrorThis = false;

            // Holds one entry per group and step with up to four search results. The merge key is
            // GroupId plus Step; AssignId is taken from the first result but not compared.
            List<GroupStepToolSearchResult> listToolSearch = new List<GroupStepToolSearchResult>();

            // Collects the messages of the current step only. If that step fails they are joined
            // into its error record, and the list is replaced for each step.
            List<String> listToolAssign = new List<string>();

            string message = "";
            string condStr = "";
            string strCycle = "";

            //穴段結果をリストにセット
            foreach (OpToolSearch OpTlRslt in ToolSearchResult)
            {
                // Merge pass: a result whose group and step already have an entry fills the slot
                // named by its flags; otherwise it seeds a new entry. For example, results (group
                // 1, step 1, with-tool) and then (group 1, step 1, without-tool) give one entry
                // with both normal slots filled.
                bool IsFound = false;
                foreach (GroupStepToolSearchResult tlSearchRslt in listToolSearch)
                {
                    if (tlSearchRslt.GroupId == OpTlRslt.GroupId
                        && tlSearchRslt.Step == OpTlRslt.Step)
                    {
                        IsFound = true;
                        // The flags are decoded in order: normal with tool, normal without tool,
                        // chamfer with tool, chamfer without tool. A later result with the same
                        // flags overwrites the earlier one.
                        if (OpTlRslt.IsAddChamfCycle == false && OpTlRslt.IsExistTlCycle == true)
                        {
                            tlSearchRslt.StepCycleExistToolResult = OpTlRslt;
                        }
                        else if (OpTlRslt.IsAddChamfCycle == false)
                        {
                            tlSearchRslt.StepCycleNoExistToolResult = OpTlRslt;
                        }
                        else if (OpTlRslt.IsAddChamfCycle == true && OpTlRslt.IsExistTlCycle == true)
                        {
                            tlSearchRslt.AddChamferExistToolResult = OpTlRslt;
                        }
                        else if (OpTlRslt.IsAddChamfCycle == true && OpTlRslt.IsExistTlCycle == false)
                        {
                            tlSearchRslt.AddChamferNoExistToolResult = OpTlRslt;
                        }
                    }
                }
                // A new entry takes its key from this result, and the GroupStepToolSearchResult
                // constructor puts the result into its slot.
                if (IsFound == false)
                {
                    GroupStepToolSearchResult tlSearchRslt = new GroupStepToolSearchResult(OpTlRslt);
                    listToolSearch.Add(tlSearchRslt);
                }
            }

            // Each merged entry gets one template TpOperationAssign. It is filled from the tree
            // below and then expanded into operations, and the same template object is reused for
            // every matching group and step of this entry.
            foreach (GroupStepToolSearchResult ToolSearch in listToolSearch)
            {
                TpOperationAssign tpOpAssign = new TpOperationAssign();

                foreach (HoleGroupAssignSolidViewModel SldAssign in HoleAssignTree)
                {
                    if (SldAssign.IsSldTpCreateChecked == false) continue;

                    // Written for every checked solid and plane that is visited, before the group
                    // test. The name kept is the one current when the matching group is found.
                    tpOpAssign.SldName = SldAssign.SldName;

                    foreach (HoleGroupAssignPlaneViewModel PlnAssign in SldAssign.SldPlaneList)
                    {
                        if (PlnAssign.IsPlnTpCreateChecked == false) continue;

                        tpOpAssign.PlaneName = PlnAssign.PlaneName;

                        foreach (HoleGroupAssignViewModel HlGrpAssgn in PlnAssign.PlaneHoleList)
                        {
                            if (HlGrpAssgn.IsHlGrpTpCreateChecked == false) continue;

                            // Both GroupId and AssignId must match, so a merged entry reaches only
                            // the hole group whose assignment it was searched for.
                            if (ToolSearch.GroupId != HlGrpAssgn.GroupId) continue;
                            if (ToolSearch.AssignId != HlGrpAssgn.AssignId) continue;
                            
                            // Hole-level data such as colour, plane, axis and start Z is copied
                            // onto the template, and every operation expanded from it carries
                            // these values.
                            tpOpAssign.SldTag = HlGrpAssgn.SldTag;
                            tpOpAssign.GroupId = ToolSearch.GroupId;
                            tpOpAssign.AssignId = ToolSearch.AssignId;
                            tpOpAssign.CylColor = HlGrpAssgn.CylColor;
                            tpOpAssign.DefHoleColor = HlGrpAssgn.DefHoleColor;
                            tpOpAssign.HolePlane = HlGrpAssgn.HolePlane;
                            tpOpAssign.HoleAxis_X = HlGrpAssgn.HoleAxis_X;
                            tpOpAssign.HoleAxis_Y = HlGrpAssgn.HoleAxis_Y;
                            tpOpAssign.HoleAxis_Z = HlGrpAssgn.HoleAxis_Z;
                            tpOpAssign.HoleName = HlGrpAssgn.HoleName;
                            tpOpAssign.HoleStartZ = HlGrpAssgn.HoleTop_vz;
                            tpOpAssign.HoleCommnet = HlGrpAssgn.HoleCommnet;

                            // As in the search, the first geometry's steps decide which step data
                            // is copied. The faces and coordinates of each geometry come from the
                            // loop over all geometries below.
                            foreach (HoleStepInfoAssign HoleStep in HlGrpAssgn.HoleGeometries[0].HoleSteps)
                            {
                                if (ToolSearch.Step != HoleStep.Step) continue;

                                tpOpAssign.Step = ToolSearch.Step;
                                // Diameters, depths and angles are taken from the step that
                                // matches the entry's step number; the operations use them later
                                // for toolpath creation and sorting by depth.
                                tpOpAssign.StepIsPredrillDiam = HoleStep.StepIsPredrillDiam;
                                tpOpAssign.StepIsPredrillDepth = HoleStep.StepIsPredrillDepth;
                                tpOpAssign.IsThrough = HlGrpAssgn.IsThrough;
                                tpOpAssign.IsHoleEnd = HoleStep.IsHoleEnd;
                                tpOpAssign.DiamTop = HoleStep.DiamTop;
                                tpOpAssign.DiamBtm = HoleStep.DiamBtm;
                                tpOpAssign.PredrillDiam = HoleStep.PredrillDiam;
                                tpOpAssign.FinishDiam = HoleStep.FinishDiam;
                                tpOpAssign.StepDepth = HoleStep.StepDepth;
                                tpOpAssign.CumuloDepth = HoleStep.CumuloDepth;
                                tpOpAssign.Taper_Angle = HoleStep.Taper_Angle;
                                tpOpAssign.Tip_Angle = HoleStep.Tip_Angle;


                                // Gets one TpOpGeometry for each checked geometry that has this
                                // step, so a group with several selected holes produces one
                                // geometry entry per hole.
                                List<TpOpGeometry> listTpGeometry = new List<TpOpGeometry>();

                                //リストファイル作成時、リミット座標と加工方法が潰れるので先に存在チェックをして穴段加工と追加面取り時のエラーを予考する。
                                bool IsStep1Assign = false;
                                bool IsStep2Assign = false;
                                // IsMoveToNoExistTool records that no with-tool cycle exists. It
                                // is used only to choose which of two error texts is written when
                                // the without-tool cycle is missing as well.
                                bool IsMoveToNoExistTool = false;

                                //穴段の加工対象面と座標をセット
                                foreach (HoleGeometryAssign HlGeo in HlGrpAssgn.HoleGeometries)
                                {
                                    // Only geometries whose create checkbox is set contribute
                                    // faces and coordinates.
                                    if (HlGeo.IsHlGeoTpCreateChecked == false) continue;

                                    TpOpGeometry tpGeo = new TpOpGeometry();
                                    foreach (HoleStepInfoAssign GeoStep in HlGeo.HoleSteps)
                                    {
                                        if (GeoStep.Step != ToolSearch.Step) continue;

                                        foreach (HoleStepFace stepFace in GeoStep.StepFaces)
                                        {
                                            // Plane faces are skipped. A cone at the hole end
                                            // whose bottom diameter is exactly 0, which closes to
                                            // a point, is also left out of the face list.
                                            if (stepFace.IsPlane) continue;
                                            if (stepFace.IsCone && GeoStep.IsHoleEnd && GeoStep.DiamBtm == 0d) continue;
                                            tpGeo.FaceList.Add(stepFace.face);
                                        }
                                        // The top and bottom coordinates of the step are copied
                                        // per geometry, so each selected hole keeps its own
                                        // position.
                                        tpGeo.StepTop_X = GeoStep.StepTop_X;
                                        tpGeo.StepTop_Y = GeoStep.StepTop_Y;
                                        tpGeo.StepTop_Z = GeoStep.StepTop_Z;
                                        tpGeo.StepBtm_X = GeoStep.StepBtm_X;
                                        tpGeo.StepBtm_Y = GeoStep.StepBtm_Y;
                                        tpGeo.StepBtm_Z = GeoStep.StepBtm_Z;
                                        listTpGeometry.Add(tpGeo);
                                    }
                                }
                                tpOpAssign.StepGeometry = listTpGeometry;

                                // Reset here so the error text built for this step holds only this
                                // step's messages.
                                listToolAssign = new List<string>();
                                // Marks a failure in this step only; it decides whether an error
                                // record is written for the step.
                                isErrorThis = false;

                                //期待する工具が有る無し検索
                                IsStep1Assign = (ToolSearch.StepCycleExistToolResult.CycleToolList.Count > 0); //工具ありで工具割当
                                IsStep2Assign = false;   //工具無しで工具割当
                                IsMoveToNoExistTool = false;   //工具有工程未定義で工具無工程の確認へ移行

                                //ダイアログ表示用
                                message = "穴段定義:" + GetOpToolAssignMessage(HlGrpAssgn, ToolSearch.StepCycleExistToolResult, ref strCycle);
                                listToolAssign.Add(strCycle);
                                listMessages.Add(new LogString(message, false));

                                // Without a matching hole standard no cycle is assigned and the
                                // step counts as an error. The StdAssign consulted is the one on
                                // the with-tool result.
                                if (ToolSearch.StepCycleExistToolResult.StdAssign.IsMatchStd == true)
                                {
                                    //工具ありで工具割当
                                    if (ToolSearch.StepCycleExistToolResult.CycleToolList.Count > 0)
                                    {
                                        condStr = "工具有工程の工具確認 -> ";
                                        // Every operation of the cycle needs at least one
                                        // candidate tool. A single operation with an empty
                                        // OtherTools list rejects the whole with-tool cycle, and
                                        // each such operation adds its own message with its search
                                        // conditions.
                                        foreach (OpToolAssign stp in ToolSearch.StepCycleExistToolResult.CycleToolList)
                                        {
                                            if (stp.OtherTools.Count == 0)
                                            {
                                                IsStep1Assign = false;
                                                message = condStr + "条件に一致する工具がありませんでした" 
                                                    + Environment.NewLine + GetNoFoundToolMessage(stp);
                                                listToolAssign.Add(message);
                                                listMessages.Add(new LogString(message, false));  
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //穴段加工で工具あり工程がない場合は工具なし工程の工具有無確認へ
                                        message = condStr + "工具有工程が定義されていないため、工具無工程の工具確認へ移行";
                                        listToolAssign.Add(message);
                                        listMessages.Add(new LogString(message, false));

                                        // This is not an error by itself; the without-tool check
                                        // below decides the outcome.
                                        IsMoveToNoExistTool = true;
                                    }

                                    // Reached with IsStep1Assign true only when the cycle had
                                    // operations and all of them have candidates.
                                    if (IsStep1Assign == true)
                                    {
                                        message = "工具有工程をツールパスプレビューに追加";
                                        listToolAssign.Add(message);
                                        listMessages.Add(new LogString(message, false));
                                    }
                                    else
                                    {
                                        //工具あり工程で条件に合う工具がない場合
                                        if (ToolSearch.StepCycleNoExistToolResult.CycleToolList.Count == 0)
                                        {
                                            //穴段加工で工具無しの工具割当条件を定義していない
                                            if (IsMoveToNoExistTool == false)
                                            {
                                                // Two texts describe the same outcome. This one
                                                // applies when a with-tool cycle existed but lacked
                                                // tools, the other when neither cycle is defined,
                                                // and both mark the step as failed.
                                                message = "エラー:工具無工程が定義されていないため、ツールパスが作成されません";
                                                listToolAssign.Add(message);
                                                listMessages.Add(new LogString(message, false));
                                                isErrorResult = true;
                                                isErrorThis = true;
                                            }
                                            else
                                            {
                                                message = "工具無工程も定義されていないため、ツールパスが作成されません";
                                                listToolAssign.Add(message);
                                                listMessages.Add(new LogString(message, false));
                                                isErrorResult = true;
                                                isErrorThis = true;
                                            }
                                        }
                                        else
                                        {
                                            // Follows the same rule as the with-tool check: it
                                            // starts true, and any operation without candidates
                                            // turns it off.
                                            IsStep2Assign = true;

                                            condStr = "工具無工程の工具確認 -> ";
                                            listMessages.Add(new LogString(message, false));
                                            foreach (OpToolAssign stp in ToolSearch.StepCycleNoExistToolResult.CycleToolList)
                                            {
                                                if (stp.OtherTools.Count == 0)
                                                {
                                                    IsStep2Assign = false;
                                                    message = condStr + "条件に一致する工具がありませんでした"
                                                        + Environment.NewLine + GetNoFoundToolMessage(stp);
                                                    listToolAssign.Add(message);
                                                    listMessages.Add(new LogString(message, false));
                                                }
                                            }
                                            // The without-tool cycle is used only when every one
                                            // of its operations found a candidate.
                                            if (IsStep2Assign == true)
                                            {
                                                message = "工具無工程をツールパスプレビューに追加";
                                                listToolAssign.Add(message);
                                                listMessages.Add(new LogString(message, false));
                                            }
                                            else
                                            {
                                                message = "エラー:工具無工程で条件に一致する工具がなかったため、ツールパスが作成されません";
                                                listToolAssign.Add(message);
                                                listMessages.Add(new LogString(message, false));
                                                isErrorResult = true;
                                                isErrorThis = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no standard match the with-tool flag is cleared and
                                    // nothing is expanded for normal machining.
                                    IsStep1Assign = false;
                                    message = "エラー:穴径と一致する穴規格定義がないため、ツールパスが作成されません";
                                    listToolAssign.Add(message);
                                    listMessages.Add(new LogString(message, false));
                                    isErrorResult = true;
                                    isErrorThis = true;
                                }

                                listMessages.Add(new LogString("", false));

                                // At most one normal cycle is expanded. The with-tool cycle is
                                // used when it passed, otherwise the without-tool cycle when it
                                // passed; if neither passed, nothing is added for this step's
                                // normal machining.
                                if (IsStep1Assign == true)
                                {
                                    tpOpAssign.StdAssign = ToolSearch.StepCycleExistToolResult.StdAssign;
                                    tpOpAssign.IsAddChamfCycle = false;
                                    tpOpAssign.IsExistTlCycle = true;
                                    // The library path is rebuilt from the folder and the step's
                                    // stored relative name. Group name, timestamp and operation
                                    // count come from the same cycle, so each operation can be
                                    // traced back to its library group.
                                    tpOpAssign.CycleMcamOp = opLibDir + HoleStep.StepCycle.ExistToolCycle.CycleMcamOp;
                                    tpOpAssign.CycleMcamGp = HoleStep.StepCycle.ExistToolCycle.CycleMcamGp;
                                    tpOpAssign.McamOpLastModified = HoleStep.StepCycle.ExistToolCycle.McamOpLastModified;
                                    tpOpAssign.GroupOpNum = HoleStep.StepCycle.ExistToolCycle.OperationCount;
                                    // Appends one operation per cycle step to listTpOpAssign, each
                                    // built from the template as it stands at this moment.
                                    SetOperationAssignCycleToolList(ToolSearch.StepCycleExistToolResult, tpOpAssign, ref listTpOpAssign);
                                }
                                else if (IsStep2Assign == true)
                                {
                                    // The without-tool branch fills the same fields from the
                                    // without-tool cycle and its search result.
                                    tpOpAssign.StdAssign = ToolSearch.StepCycleNoExistToolResult.StdAssign;
                                    tpOpAssign.IsAddChamfCycle = false;
                                    tpOpAssign.IsExistTlCycle = false;
                                    tpOpAssign.CycleMcamOp = opLibDir + HoleStep.StepCycle.NoExistToolCycle.CycleMcamOp;
                                    tpOpAssign.CycleMcamGp = HoleStep.StepCycle.NoExistToolCycle.CycleMcamGp;
                                    tpOpAssign.McamOpLastModified = HoleStep.StepCycle.NoExistToolCycle.McamOpLastModified;
                                    tpOpAssign.GroupOpNum = HoleStep.StepCycle.NoExistToolCycle.OperationCount;
                                    SetOperationAssignCycleToolList(ToolSearch.StepCycleNoExistToolResult, tpOpAssign, ref listTpOpAssign);
                                }

                                // True only when the step asks for an extra chamfer and the
                                // chamfer with-tool cycle has operations; it is the starting value
                                // of IsAddChamf1Assign.
                                bool IsExecAddChamf;
                                //追加面取りと工具あり工程の工具割当が成功なら
                                if (ToolSearch.AddChamferExistToolResult.CycleToolList.Count > 0 && HoleStep.StepAddChamf == true) IsExecAddChamf = true;
                                else IsExecAddChamf = false;

                                bool IsAddChamf1Assign = IsExecAddChamf;
                                // The chamfer without-tool flag starts false and becomes true only
                                // after its candidate check passes.
                                bool IsAddChamf2Assign = false;

                                // The chamfer pass repeats the normal-cycle decision with the
                                // chamfer results. It is skipped entirely when the step has no
                                // extra chamfer.
                                if (HoleStep.StepAddChamf == true)
                                {
                                    IsMoveToNoExistTool = false;
                                    message = "穴段定義:" + GetOpToolAssignMessage(HlGrpAssgn, ToolSearch.AddChamferExistToolResult, ref strCycle);
                                    // A blank line separates the chamfer messages from the
                                    // normal-cycle messages in the joined error text.
                                    if (listToolAssign.Count > 0){
                                        listToolAssign.Add("");
                                   }
                                    listToolAssign.Add(strCycle);
                                    listMessages.Add(new LogString(message, false));

                                    // The standard-match test here reads the normal with-tool
                                    // result, the same flag used for normal machining.
                                    if (ToolSearch.StepCycleExistToolResult.StdAssign.IsMatchStd == true)
                                    {
                                        //工具ありで工具割当
                                        if (ToolSearch.AddChamferExistToolResult.CycleToolList.Count > 0)
                                        {
                                            condStr = "工具有工程の工具確認 -> ";
                                            // Same rule as for normal machining: any chamfer
                                            // operation without a candidate rejects the chamfer
                                            // with-tool cycle.
                                            foreach (OpToolAssign stp in ToolSearch.AddChamferExistToolResult.CycleToolList)
                                            {
                                                if (stp.OtherTools.Count == 0)
                                                {
                                                    IsAddChamf1Assign = false;
                                                    message = condStr + "条件に一致する工具がありませんでした"
                                                        + Environment.NewLine + GetNoFoundToolMessage(stp);
                                                    listToolAssign.Add(message);
                                                    listMessages.Add(new LogString(message, false));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //穴段加工で工具あり工程がない場合は工具なし工程の工具有無確認へ
                                            message = "工具有工程が定義されていないため、工具無工程の工具確認へ移行";
                                            listToolAssign.Add(message);
                                            listMessages.Add(new LogString(message, false));

                                            IsMoveToNoExistTool = true;
                                        }

                                        if (IsAddChamf1Assign == true)
                                        {
                                            message = "工具有工程をツールパスプレビューに追加";
                                            listToolAssign.Add(message);
                                            listMessages.Add(new LogString(message, false));
                                        }
                                        else
                                        {
                                            // If the with-tool chamfer failed or is missing, the
                                            // without-tool chamfer cycle decides; when it has no
                                            // operations the step gets one of the two "not
                                            // defined" errors.
                                            if (ToolSearch.AddChamferNoExistToolResult.CycleToolList.Count == 0)
                                            {
                                                if (IsMoveToNoExistTool == false)
                                                {
                                                    message = "エラー:工具無工程が定義されていないため、ツールパスが作成されません";
                                                    listToolAssign.Add(message);
                                                    listMessages.Add(new LogString(message, false));
                                                    isErrorResult = true;
                                                    isErrorThis = true;
                                                }
                                                else
                                                {
                                                    message = "工具無工程も定義されていないため、ツールパスが作成されません";
                                                    listToolAssign.Add(message);
                                                    listMessages.Add(new LogString(message, false));
                                                    isErrorResult = true;
                                                    isErrorThis = true;
                                                }
                                            }
                                            else
                                            {
                                                IsAddChamf2Assign = true;

                                                condStr = "工具無工程の工具確認 -> ";
                                                listMessages.Add(new LogString(message, false));
                                                foreach (OpToolAssign stp in ToolSearch.AddChamferNoExistToolResult.CycleToolList)
                                                {
                                                    if (stp.OtherTools.Count == 0)
                                                    {
                                                        IsAddChamf2Assign = false;
                                                        message = condStr + "条件に一致する工具がありませんでした"
                                                            + Environment.NewLine + GetNoFoundToolMessage(stp);
                                                        listToolAssign.Add(message);
                                                        listMessages.Add(new LogString(message, false));
                                                    }
                                                }

                                                // The chamfer without-tool cycle is used only when
                                                // all of its operations found candidates.
                                                if (IsAddChamf2Assign == true)
                                                {
                                                    message = "工具無工程をツールパスプレビューに追加";
                                                    listToolAssign.Add(message);
                                                    listMessages.Add(new LogString(message, false));
                                                }
                                                else
                                                {
                                                    message = "エラー:工具無工程で条件に一致する工具がなかったため、ツールパスが作成されません";
                                                    listToolAssign.Add(message);
                                                    listMessages.Add(new LogString(message, false));
                                                    isErrorResult = true;
                                                    isErrorThis = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        IsAddChamf1Assign = false;
                                        message = "エラー:穴径と一致する穴規格定義がないため、ツールパスが作成されません";
                                        listToolAssign.Add(message);
                                        listMessages.Add(new LogString(message, false));
                                        isErrorResult = true;
                                        isErrorThis = true;
                                    }
                                    listMessages.Add(new LogString("", false));

                                    // The chamfer operation starts from the normal template, so it
                                    // carries the same solid, plane, hole and step data; only the
                                    // standard and cycle fields are overwritten below.
                                    TpOperationAssign ChamfTpOpAssign = new TpOperationAssign(tpOpAssign);

                                    if (IsAddChamf1Assign == true)
                                    {
                                        // The chamfer with-tool cycle takes precedence over the
                                        // without-tool cycle, in the same way as for normal
                                        // machining.
                                        ChamfTpOpAssign.StdAssign = ToolSearch.AddChamferExistToolResult.StdAssign;
                                        ChamfTpOpAssign.IsAddChamfCycle = true;
                                        ChamfTpOpAssign.IsExistTlCycle = true;
                                        ChamfTpOpAssign.CycleMcamOp = opLibDir + HoleStep.AddChamferCycle.ExistToolCycle.CycleMcamOp;
                                        ChamfTpOpAssign.CycleMcamGp = HoleStep.AddChamferCycle.ExistToolCycle.CycleMcamGp;
                                        ChamfTpOpAssign.McamOpLastModified = HoleStep.AddChamferCycle.ExistToolCycle.McamOpLastModified;
                                        ChamfTpOpAssign.GroupOpNum = HoleStep.AddChamferCycle.ExistToolCycle.OperationCount;
                                        SetOperationAssignCycleToolList(ToolSearch.AddChamferExistToolResult, ChamfTpOpAssign, ref listTpOpAssign);
                                    }
                                    else if (IsAddChamf2Assign == true)
                                    {
                                        ChamfTpOpAssign.StdAssign = ToolSearch.AddChamferNoExistToolResult.StdAssign;
                                        ChamfTpOpAssign.IsAddChamfCycle = true;
                                        ChamfTpOpAssign.IsExistTlCycle = false;
                                        ChamfTpOpAssign.CycleMcamOp = opLibDir + HoleStep.AddChamferCycle.NoExistToolCycle.CycleMcamOp;
                                        ChamfTpOpAssign.CycleMcamGp = HoleStep.AddChamferCycle.NoExistToolCycle.CycleMcamGp;
                                        ChamfTpOpAssign.McamOpLastModified = HoleStep.AddChamferCycle.NoExistToolCycle.McamOpLastModified;
                                        ChamfTpOpAssign.GroupOpNum = HoleStep.AddChamferCycle.NoExistToolCycle.OperationCount;
                                        SetOperationAssignCycleToolList(ToolSearch.AddChamferNoExistToolResult, ChamfTpOpAssign, ref listTpOpAssign);
                                    }
                                }

                                // Writes one error record per failing hole-group step, whether the
                                // failure came from normal machining, the chamfer or both. The
                                // message is the step's collected texts joined by new lines.
                                if (isErrorThis == true)
                                {
                                    TpOpAssignError optaerr = new TpOpAssignError();

                                    optaerr.HoleAssign = HlGrpAssgn;
                                    optaerr.ErrorMessage = string.Join(Environment.NewLine, listToolAssign);
                                    optaerr.Step = tpOpAssign.Step;
                                    errorTlAssgnList.Add(optaerr);
                                }
                            }
                        }
                    }
                }
            }

            // Written once after all groups, with the second LogString argument set to true,
            // unlike every per-step line.
            listMessages.Add(new LogString("穴属性定義に工具の割り当て 完了", true));
            // Operations follow merge order: first appearance of each group and step in
            // ToolSearchResult, then tree order, then normal before chamfer, with library order
            // inside each cycle. SortTpOperationList reorders them later.
            tpOperationList.OperationList = listTpOpAssign;

            return (isErrorResult);
        }

        /// <summary>
        /// For hole "H1" and a normal-cycle result at step 2, returns "H1 2段目 穴段加工サイクル" and sets
        /// strCycle to "穴段加工サイクル". Chamfer results use the chamfer label instead.
        /// </summary>
        private static string GetOpToolAssignMessage(HoleGroupAssignViewModel HlGrpAssgn, OpToolSearch OpTlRslt, ref string strCycle)
        {
            string tmp = (!OpTlRslt.IsAddChamfCycle ? "穴段加工サイクル" : "追加面取りサイクル");
            strCycle = tmp;
            string ret = HlGrpAssgn.HoleName + " " + OpTlRslt.Step.ToString() + "段目 " + tmp;
            return (ret);
        }

        /// <summary>
        /// Builds a three-line explanation of why no tool matched: the operation's cycle type, its
        /// tool type, and its tool selection condition.
        /// </summary>
        private static string GetNoFoundToolMessage(OpToolAssign optlAssgn)
        {

            // The cycle type is stored as an int and the tool type as an enum value, which is why
            // two different EnumConvertHelper lookups are used.
            string strMeth = "加工方法:" + EnumConvertHelper.GetEnumDescriptionFromInt<EnumCycleType>(optlAssgn.OpCycleType);

            string strTlType = "工具タイプ:" + EnumConvertHelper.GetEnumDescriptionFromValue<MCToolType>(optlAssgn.OpToolType);

            string strToolSelect = optlAssgn.OpToolSelect;
            string strCond = "工具選択条件:";

            // MAX_DIAM= is tested first because any text that contains it also contains DIAM=, so
            // the order of these tests decides the label. For example, "MAX_DIAM=10" with a
            // minimum depth of 20 reads "工具選択条件:最大直径=10mm 刃長=20mm以上".
            if (strToolSelect.IndexOf("MAX_DIAM=") >= 0)
            {
                // 検索条件の直径以上の工具を検索する場合
                strCond += strToolSelect.Replace("MAX_DIAM=", "最大直径=");
                strCond += "mm";

                strCond = strCond + " 刃長=" + optlAssgn.SearchMinDepth.ToString() + "mm以上";
            }
            else if (strToolSelect.IndexOf("DIAM=") >= 0)
            {
                // Only the first match of the key is relabelled; any other text in the selection
                // string stays as written, followed by the unit and the minimum flute length.
                strCond += strToolSelect.Replace("DIAM=", "直径=");
                strCond += "mm";
                strCond = strCond + " 刃長=" + optlAssgn.SearchMinDepth.ToString() + "mm以上";
            }
            else if (strToolSelect.IndexOf("SAME_OP_TOOL") >= 0)
            {
                strCond += "Opライブラリ工具";
            }

            // Selection text that matches none of the three patterns leaves the condition line as
            // the bare label.
            string sError = strMeth + Environment.NewLine + strTlType + Environment.NewLine + strCond;

            return (sError);
        }

        #endregion

        #region Sort and List TpOperationAssign

        /// <summary>
        /// 工具検索結果のツールごとに工程割当を作成してリストに追加する
        /// </summary>
        /// <param name="OpTlRslt"></param>
        /// <param name="TpOpAssign"></param>
        /// <param name="tpOperationAssigns"></param>
        private static void SetOperationAssignCycleToolList(OpToolSearch OpTlRslt, 
            TpOperationAssign TpOpAssign, ref ObservableCollection<TpOperationAssign> tpOperationAssigns)
        {
            // Expands one cycle result into operations. Each cycle step becomes a
            // TpOperationAssign built from the shared template and then receives that step's
            // operation data, its selected tool and its candidate tools. An empty CycleToolList
            // adds nothing.
            foreach (OpToolAssign OpTlAssgn in OpTlRslt.CycleToolList)
            {
                TpOperationAssign copyOpAssgn = new TpOperationAssign(TpOpAssign);
                // These fields come from the library operation, so two operations from the same
                // template differ only in these values and in their tools.
                copyOpAssgn.OpId = OpTlAssgn.OpId;
                copyOpAssgn.OpCycleType = OpTlAssgn.OpCycleType;
                copyOpAssgn.IsFinishOp = OpTlAssgn.IsFinishOp;
                copyOpAssgn.ClearanceInc = OpTlAssgn.ClearanceInc;
                copyOpAssgn.ClearancePln = OpTlAssgn.ClearancePln;
                copyOpAssgn.RetractInc = OpTlAssgn.RetractInc;
                copyOpAssgn.RetractPln = OpTlAssgn.RetractPln;
                copyOpAssgn.OpToolSelect = OpTlAssgn.OpToolSelect;
                copyOpAssgn.SearchMethod = OpTlAssgn.SearchMethod;
                copyOpAssgn.SearchDiam = OpTlAssgn.SearchDiam;
                copyOpAssgn.ToolTypeNum = OpTlAssgn.ToolTypeNum;

                // The selected tool is assigned first and then given the operation's tool type
                // text and number, so the operation and its UseTool report the same type.
                copyOpAssgn.UseTool = OpTlAssgn.SelectedTool;
                copyOpAssgn.UseTool.ToolType = OpTlAssgn.ToolTypeStr;
                copyOpAssgn.UseTool.ToolTypeNum = OpTlAssgn.ToolTypeNum;

                // The new List is replaced at once by the operation's own OtherTools, so the two
                // ForEach calls update the candidate objects held by the search result before they
                // are sorted.
                List<TpUseToolInfoViewModel> tmpOtherTools = new List<TpUseToolInfoViewModel>();
                tmpOtherTools = OpTlAssgn.OtherTools;
                tmpOtherTools.ForEach(tool => tool.ToolType = OpTlAssgn.ToolTypeStr);
                tmpOtherTools.ForEach(tool => tool.ToolTypeNum = OpTlAssgn.ToolTypeNum);
                // Candidates are ordered by ascending tool number. OrderBy keeps ties in their
                // search order, and ToList gives the operation a list of its own.
                copyOpAssgn.OtherTools = tmpOtherTools.OrderBy(tool => tool.ToolNum).ToList();

                tpOperationAssigns.Add(copyOpAssgn);
            }
        }


        /// <summary>
        /// Collects the search results of one hole-group step by cycle kind.
        /// SetSelectTooltoHoleGroup creates one per group and step and fills the remaining slots as
        /// further results arrive.
        /// </summary>
        public class GroupStepToolSearchResult
        {
            /// <summary>
            /// Seeds the merged record from the first result for this group and step, in the slot
            /// its chamfer and tool flags name. Slots not filled stay as empty OpToolSearch
            /// objects, so CycleToolList.Count reads 0.
            /// </summary>
            public GroupStepToolSearchResult(OpToolSearch OpTlRslt)
            {
                this.GroupId = OpTlRslt.GroupId;
                this.AssignId = OpTlRslt.AssignId;
                this.Step = OpTlRslt.Step;
                this.StepCycleExistToolResult = new OpToolSearch();
                this.StepCycleNoExistToolResult = new OpToolSearch();
                this.AddChamferExistToolResult = new OpToolSearch();
                this.AddChamferNoExistToolResult = new OpToolSearch();

                // Each result lands in exactly one of the four slots, chosen first by the chamfer
                // flag and then by the tool flag.
                if (OpTlRslt.IsAddChamfCycle == false)
                {
                    if (OpTlRslt.IsExistTlCycle) this.StepCycleExistToolResult = OpTlRslt;
                    else this.StepCycleNoExistToolResult = OpTlRslt;
                }
                else if (OpTlRslt.IsAddChamfCycle == true)
                {
                    if (OpTlRslt.IsExistTlCycle) this.AddChamferExistToolResult = OpTlRslt;
                    else this.AddChamferNoExistToolResult = OpTlRslt;
                }
            }

            /// <summary>穴定義グループNO</summary>
            public int GroupId { get; set; } = 0;

            /// <summary>穴属性割当NO</summary>
            public int AssignId { get; set; } = 0;

            /// <summary>穴段NO</summary>
            public int Step { get; set; } = 0;

            /// <summary>穴段加工工程の工具探索結果</summary>
            public OpToolSearch StepCycleExistToolResult { get; set; } = new OpToolSearch();

            /// <summary>穴段加工工程の工具探索結果</summary>
            public OpToolSearch StepCycleNoExistToolResult { get; set; } = new OpToolSearch();

            /// <summary>穴段追加面取り工程の工具探索結果</summary>
            public OpToolSearch AddChamferExistToolResult { get; set; } = new OpToolSearch();

            /// <summary>穴段追加面取り工程の工具探索結果</summary>
            public OpToolSearch AddChamferNoExistToolResult { get; set; } = new OpToolSearch();
        }
        #endregion

        #region Sort Operation List

        /// <summary>
        /// Orders the operations in three passes and returns a new list with SortedTpId numbered 0,
        /// 1, 2… in the final order. Pass one sorts the whole list by the chosen priority. Passes
        /// two and three only reorder items inside runs of neighbours that share the run keys, so
        /// the runs stay where pass one put them.
        /// </summary>
        public static TpOperationList SortTpOperationList(DrillExpressSettingsViewModel SettingsVM, TpOperationList TpOpList)
        {
            TpOperationList ret = new TpOperationList();

            //工程加工方法整列用-改善項目要望-穴加工方法の並びを任意にしたい　2024/8/2
            List<int> cycleTypeOrder = new List<int>();
            List<int> toolTypeOrder = new List<int>();
            //Cycle整列方法を出力用にセットしておく
            foreach (string str in SettingsVM.PathSortVM.CycleItems)
            {
                // Each description in the settings list becomes its enum number, and the position
                // in this list becomes the rank used by the sort keys.
                cycleTypeOrder.Add(EnumConvertHelper.GetEnumIntFromDescription<EnumCycleType>(str));
            }

            foreach (string str in SettingsVM.PathSortVM.TlTypeItems)
            {
                // Same for tool types. A type missing from the list gets -1 from IndexOf and
                // therefore sorts before every listed type.
                toolTypeOrder.Add(EnumConvertHelper.GetEnumIntFromDescription<MCToolType>(str));
            }

            List<TpOperationAssign> tpOplist = new List<TpOperationAssign>();

            // A plain list copy of the incoming operations; the incoming TpOperationList is not
            // reordered.
            tpOplist = TpOpList.OperationList.ToList();

            //1. 工程優先 / 工具優先 / 穴グループ加工優先の並び順
            SortingCriteria<TpOperationAssign> SortProiority = new SortingCriteria<TpOperationAssign>();
            // Priority 1 sorts by tool-type rank, cycle rank and tool number before solid and
            // plane. Priority 2 puts solid and plane first. Priority 3 also starts with solid and
            // plane but then sorts by group, keeping one hole group's operations together. Any
            // other priority value adds no keys, and pass one keeps the incoming order.
            if (SettingsVM.PathSortVM.PathSortPriority == SettingPathSortViewModel.PathSortPriorityType.PsPriority1)
            {
                // Ranks come from the settings order, not from enum values. If the tool-type list
                // names types A then B, A ranks 0, B ranks 1, and an unlisted type ranks -1.
                SortProiority.SortOrders.Add((item => toolTypeOrder.IndexOf(item.ToolTypeNum), IsDescending: false));
                SortProiority.SortOrders.Add((item => cycleTypeOrder.IndexOf(item.OpCycleType), IsDescending: false));
                SortProiority.SortOrders.Add((item => item.UseTool.ToolNum, IsDescending: false));
                SortProiority.SortOrders.Add((item => item.SldTag, IsDescending: false));
                SortProiority.SortOrders.Add((item => item.HolePlane, IsDescending: false));
            }
            else if (SettingsVM.PathSortVM.PathSortPriority == SettingPathSortViewModel.PathSortPriorityType.PsPriority2)
            {
                SortProiority.SortOrders.Add((item => item.SldTag, IsDescending: false));
                SortProiority.SortOrders.Add((item => item.HolePlane, IsDescending: false));
                SortProiority.SortOrders.Add((item => toolTypeOrder.IndexOf(item.ToolTypeNum), IsDescending: false));
                SortProiority.SortOrders.Add((item => cycleTypeOrder.IndexOf(item.OpCycleType), IsDescending: false));
                SortProiority.SortOrders.Add((item => item.UseTool.ToolNum, IsDescending: false));
            }
            else if (SettingsVM.PathSortVM.PathSortPriority == SettingPathSortViewModel.PathSortPriorityType.PsPriority3)
            {
                SortProiority.SortOrders.Add((item => item.SldTag, IsDescending: false));
                SortProiority.SortOrders.Add((item => item.HolePlane, IsDescending: false));
                SortProiority.SortOrders.Add((item => item.GroupId, IsDescending: false));
                SortProiority.SortOrders.Add((item => toolTypeOrder.IndexOf(item.ToolTypeNum), IsDescending: false));
                SortProiority.SortOrders.Add((item => cycleTypeOrder.IndexOf(item.OpCycleType), IsDescending: false));
            }


            // The sort is stable, so operations that are equal on every key keep the order
            // produced by SetSelectTooltoHoleGroup.
            List<TpOperationAssign> tpOplistProirity = ApplySortingCriteria(tpOplist, SortProiority).ToList();


            //2.サイクルにより、工具タイプ下の条件から小径工具順序で並べる
            SortingCriteria<TpOperationAssign> SortDrill = new SortingCriteria<TpOperationAssign>();
            // Only ToolDiam criteria are used in this pass. Each adds a tool-diameter key, with
            // the criterion's Descent as the direction.
            SortingCriteria<TpOperationAssign> SortMill = new SortingCriteria<TpOperationAssign>();
            foreach (var criteria in SettingsVM.PathSortVM.CriteriaDrillItems)
            {
                if (criteria.OrderType == "ToolDiam")
                {
                    SortDrill.SortOrders.Add((item => item.UseTool.TlDiam , criteria.Descent));
                }
            }
            foreach (var criteria in SettingsVM.PathSortVM.CriteriaMillItems)
            {
                if (criteria.OrderType == "ToolDiam")
                {
                    SortMill.SortOrders.Add((item => item.UseTool.TlDiam, criteria.Descent));
                }
            }



            List<List<TpOperationAssign>> tpOplistCategory = new List<List<TpOperationAssign>>();
            List<TpOperationAssign> singleList = new List<TpOperationAssign>();

            // A run ends when cycle type, tool type, solid or plane changes from the run's first
            // item, and each run is sorted by tool diameter. For example, a drill run with
            // diameters 10, 5 and 8 in ascending order becomes 5, 8, 10.
            foreach (var item in tpOplistProirity)
            {
                if (singleList.Count > 0 && 
                    (singleList[0].OpCycleType != item.OpCycleType
                    || singleList[0].ToolTypeNum != item.ToolTypeNum
                    || singleList[0].SldTag != item.SldTag ||
                    singleList[0].HolePlane != item.HolePlane))
                {
                    // Cycle types below 100 use the drill criteria and all others use the mill
                    // criteria. The first item decides for the whole run, which works because
                    // cycle type is one of the run keys.
                    if(singleList[0].OpCycleType < 100)
                        tpOplistCategory.Add(ApplySortingCriteria(singleList, SortDrill).ToList());
                    else
                        tpOplistCategory.Add(ApplySortingCriteria(singleList, SortMill).ToList());
                    // Clearing is possible only because ToList above has already copied the sorted
                    // run; the ordered sequence is evaluated lazily and would otherwise read the
                    // emptied list.
                    singleList.Clear();
                }

                // The current item always joins the run, either continuing the old one or starting
                // the new one.
                singleList.Add(item);
            }
            // The last run has no following item to close it, so it is sorted and added after the
            // loop.
            if (singleList.Count > 0)
            {
                if (singleList[0].OpCycleType < 100)
                    tpOplistCategory.Add(ApplySortingCriteria(singleList, SortDrill).ToList());
                else
                    tpOplistCategory.Add(ApplySortingCriteria(singleList, SortMill).ToList());
            }

            // The list is rebuilt from the sorted runs, in the runs' original order, ready for
            // pass three.
            tpOplistProirity.Clear();

            foreach (var list in tpOplistCategory)
            {
                foreach (var item in list)
                {
                    tpOplistProirity.Add(item);
                }
            }
            // Emptied so pass three can reuse it for its own runs.
            tpOplistCategory.Clear();

            //3.サイクルにより、工具番号下の条件から深い順又は浅い順に穴をソートする
            //イメージ図と改善項目1006の記載では、深い穴が上階層に見えるが改善項目470(浅い穴から加工:浅い穴を上階層に表示)正しいと判断
            //3.Cycleにより、工具タイプ下の条件　Geometry/穴深さ順,Z位置順は、単にマテハン工程が先に整列されないように調整と判断
            SortDrill = new SortingCriteria<TpOperationAssign>();
            // Pass three keys: HoleDepth sorts by cumulative depth and StartHeight by the hole's
            // start Z, each in its criterion's direction and in the order the criteria are listed.
            // Other order types are ignored in this pass.
            SortMill = new SortingCriteria<TpOperationAssign>();
            foreach (var criteria in SettingsVM.PathSortVM.CriteriaDrillItems)
            {
                switch (criteria.OrderType)
                {
                    case "HoleDepth":
                        SortDrill.SortOrders.Add((item => item.CumuloDepth , criteria.Descent));
                        break;

                    case "StartHeight":
                        SortDrill.SortOrders.Add((item => item.HoleStartZ , criteria.Descent));
                        break;
                }
            }

            foreach (var criteria in SettingsVM.PathSortVM.CriteriaMillItems)
            {
                switch (criteria.OrderType)
                {
                    case "HoleDepth":
                        SortMill.SortOrders.Add((item => item.CumuloDepth, criteria.Descent));
                        break;

                    case "StartHeight":
                        SortMill.SortOrders.Add((item => item.HoleStartZ, criteria.Descent));
                        break;
                }
            }
            // A fresh list, because the last run of pass two is still referenced inside
            // tpOplistCategory.
            singleList = new List<TpOperationAssign>();

            foreach (var item in tpOplistProirity)
            {
                // Runs are narrower here: tool number and tool name must match as well, so holes
                // are reordered by depth or start height only within one tool's operations on one
                // plane of one solid.
                if (singleList.Count > 0 &&
                    (singleList[0].OpCycleType != item.OpCycleType
                    || singleList[0].ToolTypeNum != item.ToolTypeNum
                    || singleList[0].UseTool.ToolNum != item.UseTool.ToolNum
                    || singleList[0].UseTool.ToolName != item.UseTool.ToolName
                    || singleList[0].SldTag != item.SldTag
                    || singleList[0].HolePlane != item.HolePlane))
                {
                    if (singleList[0].OpCycleType < 100)
                        tpOplistCategory.Add(ApplySortingCriteria(singleList, SortDrill).ToList());
                    else
                        tpOplistCategory.Add(ApplySortingCriteria(singleList, SortMill).ToList());
                    singleList.Clear();
                }

                singleList.Add(item);
            }
            if (singleList.Count > 0)
            {
                if (singleList[0].OpCycleType < 100)
                    tpOplistCategory.Add(ApplySortingCriteria(singleList, SortDrill).ToList());
                else
                    tpOplistCategory.Add(ApplySortingCriteria(singleList, SortMill).ToList());
            }

            // Numbers follow the final order from 0. The preview trees number from 1, and the move
            // methods convert back with OperNumber - 1.
            int iIdorder = 0;
            foreach (var list in tpOplistCategory)
            {
                foreach (var item in list)
                {
                    item.SortedTpId = iIdorder;
                    // The returned list holds the same operation objects, with their SortedTpId
                    // updated in place.
                    ret.OperationList.Add(item);
                    iIdorder++;
                }
            }
            return (ret);
        }

        /// <summary>
        /// A list of sort keys, each a selector returning object plus a descending flag. The first
        /// entry is the primary key, and each later one breaks ties left by the keys before it.
        /// Keys are compared as object by the default comparer, so each selector must return a
        /// comparable value.
        /// </summary>
        public class SortingCriteria<T>
        {
            public List<(Func<T, object>, bool isDescending)> SortOrders { get; } = new List<(Func<T, object>, bool isDescending)>();
        }
        /// <summary>
        /// Chains OrderBy/ThenBy in the order the criteria were added. LINQ ordering is stable, so
        /// items that tie on every key keep their incoming order. With no criteria the incoming
        /// order is kept as it is.
        /// </summary>
        private static IOrderedEnumerable<T> ApplySortingCriteria<T>(
            IEnumerable<T> source,
            SortingCriteria<T> sortingCriteria)
        {
            // null means no key has been applied yet; the first key starts OrderBy and every later
            // key adds ThenBy.
            IOrderedEnumerable<T> orderedCollection = null;

            foreach (var sortOrder in sortingCriteria.SortOrders)
            {
                if (orderedCollection == null)
                {
                    orderedCollection = sortOrder.isDescending
                        ? source.OrderByDescending(sortOrder.Item1)
                        : source.OrderBy(sortOrder.Item1);
                }
                else
                {
                    orderedCollection = sortOrder.isDescending
                        ? orderedCollection.ThenByDescending(sortOrder.Item1)
                        : orderedCollection.ThenBy(sortOrder.Item1);
                }
            }

            return orderedCollection ?? source.OrderBy(item => 0);
        }
        #endregion

        #region Set and Move

        /// <summary>
        /// Builds the solid &gt; plane &gt; tool preview tree from the already ordered list by
        /// cutting it into runs. A node is opened when its key differs from the current one, so a
        /// solid, plane or tool that returns later in the list gets a second node. The tree mirrors
        /// the list order and does no regrouping.
        /// </summary>
        public static ObservableCollection<TpOperationSolidViewModel> SetSolidPlaneToolTree(TpOperationList tpOperationList)
        {
            ObservableCollection<TpOperationSolidViewModel> ret = new ObservableCollection<TpOperationSolidViewModel>();

            int iOrder = 0;
            int iSldCount = 0;
            int iPlnCount = 0;
            int iToolCount = 0;

            // These hold the currently open node at each level; each operation's keys are compared
            // against them.
            TpOperationSolidViewModel tpSolidVM = new TpOperationSolidViewModel();
            TpOperationPlaneViewModel tpPlaneVM = new TpOperationPlaneViewModel();
            TpOperationToolViewModel tpToolVM = new TpOperationToolViewModel();
            //Cycle別に選択したツールのツールパス一覧を表示
            foreach (TpOperationAssign tpAssign in tpOperationList.OperationList)
            {
                TpOperationViewModel tpOpVM = new TpOperationViewModel();
                // iOrder is 1-based and matches SortedTpId + 1 when the list was numbered by
                // sorting or by a move.
                iOrder += 1;
                tpOpVM.OperNumber = iOrder;

                bool IsSolidFlg = false;
                bool IsPlaneFlg = false;
                bool IsToolFlg = false;

                if (tpSolidVM.SldTag != tpAssign.SldTag)
                {
                    tpSolidVM = new TpOperationSolidViewModel();
                    // A new solid also starts new plane and tool nodes, so the runs below it never
                    // continue the previous solid's nodes.
                    tpPlaneVM = new TpOperationPlaneViewModel();
                    tpToolVM = new TpOperationToolViewModel();
                    tpSolidVM.SldTag = tpAssign.SldTag;
                    tpSolidVM.SldName = tpAssign.SldName;
                    IsSolidFlg = true;
                    iSldCount = 0;
                }


                // IsSolidFlg forces a new plane node even when the same plane id appears under two
                // solids in a row.
                if (tpPlaneVM.PlaneId != tpAssign.HolePlane || IsSolidFlg == true)
                {
                    tpPlaneVM = new TpOperationPlaneViewModel();
                    // A new tool node is created together with the plane, so the tool test below
                    // compares against a blank node rather than the previous plane's tool.
                    tpToolVM = new TpOperationToolViewModel();
                    tpPlaneVM.PlaneId = tpAssign.HolePlane;
                    tpPlaneVM.PlaneName = tpAssign.PlaneName;
                    IsPlaneFlg = true;
                    iPlnCount = 0;
                }

                // Tool identity is tool number plus tool name; if either changes, a new tool node
                // starts.
                if ( tpToolVM.ToolName != tpAssign.UseTool.ToolName
                    || tpToolVM.ToolNumber != tpAssign.UseTool.ToolNum)
                {
                    tpToolVM = new TpOperationToolViewModel();
                    IsToolFlg = true;
                    iToolCount = 0;

                    tpToolVM.ToolNumber = tpAssign.UseTool.ToolNum;
                    // The display type is the numeric tool type cast to MCToolTypeJpn and printed
                    // by name. A number with no member in that enum prints as the number itself.
                    tpToolVM.ToolType = Enum.ToObject(typeof(MCToolTypeJpn), tpAssign.ToolTypeNum).ToString();
                    tpToolVM.ToolName = tpAssign.UseTool.ToolName;
                    tpToolVM.IsAssembly = tpAssign.UseTool.IsAssembly;
                }

                // Each tree entry is built from the assignment together with its 1-based position.
                tpOpVM = new TpOperationViewModel(tpAssign, iOrder);

                tpToolVM.ToolOperationList.Add(tpOpVM);

                // Counters restart with each new node, so after the loop every node's count equals
                // the number of operations under it. The prefix ++ includes the current operation.
                tpSolidVM.SolidOperationCount = ++iSldCount;
                tpPlaneVM.PlaneOperationCount = ++iPlnCount;
                tpToolVM.ToolOperationCount = ++iToolCount;

                // Nodes are attached to their parent when they are created and are filled by later
                // operations through the same references, so adding them on the first operation
                // loses nothing.
                if (IsToolFlg == true)
                {
                    tpPlaneVM.PlaneTpToolList.Add(tpToolVM);
                }
                if (IsPlaneFlg == true)
                {
                    tpSolidVM.SldTpPlaneList.Add(tpPlaneVM);
                }
                if (IsSolidFlg == true)
                {
                    ret.Add(tpSolidVM);
                }
            }
            return (ret);
        }

        /// <summary>
        /// Uses the same run cutting as SetSolidPlaneToolTree, with the tool above the plane: solid
        /// &gt; tool &gt; plane, and operations hanging from the plane nodes.
        /// </summary>
        public static ObservableCollection<TpOperationSolidViewModel> SetSolidToolPlaneTree(TpOperationList tpOperationList)
        {
            ObservableCollection<TpOperationSolidViewModel> ret = new ObservableCollection<TpOperationSolidViewModel>();

            int iOrder = 0;
            int iSldCount = 0;
            int iPlnCount = 0;
            int iToolCount = 0;

            TpOperationSolidViewModel tpSolidVM = new TpOperationSolidViewModel();
            TpOperationPlaneViewModel tpPlaneVM = new TpOperationPlaneViewModel();
            TpOperationToolViewModel tpToolVM = new TpOperationToolViewModel();
            //Cycle別に選択したツールのツールパス一覧を表示
            foreach (TpOperationAssign tpAssign in tpOperationList.OperationList)
            {
                TpOperationViewModel tpOpVM = new TpOperationViewModel();
                iOrder += 1;
                tpOpVM.OperNumber = iOrder;

                bool IsSolidFlg = false;
                bool IsPlaneFlg = false;
                bool IsToolFlg = false;


                if (tpSolidVM.SldTag != tpAssign.SldTag)
                {
                    tpSolidVM = new TpOperationSolidViewModel();
                    // A new solid resets both lower levels, so its first operation opens a tool
                    // node and a plane node of its own.
                    tpToolVM = new TpOperationToolViewModel();
                    tpPlaneVM = new TpOperationPlaneViewModel();
                    tpSolidVM.SldTag = tpAssign.SldTag;
                    tpSolidVM.SldName = tpAssign.SldName;
                    IsSolidFlg = true;
                    iSldCount = 0;
                }

                // A tool change also creates a blank plane node, so the plane test below opens a
                // fresh plane under the new tool.
                if (tpToolVM.ToolName != tpAssign.UseTool.ToolName
                    || tpToolVM.ToolNumber != tpAssign.UseTool.ToolNum)
                {
                    tpToolVM = new TpOperationToolViewModel();
                    tpPlaneVM = new TpOperationPlaneViewModel();
                    IsToolFlg = true;
                    iToolCount = 0;

                    tpToolVM.ToolNumber = tpAssign.UseTool.ToolNum;
                    tpToolVM.ToolType = Enum.ToObject(typeof(MCToolTypeJpn), tpAssign.ToolTypeNum).ToString();
                    tpToolVM.ToolName = tpAssign.UseTool.ToolName;
                    tpToolVM.IsAssembly = tpAssign.UseTool.IsAssembly;
                }

                if (tpPlaneVM.PlaneId != tpAssign.HolePlane || IsSolidFlg == true)
                {
                    tpPlaneVM = new TpOperationPlaneViewModel();
                    tpPlaneVM.PlaneId = tpAssign.HolePlane;
                    tpPlaneVM.PlaneName = tpAssign.PlaneName;
                    IsPlaneFlg = true;
                    iPlnCount = 0;
                }

                tpOpVM = new TpOperationViewModel(tpAssign, iOrder);

                // Operations attach to the plane node here, and tool nodes receive planes.
                tpPlaneVM.PlaneTpOperationList.Add(tpOpVM);


                tpSolidVM.SolidOperationCount = ++iSldCount;
                tpPlaneVM.PlaneOperationCount = ++iPlnCount;
                tpToolVM.ToolOperationCount = ++iToolCount;

                // The order of attaching, plane to tool and tool to solid, follows this layout's
                // nesting.
                if (IsPlaneFlg == true)
                {
                    tpToolVM.ToolPlaneList.Add(tpPlaneVM);
                }
                if (IsToolFlg == true)
                {
                    tpSolidVM.SldTpToolList.Add(tpToolVM);
                }
                if (IsSolidFlg == true)
                {
                    ret.Add(tpSolidVM);
                }

            }
            return (ret);
        }

        /// <summary>
        /// Puts the tool at the top: tool &gt; solid &gt; plane. A tool change resets all three
        /// counters and creates blank solid and plane holders, so the tests below open fresh child
        /// nodes under the new tool.
        /// </summary>
        public static ObservableCollection<TpOperationToolViewModel> SetToolSolidPlaneTree(TpOperationList tpOperationList)
        {
            ObservableCollection<TpOperationToolViewModel> ret = new ObservableCollection<TpOperationToolViewModel>();

            int iOrder = 0;
            int iSldCount = 0;
            int iPlnCount = 0;
            int iToolCount = 0;
            TpOperationSolidViewModel tpSolidVM = new TpOperationSolidViewModel();
            TpOperationPlaneViewModel tpPlaneVM = new TpOperationPlaneViewModel();
            TpOperationToolViewModel tpToolVM = new TpOperationToolViewModel();
            //Cycle別に選択したツールのツールパス一覧を表示
            foreach (TpOperationAssign tpAssign in tpOperationList.OperationList)
            {
                TpOperationViewModel tpOpVM = new TpOperationViewModel();
                iOrder += 1;
                tpOpVM.OperNumber = iOrder;

                bool IsSolidFlg = false;
                bool IsPlaneFlg = false;
                bool IsToolFlg = false;

                if (tpToolVM.ToolName != tpAssign.UseTool.ToolName
                    || tpToolVM.ToolNumber != tpAssign.UseTool.ToolNum)
                {
                    tpToolVM = new TpOperationToolViewModel();
                    tpSolidVM = new TpOperationSolidViewModel();
                    tpPlaneVM = new TpOperationPlaneViewModel();
                    IsToolFlg = true;
                    iToolCount = 0;
                    iSldCount = 0;
                    iPlnCount = 0;

                    tpToolVM.ToolNumber = tpAssign.UseTool.ToolNum;
                    tpToolVM.ToolType = Enum.ToObject(typeof(MCToolTypeJpn), tpAssign.ToolTypeNum).ToString();
                    tpToolVM.ToolName = tpAssign.UseTool.ToolName;
                    tpToolVM.IsAssembly = tpAssign.UseTool.IsAssembly;
                }

                // Solid runs are cut within one tool run, so the same solid under two tools
                // appears once under each.
                if (tpSolidVM.SldTag != tpAssign.SldTag)
                {
                    tpSolidVM = new TpOperationSolidViewModel();
                    tpPlaneVM = new TpOperationPlaneViewModel();
                    tpSolidVM.SldTag = tpAssign.SldTag;
                    tpSolidVM.SldName = tpAssign.SldName;
                    IsSolidFlg = true;
                    iSldCount = 0;
                    iPlnCount = 0;
                }

                // A new solid forces a new plane node even when the plane id repeats.
                if (tpPlaneVM.PlaneId != tpAssign.HolePlane || IsSolidFlg == true)
                {
                    tpPlaneVM = new TpOperationPlaneViewModel();
                    tpPlaneVM.PlaneId = tpAssign.HolePlane;
                    tpPlaneVM.PlaneName = tpAssign.PlaneName;
                    IsPlaneFlg = true;
                    iPlnCount = 0;
                }

                tpOpVM = new TpOperationViewModel(tpAssign, iOrder);

                tpPlaneVM.PlaneTpOperationList.Add(tpOpVM);

                tpSolidVM.SolidOperationCount = ++iSldCount;
                tpPlaneVM.PlaneOperationCount = ++iPlnCount;
                tpToolVM.ToolOperationCount = ++iToolCount;

                if (IsPlaneFlg == true)
                {
                    tpSolidVM.SldTpPlaneList.Add(tpPlaneVM);
                }
                if (IsSolidFlg == true)
                {
                    // Solids are attached to the current tool node, and tools become the roots of
                    // the returned tree.
                    tpToolVM.ToolSolidList.Add(tpSolidVM);
                }
                if (IsToolFlg == true)
                {
                    ret.Add(tpToolVM);
                }
            }
            return (ret);
        }

        /// <summary>
        /// The flat variant has only tool nodes, each listing its run of operations directly.
        /// Consecutive operations with the same tool number and name share one node.
        /// </summary>
        public static ObservableCollection<TpOperationToolViewModel> SetToolOnlyTree(TpOperationList tpOperationList)
        {
            ObservableCollection<TpOperationToolViewModel> ret = new ObservableCollection<TpOperationToolViewModel>();

            int iOrder = 0;
            int iToolCount = 0;
            TpOperationToolViewModel tpToolVM = new TpOperationToolViewModel();

            //Cycle別に選択したツールのツールパス一覧を表示
            foreach (TpOperationAssign tpAssign in tpOperationList.OperationList)
            {
                TpOperationViewModel tpOpVM = new TpOperationViewModel();
                iOrder += 1;
                tpOpVM.OperNumber = iOrder;

                bool IsToolFlg = false;

                // Only tool identity cuts runs here, so solid and plane changes inside a tool run
                // do not split the node.
                if (tpToolVM.ToolName != tpAssign.UseTool.ToolName
                    || tpToolVM.ToolNumber != tpAssign.UseTool.ToolNum)
                {
                    tpToolVM = new TpOperationToolViewModel();
                    IsToolFlg = true;
                    iToolCount = 0;

                    tpToolVM.ToolNumber = tpAssign.UseTool.ToolNum;
                    tpToolVM.ToolType = Enum.ToObject(typeof(MCToolTypeJpn), tpAssign.ToolTypeNum).ToString();
                    tpToolVM.ToolName = tpAssign.UseTool.ToolName;
                    tpToolVM.IsAssembly = tpAssign.UseTool.IsAssembly;
                }

                tpOpVM = new TpOperationViewModel(tpAssign, iOrder);

                tpToolVM.ToolOperationList.Add(tpOpVM);


                tpToolVM.ToolOperationCount = ++iToolCount;

                if (IsToolFlg == true)
                {
                    ret.Add(tpToolVM);
                }
            }
            return (ret);
        }

        /// <summary>
        /// Calls Swap on the two list positions and then renumbers every SortedTpId to its index,
        /// so positions and ids agree again for the next tree build or move.
        /// </summary>
        public static void MoveTpOperationByOperation(int moveId, int destId, ref TpOperationList tpOperationList)
        {
            //SortTpIdを入れ替える
            tpOperationList.OperationList.Swap(moveId, destId);

            //SortTpIdを入れなおし
            int i = 0;
            // Renumbering covers the whole list, including operations that were not moved.
            foreach (TpOperationAssign item in tpOperationList.OperationList)
            {
                item.SortedTpId = i;
                i++;
            }
        }

        /// <summary>
        /// Moves all operations of one tool node above the run just before it, or below the run
        /// just after it, and MoveMultiTpOperations performs the swaps. Cases 0 and 3 read
        /// ToolOperationList, which is filled by SetSolidPlaneToolTree and SetToolOnlyTree. Case 1
        /// reads ToolPlaneList from SetSolidToolPlaneTree, and case 2 reads ToolSolidList from
        /// SetToolSolidPlaneTree.
        /// </summary>
        public static void MoveTpOperationByTool(TpOperationToolViewModel moveToolVM, int iPreviewMode, bool IsMoveUpper, ref TpOperationList tpOperationList)
        {
            List<int> moveOpIds = new List<int>();
            List<int> destOpIds = new List<int>();
            switch (iPreviewMode)
            {
                case 0:

                    foreach (TpOperationViewModel item in moveToolVM.ToolOperationList)
                    {
                        // OperNumber is 1-based, so subtracting 1 gives the list position. Because
                        // each node comes from one contiguous run, the ids form an ascending,
                        // gap-free block.
                        moveOpIds.Add(item.OperNumber - 1);
                    }
                    if (IsMoveUpper)
                    {
                        TpOperationAssign item1 = new TpOperationAssign();
                        TpUseToolInfoViewModel UseToolupper = new TpUseToolInfoViewModel();
                        // Upward search: walking the list backwards, item1 becomes the block's
                        // first operation once that operation is reached, and every operation
                        // before it is tested from then on. The operation directly above the block
                        // supplies the reference tool. Positions are collected while an operation
                        // has that tool and the block's solid and plane, so a block at 5–6 with
                        // matching operations at 3–4 gives 4, 3.
                        foreach (TpOperationAssign item in tpOperationList.OperationList.Reverse())
                        {
                            // The operation directly above is captured before the run test in the
                            // same pass, so its tool matches by construction; it still needs the
                            // block's solid and plane.
                            if (item.SortedTpId == moveOpIds.First() - 1)
                            {
                                UseToolupper = item.UseTool;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                // The first operation that fails stops the scan, so only a
                                // contiguous run next to the block is collected.
                                if (item.UseTool.ToolNum == UseToolupper.ToolNum && item.UseTool.ToolName == UseToolupper.ToolName && item.SldTag == item1.SldTag && item.HolePlane == item1.HolePlane)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            // Set after the tests, so the block's own first operation is never
                            // added to destOpIds. When the block starts the list nothing precedes
                            // it, destOpIds stays empty and nothing moves.
                            if (item.SortedTpId == moveOpIds.First())
                            {
                                item1 = item;
                            }
                        }
                    }
                    else
                    {
                        // The downward search mirrors the upward one in list order. The block's
                        // last operation becomes item1, the operation right after it supplies the
                        // reference tool, and positions are collected in ascending order while
                        // tool, solid and plane keep matching.
                        TpOperationAssign item1 = new TpOperationAssign();
                        TpUseToolInfoViewModel UseToollower = new TpUseToolInfoViewModel();
                        foreach (TpOperationAssign item in tpOperationList.OperationList)
                        {
                            if (item.SortedTpId == moveOpIds.Last() + 1)
                            {
                                UseToollower = item.UseTool;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.UseTool.ToolNum == UseToollower.ToolNum && item.UseTool.ToolName == UseToollower.ToolName && item.SldTag == item1.SldTag && item.HolePlane == item1.HolePlane)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.Last())
                            {
                                item1 = item;
                            }
                        }

                    }
                    break;
                case 1:
                    // In mode 1 tool nodes sit under a solid with planes below them, so operations
                    // are collected through each plane. The neighbouring run must share the
                    // reference tool and the block's solid, but it may cross planes.
                    foreach (TpOperationPlaneViewModel planeVM in moveToolVM.ToolPlaneList)
                    {
                        foreach (TpOperationViewModel tpOpVM in planeVM.PlaneTpOperationList)
                        {
                            moveOpIds.Add(tpOpVM.OperNumber - 1);
                        }
                    }
                    if (IsMoveUpper)
                    {
                        TpOperationAssign item1 = new TpOperationAssign();
                        TpUseToolInfoViewModel UseToolupper = new TpUseToolInfoViewModel();
                        foreach (TpOperationAssign item in tpOperationList.OperationList.Reverse())
                        {
                            if (item.SortedTpId == moveOpIds.First() - 1)
                            {
                                UseToolupper = item.UseTool;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.UseTool.ToolNum == UseToolupper.ToolNum && item.UseTool.ToolName == UseToolupper.ToolName && item.SldTag == item1.SldTag)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.First())
                            {
                                item1 = item;
                            }
                        }
                    }
                    else
                    {
                        TpOperationAssign item1 = new TpOperationAssign();
                        TpUseToolInfoViewModel UseToollower = new TpUseToolInfoViewModel();
                        foreach (TpOperationAssign item in tpOperationList.OperationList)
                        {
                            if (item.SortedTpId == moveOpIds.Last() + 1)
                            {
                                UseToollower = item.UseTool;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.UseTool.ToolNum == UseToollower.ToolNum && item.UseTool.ToolName == UseToollower.ToolName && item.SldTag == item1.SldTag)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.Last())
                            {
                                item1 = item;
                            }
                        }

                    }
                    break;
                case 2:
                    // In mode 2 tool nodes are at the top level, so operations are gathered
                    // through solids and planes. The neighbouring run only has to share the
                    // reference tool; solid and plane are ignored.
                    foreach (TpOperationSolidViewModel solidVM in moveToolVM.ToolSolidList)
                    {
                        foreach (TpOperationPlaneViewModel tpPlnVM in solidVM.SldTpPlaneList)
                        {
                            foreach (TpOperationViewModel tpOpVM in tpPlnVM.PlaneTpOperationList)
                            {
                                moveOpIds.Add(tpOpVM.OperNumber - 1);
                            }
                        }
                    }
                    if (IsMoveUpper)
                    {
                        TpOperationAssign item1 = new TpOperationAssign();
                        TpUseToolInfoViewModel UseToolupper = new TpUseToolInfoViewModel();
                        foreach (TpOperationAssign item in tpOperationList.OperationList.Reverse())
                        {
                            if (item.SortedTpId == moveOpIds.First() - 1)
                            {
                                UseToolupper = item.UseTool;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.UseTool.ToolNum == UseToolupper.ToolNum && item.UseTool.ToolName == UseToolupper.ToolName)
                                    destOpIds.Add(item.SortedTpId);
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.First())
                            {
                                item1 = item;
                            }
                        }
                    }
                    else
                    {
                        TpOperationAssign item1 = new TpOperationAssign();
                        TpUseToolInfoViewModel UseToollower = new TpUseToolInfoViewModel();
                        foreach (TpOperationAssign item in tpOperationList.OperationList)
                        {
                            if (item.SortedTpId == moveOpIds.Last() + 1)
                            {
                                UseToollower = item.UseTool;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.UseTool.ToolNum == UseToollower.ToolNum && item.UseTool.ToolName == UseToollower.ToolName)
                                    destOpIds.Add(item.SortedTpId);
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.Last())
                            {
                                item1 = item;
                            }
                        }

                    }
                    break;
                case 3:
                    // In mode 3 operations hang directly from the tool node, and the neighbouring
                    // run is again matched on tool alone.
                    foreach (TpOperationViewModel tpOpVM in moveToolVM.ToolOperationList)
                    {
                        moveOpIds.Add(tpOpVM.OperNumber - 1);
                    }
                    if (IsMoveUpper)
                    {
                        TpOperationAssign item1 = new TpOperationAssign();
                        TpUseToolInfoViewModel UseToolupper = new TpUseToolInfoViewModel();
                        foreach (TpOperationAssign item in tpOperationList.OperationList.Reverse())
                        {
                            if (item.SortedTpId == moveOpIds.First() - 1)
                            {
                                UseToolupper = item.UseTool;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.UseTool.ToolNum == UseToolupper.ToolNum && item.UseTool.ToolName == UseToolupper.ToolName)
                                    destOpIds.Add(item.SortedTpId);
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.First())
                            {
                                item1 = item;
                            }
                        }
                    }
                    else
                    {
                        TpOperationAssign item1 = new TpOperationAssign();
                        TpUseToolInfoViewModel UseToollower = new TpUseToolInfoViewModel();
                        foreach (TpOperationAssign item in tpOperationList.OperationList)
                        {
                            if (item.SortedTpId == moveOpIds.Last() + 1)
                            {
                                UseToollower = item.UseTool;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.UseTool.ToolNum == UseToollower.ToolNum && item.UseTool.ToolName == UseToollower.ToolName)
                                    destOpIds.Add(item.SortedTpId);
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.Last())
                            {
                                item1 = item;
                            }
                        }

                    }
                    break;
            }
            // When destOpIds is empty the swaps are skipped and only the renumbering runs.
            MoveMultiTpOperations(moveOpIds, destOpIds, IsMoveUpper, ref tpOperationList);
        }

        /// <summary>
        /// Moves the operations of one plane node past the adjacent run of the neighbouring plane.
        /// As in MoveTpOperationByTool, the mode decides which child lists hold the operations and
        /// which keys the run must share.
        /// </summary>
        public static void MoveTpOperationByPlane(TpOperationPlaneViewModel movePlaneVM, int iPreviewMode, bool IsMoveUpper, ref TpOperationList tpOperationList)
        {
            List<int> moveOpIds = new List<int>();
            List<int> destOpIds = new List<int>();
            switch (iPreviewMode)
            {
                case 0:
                    foreach (TpOperationToolViewModel toolVM in movePlaneVM.PlaneTpToolList)
                    {
                        foreach (TpOperationViewModel tpOpVM in toolVM.ToolOperationList)
                        {
                            moveOpIds.Add(tpOpVM.OperNumber - 1);
                        }
                    }
                    if (IsMoveUpper)
                    {
                        TpOperationAssign item1 = new TpOperationAssign();

                        // Holds the plane of the operation directly above the block. The run
                        // continues while operations keep that plane and the block's solid.
                        long HolePlanelower = 0;
                        foreach (TpOperationAssign item in tpOperationList.OperationList.Reverse())
                        {
                            if (item.SortedTpId == moveOpIds.First() - 1)
                            {
                                HolePlanelower = item.HolePlane;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                // Tool is not compared in mode 0, because the plane node sits
                                // above its tools and moves with all of them.
                                if (item.SldTag == item1.SldTag && item.HolePlane == HolePlanelower)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.First())
                            {
                                item1 = item;
                            }
                        }
                    }
                    else
                    {
                        TpOperationAssign tmpItem = new TpOperationAssign();
                        long HolePlane = 0;
                        foreach (TpOperationAssign item in tpOperationList.OperationList)
                        {
                            if (item.SortedTpId == moveOpIds.Last() + 1)
                            {
                                HolePlane = item.HolePlane;
                            }
                            if (tmpItem.SortedTpId >= 0)
                            {
                                if (item.SldTag == tmpItem.SldTag && item.HolePlane == HolePlane)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.Last())
                            {
                                tmpItem = item;
                            }
                        }

                    }
                    break;
                case 1:
                case 2:
                    // In modes 1 and 2 operations hang directly from planes that sit under a tool.
                    // The neighbouring run must also keep the tool of the block's edge operation,
                    // so it stays inside the same tool node.
                    foreach (TpOperationViewModel tpOpVM in movePlaneVM.PlaneTpOperationList)
                    {
                        moveOpIds.Add(tpOpVM.OperNumber - 1);
                    }
                    if (IsMoveUpper)
                    {
                        TpOperationAssign tmpItem = new TpOperationAssign();
                        long HolePlanelower = 0;

                        foreach (TpOperationAssign item in tpOperationList.OperationList.Reverse())
                        {
                            if (item.SortedTpId == moveOpIds.First() - 1)
                            {
                                HolePlanelower = item.HolePlane;
                            }
                            if (tmpItem.SortedTpId >= 0)
                            {
                                // In this case the run needs three things: the block's first tool,
                                // the block's solid, and the plane of the operation just above.
                                if (item.UseTool.ToolNum == tmpItem.UseTool.ToolNum && item.UseTool.ToolName == tmpItem.UseTool.ToolName && item.SldTag == tmpItem.SldTag && item.HolePlane == HolePlanelower)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.First())
                            {
                                tmpItem = item;
                            }
                        }
                    }
                    else
                    {
                        TpOperationAssign tmpItem = new TpOperationAssign();
                        long HolePlane = 0;
                        foreach (TpOperationAssign item in tpOperationList.OperationList)
                        {
                            if (item.SortedTpId == moveOpIds.Last() + 1)
                            {
                                HolePlane = item.HolePlane;
                            }
                            if (tmpItem.SortedTpId >= 0)
                            {
                                if (item.UseTool.ToolNum == tmpItem.UseTool.ToolNum && item.UseTool.ToolName == tmpItem.UseTool.ToolName && item.SldTag == tmpItem.SldTag && item.HolePlane == HolePlane)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.Last())
                            {
                                tmpItem = item;
                            }
                        }
                    }
                    break;
            }
            MoveMultiTpOperations(moveOpIds, destOpIds, IsMoveUpper, ref tpOperationList);
        }

        /// <summary>
        /// Moves all operations of one solid node past the adjacent run of the neighbouring solid.
        /// Modes 0 and 1 use solid-level nodes, so the run is all adjacent operations of that
        /// solid. In mode 2 the solid sits under a tool, so the neighbouring solid's run also has to
        /// keep the block edge's tool.
        /// </summary>
        public static void MoveTpOperationBySolid(TpOperationSolidViewModel moveSolidVM, int iPreviewMode, bool IsMoveUpper, ref TpOperationList tpOperationList)
        {
            List<int> moveOpIds = new List<int>();
            List<int> destOpIds = new List<int>();
            switch (iPreviewMode)
            {
                case 0:

                    // In mode 0 operations are gathered through the plane and then the tool
                    // children. This follows the tree's nesting, so the ids come out in list
                    // order.
                    foreach (TpOperationPlaneViewModel planVM in moveSolidVM.SldTpPlaneList)
                    {
                        foreach (TpOperationToolViewModel toolVM in planVM.PlaneTpToolList)
                        {
                            foreach (TpOperationViewModel tpOpVM in toolVM.ToolOperationList)
                            {
                                moveOpIds.Add(tpOpVM.OperNumber - 1);
                            }
                        }
                    }
                    if (IsMoveUpper)
                    {
                        TpOperationAssign item1 = new TpOperationAssign();

                        long SldTaglower = 0;
                        foreach (TpOperationAssign item in tpOperationList.OperationList.Reverse())
                        {
                            if (item.SortedTpId == moveOpIds.First() - 1)
                            {
                                // The run above continues while operations keep the solid of the
                                // operation directly above, whatever their plane or tool.
                                SldTaglower = item.SldTag;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.SldTag == SldTaglower)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.First())
                            {
                                item1 = item;
                            }
                        }
                    }
                    else
                    {
                        TpOperationAssign tmpItem = new TpOperationAssign();
                        long SldTaglower = 0;
                        foreach (TpOperationAssign item in tpOperationList.OperationList)
                        {
                            if (item.SortedTpId == moveOpIds.Last() + 1)
                            {
                                SldTaglower = item.SldTag;
                            }
                            if (tmpItem.SortedTpId >= 0)
                            {
                                if (item.SldTag == SldTaglower)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.Last())
                            {
                                tmpItem = item;
                            }
                        }

                    }
                    break;
                case 1:
                    // In mode 1 the solid's operations are reached through its tools and then
                    // their planes, still as one contiguous block.
                    foreach (TpOperationToolViewModel toolVM in moveSolidVM.SldTpToolList)
                    {
                        foreach (TpOperationPlaneViewModel plnVM in toolVM.ToolPlaneList)
                        {
                            foreach (TpOperationViewModel tpOpVM in plnVM.PlaneTpOperationList)
                            {
                                moveOpIds.Add(tpOpVM.OperNumber - 1);
                            }
                        }
                    }
                    if (IsMoveUpper)
                    {
                        TpOperationAssign item1 = new TpOperationAssign();

                        long SldTaglower = 0;
                        foreach (TpOperationAssign item in tpOperationList.OperationList.Reverse())
                        {
                            if (item.SortedTpId == moveOpIds.First() - 1)
                            {
                                SldTaglower = item.SldTag;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.SldTag == SldTaglower)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.First())
                            {
                                item1 = item;
                            }
                        }
                    }
                    else
                    {
                        TpOperationAssign tmpItem = new TpOperationAssign();
                        long SldTaglower = 0;
                        foreach (TpOperationAssign item in tpOperationList.OperationList)
                        {
                            if (item.SortedTpId == moveOpIds.Last() + 1)
                            {
                                SldTaglower = item.SldTag;
                            }
                            if (tmpItem.SortedTpId >= 0)
                            {
                                if (item.SldTag == SldTaglower)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.Last())
                            {
                                tmpItem = item;
                            }
                        }
                    }
                    break;
                case 2:
                    // In mode 2 operations are reached through planes only, because the solid node
                    // sits under a tool.
                    foreach (TpOperationPlaneViewModel planeVM in moveSolidVM.SldTpPlaneList)
                    {
                        foreach (TpOperationViewModel tpOpVM in planeVM.PlaneTpOperationList)
                        {
                            moveOpIds.Add(tpOpVM.OperNumber - 1);
                        }
                    }
                    if (IsMoveUpper)
                    {
                        TpOperationAssign item1 = new TpOperationAssign();
                        long SldTaglower = 0;

                        foreach (TpOperationAssign item in tpOperationList.OperationList.Reverse())
                        {
                            if (item.SortedTpId == moveOpIds.First() - 1)
                            {
                                SldTaglower = item.SldTag;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                // For example, take block 5–6 on tool T, operations 3–4 of another
                                // solid also on T, and operation 2 on another tool: positions 4
                                // and 3 are collected, and the scan stops at 2.
                                if (item.UseTool.ToolNum == item1.UseTool.ToolNum && item.UseTool.ToolName == item1.UseTool.ToolName && item.SldTag == SldTaglower)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.First())
                            {
                                item1 = item;
                            }
                        }
                    }
                    else
                    {
                        TpOperationAssign item1 = new TpOperationAssign();
                        long SldTaglower = 0;

                        foreach (TpOperationAssign item in tpOperationList.OperationList)
                        {
                            if (item.SortedTpId == moveOpIds.Last() + 1)
                            {
                                SldTaglower = item.SldTag;
                            }
                            if (item1.SortedTpId >= 0)
                            {
                                if (item.UseTool.ToolNum == item1.UseTool.ToolNum && item.UseTool.ToolName == item1.UseTool.ToolName && item.SldTag == SldTaglower)
                                {
                                    destOpIds.Add(item.SortedTpId);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (item.SortedTpId == moveOpIds.Last())
                            {
                                item1 = item;
                            }
                        }
                    }
                    break;
            }
            MoveMultiTpOperations(moveOpIds, destOpIds, IsMoveUpper, ref tpOperationList);
        }

        /// <summary>
        /// Moves a contiguous ascending block of positions past a contiguous run of neighbours by
        /// repeated Swap calls, then renumbers SortedTpId from 0. It expects moveOpIds in ascending
        /// order and destOpIds ordered outward from the block: descending when moving up, ascending
        /// when moving down, which is how the Move… methods build them.
        /// </summary>
        private static void MoveMultiTpOperations(List<int> moveOpIds, List<int> destOpIds, bool IsMoveUpper, ref TpOperationList tpOperationList)
        {
            if (IsMoveUpper)
            {
                // Moving up, each moved operation, first to last, is swapped step by step across
                // the whole run, and iSwapId shifts the targets by the number already moved. For
                // example, with block 5, 6 and run 4, 3, position 5 swaps with 4 then 3, and 6
                // swaps with 5 then 4. The block ends at 3, 4 and the run at 5, 6 in its old
                // order.
                int iSwapId = 0;
                //SortTpIdを入れ替える
                foreach (int moveOpId in moveOpIds)
                {
                    int iswpmoveOpId = moveOpId;

                    foreach (int destOpId in destOpIds)
                    {
                        //SortTpIdを入れ替える
                        tpOperationList.OperationList.Swap(iswpmoveOpId, destOpId + iSwapId);
                        // After each swap the moving operation sits one place higher, so the next
                        // swap starts from there.
                        iswpmoveOpId -= 1;
                    }
                    iSwapId += 1;
                }
            }
            else
            {
                // Moving down works from the block's last operation, so each one passes the run
                // without crossing the others. For example, with block 3, 4 and run 5, 6, position
                // 4 swaps with 5 then 6, and 3 swaps with 4 then 5. The run ends at 3, 4 and the
                // block at 5, 6.
                List<int> reversedList = moveOpIds.AsEnumerable().Reverse().ToList();
                int iSwapId = 0;
                //SortTpIdを入れ替える
                foreach (int moveOpId in reversedList)
                {
                    int iswpmoveOpId = moveOpId;
                    foreach (int destOpId in destOpIds)
                    {
                        //SortTpIdを入れ替える
                        tpOperationList.OperationList.Swap(iswpmoveOpId, destOpId - iSwapId);
                        // After each swap the moving operation sits one place lower, matching the
                        // next target in the ascending run.
                        iswpmoveOpId += 1;
                    }
                    iSwapId += 1;
                }
            }
            //SortTpIdを入れなおし
            int i = 0;
            // Renumbering makes SortedTpId equal the list position again, which the next tree
            // build and move depend on.
            foreach (TpOperationAssign item in tpOperationList.OperationList)
            {
                item.SortedTpId = i;
                i++;
            }
        }
        #endregion

        #region Create Tool Path

        /// <summary>穴グループ加工の工程加工CycleにOpライブラリ内のツールパスを追加する（作図はしない）</summary>
        public static void CreateToolPathHoleOperation(TpOperationAssign tpOpAssgn)
        {
            // Converts one TpOperationAssign into its CLI form and passes it to CreateToolPathCLI;
            // this method returns nothing to its caller.
            Mastercam.IO.Interop.TpOperationAssignCLI copyAssgnCLI = new TpOperationAssignCLI();
            copyAssgnCLI = TpOperationAssign.ConvertTpOperationAssignToCLI(tpOpAssgn);

            CreateToolPathCLI.CreateToolPathHoleOperationCLI(copyAssgnCLI);
        }

        #endregion

    }
}
