using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace QuaraRia.Models
{
	/// <summary>
	/// Bool値によりプロパティの数値を決定
	/// </summary>
	public class BoolToAnyVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// true を変換する表示
		/// </summary>
		public Visibility? TrueTo { get; set; } // Nullable
		/// <summary>
		/// false を変換する表示
		/// </summary>
		public Visibility? FalseTo { get; set; } // Nullable

		/// <summary>
		/// Bool値によりプロパティの数値を決定
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns>
		/// 「BoolToAnyVisibilityConverter」を指定した項目で使用する場合
		/// 「TrueTo="Collapsed" FalseTo="Visible"」の記述が必須
		/// この記述は変換値の true/false 設定に準じる
		/// </returns>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Both targets must be set in XAML; a missing one throws at binding time rather than
			// falling back to a default.
			if( !TrueTo.HasValue )
			{
				throw new InvalidOperationException( "TrueToにVisibilityが設定されていません" );
			}
			if( !FalseTo.HasValue )
			{
				throw new InvalidOperationException( "FalseToにVisibilityが設定されていません" );
			}

			bool boolValue = false;

			if( value is bool )
			{
				boolValue = (bool)value;
			}
			else if( value is int )
			{
				// Any nonzero int counts as true.
				int intValue = (int)value;
				if( intValue == 0 ) boolValue = false;
				else boolValue = true;
			}
			else
			{
				// Values of other types leave the binding unset instead of picking a visibility.
				return DependencyProperty.UnsetValue;
			}

			return boolValue ? TrueTo : FalseTo;
		}

		/// <summary>
		/// 設定
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// ValueをBool値に変換するクラス
	/// </summary>
	public class StringToBoolConverter : IValueConverter
	{
		/// <summary>
		/// ValueをBool値に変換する
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			var strValue = value as string;
			var strParam = parameter as string;
			if( strValue != null && strParam != null )
			{
				// Matches when the value equals the parameter, ignoring case. This suits radio
				// buttons bound to a single string.
				return strValue.Equals( strParam, StringComparison.OrdinalIgnoreCase );
			}
			return false;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Only a checked control writes the parameter back; unchecking leaves the source
			// alone.
			if( value is bool && (bool)value )
			{
				var strParam = parameter as string;
				if( strParam != null )
				{
					return strParam;
				}
			}
			return Binding.DoNothing;
		}
	}

	/// <summary>
	/// ValueをBool値に変換するクラス
	/// </summary>
	public class StringToFalseConverter : IValueConverter
	{
		/// <summary>
		/// ValueをBool値に変換する
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			var strValue = value as string;
			var strParam = parameter as string;
			if( strValue != null && strParam != null )
			{
				return !strValue.Equals( strParam, StringComparison.OrdinalIgnoreCase );
			}
			// A null or non-string value counts as no match.
			return true;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			var strParam = parameter as string;
			// An unboxing cast: a null or non-bool value throws here. False means the value
			// matches the parameter, as Convert reads it.
			if( strParam != null && !(bool)value )
			{
				return strParam;
			}
			return Binding.DoNothing;
		}
	}

	/// <summary>
	/// Int値をEnumCycleの文字列に変換するクラス
	/// </summary>
	public class EnumCycleConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// Undefined ints give null, so nothing is shown.
			if( value is int && Enum.IsDefined( typeof( EnumCycleType ), value ) )
			{
				return EnumConvertHelper.GetEnumDescriptionFromInt<EnumCycleType>( (int)value );
			}
			return null;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			if( value is int )
			{
				// Returns an enum of the binding target type, not a string.
				return Enum.ToObject( targetType, (int)value );
			}
			return Binding.DoNothing;
		}
	}

	public class OpToolSelectConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			// A non-string value throws; null or text with no known key shows as empty.
			string toolText = (string)value ?? "";
			string convToolSelect = "";
			// MAX_DIAM= is checked first because it also contains DIAM=.
			if( toolText.IndexOf("MAX_DIAM=") > -1 )
			{
				convToolSelect = toolText.Replace( "MAX_DIAM=", "最大直径 = " );
				convToolSelect += "mm";
			}
			else if( toolText.IndexOf( "DIAM=" ) > -1 )
			{
				convToolSelect = toolText.Replace( "DIAM=", "直径 = " );
				convToolSelect += "mm";
			}
			else if( toolText.IndexOf( "SAME_OP_TOOL" ) > -1 )
			{
				convToolSelect = "Opライブラリ工具";
			}
			return convToolSelect;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{
			throw new NotSupportedException();
		}
	}
}
