// Stand-in for the host CAD system's part database. A part is a plain JSON file of the stand-in:
// {
//   "Solids": [ { "Tag": 1, "Name": "BODY", "Color": 7,
//                 "Faces": [ { "Id": 11, "Kind": "Cylinder", "Origin": {"X":0,"Y":0,"Z":0},
//                              "Axis": {"X":0,"Y":0,"Z":1}, "Radius1": 3, "Radius2": 3,
//                              "Start": -10, "End": 0, "Color": 7 } ] } ],
//   "Planes": [ { "Id": 1, "Name": "TOP", "Origin": {...}, "XAxis": {...}, "YAxis": {...}, "ZAxis": {...} } ],
//   "Operations": [ ... ]
// }
// A face is a surface of revolution about the line through Origin along Axis, between the
// distances Start and End along it: Cylinder (Radius1 = Radius2), Cone (Radius1 at Start,
// Radius2 at End) or Plane (normal Axis, an annulus from Radius1 to Radius2 at Start).
using System.Collections.Generic;
using System.IO;
using Mastercam.Database.Types;
using Mastercam.Geometry;
using Mastercam.Math;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Mastercam.Database.Types
{
    public enum FaceKind
    {
        Cylinder,
        Cone,
        Plane
    }
}

namespace Mastercam.Database
{
    public class Part
    {
        public List<Solid> Solids { get; set; } = new List<Solid>();
        public List<ToolPlane> Planes { get; set; } = new List<ToolPlane>();
        public List<PartOperation> Operations { get; set; } = new List<PartOperation>();

        /// <summary>Faces selected in the graphics window; not saved.</summary>
        [JsonIgnore]
        public List<int> SelectedFaces { get; } = new List<int>();

        /// <summary>Reads a part file; a missing or empty name gives an empty part.</summary>
        public static Part Load(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName)) return new Part();
            return JsonConvert.DeserializeObject<Part>(File.ReadAllText(fileName)) ?? new Part();
        }

        public void Save(string fileName) => File.WriteAllText(fileName, JsonConvert.SerializeObject(this, Formatting.Indented));

        /// <summary>The face of the given id on any solid, or null.</summary>
        public SolidFace FindFace(int faceId)
        {
            foreach (Solid solid in Solids)
                foreach (SolidFace face in solid.Faces)
                    if (face.Id == faceId) return face;
            return null;
        }
    }

    public class Solid
    {
        public int Tag { get; set; }
        public string Name { get; set; } = string.Empty;
        public int Color { get; set; }
        public List<SolidFace> Faces { get; set; } = new List<SolidFace>();
    }

    public class ToolPlane
    {
        public long Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public Point3D Origin { get; set; } = new Point3D();
        public Point3D XAxis { get; set; } = new Point3D(1, 0, 0);
        public Point3D YAxis { get; set; } = new Point3D(0, 1, 0);
        public Point3D ZAxis { get; set; } = new Point3D(0, 0, 1);
    }

    /// <summary>An operation added to the part from an operation library.</summary>
    public class PartOperation
    {
        public int Id { get; set; }
        public string OpLibraryFile { get; set; } = string.Empty;
        public int OpLibraryOpId { get; set; }
        public int ToolNumber { get; set; }
        public string ToolName { get; set; } = string.Empty;
        public long PlaneId { get; set; }
        public List<int> Faces { get; set; } = new List<int>();
        public List<Point3D> Points { get; set; } = new List<Point3D>();
    }
}

namespace Mastercam.Geometry
{
    using Mastercam.Database.Types;

    public class SolidFace
    {
        public int Id { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public FaceKind Kind { get; set; }
        public Point3D Origin { get; set; } = new Point3D();
        public Point3D Axis { get; set; } = new Point3D(0, 0, 1);
        public double Radius1 { get; set; }
        public double Radius2 { get; set; }
        public double Start { get; set; }
        public double End { get; set; }
        public int Color { get; set; }
    }
}
