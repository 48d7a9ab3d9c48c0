/*
 * Shared helpers. UTIL gives the executable's folder and process name, which are used to build log
 * and settings paths. The extension classes format dates, minutes-of-day times and strings, read
 * and write whole files, and build DataTables column by column. DataTableX keeps a pending-row
 * flag and a current row index across calls, so new_row must precede the set_row calls that fill
 * that row.
 */
using System;
using System.Data;
using System.IO;

public static class UTIL
{
    /// <summary>
    /// Both values are computed once in the static initializer; the directory ends with a separator
    /// so file names can be appended directly.
    /// </summary>
    private static string m_strAppDirectory = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + Path.DirectorySeparatorChar;
    private static string m_strAppName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
    public static string AppDirectory
    {
        get { return m_strAppDirectory; }
    }
    /// <summary>
    /// NoInlining keeps this method as a real frame, so GetCallingAssembly reports the assembly of
    /// the method that called it.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string DLLDirectory()
    {
        return Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location) + Path.DirectorySeparatorChar;
    }
    public static string AppName
    {
        get { return m_strAppName; }
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static string DLLName()
    {
        return System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
    }
    public static void DEBUG(string str)
    {
        System.Diagnostics.Debug.WriteLine("DEBUG " + DateTime.Now.ToString("HH:mm:ss") + " ==> " + str);
    }
}

public static class DateTime_Extensions
{
    /// <summary>
    /// A sentinel for "no date": is_null treats every value at or before it as empty, including
    /// default(DateTime).
    /// </summary>
    public static readonly DateTime Null = new DateTime(2000, 1, 1, 12, 0, 0);

    public static bool is_null(this DateTime datetime)
    {
        return datetime <= Null;
    }

    public static string format_now
    {
        get { return DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"); }
    }

    /// <summary>
    /// Formats the argument dt; the receiver is not read, and the same holds for format_time and
    /// total_minutes.
    /// </summary>
    public static string format_day(this DateTime datetime, DateTime dt)
    {
        return dt.ToString("yyyy/MM/dd");
    }

    public static string format_time(this DateTime datetime, DateTime dt)
    {
        return dt.ToString("HH:mm");
    }

    /// <summary>
    /// Minutes since midnight of dt: 13:45 gives 13 * 60 + 45 = 825.
    /// </summary>
    public static int total_minutes(this DateTime datetime, DateTime dt)
    {
        return dt.Hour * 60 + dt.Minute;
    }

    public static bool is_weekend(this DateTime datetime)
    {
        return datetime.DayOfWeek == DayOfWeek.Saturday || datetime.DayOfWeek == DayOfWeek.Sunday;
    }

    /// <summary>
    /// Maps 1 to 7 to short day labels; any other number gives an empty string.
    /// </summary>
    public static string short_day(int nZiua)
    {
        switch (nZiua)
        {
            case 1:
                return "L";
            case 2:
                return "Ma";
            case 3:
                return "Mi";
            case 4:
                return "J";
            case 5:
                return "V";
            case 6:
                return "S";
            case 7:
                return "D";
            default:
                return "";
        }
    }
}

public static class int_Extensions
{
    public static string blank_if_zero(this int n)
    {
        return n == 0 ? "" : n.ToString();
    }

    /// <summary>
    /// Splits minutes into two-digit hours and minutes: 75 gives "01:15", and 1500 gives "25:00"
    /// because hours do not wrap. Negative values, and 0 when bEmptyIfZero is set, give "".
    /// </summary>
    public static string to_time(this int n, bool bEmptyIfZero = false)
    {
        return n >= 0 && (!bEmptyIfZero || n != 0) ? string.Format("{0:00}:{1:00}", n / 60, n % 60) : "";
    }

    public static bool is_time_valid(this int n)
    {
        return n >= 0;
    }

    /// <summary>
    /// Minutes from n2 forward to n, wrapping past midnight: 600 and 480 give 120, while 30 and
    /// 1410 give 1440 + 30 - 1410 = 60.
    /// </summary>
    public static int time_diff(this int n, int n2)
    {
        return n >= n2 ? n - n2 : 1440 + n - n2;
    }
}

public static class string_Extensions
{
    /// <summary>
    /// Adds the separator only after a non-empty str: "a".append("b") gives "a,b" and
    /// "".append("b") gives "b"; a null str is not equal to "" and yields ",b".
    /// </summary>
    public static string append(this string str, string strAppend, string strSeparator = ",")
    {
        if (str != "")
        {
            str += strSeparator;
        }

        return str + strAppend;
    }

