/*
 * WPF binding converter that turns an int palette color number into whatever
 * DrillExpressSettingsModel.GetColorRGBfromPalletDictionary returns; any non-int input gives null.
 * It only works one way, so bindings using it must not write back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuaraRia.Models
{
    /// <summary>
    /// 色番号(パレット)をブラシに変換する。パレットにない番号はnull
    /// </summary>
    public class IntToSolidColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int colorId)
                return DrillExpressSettingsModel.GetColorRGBfromPalletDictionary(colorId);
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
