/*
 * Shows a uint in a property grid as eight upper-case hex digits after "0x". On input, text
 * starting with "0x" or "0X" (surrounding spaces trimmed) is read as hex. Anything else goes to
 * UInt32Converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// Shows a UInt32 in the property grid as hex ("0x0000001F") and reads hex or decimal back.
    /// </summary>
    public class TMWUInt32ToHexConverter : UInt32Converter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // For example, 31 becomes "0x0000001F".
            if (destinationType == typeof(string) && value is uint)
                return string.Format("0x{0:X8}", (uint)value);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            // For example, " 0X1f " gives 31; more than eight significant hex digits make Convert
            // throw OverflowException.
            if (text != null && text.Trim().StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return Convert.ToUInt32(text.Trim().Substring(2), 16);
            return base.ConvertFrom(context, culture, value);
        }
    }
}
