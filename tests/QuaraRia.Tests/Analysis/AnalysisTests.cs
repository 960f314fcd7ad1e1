// Hole analysis of the open stand-in part, and face colouring.
using System;
using System.Linq;
using Mastercam.Database;
using Mastercam.Database.Types;
using Mastercam.Geometry;
using Mastercam.IO;
using Mastercam.IO.Interop;
using Mastercam.Math;
using Xunit;

namespace QuaraRia.Tests
{
    using QuaraRia.ExternCppAPI;
    using QuaraRia.Models;

    /// <summary>
    /// Each test opens a part through the shared FileManager, so the tests of this collection run
    /// one at a time.
    /// </summary>
    [Collection("Host")]
    public class AnalysisTests
    {
        /// <summary>
        /// Point depth of a 5 mm drill with a 118 degree tip: radius 2.5 over tan 59 degrees, about
        /// 1.502.
        /// </summary>
        private static readonly double TipDepth = 2.5 / Math.Tan(59 * Math.PI / 180);

        /// <summary>
        /// Start and End are measured along the axis from Origin, so face 1 (Z 10, axis +1, -4..0)
        /// and face 4 (Z 10, axis -1, 0..4) both span Z 6 to 10.
        /// </summary>
        private static SolidFace Face(int id, FaceKind kind, double x, double y, double z, double az, double r1, double r2, double start, double end, int color = 7) =>
            new SolidFace { Id = id, Kind = kind, Origin = new Point3D(x, y, z), Axis = new Point3D(0, 0, az), Radius1 = r1, Radius2 = r2, Start = start, End = end, Color = color };

        /// <summary>
        /// A zAxis of -1 negates Y and Z, giving the view from below. With the origin at Z 0, view
        /// Z is world Z for TOP and its negative for BOTTOM.
        /// </summary>
        private static ToolPlane Plane(long id, string name, double z, double zAxis) =>
            new ToolPlane { Id = id, Name = name, Origin = new Point3D(0, 0, z), YAxis = new Point3D(0, zAxis, 0), ZAxis = new Point3D(0, 0, zAxis) };

        /// <summary>
        /// Opens a one-solid part with TOP (id 1) and BOTTOM (id 4), analyses it with default
        /// search settings and returns the groups.
        /// </summary>
        private static HoleGroupList Analyze(params SolidFace[] faces)
        {
            var part = new Part();
            part.Solids.Add(new Solid { Tag = 5, Name = "BODY", Color = 7, Faces = faces.ToList() });
            part.Planes.Add(Plane(1, "TOP", 0, 1));
            part.Planes.Add(Plane(4, "BOTTOM", 0, -1));
            Assert.True(FileManager.Open(TestHost.WritePart("analysis", part)));
            var groups = new HoleGroupList();
            var planes = new ToolPlaneList();
            AnalysisHoleGroupsModel.AnalyzeCylinderModelAndToolPlane(new SearchHoleSettings(), ref groups, ref planes);
            Assert.Equal(new long[] { 1, 4 }, planes.ToolPlanes.Select(p => p.holeplane));
            return groups;
        }

