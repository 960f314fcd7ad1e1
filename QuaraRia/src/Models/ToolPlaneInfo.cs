/*
 * Describes one Mastercam plane: an id, a name, two origin shifts and three axis vectors stored
 * component by component, defaulting to the world axes with no shift. Instances are either built
 * empty or copied field for field from the interop ToolPlaneInfoCLI type. Two planes count as
 * equal when their holeplane ids match, whatever their geometry. The Z-axis checks compare plane
 * normals through a dot product, and ConvertCoordinatesToDifferentPlane maps a point from this
 * plane into another by way of world coordinates.
 */
using System;
using Mastercam.IO.Interop;

namespace QuaraRia.Models
{
    public class ToolPlaneInfo
    {
        public long holeplane { get; set; }
        public string planename { get; set; }

        /// <summary>
        /// Origin of the plane in world coordinates; ConvertCoordinatesToDifferentPlane adds it
        /// going to world and subtracts it coming back.
        /// </summary>
        public double plane_w_shift_X { get; set; } = 0.0;
        public double plane_w_shift_Y { get; set; } = 0.0;
        public double plane_w_shift_Z { get; set; } = 0.0;

        /// <summary>
        /// Second shift, copied from the interop type; no method here reads it.
        /// </summary>
        public double plane_v_shift_X { get; set; } = 0.0;
        public double plane_v_shift_Y { get; set; } = 0.0;
        public double plane_v_shift_Z { get; set; } = 0.0;

        /// <summary>
        /// Each axis is stored as its world X, Y and Z components; the defaults make the plane
        /// coincide with the world axes.
        /// </summary>
        public double planeX_axis_X { get; set; } = 1.0;
        public double planeX_axis_Y { get; set; } = 0.0;
        public double planeX_axis_Z { get; set; } = 0.0;
        public double planeY_axis_X { get; set; } = 0.0;
        public double planeY_axis_Y { get; set; } = 1.0;
        public double planeY_axis_Z { get; set; } = 0.0;
        public double planeZ_axis_X { get; set; } = 0.0;
        public double planeZ_axis_Y { get; set; } = 0.0;
        public double planeZ_axis_Z { get; set; } = 1.0;

        public ToolPlaneInfo()
        {
            this.holeplane = 0;
            this.planename = "";
        }

        /// <summary>
        /// Copies each value from the interop object; a null argument throws NullReferenceException
        /// on the first access.
        /// </summary>
        public ToolPlaneInfo(ToolPlaneInfoCLI tlPlnCLI)
        {
            this.holeplane = tlPlnCLI.holeplane;
            this.planename = tlPlnCLI.planename;
            this.plane_w_shift_X = tlPlnCLI.plane_w_shift_X;
            this.plane_w_shift_Y = tlPlnCLI.plane_w_shift_Y;
            this.plane_w_shift_Z = tlPlnCLI.plane_w_shift_Z;
            this.plane_v_shift_X = tlPlnCLI.plane_v_shift_X;
            this.plane_v_shift_Y = tlPlnCLI.plane_v_shift_Y;
            this.plane_v_shift_Z = tlPlnCLI.plane_v_shift_Z;
            this.planeX_axis_X = tlPlnCLI.planeX_axis_X;
            this.planeX_axis_Y = tlPlnCLI.planeX_axis_Y;
            this.planeX_axis_Z = tlPlnCLI.planeX_axis_Z;
            this.planeY_axis_X = tlPlnCLI.planeY_axis_X;
            this.planeY_axis_Y = tlPlnCLI.planeY_axis_Y;
            this.planeY_axis_Z = tlPlnCLI.planeY_axis_Z;
            this.planeZ_axis_X = tlPlnCLI.planeZ_axis_X;
            this.planeZ_axis_Y = tlPlnCLI.planeZ_axis_Y;
            this.planeZ_axis_Z = tlPlnCLI.planeZ_axis_Z;
        }

