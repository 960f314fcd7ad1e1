using System;

namespace QuaraRia.Models
{
    /// <summary>
    /// 開いている部品の穴形状解析
    /// </summary>
    public static class AnalysisHoleGroupsModel
    {
        public static void AnalyzeCylinderModelAndToolPlane(SearchHoleSettings settings, ref HoleGroupList holeGroups, ref ToolPlaneList toolPlanes)
        {
            throw new NotImplementedException();
        }
    }
}
