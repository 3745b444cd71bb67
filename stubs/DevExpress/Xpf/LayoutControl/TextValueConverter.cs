// Stand-in for the DevExpress WPF controls: turns a property's value into text and back.
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace DevExpress.Xpf.LayoutControl
{
    /// <summary>
    /// Text from a value through the type's TypeConverter; a value from text through the
    /// TypeConverter, or, where that cannot read text (IPAddress), the type's static
    /// Parse(string). Text that does not convert is a conversion error of the binding.
    /// </summary>
    internal sealed class TextValueConverter : IValueConverter
    {
        private readonly Type type;
        private readonly Type underlyingType;
        private readonly TypeConverter converter;
        private readonly MethodInfo parse;

        private TextValueConverter(Type type)
        {
            this.type = type;
            underlyingType = Nullable.GetUnderlyingType(type) ?? type;
            var typeConverter = TypeDescriptor.GetConverter(underlyingType);
            converter = typeConverter.CanConvertFrom(typeof(string)) ? typeConverter : null;
            parse = converter == null ? FindParse(underlyingType) : null;
        }

        /// <summary>
        /// A converter for the type, or null where the type is not one a text box can edit.
        /// </summary>
        internal static TextValueConverter For(Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            bool simple = underlying == typeof(string)
                || underlying.IsPrimitive
                || underlying.IsEnum
                || underlying == typeof(decimal)
                || underlying == typeof(IPAddress)
                || TypeDescriptor.GetConverter(underlying).CanConvertFrom(typeof(string))
                || FindParse(underlying) != null;
            return simple ? new TextValueConverter(type) : null;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (converter != null)
            {
                return converter.ConvertToString(null, culture, value);
            }
            return System.Convert.ToString(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string ?? string.Empty;
            if (underlyingType == typeof(string))
            {
                return text;
            }
            if (text.Trim().Length == 0 && (!type.IsValueType || underlyingType != type))
            {
                return null;
            }
            try
            {
                if (converter != null)
                {
                    return converter.ConvertFromString(null, culture, text.Trim());
                }
                if (parse != null)
                {
                    return parse.Invoke(null, new object[] { text.Trim() });
                }
            }
            catch (Exception)
            {
                // Reported by the binding as a conversion error.
            }
            return DependencyProperty.UnsetValue;
        }

        private static MethodInfo FindParse(Type type)
        {
            var method = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            return method != null && type.IsAssignableFrom(method.ReturnType) ? method : null;
        }
    }
}