    public static bool is_null_or_empty(this string str)
    {
        return str == null || str == "";
    }
}

public static class FILE
{
    public static string read_text(string strFile)
    {
        // FileShare.ReadWrite allows reading a file that another process still has open for
        // writing.
        using (FileStream fileStream = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (StreamReader reader = new StreamReader(fileStream))
        {
            return reader.ReadToEnd();
        }
    }

    public static void write_text(string strFile, string strText)
    {
        // FileMode.Create truncates an existing file before writing.
        using (FileStream fileStream = new FileStream(strFile, FileMode.Create, FileAccess.Write))
        using (StreamWriter writer = new StreamWriter(fileStream))
        {
            writer.Write(strText);
        }
    }

    public static byte[] read(string strFile)
    {
        // The length is read before opening and cast to int; ReadBytes returns fewer bytes if the
        // file shrinks in between.
        FileInfo fileInfo = new FileInfo(strFile);
        long lSize = fileInfo.Length;
        using (FileStream fileStream = new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (BinaryReader reader = new BinaryReader(fileStream))
        {
            return reader.ReadBytes((int)lSize);
        }
    }

    public static void write(string strFile, byte[] bytes)
    {
        using (FileStream fileStream = new FileStream(strFile, FileMode.Create, FileAccess.Write))
        using (BinaryWriter writer = new BinaryWriter(fileStream))
        {
            writer.Write(bytes);
        }
    }
}

namespace ns_Util
{
    public static class DataTable_Extensions
    {
        /// <summary>
        /// Does nothing if the name already exists, even at another position or with another type;
        /// otherwise it adds the column at the end and moves it to nIndex, shifting later columns
        /// right.
        /// </summary>
        public static void insert_column(this DataTable dataTable, int nIndex, string strColName, Type type = null)
        {
            if (dataTable.Columns.Contains(strColName))
            {
                return;
            }

            if (type == null)
            {
                dataTable.Columns.Add(strColName);
            }
            else
            {
                dataTable.Columns.Add(strColName, type);
            }

            dataTable.Columns[strColName].SetOrdinal(nIndex);
        }

        /// <summary>
        /// Marks the column hidden and moves it to the last position, so hidden columns collect at
        /// the end.
        /// </summary>
        public static void column_hide(this DataTable dataTable, string strColName)
        {
            dataTable.Columns[strColName].ExtendedProperties["VISIBLE"] = false;
            dataTable.Columns[strColName].SetOrdinal(dataTable.Columns.Count - 1);
        }

        public static bool is_column_hide(this DataTable dataTable, int nIndex)
        {
            // Tests only whether the key is present, so any stored value, even false, counts as
            // hidden.
            return dataTable.Columns[nIndex].ExtendedProperties["VISIBLE"] != null;
        }

        public static void column_group(this DataTable dataTable, string strColName)
        {
            dataTable.Columns[strColName].ExtendedProperties["GROUP"] = true;
        }

        public static bool is_column_group(this DataTable dataTable, int nIndex)
        {
            return dataTable.Columns[nIndex].ExtendedProperties["GROUP"] != null;
        }
    }

    /// <summary>
    /// Fills rows by column name and adds columns on demand. Example: new_row(); set_row("A", 1);
    /// set_row("B", 2) appends one row with A = 1 and B = 2, while new_row(0) would insert it at
    /// the top.
    /// </summary>
    public class DataTableX : DataTable
    {
        private int m_nIndex;
        private bool m_bNewRow = false;

        public DataTableX()
        {
        }

        public DataTableX(string strTableName) : base(strTableName)
        {
        }

        /// <summary>
        /// An existing column keeps its type, so a later value of another type has to be
        /// convertible to it.
        /// </summary>
        public void add_column_<T>(string strColumn)
        {
            if (!Columns.Contains(strColumn))
            {
                Columns.Add(new DataColumn(strColumn, typeof(T)));
            }
        }

        public void add_column(string strColumn)
        {
            if (!Columns.Contains(strColumn))
            {
                Columns.Add(new DataColumn(strColumn, typeof(object)));
            }
        }

        public void new_row(int nIndex = -1)
        {
            m_bNewRow = true;
            m_nIndex = nIndex;
        }

        public void set_row_<T>(string strColumn, T t)
        {
            add_column_<T>(strColumn);
            _set_row(strColumn, t);
        }

        public void set_row(string strColumn, object o)
        {
            add_column(strColumn);
            _set_row(strColumn, o);
        }

        /// <summary>
        /// The first set after new_row creates the row, inserting it at the requested index or
        /// appending it, and records its position; later sets write into that same row. Without any
        /// new_row, m_nIndex is 0, so a row must already exist.
        /// </summary>
        private void _set_row(string strColumn, object o)
        {
            if (m_bNewRow)
            {
                m_bNewRow = false;
                if (m_nIndex >= 0)
                {
                    Rows.InsertAt(NewRow(), m_nIndex);
                }
                else
                {
                    Rows.Add(NewRow());
                    m_nIndex = Rows.Count - 1;
                }
            }

            Rows[m_nIndex][Columns[strColumn]] = o;
        }
    }
}
