#pragma warning disable 1591

namespace Microsoft.Office.Interop.Excel
{

	[System.Runtime.InteropServices.TypeIdentifierAttribute("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlSaveAsAccessMode")]
	public enum XlSaveAsAccessMode
	{

		/// <summary>
		/// These numbers are Excel's own enum values and must stay as they are.
		/// </summary>
		xlExclusive = 3,

		xlNoChange = 1,

		xlShared = 2,
	}

	[System.Runtime.InteropServices.GuidAttribute("000208D7-0000-0000-C000-000000000046")]
	[System.Runtime.InteropServices.TypeIdentifierAttribute()]
	[System.Reflection.DefaultMemberAttribute("_Default")]
	[System.Runtime.InteropServices.ComImport()]
	public interface Sheets : System.Collections.IEnumerable
	{

		/// <summary>
		/// Every argument is an optional VARIANT, so callers pass Type.Missing for any they omit.
		/// The locale ID is inserted as the fifth native argument, after Type, and the new sheet
		/// comes back as an IDispatch object that the caller must cast.
		/// </summary>
		[System.Runtime.InteropServices.LCIDConversionAttribute(4)]
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
		[System.Runtime.InteropServices.DispIdAttribute(181)]
		object Add([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute()][System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Before, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute()][System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object After, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute()][System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Count, [System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute()][System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Type);
	}

	[System.Runtime.InteropServices.GuidAttribute("000208DA-0000-0000-C000-000000000046")]
	[System.Runtime.InteropServices.TypeIdentifierAttribute()]
	[System.Runtime.InteropServices.ComImport()]
	public interface Workbook
	{
	}

	[System.Runtime.InteropServices.GuidAttribute("000208DB-0000-0000-C000-000000000046")]
	[System.Runtime.InteropServices.TypeIdentifierAttribute()]
	[System.Reflection.DefaultMemberAttribute("_Default")]
	[System.Runtime.InteropServices.ComImport()]
	public interface Workbooks : System.Collections.IEnumerable
	{

		/// <summary>
		/// Template is optional as well, and the locale ID is passed as the second native argument,
		/// right after it.
		/// </summary>
		[System.Runtime.InteropServices.LCIDConversionAttribute(1)]
		[System.Runtime.InteropServices.DispIdAttribute(181)]
		[return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
		Workbook Add([System.Runtime.InteropServices.InAttribute(), System.Runtime.InteropServices.OptionalAttribute()][System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Template);
	}
}
#pragma warning restore 1591
