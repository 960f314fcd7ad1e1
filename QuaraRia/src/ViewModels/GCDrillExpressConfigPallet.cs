using System.Collections.Generic;
using System.Windows.Media;
using QuaraRia.Models;

namespace QuaraRia.ViewModels
{
    /// <summary>
    /// The palette is kept off GCDrillExpressConfig itself, so reading or writing the config never
    /// touches a WPF type (under Mono, JSON reflection over such a property fails).
    /// </summary>
    internal static class GCDrillExpressConfigPallet
    {
        extension(GCDrillExpressConfig config)
        {
            /// <summary>
            /// ホストのカラーパレット(色番号→ブラシ)。一度作ったものを使う
            /// </summary>
            internal Dictionary<int, SolidColorBrush> ColorPalletDictionary =>
                DrillExpressSettingsModel.ColorPalletDictionary.Count > 0
                    ? DrillExpressSettingsModel.ColorPalletDictionary
                    : DrillExpressSettingsModel.GetColorPalletDictionary();
        }
    }
}
