/*
 * Reports whether an object holds one of the built-in integer, decimal or floating-point types by
 * switching on its TypeCode.
 */
using System;

namespace nsUtil
{
   class Util
    {

        public static bool IsNumericType(object o)
        {
            // A null argument throws here, because GetType is called on it. Char, Boolean, String
            // and DateTime fall to the default case and count as not numeric.
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                                  return true;
                default:
                                  return false;
            }
        }

    }

}
