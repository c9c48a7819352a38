/*
 * Type converter for property grid fields that shows an int as hex with a 0x prefix and reads hex
 * text back. Typed text may carry a 0x or 0X prefix; it is parsed as hex and returned as a decimal
 * string rather than an int.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GenericDeviceTypePlugin.Converters
{
    public class StringToHexConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is int)
                {
                    // Formats as uppercase hex with no padding, e.g. 255 gives 0xFF. Any value
                    // that is not an int goes to the base converter.
                    return string.Format(@"0x{0:X}", value);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string hexString)
            {
                if (hexString.StartsWith(@"0x", StringComparison.OrdinalIgnoreCase))
                {
                    hexString = hexString.Substring(2);
                }
                // Non-hex text throws FormatException, and more than 8 hex digits throws
                // OverflowException. For example, 0x1A parses to 26 and is returned as the string
                // 26.
                int number = int.Parse(hexString, NumberStyles.HexNumber, culture);
                return number.ToString();
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