        public override bool Equals(object obj)
        {
            if (obj is ToolPlaneInfo other)
            {
                // Geometry is ignored, so two planes with the same id but different axes are
                // equal.
                return this.holeplane == other.holeplane;
            }
            return false;
        }

        public bool IsSameDirectionVectorZ(ToolPlaneInfo otherPlane)
        {
            // Only this plane's Z axis is checked for zero length; the other plane's is used as
            // given.
            if (this.planeZ_axis_X == 0.0 && this.planeZ_axis_Y == 0.0 && this.planeZ_axis_Z == 0.0)
            {
                throw new InvalidOperationException("This vector has zero length.");
            }

            double compare = this.planeZ_axis_X * otherPlane.planeZ_axis_X +
                             this.planeZ_axis_Y * otherPlane.planeZ_axis_Y +
                             this.planeZ_axis_Z * otherPlane.planeZ_axis_Z;

            double epsilon = 1e-8; // 誤検出防止

            // The dot product is compared with 1 without normalising, so both Z axes must have
            // unit length to match: (0,0,1) with (0,0,1) gives 1 and true, while (0,0,2) with
            // (0,0,1) gives 2 and false.
            bool isParallel = Math.Abs(compare - 1.0) < epsilon;

            return isParallel;
        }

        public bool IsInverseDirectionVectorZ(ToolPlaneInfo otherPlane)
        {
            if (this.planeZ_axis_X == 0.0 && this.planeZ_axis_Y == 0.0 && this.planeZ_axis_Z == 0.0)
            {
                throw new InvalidOperationException("This vector has zero length.");
            }

            double compare = this.planeZ_axis_X * otherPlane.planeZ_axis_X +
                             this.planeZ_axis_Y * otherPlane.planeZ_axis_Y +
                             this.planeZ_axis_Z * otherPlane.planeZ_axis_Z;

            double epsilon = 1e-8; // 誤検出防止

            // Anti-parallel means the dot product lies within epsilon of -1, as with (0,0,1) and
            // (0,0,-1).
            bool isAntiParallel = Math.Abs(compare + 1.0) < epsilon;

            return isAntiParallel;
        }

        public void ConvertCoordinatesToDifferentPlane(ToolPlaneInfo newPlane, ref double X, ref double Y, ref double Z)
        {
            // Local to world: each local coordinate scales its axis vector and the w shift is
            // added; with identity axes, shift (10,0,0) and point (1,2,3), this gives (11,2,3).
            double wx = planeX_axis_X * X + planeY_axis_X * Y + planeZ_axis_X * Z + plane_w_shift_X;
            double wy = planeX_axis_Y * X + planeY_axis_Y * Y + planeZ_axis_Y * Z + plane_w_shift_Y;
            double wz = planeX_axis_Z * X + planeY_axis_Z * Y + planeZ_axis_Z * Z + plane_w_shift_Z;

            // World to the new plane: subtract its origin and project onto each of its axes, which
            // inverts the mapping only when the new plane's axes are orthonormal; with identity
            // axes and no shift the point stays (11,2,3).
            double newX = newPlane.planeX_axis_X * (wx - newPlane.plane_w_shift_X) + newPlane.planeX_axis_Y * (wy - newPlane.plane_w_shift_Y) + newPlane.planeX_axis_Z * (wz - newPlane.plane_w_shift_Z);
            double newY = newPlane.planeY_axis_X * (wx - newPlane.plane_w_shift_X) + newPlane.planeY_axis_Y * (wy - newPlane.plane_w_shift_Y) + newPlane.planeY_axis_Z * (wz - newPlane.plane_w_shift_Z);
            double newZ = newPlane.planeZ_axis_X * (wx - newPlane.plane_w_shift_X) + newPlane.planeZ_axis_Y * (wy - newPlane.plane_w_shift_Y) + newPlane.planeZ_axis_Z * (wz - newPlane.plane_w_shift_Z);

            // The arguments are overwritten in place, so the caller's variables hold the new
            // plane's coordinates afterwards.
            X = newX;
            Y = newY;
            Z = newZ;
        }
    }
}