        [Fact]
        public void CounterboresGroupTogetherAndDrilledHoleEndsInTip()
        {
            // Block from Z 0 to 10: two through counterbores (the second described upside down) and
            // a blind drilled hole with a 118 degree tip.
            HoleGroupList result = Analyze(
                Face(1, FaceKind.Cylinder, 10, 10, 10, 1, 5, 5, -4, 0),
                Face(2, FaceKind.Plane, 10, 10, 6, 1, 3, 5, 0, 0),
                Face(3, FaceKind.Cylinder, 10, 10, 0, 1, 3, 3, 0, 6),
                Face(4, FaceKind.Cylinder, 30, 10, 10, -1, 5, 5, 0, 4),
                Face(5, FaceKind.Plane, 30, 10, 10, -1, 3, 5, 4, 4),
                Face(6, FaceKind.Cylinder, 30, 10, 10, -1, 3, 3, 4, 10),
                Face(7, FaceKind.Cylinder, 50, 10, 10, 1, 2.5, 2.5, -8, 0),
                Face(8, FaceKind.Cone, 50, 10, 10, 1, 0, 2.5, -8 - TipDepth, -8));

            // The two counterbores match in every size and form one group; the drilled hole forms
            // the other.
            Assert.Equal(2, result.HoleGroups.Count);
            HoleGroup cbore = result.HoleGroups[0];
            Assert.Equal(new[] { 1, 2, 2, 5 }, new[] { cbore.groupid, cbore.holenum, cbore.StepNum, cbore.sldtag });
            Assert.Equal(new[] { 10.0, 1 }, new[] { cbore.Depth, cbore.holeaxis_Z });
            Assert.True(cbore.IsThrough);
            Assert.Equal("TOP", cbore.planename);
            foreach (HoleGeometry hole in cbore.holedatas)
            {
                // Both holes start at Z 10, including the one described by face 4's reversed axis.
                Assert.Equal(10, hole.holetop_vz, 6);
                HoleStepInfo s1 = hole.holesteps[0], s2 = hole.holesteps[1];
                // Step one is the 10 mm bore from Z 10 to 6 and step two the 6 mm bore from 6 to
                // 0; CumuloDepth sums them, giving 4 and then 10.
                Assert.Equal(new[] { 10.0, 10, 4, 4, 6, 6, 6, 10 }, new[] { s1.diamtop, s1.diambtm, s1.depth, s1.CumuloDepth, s2.diamtop, s2.diambtm, s2.depth, s2.CumuloDepth }.Select(v => Math.Round(v, 6)));
                Assert.True(s1.IsHoleStart && s1.IsSpotFace && !s1.IsHoleEnd && s2.IsHoleEnd && !s2.IsSpotFace);
                // The shoulder plane ends the first step, which is why that step counts as a spot
                // face.
                Assert.Equal(new[] { false, true }, s1.stepfaces.Select(f => f.IsPlane));
                Assert.Equal(6, s2.steptop_Z, 6);
                Assert.Equal(0, s2.stepbtm_Z, 6);
            }
            // Face 4's upside-down description lands at X 30 with the same steps as the first
            // hole.
            Assert.Equal(30, cbore.holedatas[1].holesteps[1].stepbtm_X, 6);

            HoleGroup drill = result.HoleGroups[1];
            HoleStepInfo tip = drill.holedatas[0].holesteps.Single();
            Assert.False(drill.IsThrough);
            // The 8 mm bore plus the point, about 9.502.
            Assert.Equal(8 + TipDepth, drill.Depth, 6);
            // Bore and point form a single step: 5 mm at the top, 0 at the bottom, no taper and a
            // 118 degree tip.
            Assert.Equal(new[] { 5, 0, Math.Round(8 + TipDepth, 6), 0, 118 }, new[] { tip.diamtop, tip.diambtm, tip.depth, tip.taper_angle, tip.tip_angle }.Select(v => Math.Round(v, 6)));
            Assert.Equal(new[] { 7, 8 }, tip.stepfaces.Select(f => f.face));
            Assert.Equal(new[] { false, true }, tip.stepfaces.Select(f => f.IsCone));
        }

