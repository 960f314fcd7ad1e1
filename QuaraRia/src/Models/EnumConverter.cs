/*
 * WPF value converters and generic helpers that map enum values to booleans, visibility, names,
 * integers and DescriptionAttribute text. The three IValueConverter classes take an enum member
 * name as a string ConverterParameter and compare it with the bound value. When converting back,
 * they take the enum type from targetType. EnumConvertHelper works by reflection on the enum's
 * fields: it reads descriptions from DescriptionAttribute on each member field. The int-based
 * helpers first turn the number into the enum with Enum.ToObject and then reuse the value-based
 * lookup.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace QuaraRia.Models
{
    #region Convert class
    /// <summary>
    /// Two-way bridge for radio-button style bindings: it gives true when the bound enum equals the
    /// member named in ConverterParameter, and on the way back a checked control yields that
    /// member.
    /// </summary>
    class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return DependencyProperty.UnsetValue;

            var parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // Undefined numeric values, such as a combination of flags or an out-of-range cast,
            // return UnsetValue instead of being compared; a non-enum value makes Enum.IsDefined
            // throw.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;

            // The parameter must be an exact member name of the bound enum type, otherwise
            // Enum.Parse throws.
            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // Only a true input selects the member; false (an unchecked control) returns
            // UnsetValue, so the source keeps its value.
            if (true.Equals(value))
                return Enum.Parse(targetType, parameterString);

            return DependencyProperty.UnsetValue;
        }
    }
    public class EnumVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Enum enumValue && parameter != null)
            {
                string parameterString = parameter.ToString();
                // A leading '!' inverts the result, so a parameter of "!Name" shows the element
                // for every value except Name.
                bool invert = parameterString.StartsWith("!");

                // 反転がある場合、「!」以降を取得して評価
                string actualParameter = invert ? parameterString.Substring(1) : parameterString;

                // A name that is not defined in the bound enum falls through to Collapsed rather
                // than throwing.
                if (Enum.IsDefined(enumValue.GetType(), actualParameter))
                {
                    object flagValue = Enum.Parse(enumValue.GetType(), actualParameter);
                    bool isMatch = enumValue.Equals(flagValue);

                    return (invert ? !isMatch : isMatch) ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            return Visibility.Collapsed; // デフォルトで非表示
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility visibility && visibility == Visibility.Visible)
            {
                // Only a Visible input with a plain member name as parameter converts back;
                // Collapsed, a '!' parameter or an unknown name reach the NotSupportedException
                // below.
                if (parameter != null && Enum.IsDefined(targetType, parameter))
                {
                    return Enum.Parse(targetType, parameter.ToString());
                }
            }

            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// The two directions are asymmetric: Convert yields the member name string, while ConvertBack
    /// expects an int and rebuilds the enum from it. Any other input returns Binding.DoNothing, so
    /// neither side is updated.
    /// </summary>
    public class EnumToIntConverter : IValueConverter
    {
        // ComboBox.SelectedValue の Enum を文字列に変換
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Enum enumValue)
            {
                // Enum を文字列に変換
                return enumValue.ToString();
            }

            return Binding.DoNothing;
        }

        // int から Enum に変換
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int intValue)
            {
                // Enum に逆変換
                return Enum.ToObject(targetType, intValue);
            }

            return Binding.DoNothing;
        }

    }
    #endregion

    public static class EnumConvertHelper
    {
        /// <summary>
        /// Returns the DescriptionAttribute text of the member whose name equals value.ToString().
        /// It falls back to that string when the field or attribute is missing, and returns null
        /// for a null value. Two specific strings are replaced by other member names before the
        /// lookup. Example: an int 3 gives "3", which matches no field, so "3" is returned.
        /// </summary>
        public static string GetEnumDescriptionFromValue<T>(object value)
        {
            Type type = typeof(T);
            if (!type.IsEnum) throw new ArgumentException();

            string description = null;
            if(value != null)
            {
                string s = value.ToString();
                if (s == "105") s = "9999";
                if (s == "ChamferModelMill") s = "NoCycle";
                description = s;
                if (s.Length > 0)
                {
                    FieldInfo fi = type.GetField(s);
                    System.Attribute attr = fi == null ? null : System.Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute));
                    if (attr != null)
                    {
                        DescriptionAttribute da = (DescriptionAttribute)attr;
                        description = da.Description;
                    }
                }
            }

            return description;
        }
        public static T GetEnumValueFromDescription<T>(string description)
        {
            Type type = typeof(T);
            if (!type.IsEnum) throw new ArgumentException();

            FieldInfo[] fis = type.GetFields();
            // Only fields that carry DescriptionAttribute are considered; SingleOrDefault throws
            // if two members share the description and gives null if none match.
            var desc = (from f in fis
                        from att in f.GetCustomAttributes(typeof(DescriptionAttribute), false)
                        select new { Field = f, Att = att })
                       .Where(a => ((DescriptionAttribute)a.Att).Description == description)
                       .SingleOrDefault();

            // No match yields default(T), the enum's zero value, which the caller cannot tell
            // apart from a real zero member.
            T ret = (desc == null) ? default(T) : (T)desc.Field.GetRawConstantValue();

            return ret;
        }
        /// <summary>
        /// Values outside the enum still convert; their ToString is the number itself, so an
        /// unnamed 42 comes back as "42".
        /// </summary>
        public static string GetEnumDescriptionFromInt<T>(int value)
        {
            Type type = typeof(T);
            if (!type.IsEnum) throw new ArgumentException();

            // intから対象となるenumを取得
            T enumValue = (T)Enum.ToObject(type, value);

            // 取得したenumから説明文を取得する
            string description = EnumConvertHelper.GetEnumDescriptionFromValue<T>(enumValue);

            return description;
        }
        public static T GetEnumValueFromInt<T>(int value)
        {
            Type type = typeof(T);
            if (!type.IsEnum) throw new ArgumentException();
            // intから対象となるenumを取得
            T enumValue = (T)Enum.ToObject(type, value);
            return enumValue;
        }

        /// <summary>
        /// Null returns 0 without any check; any other string must be an exact, case-sensitive
        /// member name or an ArgumentException is thrown.
        /// </summary>
        public static int GetEnumIntFromValue<T>(string value)
        {
            if (value == null) return 0;
            Type type = typeof(T);
            if (!type.IsEnum) throw new ArgumentException();

            // 指定された文字列が enum に存在するか確認
            if (!Enum.IsDefined(type, value)) throw new ArgumentException($"Invalid enum value");

            // 文字列を enum に変換し、int にキャストして返す
            return (int)Enum.Parse(type, value);
        }
        public static int GetEnumIntFromDescription<TEnum>(string description) where TEnum : Enum
        {
            Type enumType = typeof(TEnum);

            if (!enumType.IsEnum) throw new ArgumentException("TEnum must be an enumerated type.");

            // Enumの全ての値を取得
            var enumValues = Enum.GetValues(enumType).Cast<TEnum>();

            // Linear scan over the defined values: the first member whose description equals the
            // argument wins, and no match throws ArgumentException.
            foreach (var enumValue in enumValues)
            {
                var field = enumType.GetField(enumValue.ToString());
                var attribute = field.GetCustomAttribute<DescriptionAttribute>();

                if (attribute != null && attribute.Description == description)
                {
                    return Convert.ToInt32(enumValue); // 対応する整数値を返す
                }
            }

            throw new ArgumentException("No matching enum value found with the given description.", nameof(description));
        }
    }
}
