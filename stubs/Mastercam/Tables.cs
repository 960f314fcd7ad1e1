// Stand-in for the host CAD system's tool and operation libraries, each a plain JSON file of the
// stand-in.
// Tool library (*.tooldb): { "Tools": [ { "Number": 1, "Name": "DRILL 6.5", "Type": "DRILL",
//   "Diameter": 6.5, "TipAngle": 118, "TaperAngle": 0, "Length": 40, "ThreadPitch": 0,
//   "ThreadLead": 0, "IsAssembly": false } ] }
// Type is the tool type's name as the add-in's operation steps hold it; Length is the cutting length.
// Operation library (*.mcam): { "FileVersion": 2026, "Operations": [ { "OpId": 1, "GroupId": 1,
//   "GroupName": "DRILL", "ToolType": 3, "CycleType": 0, "ToolNumber": 1 } ] }
// ToolType is the host's tool type number and CycleType its cycle number (below 100 drill cycles,
// from 100 mill cycles).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Mastercam.Tables
{
    public class ToolRecord
    {
        public int Number { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public double Diameter { get; set; }
        public double TipAngle { get; set; }
        public double TaperAngle { get; set; }
        public double Length { get; set; }
        public double ThreadPitch { get; set; }
        public double ThreadLead { get; set; }
        public bool IsAssembly { get; set; }
    }

    public class ToolLibrary
    {
        public List<ToolRecord> Tools { get; set; } = new List<ToolRecord>();

        public static ToolLibrary Load(string fileName) =>
            JsonConvert.DeserializeObject<ToolLibrary>(File.ReadAllText(fileName)) ?? new ToolLibrary();
    }

    public class LibraryOperation
    {
        public int OpId { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; } = string.Empty;
        public int ToolType { get; set; }
        public int CycleType { get; set; }
        public int ToolNumber { get; set; }
    }

    public class OperationLibrary
    {
        public int FileVersion { get; set; }
        public List<LibraryOperation> Operations { get; set; } = new List<LibraryOperation>();

        public static OperationLibrary Load(string fileName) =>
            JsonConvert.DeserializeObject<OperationLibrary>(File.ReadAllText(fileName)) ?? new OperationLibrary();
    }
}
