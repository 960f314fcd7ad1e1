/*
 * Reads the open part's tool planes into flat records of id, name, origin and axis vectors,
 * building a new list on each call. The v shift values are dot products of the world origin with
 * each axis. They are true projections only when the axes have unit length.
 */
using System.Collections.Generic;
using Mastercam.Database;

namespace Mastercam.IO.Interop
{
    /// <summary>
    /// A tool plane of the open part: w shift is its origin in world coordinates, v shift the
    /// origin projected on its own axes.
    /// </summary>
    public class ToolPlaneInfoCLI
    {
        public long holeplane;
        public string planename = "";
        public double plane_w_shift_X, plane_w_shift_Y, plane_w_shift_Z;
        public double plane_v_shift_X, plane_v_shift_Y, plane_v_shift_Z;
        /// <summary>
        /// Defaults form the identity frame with zero shifts, so a record not filled by
        /// GetToolPlanesCLI describes the world axes.
        /// </summary>
        public double planeX_axis_X = 1, planeX_axis_Y, planeX_axis_Z;
        public double planeY_axis_X, planeY_axis_Y = 1, planeY_axis_Z;
        public double planeZ_axis_X, planeZ_axis_Y, planeZ_axis_Z = 1;

        /// <summary>The open part's tool planes, in the part's order.</summary>
        public static List<ToolPlaneInfoCLI> GetToolPlanesCLI()
        {
            List<ToolPlaneInfoCLI> planes = new List<ToolPlaneInfoCLI>();
            foreach (ToolPlane pln in FileManager.CurrentPart.Planes)
            {
                var o = pln.Origin;
                // Example: origin (10, 0, 5) with X axis (0, 1, 0) gives plane_v_shift_X 0, while
                // plane_w_shift_X stays 10.
                planes.Add(new ToolPlaneInfoCLI
                {
                    holeplane = pln.Id,
                    planename = pln.Name,
                    plane_w_shift_X = o.X, plane_w_shift_Y = o.Y, plane_w_shift_Z = o.Z,
                    plane_v_shift_X = o.X * pln.XAxis.X + o.Y * pln.XAxis.Y + o.Z * pln.XAxis.Z,
                    plane_v_shift_Y = o.X * pln.YAxis.X + o.Y * pln.YAxis.Y + o.Z * pln.YAxis.Z,
                    plane_v_shift_Z = o.X * pln.ZAxis.X + o.Y * pln.ZAxis.Y + o.Z * pln.ZAxis.Z,
                    planeX_axis_X = pln.XAxis.X, planeX_axis_Y = pln.XAxis.Y, planeX_axis_Z = pln.XAxis.Z,
                    planeY_axis_X = pln.YAxis.X, planeY_axis_Y = pln.YAxis.Y, planeY_axis_Z = pln.YAxis.Z,
                    planeZ_axis_X = pln.ZAxis.X, planeZ_axis_Y = pln.ZAxis.Y, planeZ_axis_Z = pln.ZAxis.Z
                });
            }
            return planes;
        }
    }
}
