/*
 * Plain holder with no change notification: a reference definition file path and its hole
 * definitions.
 */
using System.Collections.Generic;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// 参照用に読み込んだ別の穴属性定義ファイルの穴形状定義
    /// </summary>
    public class ReferenceHoleDefinitionViewModel
    {
        public string refHoleDefFile { get; set; } = "";
        public List<DefineHole> HoleDefinitionList { get; set; } = new List<DefineHole>();
    }
}
