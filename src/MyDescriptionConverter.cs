/*
 * Turns enum values into display text when converting to string: a value's DescriptionAttribute
 * text is used when it is present and non-empty, and otherwise its name. Null gives an empty
 * string. So does a value with no matching field, such as a combined flags value or an undefined
 * number. Conversions to any other target type go to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Valberio.Equipment.SMD3Api
{
    public class MyDescriptionConverter : EnumConverter
    {
        public MyDescriptionConverter(Type type) : base(type) { }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
                    }
                }

                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
