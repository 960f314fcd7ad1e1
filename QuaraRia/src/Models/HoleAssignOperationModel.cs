/*
 * Matches analysed hole groups against the configured hole definitions, builds a solid-then-face
 * tree of the groups for display, picks one definition per group, recolours faces and moves groups
 * between tool planes. AssignOperationModel drives the main path: AssignDefinitionToCylAnalysis
 * builds the tree and one candidate list per group (HoleGroupNominate), SelectHoleGroupAssign
 * chooses from each list and files the choice under the group's face, and the tree is then written
 * to JSON. Candidate objects are shared by reference between the nominate lists, the per-candidate
 * sibling lists and the face lists, so a change to one shows in every list. ChangeSolidFaceColor
 * reads the face lists, so it needs SelectHoleGroupAssign to have run first; the coordinate
 * methods rewrite a candidate and its siblings from one tool plane's frame into another's.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Text.RegularExpressions;
using QuaraRia.ViewModels;

namespace QuaraRia.Models
{
    /// <summary>
    /// Every member is static and works only on the objects passed in, so callers own the results
    /// and no state is kept between calls.
    /// </summary>
    public class HoleAssignOperationModel
    {
        /// <summary>
        /// 穴サイズ自動付与実行処理
        /// </summary>
        /// <param name="deSettingsVM"></param>
        /// <param name="AnlsHlGrp"></param>
        /// <param name="AnlsTlPln"></param>
        /// <param name="deExecOpVM"></param>
        public static void AssignOperationModel(DrillExpressSettingsViewModel deSettingsVM, HoleGroupList AnlsHlGrp, ToolPlaneList AnlsTlPln, ref DrillExpressExecOperationsViewModel deExecOpVM)
        {
            /// 穴特徴活用機能用処理
            deExecOpVM = AssignDefinitionToCylAnalysis(deSettingsVM, AnlsHlGrp, AnlsTlPln);

            /// 穴グループ／穴グループ面から特徴活用で選択される穴、面
            SelectHoleGroupAssign(ref deExecOpVM);

            /// 穴グループの穴定義付与情報をJSON出力
            string Json_HoleGroupAssignPath = GCDrillExpressGetFilePath.JsonHoleGroupAssignPath();
            // By this point deExecOpVM has been replaced by the new view model from
            // AssignDefinitionToCylAnalysis, whatever it held on entry. An empty path only skips
            // writing the tree to JSON; the selection results stay in deExecOpVM.
            if (Json_HoleGroupAssignPath != string.Empty)
                GCDrillExportJson.ExpJsonGeneric<ObservableCollection<HoleGroupAssignSolidViewModel>>(Json_HoleGroupAssignPath, deExecOpVM.HoleGrp_AssignTree);
        }

        /// <summary>
        /// 穴ｸﾞﾙｰﾌﾟに対しての活用可能穴定義を特定する処理
        /// </summary>
        /// <returns></returns>
        public static DrillExpressExecOperationsViewModel AssignDefinitionToCylAnalysis(DrillExpressSettingsViewModel deSettingsVM, HoleGroupList AnlsHlGrp, ToolPlaneList AnlsTlPln)
        {
            /// ツールプレーン情報
            DrillExpressExecOperationsViewModel deExecOpVM = new DrillExpressExecOperationsViewModel();
            // The result holds the tool-plane list as given, the group count, the solid/face tree
            // and one HoleGroupNominate per group. This method adds nothing to a face's
            // PlaneHoleList; SelectHoleGroupAssign does that.
            deExecOpVM.TlPlaneList = AnlsTlPln;

            /// 穴ｸﾞﾙｰﾌﾟ付与ﾂﾘｰ
            ObservableCollection<HoleGroupAssignSolidViewModel> HoleGrp_AssignTree = new ObservableCollection<HoleGroupAssignSolidViewModel>();
            /// 穴ｸﾞﾙｰﾌﾟ穴定義情報リスト
            List<HoleGroupNominate> HoleGrp_NominateList = new List<HoleGroupNominate>();

            // The count includes every group, also those for which no definition fits.
            deExecOpVM.HoleGrpCount = AnlsHlGrp.HoleGroups.Count;

            // Each group does two jobs: it registers its solid and face in the tree, then it
            // collects the definitions that fit it.
            foreach (HoleGroup rec in AnlsHlGrp.HoleGroups)
            {
                bool IsList = false;

                // The tree keeps one solid record per sldtag and, inside it, one face record per
                // holeplane, so groups that share both merge into one face record.
                foreach (HoleGroupAssignSolidViewModel SolidRecord in HoleGrp_AssignTree)
                {
                    if (rec.sldtag == SolidRecord.SldTag)
                    {
                        bool IsPlane = false;

                        foreach (HoleGroupAssignPlaneViewModel PlaneRecord in SolidRecord.SldPlaneList)
                        {
                            if (rec.holeplane == PlaneRecord.PlaneId)
                            {
                                IsPlane = true;
                                break;
                            }
                        }

                        // The first group on a new face of an already known solid creates that
                        // face record, together with the tool planes it can be assigned to.
                        if (!IsPlane)
                        {
                            /// 穴ｸﾞﾙｰﾌﾟに対して特徴活用可能な穴定義情報リスト
                            HoleGroupAssignPlaneViewModel NewPlaneRecord = new HoleGroupAssignPlaneViewModel(rec);
                            NewPlaneRecord.SetAssinableToolPlaneList(AnlsTlPln);
                            SolidRecord.SldPlaneList.Add(NewPlaneRecord); /// ﾂﾘｰ構成：面名を出力
                        }

                        IsList = true;
                    }
                }


                // No solid with this sldtag exists yet, so the solid and its first face are
                // created together.
                if (!IsList)
                {
                    HoleGroupAssignSolidViewModel NewSolidRecord = new HoleGroupAssignSolidViewModel(rec);
                    HoleGroupAssignPlaneViewModel NewPlaneRecord = new HoleGroupAssignPlaneViewModel(rec);
                    NewPlaneRecord.SetAssinableToolPlaneList(AnlsTlPln);
                    NewSolidRecord.SldPlaneList.Add(NewPlaneRecord);         /// ﾂﾘｰ構成：面名を出力
                    HoleGrp_AssignTree.Add(NewSolidRecord);  /// ﾂﾘｰ構成：ソリッド名を出力
                }

                HoleGroupAssignViewModel HoleAssign = new HoleGroupAssignViewModel();

                // Definitions are filtered by step count first: a two-step group only considers
                // definitions with exactly two hole_step entries.
                int stepNum = rec.StepNum;
                int HoleGrpID = rec.groupid;
                int AssignId = 0;

                // AssignId numbers the fitting definitions 1, 2, 3 and so on for each group in
                // settings order; 0 after this loop means none fitted and triggers the fallback
                // below.
                foreach (DefineHole defHole in deSettingsVM.GCDrillGVal.GCSettings.HoleDefinition)
                {
                    int StepsCount = defHole.hole_step.Count;

                    if (stepNum == StepsCount)
                    {
                        // Each step's shape must agree: a cone step needs taper_angle of at least
                        // 1e-8 and a straight step needs it below 1e-8. Any single mismatch drops
                        // the definition. Example: definition steps [straight, cone] with group
                        // tapers [0, 45] pass; tapers [0, 0] fail on step 2.
                        bool IsTaperMatched = true;
                        /// テーパ角度許容値を満たさない穴に対しての隅肉穴定義除外
                        for (int i = 0; i < StepsCount; i++)
                        {
                            // Only the first hole's steps (holedatas[0]) are checked, and that
                            // hole needs at least StepsCount steps for this indexing.
                            double taper_angle = rec.holedatas[0].holesteps[i].taper_angle;
                            bool bStepIsCone = defHole.hole_step[i].step_is_cone;
                            if (bStepIsCone && taper_angle < 1e-8)
                            {
                                IsTaperMatched = false;
                            }

                            if (!bStepIsCone && taper_angle >= 1e-8)
                            {
                                IsTaperMatched = false;
                                continue;
                            }
                        }
                        if (!IsTaperMatched)
                            continue;

                        // A fresh object per fitting definition, so each candidate is its own
                        // instance that the later lists share by reference.
                        HoleAssign = new HoleGroupAssignViewModel();
                        // Fills the candidate from the definition and the group, including its
                        // display name with the placeholders replaced.
                        HoleGroupAssignData(defHole, rec, deSettingsVM.GCDrillGVal.GCSettings.HoleStandardItems, ref HoleAssign);
                        ++AssignId;
                        HoleAssign.AssignId = AssignId;
                        HoleAssign.SetAssinableToolPlaneList(AnlsTlPln);

                        bool IsNominated = false;
                        // Linear search by group id: the first fitting definition creates the
                        // group's HoleGroupNominate and later ones append to it, keeping settings
                        // order.
                        foreach (HoleGroupNominate holeGrpAssign in HoleGrp_NominateList)
                        {
                            if (holeGrpAssign.GroupId == HoleGrpID)
                            {
                                IsNominated = true;
                                holeGrpAssign.HoleGroupAssignableList.Add(HoleAssign);
                                break;
                            }
                        }

                        if (!IsNominated)
                        {
                            HoleGroupNominate holeGrpAssign = new HoleGroupNominate();
                            holeGrpAssign.GroupId = HoleGrpID;
                            holeGrpAssign.SldTag = rec.sldtag;
                            holeGrpAssign.HolePlane = rec.holeplane;
                            holeGrpAssign.HoleGroupAssignableList.Add(HoleAssign);
                            HoleGrp_NominateList.Add(holeGrpAssign);
                        }
                    }
                }

                // No definition fitted, so the group still gets a nominate entry holding one
                // placeholder candidate (AssignId 0, DefHoleColor -1), and every group reaches
                // SelectHoleGroupAssign.
                if (AssignId == 0)
                {
                    /// 活用可能な穴定義なし場合は、穴グループの穴定義情報を設定
                    HoleAssign = new HoleGroupAssignViewModel();
                    HoleGroupAssignData(rec, ref HoleAssign);
                    HoleGroupNominate holeGrpAssign = new HoleGroupNominate();
                    holeGrpAssign.GroupId = HoleGrpID;
                    holeGrpAssign.SldTag = rec.sldtag;
                    holeGrpAssign.HolePlane = rec.holeplane;
                    holeGrpAssign.HoleGroupAssignableList.Add(HoleAssign);
                    HoleGrp_NominateList.Add(holeGrpAssign);
                }
            }

            // Runs only after all groups are done, so each candidate's HoleGroupAssignableList
            // holds every candidate of its group, itself included. Each copy is a new list of the
            // same objects, so adding to one copy leaves the others unchanged.
            foreach (HoleGroupNominate rec in HoleGrp_NominateList)
            {
                foreach (HoleGroupAssignViewModel assignVM in rec.HoleGroupAssignableList)
                {
                    assignVM.HoleGroupAssignableList = new List<HoleGroupAssignViewModel>(rec.HoleGroupAssignableList);
                }
            }

            deExecOpVM.HoleGrp_AssignTree = HoleGrp_AssignTree;
            deExecOpVM.HoleGrp_NominateList = HoleGrp_NominateList;

            return deExecOpVM;
        }

        /// <summary>
        /// 穴グループ「面：穴」から特徴活用で割り当てる穴定義を選定する
        /// </summary>
        /// <param name="deExecOpVM"></param>
        public static void SelectHoleGroupAssign(ref DrillExpressExecOperationsViewModel deExecOpVM)
        {
            // For each group, finds its face in the tree and adds one chosen candidate to that
            // face's PlaneHoleList. Face records are unique per solid tag and plane, so a group is
            // added at most once, and exactly once when the tree came from the same
            // AssignDefinitionToCylAnalysis call.
            foreach (HoleGroupNominate holeGrp in deExecOpVM.HoleGrp_NominateList)
            {
                bool IsChecked = false;
                // Default used when the candidate list is empty; it then receives NoAssign below.
                HoleGroupAssignViewModel assignVM = new HoleGroupAssignViewModel();

                foreach (HoleGroupAssignSolidViewModel sldRecord in deExecOpVM.HoleGrp_AssignTree)
                {
                    foreach (HoleGroupAssignPlaneViewModel planeRecord in sldRecord.SldPlaneList)
                    {
                        if (sldRecord.SldTag == holeGrp.SldTag && planeRecord.PlaneId == holeGrp.HolePlane)
                        {
                            foreach (HoleGroupAssignViewModel rec in holeGrp.HoleGroupAssignableList)
                            {
                                // A candidate whose DefHoleColor equals the group's CylColor wins
                                // outright, is locked and ends the search. Otherwise the first
                                // candidate with a colour other than -1 is taken provisionally as
                                // Auto and flagged IsMultiDef when the group has several
                                // candidates; a later colour match still replaces it, but the
                                // provisional object keeps the Auto mode and IsMultiDef written to
                                // it. Example: colours 5 and 7 on a group of colour 7: 5 is taken
                                // first, then 7 replaces it and is locked.
                                int cylColor = rec.CylColor;
                                int defHlColor = rec.DefHoleColor;

                                /// 穴色が同じ場合は自動で割り当て（穴定義の単一割り当て有無は問わない）
                                if (cylColor == defHlColor)
                                {
                                    assignVM = new HoleGroupAssignViewModel();
                                    assignVM = rec;
                                    assignVM.HoleAssignMode = EnumHoleAssignMode.Auto;
                                    assignVM.IsMultiDef = false;
                                    assignVM.IsLock = true;

                                    IsChecked = true;
                                    break;
                                }

                                /// 自動割り当て済み設定した場合はスキップ
                                if (IsChecked) continue;

                                /// 交差穴は穴色と穴定義色が同じでない限り割り当てop対象外とする
                                /// ※交差穴は形状に依存して穴色が穴定義色と異なるため
                                assignVM = new HoleGroupAssignViewModel();
                                assignVM = rec;
                                // assignVM already refers to this candidate here, so if none is
                                // ever taken, the NoAssign below is written onto the last
                                // candidate visited.
                                if (rec.DefHoleColor == -1) continue;

                                assignVM.HoleAssignMode = EnumHoleAssignMode.Auto;
                                if (holeGrp.HoleGroupAssignableList.Count > 1) assignVM.IsMultiDef = true;

                                IsChecked = true;
                            }

                            /// 穴定義情報が空(Count=0)の場合、NoAssignを割り当てて処理を継続
                            if (!IsChecked)
                            {
                                // Reached when the list is empty or every candidate has
                                // DefHoleColor -1, as the no-definition placeholder does.
                                assignVM.HoleAssignMode = EnumHoleAssignMode.NoAssign;
                            }

                            /// 面に対して穴情報を付与
                            planeRecord.PlaneHoleCount ++;
                            planeRecord.PlaneHoleList.Add(assignVM);
                        }
                    }
                }    
            }
        }

        /// <summary>
        /// 穴属性を基づいて穴グループ外部図から属性を抽出
        /// </summary>
        /// <param name="defhl"></param>
        /// <param name="hlgrp"></param>
        /// <param name="HlGrpAssignVM"></param>
        public static void HoleGroupAssignData( DefineHole defhl, HoleGroup hlgrp, List<StandardItem> stdItems, ref HoleGroupAssignViewModel HlGrpAssignVM)
        {
            // Copies the group's identity and geometry fields and the definition's comment and
            // colour; IsHlGrpTpCreateChecked set to true makes ChangeSolidFaceColor include this
            // candidate.
            HlGrpAssignVM.GroupId = hlgrp.groupid;
            HlGrpAssignVM.SldTag = hlgrp.sldtag;
            HlGrpAssignVM.SldColor = hlgrp.sldcolor;
            HlGrpAssignVM.HolePlane = hlgrp.holeplane;
            string SolidName = hlgrp.sldname;
            string PlaneName = hlgrp.planename;
            HlGrpAssignVM.SolidPlaneInfo = SolidName + "/" + PlaneName;
            HlGrpAssignVM.CylColor = hlgrp.cylcolor;
            HlGrpAssignVM.HoleCount = hlgrp.holenum;
            HlGrpAssignVM.StepCount = hlgrp.StepNum;
            HlGrpAssignVM.Depth = hlgrp.Depth;
            HlGrpAssignVM.HoleAxis_X = hlgrp.holeaxis_X;
            HlGrpAssignVM.HoleAxis_Y = hlgrp.holeaxis_Y;
            HlGrpAssignVM.HoleAxis_Z = hlgrp.holeaxis_Z;
            // Taken from the first hole only, so holedatas must not be empty.
            HlGrpAssignVM.HoleTop_vz = hlgrp.holedatas[0].holetop_vz;
            HlGrpAssignVM.IsThrough = hlgrp.IsThrough;
            HlGrpAssignVM.HoleCommnet = defhl.hole_comment;
            HlGrpAssignVM.DefHoleColor = defhl.hole_color;
            HlGrpAssignVM.IsHlGrpTpCreateChecked = true;

            HlGrpAssignVM.HoleGeometries = new ObservableCollection<HoleGeometryAssign>();
            // Counts the holes in holedatas, not steps: the first hole gets 1, the second 2.
            int indexStepNo = 0;
            foreach (HoleGeometry Geomrec in hlgrp.holedatas)
            {
                ++indexStepNo;
                HoleGeometryAssign assignGeomVM = new HoleGeometryAssign(indexStepNo, defhl, Geomrec, stdItems);
                HlGrpAssignVM.HoleGeometries.Add(assignGeomVM);
            }
            // Must come after HoleGeometries is built, because ReplaceHoleNameAssign reads
            // HoleGeometries[0]. A null hole_name gives an empty name.
            HlGrpAssignVM.HoleName = ReplaceHoleNameAssign(HlGrpAssignVM, defhl.hole_name);
        }

        /// <summary>
        /// 穴属性を基づいて穴グループ外部図から属性を抽出（穴属性未定義穴用）
        /// </summary>
        /// <param name="hlgrp"></param>
        /// <param name="HlGrpAssignVM"></param>
        public static void HoleGroupAssignData(HoleGroup hlgrp, ref HoleGroupAssignViewModel HlGrpAssignVM)
        {
            // Placeholder for a group that no definition fits: the same group fields as the other
            // overload, but DefHoleColor -1 and IsHlGrpTpCreateChecked false keep it out of face
            // recolouring, and SelectHoleGroupAssign skips it unless the group's CylColor is also
            // -1. HoleTop_vz stays 0.
            HlGrpAssignVM.AssignId = 0;
            HlGrpAssignVM.GroupId = hlgrp.groupid;
            HlGrpAssignVM.SldTag = hlgrp.sldtag;
            HlGrpAssignVM.SldColor = hlgrp.sldcolor;
            HlGrpAssignVM.HolePlane = hlgrp.holeplane;
            string SolidName = hlgrp.sldname;
            string PlaneName = hlgrp.planename;
            HlGrpAssignVM.SolidPlaneInfo = SolidName + "/" + PlaneName;
            HlGrpAssignVM.CylColor = hlgrp.cylcolor;
            HlGrpAssignVM.HoleCount = hlgrp.holenum;
            HlGrpAssignVM.StepCount = hlgrp.StepNum;
            HlGrpAssignVM.Depth = hlgrp.Depth;
            HlGrpAssignVM.HoleAxis_X = hlgrp.holeaxis_X;
            HlGrpAssignVM.HoleAxis_Y = hlgrp.holeaxis_Y;
            HlGrpAssignVM.HoleAxis_Z = hlgrp.holeaxis_Z;
            HlGrpAssignVM.IsThrough = hlgrp.IsThrough;

            HlGrpAssignVM.HoleName = null;
            HlGrpAssignVM.HoleCommnet = null;
            HlGrpAssignVM.HoleTop_vz = 0.0;
            HlGrpAssignVM.DefHoleColor = -1;
            HlGrpAssignVM.IsHlGrpTpCreateChecked = false;

            HlGrpAssignVM.HoleGeometries = new ObservableCollection<HoleGeometryAssign>();
            int indexStepNo = 0;
            foreach (HoleGeometry Geomrec in hlgrp.holedatas)
            {
                ++indexStepNo;
                // Uses the geometry-only HoleGeometryAssign constructor, with no definition or
                // standard items.
                HoleGeometryAssign assignGeomVM = new HoleGeometryAssign(indexStepNo, Geomrec);
                HlGrpAssignVM.HoleGeometries.Add(assignGeomVM);
            }
            // The fixed display name replaces the null set above.
            HlGrpAssignVM.HoleName = "穴属性未定義の穴";
        }

        /// <summary>
        ///  穴グループに対しての穴名称から変数を置換え
        /// </summary>
        /// <param name="hlgrpAssignVM"></param>
        /// <param name="OriHoleName"></param>
        private static string ReplaceHoleNameAssign(HoleGroupAssignViewModel hlgrpAssignVM, string OriHoleName)
        {
            // Expands %stepN.diam%, %stepN.norm%, %stepN.pitch%, %stepN.width% and %stepN.prediam%
            // with values from step N of the first hole, and %hole.num% with the group's hole
            // count. N is 1-based; an N of 0 or above the step count falls back to step 1 and adds
            // a log entry. Example: with 2 steps, %step3.diam% is read from step 1.
            if(OriHoleName == null) return string.Empty;

            Logger logger = new Logger();
            bool HasOverStepValue = false;
            string newHoleName = OriHoleName;
            // The step count and every lookup below use HoleGeometries[0], the first hole.
            int stepCount = hlgrpAssignVM.HoleGeometries[0].HoleSteps.Count;
            // %step1.diam%
            MatchCollection diamMatches = Regex.Matches(newHoleName, "%step[0-9]+.diam%");
            // The dot in each pattern is a regex wildcard, so any single character between the
            // number and the keyword matches, not only a period.
            MatchCollection normMatches = Regex.Matches(newHoleName, "%step[0-9]+.norm%");
            MatchCollection pitchMatches = Regex.Matches(newHoleName, "%step[0-9]+.pitch%");
            MatchCollection widthMatches = Regex.Matches(newHoleName, "%step[0-9]+.width%");
            MatchCollection prediamMatches = Regex.Matches(newHoleName, "%step[0-9]+.prediam%");
            // %step?.diam 
            foreach (Match math in diamMatches)
            {
                string val = math.Value;
                // The digits after "step" give the 1-based step number; Int32.Parse throws
                // OverflowException for a number too large for an int.
                int indexOfStep = Int32.Parse(Regex.Match(val, "[0-9]+").Value) - 1;
                if (indexOfStep > stepCount - 1 || indexOfStep < 0)
                {
                    // indexOfStepが存在段段数情報を超えた場合は、強制的に1段目を出力する
                    indexOfStep = 0;
                    HasOverStepValue = true;
                }

                double diamTop = hlgrpAssignVM.HoleGeometries[0].HoleSteps[indexOfStep].DiamTop;

                // Rounded to 3 decimals with halves away from zero, then ToString in the current
                // culture, which drops trailing zeros: 10.0004 gives "10" and 6.3456 gives
                // "6.346".
                diamTop = Math.Round(diamTop, 3, MidpointRounding.AwayFromZero);

                // String.Replace swaps every occurrence of the token, so a token repeated in the
                // name is handled on its first match and later matches find nothing left to
                // replace.
                newHoleName = newHoleName.Replace(val, diamTop.ToString());
            }
            // %step?.norm%
            foreach (Match math in normMatches)
            {
                string val = math.Value;
                int indexOfStep = Int32.Parse(Regex.Match(val, "[0-9]+").Value) - 1;
                if (indexOfStep > stepCount - 1 || indexOfStep < 0)
                {
                    indexOfStep = 0;
                    HasOverStepValue = true;
                }
                // The standard's norm string is inserted as is, without rounding.
                string norm = hlgrpAssignVM.HoleGeometries[0].HoleSteps[indexOfStep].StepStdValue.Norm;

                newHoleName = newHoleName.Replace(val, norm);
            }
            // %step?.pitch%
            foreach (Match math in pitchMatches)
            {
                string val = math.Value;
                int indexOfStep = Int32.Parse(Regex.Match(val, "[0-9]+").Value) - 1;
                if (indexOfStep > stepCount - 1 || indexOfStep < 0)
                {
                    indexOfStep = 0;
                    HasOverStepValue = true;
                }

                double steppitch = hlgrpAssignVM.HoleGeometries[0].HoleSteps[indexOfStep].StepStdValue.Pitch;

                steppitch = Math.Round(steppitch, 3, MidpointRounding.AwayFromZero);

                newHoleName = newHoleName.Replace(val, steppitch.ToString());
            }
            // %step?.width%
            foreach (Match math in widthMatches)
            {
                string val = math.Value;
                int indexOfStep = Int32.Parse(Regex.Match(val, "[0-9]+").Value) - 1;
                if (indexOfStep > stepCount - 1 || indexOfStep < 0)
                {
                    indexOfStep = 0;
                    HasOverStepValue = true;
                }
                // Width is half the difference between top and bottom diameter: top 12 and bottom
                // 8 give 2.
                double stepwidth = (hlgrpAssignVM.HoleGeometries[0].HoleSteps[indexOfStep].DiamTop - hlgrpAssignVM.HoleGeometries[0].HoleSteps[indexOfStep].DiamBtm) / 2.0;
                double roundedStepwidth = Math.Round(stepwidth, 3, MidpointRounding.AwayFromZero);
                newHoleName = newHoleName.Replace(val, roundedStepwidth.ToString());
            }
            // %step?.prediam%
            foreach (Match math in prediamMatches)
            {
                string val = math.Value;
                int indexOfStep = Int32.Parse(Regex.Match(val, "[0-9]+").Value) - 1;
                if (indexOfStep > stepCount - 1 || indexOfStep < 0)
                {
                    indexOfStep = 0;
                    HasOverStepValue = true;
                }

                double prediam = hlgrpAssignVM.HoleGeometries[0].HoleSteps[indexOfStep].StepStdValue.PreDrill_Diam;

                prediam = Math.Round(prediam, 3, MidpointRounding.AwayFromZero);

                newHoleName = newHoleName.Replace(val, prediam.ToString());
            }
            //穴数
            int holeNum = hlgrpAssignVM.HoleCount;
            // Replaced literally, with no step lookup and no logging.
            newHoleName = newHoleName.Replace("%hole.num%", holeNum.ToString());
            // 存在しない段数が指定された場合にログ出力
            if (HasOverStepValue)
            {
                // The log shows the rewritten name followed by the original template in
                // parentheses.
                List<LogString> listLogStr = new List<LogString>();
                listLogStr.Add(new LogString("穴名称に%step*.～%で存在しない穴段番号を設定している箇所を、1段目の穴段情報に変更しています", false));
                listLogStr.Add(new LogString("対象穴グループ:" + newHoleName + " (" + OriHoleName + ")", false));
                logger.LogList(listLogStr);
            }
            return newHoleName;
        }

        /// <summary>
        /// Toolplanes取得情報から穴情報格納のToolplane名に変換
        /// toolplane_holepropの文字列と Toolplanes取得情報のplane_defから文字列作成(@Top@Bottom@など)
        /// </summary>
        public static string GetPlaneNamefromPlaneId(int PlaneId)
        {
            // Ids above 6 get an empty name; ids up to 6 are looked up as EnumTpPlane
            // descriptions.
            string planeName = "";

            /// 一時的な処置で6以下は作成済みの穴定義情報から平面名を取得する
            /// ※0は座標系基準、1~6は生成した座標系番号のため
            if (PlaneId > 6)
            {
                planeName = "";
            }
            else
            {
                planeName = EnumConvertHelper.GetEnumDescriptionFromInt<EnumTpPlane>(PlaneId);
            }

            return planeName;
        }

        /// <summary>
        /// 穴定義に基づいて面の色を穴定義色に変更
        /// </summary>
        /// <param name="AssignSolidList"></param>
        public static void ChangeSolidFaceColor(ObservableCollection<HoleGroupAssignSolidViewModel> AssignSolidList)
        {
            // Two passes: the first gathers, for each face-list candidate marked
            // IsHlGrpTpCreateChecked, its colour and the faces of every step of every hole; the
            // second recolours them. Candidates with colour -1 are gathered but skipped when
            // recolouring.
            List<ChangeColorFace> solidFaceColors = new List<ChangeColorFace>();
            foreach(HoleGroupAssignSolidViewModel solidVM in AssignSolidList)
            {
                foreach(HoleGroupAssignPlaneViewModel planeVM in solidVM.SldPlaneList)
                {
                    foreach(HoleGroupAssignViewModel assignVM in planeVM.PlaneHoleList)
                    {
                        if (assignVM.IsHlGrpTpCreateChecked == false)
                            continue;

                        ChangeColorFace changeFaceClr = new ChangeColorFace();
                        changeFaceClr.colorId = assignVM.DefHoleColor;
                        foreach (HoleGeometryAssign geom in assignVM.HoleGeometries)
                        {
                            foreach (HoleStepInfoAssign stepInfo in geom.HoleSteps)
                            {
                                foreach (HoleStepFace face in stepInfo.StepFaces)
                                {
                                    changeFaceClr.FaceList.Add(face.face);
                                }
                            }
                        }
                        solidFaceColors.Add(changeFaceClr);
                    }
                }
            }

            foreach(ChangeColorFace clr in solidFaceColors)
            {
                if (clr.colorId == -1)
                    continue;

                foreach(int face in clr.FaceList)
                {
                    ExternCppAPI.GCDrillExternCppAPI.ChangeSolidFaceColor(face, clr.colorId);
                }
            }

            // The redraw runs once after all face changes, also when nothing was recoloured.
            ExternCppAPI.GCDrillExternCppAPI.RebuildMcamGraphics();

        }

        /// <summary>
        /// 穴型情報に入力された座標系の座標位置を、座標系リストから選択した座標系の座標位置に変換する
        /// </summary>
        public static void ChangeToolPlaneConvertHoleCoordinates(ToolPlaneInfo oldPlane, ToolPlaneInfo newPlane, HoleGroupAssignViewModel HlGrpAssignVM)
        {
            // Moves one candidate from oldPlane to newPlane. HolePlane, HoleTop_vz and the axis
            // change on HlGrpAssignVM itself; the loop below updates plane, name and geometry of
            // every sibling in its HoleGroupAssignableList, which includes itself when built by
            // AssignDefinitionToCylAnalysis. HoleTop_vz and the axis of the other siblings are
            // left as they are.
            HlGrpAssignVM.HolePlane = newPlane.holeplane;

            /// 穴グループ情報で保持する穴底・穴上側穴中心の値変換    ※角度値は常に0
            if(newPlane.IsSameDirectionVectorZ(oldPlane))
            {
                /// 座標原点が同じ方向を向いている座標系の場合は、平行移動分のみ差し引く
                HlGrpAssignVM.HoleTop_vz -= (newPlane.plane_v_shift_Z - oldPlane.plane_v_shift_Z);
            }
            else
            {
                /// 座標原点が反対を向いている座標系の場合は、入力座標系から新規座標系の値に変換
                double holebtmz = (HlGrpAssignVM.HoleTop_vz - HlGrpAssignVM.Depth);
                // The same-direction case above only subtracts the change in Z shift: top 10, old
                // shift 0 and new shift 5 give 5. Here the old bottom becomes the new top, negated
                // and shifted: top 10 and depth 4 give bottom 6, and with both shifts 0 the new
                // top is -6.
                HlGrpAssignVM.HoleTop_vz = -(holebtmz + oldPlane.plane_v_shift_Z) - newPlane.plane_v_shift_Z;

                // Reversed Z also reverses the direction of the hole axis.
                HlGrpAssignVM.HoleAxis_X *= -1.0;
                HlGrpAssignVM.HoleAxis_Y *= -1.0;
                HlGrpAssignVM.HoleAxis_Z *= -1.0;
            }

            foreach (HoleGroupAssignViewModel assignVM in HlGrpAssignVM.HoleGroupAssignableList)
            {
                assignVM.HolePlane = newPlane.holeplane;
                // Renames by plain text replacement of the old plane name anywhere in the
                // "solid/plane" text.
                assignVM.SolidPlaneInfo = assignVM.SolidPlaneInfo.Replace(oldPlane.planename, newPlane.planename);

                foreach(HoleGeometryAssign geom in assignVM.HoleGeometries)
                {

                    ConvertHoleGeometryHoleCoordinates(oldPlane, newPlane, geom);
                }
            }
        }

        private static void ConvertHoleGeometryHoleCoordinates(ToolPlaneInfo oldPlane, ToolPlaneInfo newPlane, HoleGeometryAssign GeomAssgn)
        {
            // Converts the top and bottom centre of one hole, then each of its steps. The
            // originals are read into locals because the swap below needs both converted points at
            // once.
            double TopX = 0.0, TopY = 0.0, TopZ = 0.0, BtmX = 0.0, BtmY = 0.0, BtmZ = 0.0;

            /// 穴グループ情報で保持する穴底・穴上側中心バックアップ
            TopX = GeomAssgn.HoleTop_X;
            TopY = GeomAssgn.HoleTop_Y;
            TopZ = GeomAssgn.HoleTop_Z;
            BtmX = GeomAssgn.HoleBtm_X;
            BtmY = GeomAssgn.HoleBtm_Y;
            BtmZ = GeomAssgn.HoleBtm_Z;

            /// 入力座標系の座標位置を GC座標系 側から 新規座標系から出力された座標系に変換方法
            /// 1.入力座標系の座標位置を（XYZ軸転移分追加）して GC座標系 へ変換
            /// 2.変換した座標位置から  座標系リストから選択した座標位置（XYZ軸転移分を差し引く）へ変換
            /// 穴グループ情報で保持する穴底側・穴上側穴中心の座標値への変換
            ConvertCoordinatesToDifferentPlane(oldPlane, newPlane, ref TopX, ref TopY, ref TopZ);
            ConvertCoordinatesToDifferentPlane(oldPlane, newPlane, ref BtmX, ref BtmY, ref BtmZ);

            // Example: if the planes differ only by a flipped Z, a top at Z 10 and a bottom at Z 6
            // convert to -10 and -6, so the point at -6 becomes the new top.
            if (newPlane.IsSameDirectionVectorZ(oldPlane))
            {
                /// 座標系＋Z方向と変換後の穴グループの座標系＋Z方向が同じ場合、
                /// 座標変換時に上下の座標を入れ替える必要がない
                GeomAssgn.HoleTop_X = TopX;
                GeomAssgn.HoleTop_Y = TopY;
                GeomAssgn.HoleTop_Z = TopZ;
                GeomAssgn.HoleBtm_X = BtmX;
                GeomAssgn.HoleBtm_Y = BtmY;
                GeomAssgn.HoleBtm_Z = BtmZ;
            }
            else
            {
                /// 座標系＋Z方向と変換後の穴グループの座標系＋Z方向が異なる場合、
                /// 座標変換時に上下の座標を入れ替える必要がある
                /// 座標値が反転するため、HoleTopとHoleBtmの座標をスワップさせる
                GeomAssgn.HoleTop_X = BtmX;
                GeomAssgn.HoleTop_Y = BtmY;
                GeomAssgn.HoleTop_Z = BtmZ;
                GeomAssgn.HoleBtm_X = TopX;
                GeomAssgn.HoleBtm_Y = TopY;
                GeomAssgn.HoleBtm_Z = TopZ;
            }

            // Steps follow the same rules, after the hole's own points.
            foreach(HoleStepInfoAssign StepAssgn in GeomAssgn.HoleSteps)
            {
                ConvertHoleStepHoleCoordinates(oldPlane, newPlane, StepAssgn);
            }
        }

        private static void ConvertHoleStepHoleCoordinates(ToolPlaneInfo oldPlane, ToolPlaneInfo newPlane, HoleStepInfoAssign StepAssgn)
        {
            // Same conversion and top/bottom swap as at hole level, applied to one step's top and
            // bottom centre.
            double TopX = 0.0, TopY = 0.0, TopZ = 0.0, BtmX = 0.0, BtmY = 0.0, BtmZ = 0.0;

            /// 穴グループ情報で保持する穴底・穴上側中心バックアップ
            TopX = StepAssgn.StepTop_X;
            TopY = StepAssgn.StepTop_Y;
            TopZ = StepAssgn.StepTop_Z;
            BtmX = StepAssgn.StepBtm_X;
            BtmY = StepAssgn.StepBtm_Y;
            BtmZ = StepAssgn.StepBtm_Z;

            /// 入力座標系の座標位置を GC座標系 側から 新規座標系から出力された座標系に変換方法
            /// 1.入力座標系の座標位置を（XYZ軸転移分追加）して GC座標系 へ変換
            /// 2.変換した座標位置から  座標系リストから選択した座標位置（XYZ軸転移分を差し引く）へ変換
            /// 穴グループ情報で保持する穴底側・穴上側穴中心の座標値への変換
            ConvertCoordinatesToDifferentPlane(oldPlane, newPlane, ref TopX, ref TopY, ref TopZ);
            ConvertCoordinatesToDifferentPlane(oldPlane, newPlane, ref BtmX, ref BtmY, ref BtmZ);

            if (newPlane.IsSameDirectionVectorZ(oldPlane))
            {
                /// 座標系＋Z方向と変換後の穴グループの座標系＋Z方向が同じ場合、
                /// 座標変換時に上下の座標を入れ替える必要がない
                StepAssgn.StepTop_X = TopX;
                StepAssgn.StepTop_Y = TopY;
                StepAssgn.StepTop_Z = TopZ;
                StepAssgn.StepBtm_X = BtmX;
                StepAssgn.StepBtm_Y = BtmY;
                StepAssgn.StepBtm_Z = BtmZ;
            }
            else
            {
                /// 座標系＋Z方向と変換後の穴グループの座標系＋Z方向が異なる場合、
                /// 座標変換時に上下の座標を入れ替える必要がある
                /// 座標値が反転するため、HoleTopとHoleBtmの座標をスワップさせる
                StepAssgn.StepTop_X = BtmX;
                StepAssgn.StepTop_Y = BtmY;
                StepAssgn.StepTop_Z = BtmZ;
                StepAssgn.StepBtm_X = TopX;
                StepAssgn.StepBtm_Y = TopY;
                StepAssgn.StepBtm_Z = TopZ;
            }
        }

        public static void ConvertCoordinatesToDifferentPlane(ToolPlaneInfo oldPlane, ToolPlaneInfo newPlane, ref double X, ref double Y, ref double Z)
        {
            /// oldPlaneからプレーン座標原点の座標平行移動分を加算して GC座標系 に変換
            double wx = oldPlane.planeX_axis_X * X + oldPlane.planeY_axis_X * Y + oldPlane.planeZ_axis_X * Z + oldPlane.plane_w_shift_X;
            // Maps the plane-local point to world coordinates: each old axis vector is scaled by
            // its coordinate and the old w-shift is added. Example: old plane with identity axes
            // and shift (0,0,10) turns (1,2,3) into world (1,2,13).
            double wy = oldPlane.planeX_axis_Y * X + oldPlane.planeY_axis_Y * Y + oldPlane.planeZ_axis_Y * Z + oldPlane.plane_w_shift_Y;
            double wz = oldPlane.planeX_axis_Z * X + oldPlane.planeY_axis_Z * Y + oldPlane.planeZ_axis_Z * Z + oldPlane.plane_w_shift_Z;

            /// GC座標系から選択された座標系に変換して、平行移動分を差し引く
            double nX = newPlane.planeX_axis_X * (wx - newPlane.plane_w_shift_X) + newPlane.planeX_axis_Y * (wy - newPlane.plane_w_shift_Y) + newPlane.planeX_axis_Z * (wz - newPlane.plane_w_shift_Z);
            // Subtracts the new w-shift and takes dot products with the new axes, which undoes the
            // world mapping only if newPlane's axes are unit length and mutually perpendicular.
            // Continuing the example, a new plane with identity axes and no shift gives (1,2,13).
            double nY = newPlane.planeY_axis_X * (wx - newPlane.plane_w_shift_X) + newPlane.planeY_axis_Y * (wy - newPlane.plane_w_shift_Y) + newPlane.planeY_axis_Z * (wz - newPlane.plane_w_shift_Z);
            double nZ = newPlane.planeZ_axis_X * (wx - newPlane.plane_w_shift_X) + newPlane.planeZ_axis_Y * (wy - newPlane.plane_w_shift_Y) + newPlane.planeZ_axis_Z * (wz - newPlane.plane_w_shift_Z);

            X = nX;
            Y = nY;
            Z = nZ;
        }
    }

    /// <summary>
    /// 穴グループ用穴定義候補情報
    /// </summary>
    public class HoleGroupNominate
    {
        /// <summary>
        /// 穴グループID
        /// </summary>
        public int GroupId { get; set; }
        /// <summary>
        /// ソリッドタグ
        /// </summary>
        public int SldTag { get; set; }
        /// <summary>
        /// 穴平面ID
        /// </summary>
        public long HolePlane { get; set; }
        /// <summary>
        /// 穴グループが所持する穴定義リスト
        /// </summary>
        public List<HoleGroupAssignViewModel> HoleGroupAssignableList { get; set; }

        /// <summary>
        /// One entry per hole group: the solid tag and face id locate the group's face record in
        /// the tree, and the list holds its candidates in settings order. The constructor creates
        /// the list so callers can Add to it straight away.
        /// </summary>
        public HoleGroupNominate()
        {
            GroupId = 0;
            HoleGroupAssignableList = new List<HoleGroupAssignViewModel>();
        }
    }
}
