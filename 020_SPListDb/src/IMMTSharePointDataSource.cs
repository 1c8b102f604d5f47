/*
 * Declares the COM-visible contract for a component whose member names point to copying a
 * SharePoint list into a local cache file, along with the log-level and report-column types and an
 * IDispatch event interface for sending errors and log lines back to COM clients.
 */
using System.Runtime.InteropServices;
using Microsoft.SharePoint.Client;
using System;

namespace SPListDb
{
    [ComVisible(true)]
    [Guid("5CA29D33-8199-48aa-B693-D0B12F756BA2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMMTSharePointDataSource
    {
		[DispId(1)]
        bool SaveFromListToFile(string langId, DataSourceFormat cacheFormat, ref string pCachePath, ref string pSiteUrl, ref string pUserName, ref string pListTitle);

		[DispId(2)]
		bool UpdateFileFromList(string langId, DataSourceFormat cacheFormat, string cachePath, string siteUrl, string userName, string listTitle);

		
		[DispId(3)]
		LogLevel LogLevel { set; }
	}

	[ComVisible(true)]
	public enum LogLevel
	{
		None = 0,
		/// <summary>
		/// Follows None = 0, so Error, Info and Full take 1, 2 and 3.
		/// </summary>
		Error,
		Info,
		Full
	}

	[ComVisible(true)]
	public enum OBDAVIADetailReportColType : ushort
	{
		Text,
		Number,
		Boolean,
		DateTime,
		TimeSpan
	}

	[ComVisible(true)]
	[Guid("DFCAAAD0-CC63-4179-874B-04356DE2566D")]
	public struct OBDAVIADetailReportColFmt
	{
		[MarshalAs(UnmanagedType.BStr)]
		public string Name;
		[MarshalAs(UnmanagedType.BStr)]
		public string CellValue;
		[MarshalAs(UnmanagedType.VariantBool)]
		public bool IsBold;
		[MarshalAs(UnmanagedType.VariantBool)]
		public bool IsItalic;
		[MarshalAs(UnmanagedType.VariantBool)]
		public bool IsMultiline;
		[MarshalAs(UnmanagedType.BStr)]
		public string FontFamily;
		[MarshalAs(UnmanagedType.BStr)]
		public string FontColor;
		[MarshalAs(UnmanagedType.R8)]
		public double FontSize;
	}

	[ComVisible(true)]
	[Guid("8A095870-0B1B-4793-9BE8-D8B9C6CB1BFD")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _IMMTSharePointEvents
	{
		/// <summary>
		/// Late-bound clients invoke these callbacks through the DispIds.
		/// </summary>
		[PreserveSig, DispId(1)]
		void Error([MarshalAs(UnmanagedType.BStr)]string msg, [MarshalAs(UnmanagedType.BStr)]string src, [MarshalAs(UnmanagedType.BStr)]string trace);
		[PreserveSig, DispId(2)]
		void WriteLog([MarshalAs(UnmanagedType.BStr)]string line);
	}
}
