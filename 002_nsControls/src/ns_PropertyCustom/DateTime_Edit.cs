/*
 * Lets a property grid show a DateTimeEdit as yyyy/MM/dd text and edit it in a drop-down
 * DateTimePicker. Converter and editor share strFormatDateTime, so the grid text and the picker
 * use one format.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;

namespace ns_PropertyCustom {
    [Editor(typeof(DateTimeEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(_DateTimeConverter))]
    public class DateTimeEdit {
        public DateTime m_DateTime;
    }

    class _DateTimeConverter : DateTimeConverter {
        /// <summary>
        /// Static and shared, so changing it changes both the grid text and the picker format.
        /// </summary>
        public static string strFormatDateTime = "yyyy/MM/dd";

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            // Only DateTime values going to string use the custom format; everything else falls to
            // the base converter.
            if (destinationType == typeof(string) && value is DateTime) {
                if(value == null) {
                    return "";
                } else {
                    return ((DateTime)value).ToString(strFormatDateTime);
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            if (value is string)
                return new DateTime();

            return base.ConvertFrom(context, culture, value);
        }
    }

    class DateTimeEditor : ns_Property.ControlEditor<DateTimePicker> {
        public override void Property_Load(DateTimePicker datetimePicker, string strValue) {
            datetimePicker.Format = DateTimePickerFormat.Custom;
            datetimePicker.CustomFormat = _DateTimeConverter.strFormatDateTime;
            datetimePicker.ShowCheckBox = true;
            // event_handler closes the drop-down, so any value change ends the edit.
            datetimePicker.ValueChanged += event_handler;
        }

        public override void Property_Update(DateTimePicker datetimePicker, out string strValue) {
            strValue = "x";
        }
    }
}
