/*
 * Declares the managed view of a COM control's dispatch interface and of its event source
 * interface, so that .NET code can drive the control and receive its notifications. Calls on
 * _DSTImgCtl are sent by the runtime through IDispatch::Invoke, using the DispId on each method.
 * _DSTImgCtlEvents lists the DispIds the control fires back. The five delegates repeat the
 * parameter lists of those five event methods. The file holds no state and no logic of its own, so
 * its correctness depends on the numbers, GUIDs and parameter types matching the type library.
 */
using System;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
[assembly: System.Runtime.InteropServices.ImportedFromTypeLibAttribute("STIMGCTLLib")]
namespace STIMGCTLLib
{
    #region STIMGCTLLib_DSTImgCtl 
	
	/// <summary>
	/// The Guid is the interface ID the runtime passes to QueryInterface when a control object is
	/// cast to this interface, so it must match the type library exactly. FHidden keeps the
	/// interface out of type browsers, but it can still be called.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	[Guid("88946471-7651-4B24-A003-009F749B76B2")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComImport()]
	public interface _DSTImgCtl
	{
		/// <summary>
		/// Because the interface is InterfaceIsIDispatch, dispatch goes by the DispId number, not
		/// by the method name. Renumbering or swapping DispIds would silently call a different
		/// control method. The string is marshaled as a BSTR that the runtime allocates and
		/// releases around the call.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)10)]
		int LoadDocument([In, MarshalAs(UnmanagedType.BStr)] string bstrFilename);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)11)]
		void ShowToolbar([In] Int32 nShow);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)12)]
		void ClearDisplay();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)13)]
		void SetScaleAlgorithm([In] Int16 nAlgo);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)14)]
		void ClearSelection();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)15)]
		int SetSelection([In] Int32 nPage, [In] Int32 nLeft, [In] Int32 nTop, [In] Int32 nRight, [In] Int32 nBottom, [In] Int32 nOptions);
		/// <summary>
		/// The four coordinates and the options value are passed by value as 32-bit integers, in
		/// the order left, top, right, bottom, after the page number. Reordering the parameters
		/// here would change which values reach the control.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)16)]
		void AllowMouseSelection([In] Int32 nOptions);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)17)]
		void FitTo([In] Int16 nFormat);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)18)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFilename();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)19)]
		void PrintWithDialog();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)20)]
		int PrintDirect([In] Int16 nStartPage, [In] Int16 nEndPage, [In, MarshalAs(UnmanagedType.BStr)] string strPrintername);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)21)]
		int SetLicenseKey([In, MarshalAs(UnmanagedType.BStr)] string bstrLicenseKey);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)22)]
		int PrintPDFWithAcrobat([In] Int32 nOptions);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)23)]
		void AllowMultiSelection([In] Int32 nOptions);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)24)]
		SByte SetRenderInternal([In] Int32 nOptions);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)25)]
		int EnablePDFFormularMode([In] Int32 nOptions);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)26)]
		SByte CanZoomIn();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)27)]
		SByte CanZoomOut();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)28)]
		SByte ZoomIn();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)29)]
		SByte ZoomOut();
		/// <summary>
		/// UnmanagedType.Struct marshals the object as a VARIANT. A managed byte array therefore
		/// reaches the control wrapped in a VARIANT, not as a raw pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)30)]
		int LoadDocument2([In, MarshalAs(UnmanagedType.Struct)] object varBinaryArray);
		/// <summary>
		/// The returned VARIANT is converted back to a managed object, so callers must cast it to
		/// the type they expect.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)31)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object SaveDocument();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)32)]
		int GetEmptyMandatoryField([In] Int32 nReserved);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)33)]
		int SetPrinterCopyCount([In] Int16 nCopyCount);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)34)]
		int IsModified();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)35)]
		int SetHighlightFields([In] Int16 nMode);
		/// <summary>
		/// The four ref parameters let the control write the selection rectangle back into the
		/// caller's variables. C# requires each variable to be assigned before the call, and the
		/// values after the call are whatever the control stored.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)36)]
		int GetSelectionScreenPos(ref Int32 pnLeft, ref Int32 pnTop, ref Int32 pnRight, ref Int32 pnBottom);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)37)]
		int SetPrinterPaperBin([In] Int32 nPaperBinID);
		/// <summary>
		/// As with SaveDocument, the VARIANT result becomes a plain object that the caller has to
		/// cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)38)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object SaveCurrentPDFPageAsImage([In] Int16 reserved1, [In] Int16 Reserved2);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)39)]
		int SelectFormfield([In] Int32 nIndex, [In] Int32 nReserved);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)40)]
		int SetPrintOptions([In] Int32 nPageScaling, [In] Int32 nAutoRotateCenter);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)41)]
		int MapFieldIndex2PDFIndex([In] Int32 nIndex);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)42)]
		int SetPrinterName([In, MarshalAs(UnmanagedType.BStr)] string bstrPrintername);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)43)]
		int GetEmptyOptionalField([In] Int32 nReserved);
	}
	
	#endregion
	
	#region STIMGCTLLib_DSTImgCtlEvents 
	
	/// <summary>
	/// ComVisible(false) keeps the delegates out of anything exported to COM. Each delegate mirrors
	/// one method of _DSTImgCtlEvents, parameter for parameter.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DSTImgCtlEvents_MarkEndEventHandler(Int32 xPos1, Int32 yPos1, Int32 xPos2, Int32 yPos2);
	[ComVisible(false)]
	public delegate void _DSTImgCtlEvents_UpdatePageEventHandler(Int16 nPage);
	/// <summary>
	/// The first parameter is Int16 while the coordinates are Int32, matching MarkChange below.
	/// These widths must stay in step with the event interface.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DSTImgCtlEvents_MarkChangeEventHandler(Int16 nPos, Int32 xPos1, Int32 yPos1, Int32 xPos2, Int32 yPos2);
	[ComVisible(false)]
	public delegate void _DSTImgCtlEvents_FormFieldClickedEventHandler(Int32 nType, Int32 nIndex, Int32 nSubIndex);
	[ComVisible(false)]
	public delegate void _DSTImgCtlEvents_FormFieldTouchedEventHandler(Int32 nType, Int32 nIndex, Int32 nSubIndex);
	/// <summary>
	/// This is the source interface the control raises events on, with IID 88946472, which is
	/// distinct from the command interface. It is not marked hidden.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[Guid("88946472-7651-4B24-A003-009F749B76B2")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComImport()]
	public interface _DSTImgCtlEvents
	{
		/// <summary>
		/// The DispIds 1 to 5 identify which event the control is firing. A sink handles an
		/// incoming Invoke by the DispId it receives, so these numbers must match what the control
		/// sends.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)1)]
		void MarkEnd([In] Int32 xPos1, [In] Int32 yPos1, [In] Int32 xPos2, [In] Int32 yPos2);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)2)]
		void UpdatePage([In] Int16 nPage);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)3)]
		void MarkChange([In] Int16 nPos, [In] Int32 xPos1, [In] Int32 yPos1, [In] Int32 xPos2, [In] Int32 yPos2);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)4)]
		void FormFieldClicked([In] Int32 nType, [In] Int32 nIndex, [In] Int32 nSubIndex);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId((Int32)5)]
		void FormFieldTouched([In] Int32 nType, [In] Int32 nIndex, [In] Int32 nSubIndex);
	}
	#endregion
}
