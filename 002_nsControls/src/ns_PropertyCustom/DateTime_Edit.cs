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
            // Only DateTimeEdit values going to string use the custom format; everything else falls to
            // the base converter.
            if (destinationType == typeof(string) && value is DateTimeEdit) {
                if(value == null) {
                    return "";
                } else {
                    return ((DateTimeEdit)value).m_DateTime.ToString(strFormatDateTime);
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
            if (value is string)
                return (string)value == "" ? null : new DateTimeEdit { m_DateTime = DateTime.ParseExact((string)value, strFormatDateTime, null) };

            return base.ConvertFrom(context, culture, value);
        }
    }

    class DateTimeEditor : ns_Property.ControlEditor<DateTimePicker> {
        public override void Property_Load(DateTimePicker datetimePicker, string strValue) {
            datetimePicker.Format = DateTimePickerFormat.Custom;
            datetimePicker.CustomFormat = _DateTimeConverter.strFormatDateTime;
            datetimePicker.ShowCheckBox = true;
            if(!string.IsNullOrEmpty(strValue))
                datetimePicker.Value = DateTime.ParseExact(strValue, _DateTimeConverter.strFormatDateTime, null);
            // event_handler closes the drop-down, so any value change ends the edit.
            datetimePicker.ValueChanged += event_handler;
        }

        public override void Property_Update(DateTimePicker datetimePicker, out string strValue) {
            strValue = datetimePicker.Checked ? datetimePicker.Value.ToString(_DateTimeConverter.strFormatDateTime) : "";
        }
    }
}
