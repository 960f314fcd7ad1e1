/*
 * Holds the contents of a hole definition file: header strings, a version number, and three lists
 * of groups, hole definitions and standards. Copy clones the object, then rebuilds each list
 * through the item types' copy constructors, so edits to one copy's items do not reach the
 * other's. ReadSettings replaces the caller's object only when a read yields one, and
 * WriteSettings exports this object as JSON.
 */
using QuaraRia.Models;
using System.Collections.Generic;
using System.Linq;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 穴属性定義ファイル(*.hldef)の内容(JSON)
    /// </summary>
    public class GCDrillExpressSettings
    {
        public string definition_comment { get; set; } = "";
        /// <summary>
        /// Mastercamのメジャーバージョン
        /// </summary>
        public int file_version { get; set; }
        public string machine_definition { get; set; } = "";
        public string tool_library_definition { get; set; } = "";
        /// <summary>
        /// Opライブラリのルートフォルダ(末尾は\)
        /// </summary>
        public string op_library_folder { get; set; } = "";
        public List<HoleDefGroup> HoleDefGroup { get; set; } = new List<HoleDefGroup>();
        public List<DefineHole> HoleDefinition { get; set; } = new List<DefineHole>();
        public List<StandardItem> HoleStandardItems { get; set; } = new List<StandardItem>();

        /// <summary>
        /// Deep copy
        /// </summary>
        public GCDrillExpressSettings Copy()
        {
            // MemberwiseClone copies the strings and the version directly. The three lists would
            // still be shared at this point, which is why the next lines replace them.
            GCDrillExpressSettings copy = (GCDrillExpressSettings)MemberwiseClone();
            copy.HoleDefGroup = HoleDefGroup.Select(g => new HoleDefGroup(g)).ToList();
            copy.HoleDefinition = HoleDefinition.Select(h => new DefineHole(h)).ToList();
            copy.HoleStandardItems = HoleStandardItems.Select(s => new StandardItem(s)).ToList();
            return copy;
        }

        /// <summary>
        /// Reads the file into settings; a file that can't be read leaves settings as they were.
        /// </summary>
        public static void ReadSettings(string filePath, ref GCDrillExpressSettings settings)
        {
            GCDrillExpressSettings read = null;
            if (GCDrillImportJson.ImpJsonGeneric(filePath, ref read) && read != null)
            {
                settings = read;
            }
        }

        public void WriteSettings(string filePath)
        {
            GCDrillExportJson.ExpJsonGeneric(filePath, this);
        }
    }
}
