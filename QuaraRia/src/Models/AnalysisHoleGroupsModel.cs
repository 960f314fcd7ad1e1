/*
 * Finds the holes of each solid in the open part and groups repeated ones. FindHoles puts faces on
 * shared axis lines and splits each line into runs that touch along it. MeasureHole picks an open
 * end and a tool plane pointing out of it, then turns the walls into steps in that plane's
 * coordinates. The tool plane list is filled first because MeasureHole chooses from it. Each
 * measured hole then joins the first group IsSameHole matches, or starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mastercam.Database;
using Mastercam.Database.Types;
using Mastercam.Geometry;
using Mastercam.IO;
using Mastercam.IO.Interop;
using Mastercam.Math;

namespace QuaraRia.Models
{
    /// <summary>
    /// 開いている部品の穴形状解析。同軸で軸方向に連続する円柱・円錐面(と軸上の平面)を1穴とし、
    /// 同一ソリッド・工具平面・穴色・穴上面で同一形状の穴を1穴グループにまとめる。
    /// </summary>
    public static class AnalysisHoleGroupsModel
    {
        /// <summary>A face on a hole axis line P + t·D: from T0 to T1 (T0 ≤ T1), radius R0 at T0 and R1
        /// at T1. A plane has T0 = T1, inner radius R0 and outer radius R1.</summary>
        private class Span
        {
            public SolidFace Face;
            public double[] P, D;
            public double T0, T1, R0, R1;
        }

        public static void AnalyzeCylinderModelAndToolPlane(SearchHoleSettings settings, ref HoleGroupList holeGroups, ref ToolPlaneList toolPlanes)
        {
            double tol = settings.tolerance;
            // Filled first: MeasureHole breaks ties by position in this list, which is the part's
            // plane order.
            toolPlanes.ToolPlanes = ToolPlaneInfoCLI.GetToolPlanesCLI().Select(p => new ToolPlaneInfo(p)).ToList();
            holeGroups.HoleGroups = new List<HoleGroup>();
            foreach (Solid solid in FileManager.CurrentPart.Solids)
            {
                foreach (List<Span> hole in FindHoles(solid.Faces, tol))
                {
                    // 工具平面のない穴は加工できないため除外
                    HoleGroup hlgrp = MeasureHole(solid, hole, toolPlanes.ToolPlanes, tol);
                    if (hlgrp == null) continue;
                    // Only each group's first hole is compared, as IsSameHole reads holedatas[0];
                    // a new group gets the next 1-based id.
                    HoleGroup same = holeGroups.HoleGroups.FirstOrDefault(g => IsSameHole(g, hlgrp, tol));
                    if (same == null)
                    {
                        hlgrp.groupid = holeGroups.HoleGroups.Count + 1;
                        holeGroups.HoleGroups.Add(hlgrp);
                    }
                    else
                    {
                        same.holedatas.Add(hlgrp.holedatas[0]);
                        same.holenum = same.holedatas.Count;
                    }
                }
            }
        }

        /// <summary>Faces on one axis line whose extents touch along it; at least one wall each.</summary>
        private static IEnumerable<List<Span>> FindHoles(List<SolidFace> faces, double tol)
        {
            List<List<Span>> lines = new List<List<Span>>();
            foreach (SolidFace face in faces)
            {
                double[] a = Unit(V(face.Axis)), o = V(face.Origin);
                // Cross of unit vectors is the sine of their angle, and with (o - P) it is the
                // distance of o from the line. So a face joins a line that is parallel or opposite
                // to its axis and passes within tol of its origin; only each line's first span is
                // compared.
                List<Span> line = lines.FirstOrDefault(l => Cross(l[0].D, a) < tol && Cross(Sub(o, l[0].P), l[0].D) < tol);
                double[] p = line == null ? o : line[0].P, d = line == null ? a : line[0].D;
                // sign -1 marks an axis opposite to D and mirrors Start and End: origin at t = 10,
                // Start 0, End 4 gives T0 10, T1 6, which the swap below turns into 6 to 10.
                double s = Dot(Sub(o, p), d), sign = Math.Sign(Dot(a, d));
                Span span = new Span { Face = face, P = p, D = d, T0 = s + sign * face.Start, R0 = face.Radius1, R1 = face.Radius2 };
                span.T1 = face.Kind == FaceKind.Plane ? span.T0 : s + sign * face.End;
                if (span.T0 > span.T1)
                {
                    span = new Span { Face = face, P = p, D = d, T0 = span.T1, T1 = span.T0, R0 = span.R1, R1 = span.R0 };
                }
                if (line == null) lines.Add(new List<Span> { span });
                else line.Add(span);
            }

            List<List<Span>> holes = new List<List<Span>>();
            foreach (List<Span> line in lines)
            {
                List<Span> hole = null;
                double hi = 0;
                // Sorted by T0, a span opens a new hole only when it starts more than tol past the
                // farthest end so far: 0..10, 10..12 and 20..30 give holes 0..12 and 20..30.
                foreach (Span span in line.OrderBy(x => x.T0))
                {
                    if (hole == null || span.T0 > hi + tol)
                    {
                        hole = new List<Span>();
                        holes.Add(hole);
                        hi = span.T1;
                    }
                    hole.Add(span);
                    hi = Math.Max(hi, span.T1);
                }
            }
            // Each returned hole has a wall, so radiusAt's Max and steps[0] in MeasureHole always
            // have an element.
            return holes.Where(h => h.Any(x => x.Face.Kind != FaceKind.Plane));
        }

        /// <summary>
        /// One hole as a one-hole group, or null when no tool plane's Z axis points out of an open
        /// end. Of two open ends the wider one is the opening, then the plane first in the part.
        /// </summary>
        private static HoleGroup MeasureHole(Solid solid, List<Span> hole, List<ToolPlaneInfo> planes, double tol)
        {
            double[] p = hole[0].P, d = hole[0].D;
            double lo = hole.Min(x => x.T0), hi = hole.Max(x => x.T1);
            // 端が閉じている:穴底の平面(内径0)か先端が尖った円錐
            Func<double, bool> isClosed = t => hole.Any(x => (Math.Abs(x.T0 - t) < tol && x.R0 < tol) || (Math.Abs(x.T1 - t) < tol && x.R1 < tol));
            Func<double, double> radiusAt = t => hole.Where(x => x.Face.Kind != FaceKind.Plane)
                .Select(x => Math.Abs(x.T0 - t) < tol ? x.R0 : Math.Abs(x.T1 - t) < tol ? x.R1 : 0).Max();
            // sign is the outward direction along D at that end; an end closed by a bottom or a
            // point adds no entry.
            var ends = new List<(double t, double sign)>();
            if (!isClosed(lo)) ends.Add((lo, -1));
            if (!isClosed(hi)) ends.Add((hi, 1));
            // A plane fits an end when its Z axis is parallel to D and points outward there; i is
            // its list position.
            var choices = ends.SelectMany(e => planes.Select((pl, i) => (e, pl, i, r: radiusAt(e.t)))
                .Where(c => Cross(PlaneZ(c.pl), d) < tol && Dot(PlaneZ(c.pl), d) * e.sign > 0)).ToList();
            if (choices.Count == 0) return null;
            double maxR = choices.Max(c => c.r);
            // Radii within tol of the widest tie, then the lowest i wins: a through hole of radius
            // 5 at one end and 3 at the other opens at the radius-5 end when a plane points out of
            // it.
            var pick = choices.Where(c => c.r > maxR - tol).OrderBy(c => c.i).First();
            ToolPlaneInfo plane = pick.pl;
            double te = pick.e.t, sign = pick.e.sign;

            // 穴上面からの深さzの軸上の点(工具平面座標)
            Func<double, double[]> local = z => ToPlane(plane, Add(p, d, te - sign * z));
            // Depths count from the opening: at the high end a wall's top is hi - T1 with radius
            // R1, at the low end T0 - lo with R0.
            var walls = hole.Where(x => x.Face.Kind != FaceKind.Plane)
                .Select(x => sign > 0 ? (x, top: hi - x.T1, btm: hi - x.T0, rt: x.R1, rb: x.R0) : (x, top: x.T0 - lo, btm: x.T1 - lo, rt: x.R0, rb: x.R1))
                .OrderBy(w => w.top).ToList();
            List<HoleStepInfo> steps = new List<HoleStepInfo>();
            for (int i = 0; i < walls.Count; i++)
            {
                var w = walls[i];
                bool isCone = w.x.Face.Kind == FaceKind.Cone;
                double len = w.btm - w.top;
                HoleStepInfo step = steps.LastOrDefault();
                // A pointed cone that comes last by top depth is folded into the step above; as
                // the only wall it becomes a step of its own with diambtm 0.
                if (isCone && w.rb < tol && step != null && i == walls.Count - 1)
                {
                    // 穴底の先端円錐は最終段に含める
                    step.diambtm = 0;
                    step.depth += len;
                    // Full point angle: radius 5 over length 5 gives 2 · 45 = 90 degrees.
                    step.tip_angle = 2 * Deg(Math.Atan2(w.rt, len));
                }
                else
                {
                    double[] top = local(w.top);
                    // Every other wall is a step of its own; taper_angle is the half angle, so
                    // radii 5 and 4 over length 10 give about 5.7 degrees.
                    step = new HoleStepInfo
                    {
                        step = steps.Count + 1,
                        diamtop = 2 * w.rt,
                        diambtm = 2 * w.rb,
                        depth = len,
                        taper_angle = isCone ? Deg(Math.Atan2(Math.Abs(w.rt - w.rb), len)) : 0,
                        steptop_X = top[0], steptop_Y = top[1], steptop_Z = top[2]
                    };
                    steps.Add(step);
                }
                double[] btm = local(w.btm);
                step.stepbtm_X = btm[0];
                step.stepbtm_Y = btm[1];
                step.stepbtm_Z = btm[2];
                step.CumuloDepth = w.btm;
                step.stepfaces.Add(new HoleStepFace { face = w.x.Face.Id, IsCone = isCone });
            }
            // 平面は下端がその位置の段の面:円環なら座ぐり面、円なら平底
            foreach (Span x in hole.Where(x => x.Face.Kind == FaceKind.Plane))
            {
                // sign * (te - T0) is the plane's depth from the opening at either end, so the
                // plane joins the step whose bottom lies there. A plane at no step bottom, such as
                // one at the opening, is skipped.
                HoleStepInfo step = steps.FirstOrDefault(s => Math.Abs(s.CumuloDepth - sign * (te - x.T0)) < tol);
                if (step == null) continue;
                step.stepfaces.Add(new HoleStepFace { face = x.Face.Id, IsPlane = true });
                if (x.R0 > tol) step.IsSpotFace = true;
            }
            steps[0].IsHoleStart = true;
            steps[steps.Count - 1].IsHoleEnd = true;

            // The chosen plane's Z axis, pointing out of the opening, rather than D.
            double[] axis = PlaneZ(plane);
            HoleGroup hlgrp = new HoleGroup
            {
                StepNum = steps.Count,
                Depth = steps[steps.Count - 1].CumuloDepth,
                IsThrough = ends.Count == 2,
                holeaxis_X = axis[0], holeaxis_Y = axis[1], holeaxis_Z = axis[2],
                cylcolor = walls[0].x.Face.Color,
                sldcolor = solid.Color,
                sldtag = solid.Tag,
                sldname = solid.Name,
                holeplane = plane.holeplane,
                planename = plane.planename,
                holenum = 1
            };
            // holetop_vz is the opening's height in plane coordinates; IsSameHole compares it, so
            // holes at different XY positions can share a group.
            hlgrp.holedatas.Add(new HoleGeometry { holetop_vz = local(0)[2], holesteps = steps });
            return hlgrp;
        }

        /// <summary>Same solid, plane, colour, hole top and step shapes.</summary>
        private static bool IsSameHole(HoleGroup a, HoleGroup b, double tol)
        {
            HoleGeometry ga = a.holedatas[0], gb = b.holedatas[0];
            if (a.sldtag != b.sldtag || a.holeplane != b.holeplane || a.cylcolor != b.cylcolor || a.IsThrough != b.IsThrough
                || a.StepNum != b.StepNum || Math.Abs(ga.holetop_vz - gb.holetop_vz) > tol) return false;
            return ga.holesteps.Zip(gb.holesteps, (s, t) =>
                Math.Abs(s.diamtop - t.diamtop) < tol && Math.Abs(s.diambtm - t.diambtm) < tol && Math.Abs(s.depth - t.depth) < tol &&
                Math.Abs(s.taper_angle - t.taper_angle) < tol && Math.Abs(s.tip_angle - t.tip_angle) < tol && s.IsSpotFace == t.IsSpotFace).All(x => x);
        }

        /// <summary>
        /// Plane origin (10, 0, 0) with the world axes maps world (12, 3, 4) to (2, 3, 4).
        /// </summary>
        private static double[] ToPlane(ToolPlaneInfo pl, double[] w)
        {
            double[] o = Sub(w, new[] { pl.plane_w_shift_X, pl.plane_w_shift_Y, pl.plane_w_shift_Z });
            return new[]
            {
                Dot(o, new[] { pl.planeX_axis_X, pl.planeX_axis_Y, pl.planeX_axis_Z }),
                Dot(o, new[] { pl.planeY_axis_X, pl.planeY_axis_Y, pl.planeY_axis_Z }),
                Dot(o, PlaneZ(pl))
            };
        }

        private static double[] PlaneZ(ToolPlaneInfo pl) => new[] { pl.planeZ_axis_X, pl.planeZ_axis_Y, pl.planeZ_axis_Z };
        private static double[] V(Point3D v) => new[] { v.X, v.Y, v.Z };
        private static double[] Sub(double[] a, double[] b) => new[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] };
        private static double[] Add(double[] a, double[] b, double k) => new[] { a[0] + b[0] * k, a[1] + b[1] * k, a[2] + b[2] * k };
        private static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        private static double[] Unit(double[] a) => Add(new double[3], a, 1 / Math.Sqrt(Dot(a, a)));
        private static double Deg(double rad) => rad * 180.0 / Math.PI;

        /// <summary>Length of a × b.</summary>
        private static double Cross(double[] a, double[] b) =>
            Math.Sqrt(Math.Pow(a[1] * b[2] - a[2] * b[1], 2) + Math.Pow(a[2] * b[0] - a[0] * b[2], 2) + Math.Pow(a[0] * b[1] - a[1] * b[0], 2));
    }
}
