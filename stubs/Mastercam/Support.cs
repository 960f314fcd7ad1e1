// Stand-in for the host CAD system's support API: user and serial, the main window handle, and a
// 256-colour palette computed by the stand-in.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mastercam.Support
{
    public enum UserType
    {
        Standard,
        Educational,
        HomeLearning
    }

    public static class Configuration
    {
        public static UserType GetUserType() => UserType.Standard;

        /// <summary>The serial number; MCAM_SERIAL sets it, 0 when unset.</summary>
        public static int GetSerialNumber() =>
            int.TryParse(Environment.GetEnvironmentVariable("MCAM_SERIAL"), out int serial) ? serial : 0;
    }

    /// <summary>The palette: 16 basic colours, then a 6x6x6 colour cube, then greys.</summary>
    public static class Colors
    {
        private static readonly int[] Basic =
        {
            0x000000, 0x000080, 0x008000, 0x008080, 0x800000, 0x800080, 0x808000, 0xC0C0C0,
            0x808080, 0x0000FF, 0x00FF00, 0x00FFFF, 0xFF0000, 0xFF00FF, 0xFFFF00, 0xFFFFFF
        };

        public static int GetColorCount() => 256;

        public static Color GetColorAtIndex(byte index)
        {
            if (index < 16) return Color.FromArgb(255, Color.FromArgb(Basic[index]));
            if (index < 232)
            {
                int cube = index - 16;
                return Color.FromArgb(255, cube / 36 * 51, cube / 6 % 6 * 51, cube % 6 * 51);
            }
            int grey = 8 + (index - 232) * 10;
            return Color.FromArgb(255, grey, grey, grey);
        }
    }
}

namespace Mastercam.Support.UI
{
    public static class MastercamWindow
    {
        private class HostWindow : IWin32Window
        {
            public IntPtr Handle => IntPtr.Zero;
        }

        /// <summary>The host's main window; the stand-in has none, so the handle is zero.</summary>
        public static IWin32Window GetHandle() => new HostWindow();
    }
}

namespace Mastercam.GeometryUtility
{
    /// <summary>Geometry compression helpers; the add-in imports the class and calls none.</summary>
    public static class CompressorUtils
    {
    }
}
