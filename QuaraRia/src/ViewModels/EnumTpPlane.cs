/*
 * Lists a "no plane" choice and six box faces, each tagged with a Japanese Description label for
 * display.
 */
using System.ComponentModel;

namespace QuaraRia.ViewModels
{
    public enum EnumTpPlane
    {
        /// <summary>
        /// NONE is 0, the default value, so an unset field of this type means no plane.
        /// </summary>
        [Description("平面なし")]
        NONE = 0,
        [Description("トップ")]
        TOP = 1,
        [Description("フロント")]
        FRONT = 2,
        [Description("バック")]
        BACK = 3,
        [Description("ボトム")]
        BOTTOM = 4,
        [Description("右サイド")]
        RIGHT = 5,
        [Description("左サイド")]
        LEFT = 6
    }
}