        [Fact]
        public void OpeningPlaneChamferFlatBottomColourAndSkippedHoles()
        {
            HoleGroupList result = Analyze(
                // Plain through holes: equal ends, so the first plane (TOP); different colours.
                Face(1, FaceKind.Cylinder, 0, 0, 0, 1, 2, 2, 0, 10),
                Face(2, FaceKind.Cylinder, 20, 0, 0, 1, 2, 2, 0, 10, 9),
                // Blind from the bottom face: 45 degree chamfer, then a flat bottom at Z 5.
                Face(3, FaceKind.Cone, 40, 0, 0, 1, 4, 3, 0, 1),
                Face(4, FaceKind.Cylinder, 40, 0, 0, 1, 3, 3, 1, 5),
                Face(5, FaceKind.Plane, 40, 0, 5, 1, 0, 3, 0, 0),
                // Closed at both ends, and an axis no plane matches: no hole.
                Face(6, FaceKind.Plane, 60, 0, 2, 1, 0, 3, 0, 0),
                Face(7, FaceKind.Cylinder, 60, 0, 2, 1, 3, 3, 0, 4),
                Face(8, FaceKind.Plane, 60, 0, 6, 1, 0, 3, 0, 0),
                new SolidFace { Id = 9, Kind = FaceKind.Cylinder, Origin = new Point3D(0, 50, 5), Axis = new Point3D(1, 0, 0), Radius1 = 2, Radius2 = 2, Start = 0, End = 10 });

            // The through holes land on TOP and the blind one on BOTTOM; faces 6 to 8 and face 9
            // give no group.
            Assert.Equal(new[] { 1L, 1, 4 }, result.HoleGroups.Select(g => g.holeplane));
            // The two equal through holes stay apart, and each keeps its own cylinder colour.
            Assert.Equal(new[] { 7, 9 }, result.HoleGroups.Take(2).Select(g => g.cylcolor));
            HoleGroup blind = result.HoleGroups[2];
            Assert.False(blind.IsThrough);
            Assert.Equal(-1, blind.holeaxis_Z);
            // The blind hole opens at world Z 0, which is view Z 0 from BOTTOM.
            Assert.Equal(0, blind.holedatas[0].holetop_vz, 6);
            HoleStepInfo chamfer = blind.holedatas[0].holesteps[0], bore = blind.holedatas[0].holesteps[1];
            // A radius going from 4 to 3 over 1 mm gives diameters 8 and 6 and a 45 degree taper.
            Assert.Equal(new[] { 8, 6, 1, 45.0 }, new[] { chamfer.diamtop, chamfer.diambtm, chamfer.depth, chamfer.taper_angle }.Select(v => Math.Round(v, 6)));
            // The bore runs from Z 1 to 5, so its depth is 4 and its cumulative depth 5; the flat
            // bottom gives a tip angle of 0.
            Assert.Equal(new[] { 6, 6, 4, 5, 0.0 }, new[] { bore.diamtop, bore.diambtm, bore.depth, bore.CumuloDepth, bore.tip_angle }.Select(v => Math.Round(v, 6)));
            Assert.Equal(new[] { 4, 5 }, bore.stepfaces.Select(f => f.face));
            Assert.True(bore.stepfaces[1].IsPlane && !bore.IsSpotFace && chamfer.stepfaces[0].IsCone);
            // World Z 5 of the flat bottom reads -5 from BOTTOM.
            Assert.Equal(-5, bore.stepbtm_Z, 6);
        }

        [Fact]
        public void FaceColourChangeMarksPartChanged()
        {
            Analyze(Face(1, FaceKind.Cylinder, 0, 0, 0, 1, 2, 2, 0, 10));
            Assert.False(GlobalFunctionCLI.CheckFileDBChangedCLI());
            GCDrillExternCppAPI.ChangeSolidFaceColor(1, 12);
            // Face 99 does not exist; the call must not throw.
            GCDrillExternCppAPI.ChangeSolidFaceColor(99, 12);
            Assert.Equal(12, FileManager.CurrentPart.FindFace(1).Color);
            // Recolouring a face sets the changed flag, and SetDBUnchangedCLI clears it.
            Assert.True(GlobalFunctionCLI.CheckFileDBChangedCLI());
            GlobalFunctionCLI.SetDBUnchangedCLI();
            Assert.False(GlobalFunctionCLI.CheckFileDBChangedCLI());
        }
    }
}
