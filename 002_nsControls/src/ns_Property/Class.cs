/*
 * Support types for property grids. Property flips or reads a property's ReadOnly attribute at run
 * time through its private isReadOnly field (under Mono, the IsReadOnly property's backing field).
 * BoolConverter and BoolEditor show booleans as painted check boxes whose text is one of two marker
 * strings, which _PropertyGrid writes back to toggle them. The converter classes parse strings or
 * offer fixed drop-down lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ns_Property {
    using System.Linq.Expressions;
    using System.Reflection;

    public static class Property {
        //
        // makes runtime isReadOnly change
        //
        public static void set_read_only<T>(string strProperty, bool bValue) {
            // strProperty must name a property of T that declares its own ReadOnly attribute, as
            // FolderDefaultEdit.folder does; a wrong name leaves descriptor null and the next line
            // throws.
            PropertyDescriptor descriptor = TypeDescriptor.GetProperties(typeof(T))[strProperty];
            ReadOnlyAttribute attribute = (ReadOnlyAttribute)descriptor.Attributes[typeof(ReadOnlyAttribute)];
            FieldInfo fieldInfo = attribute.GetType().GetField("isReadOnly", BindingFlags.NonPublic | BindingFlags.Instance) ?? attribute.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
            // The attribute comes from the type's descriptor, so the change affects every instance
            // of T shown in a grid.
            fieldInfo.SetValue(attribute, bValue);
        }

        public static bool get_read_only(PropertyDescriptor descriptor) {
            ReadOnlyAttribute attribute = (ReadOnlyAttribute)descriptor.Attributes[typeof(ReadOnlyAttribute)];
            FieldInfo fieldInfo = attribute.GetType().GetField("isReadOnly", BindingFlags.NonPublic | BindingFlags.Instance) ?? attribute.GetType().GetField("<IsReadOnly>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);

            return (bool)fieldInfo.GetValue(attribute);
        }
    }

    public class BoolConverter : BooleanConverter {
        /// <summary>
        /// Two distinct strings stand for false and true as grid text; the painted check box
        /// carries the visible state.
        /// </summary>
        public static string FALSE = "\n";
        public static string TRUE = "\n\n";

        string[] values = new[] { FALSE, TRUE };

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            if (destinationType == typeof(string) && value is bool)
                return values[(bool)value ? 1 : 0];

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            if(value is string) {
                string str = value as string;

                if (str == values[0])
                    return false;

                if (str == values[1])
                    return true;
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    public class BoolEditor : UITypeEditor {
        public static int WIDTH = 0;

        public override bool GetPaintValueSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e) {
            Rectangle rectangle = e.Bounds;

            rectangle.Inflate(1, 1);

            ControlPaint.DrawCheckBox(e.Graphics, rectangle, ButtonState.Flat | ((bool)e.Value ? ButtonState.Checked : 0));

            // Inflate grows each side by one pixel, so 20 by 14 bounds paint as 22 by 16. The
            // width goes into a static field that _PropertyGrid uses to hit-test clicks, and the
            // last paint wins across all grids.
            WIDTH = rectangle.Width;
        }
    }

    public abstract class ExpandableConverter2<T> : ExpandableObjectConverter {
        protected abstract T convert(string str);

        // Overrides the CanConvertFrom method of TypeConverter.
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        // Overrides the ConvertFrom method of TypeConverter.
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value) {
            if(value is string) {
                // Any failure in convert is rethrown as ArgumentException naming the text and the
                // target type.
                try {
                    string str = (string)value;

                    return convert(str);
                } catch {
                    throw new ArgumentException("Can not convert '" + (string)value + "' to type " + typeof(T).Name);
                }
            }

            return base.ConvertFrom(context, info, value);
        }
    }

    public abstract class ListConverter : TypeConverter {
        protected abstract string[] list();

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
            // Exclusive, so the grid offers only the listed values and no free text.
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
            return new TypeConverter.StandardValuesCollection(list());
        }
    }

    public class ListEnum<T> : ListConverter {
        protected override string[] list() {
            List<string> listString = new List<string>();

            foreach (T i in Enum.GetValues(typeof(T))) {
                // Enum.GetValues orders members by unsigned value, so negatives come last;
                // inserting them at the front as blanks puts the empty choice first. Example: None
                // = -1, Cash_Payment = 0, Card = 1 gives blank, Cash Payment, Card.
                if (Convert.ToInt32(i) < 0)
                    listString.Insert(0, "");
                else {
                    listString.Add(i.ToString().Replace('_', ' '));
                }
            }

            return listString.ToArray();
        }
    }
}
