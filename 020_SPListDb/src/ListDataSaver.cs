/*
 * Supplies the event plumbing shared by the COM classes, and a COM entry point that lets a user
 * pick a SharePoint list through a dialog. OBDAVIAFireEventsImpl raises Error and WriteLog events,
 * filtering log lines by m_logLevel and catching failures thrown inside handlers. ListDataSaver
 * sets up Windows Forms, the UI culture and TLS, then runs SPConnectDlg with callbacks that build
 * credentials and pass them to the dialog. It returns true only when the dialog is confirmed, and
 * false on cancel or on any exception.
 */
using ClosedXML;
using ClosedXML.Excel;
using Microsoft.SharePoint.Client;
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;
using System.Windows.Forms;

namespace SPListDb
{
  [ComVisible(false)]
  public class OBDAVIAFireEventsImpl
  {
    protected LogLevel m_logLevel; // must be defined by inherited classes
    public delegate void ErrorHandler(string msg, string src, string trace);
    private event ErrorHandler Error;
    protected void Fire_Error(string message, string source, string trace)
    {
      try
      {
        if (Error != null)
          Error(message, source, trace);
      }
      catch (Exception e)
      {
        // An exception thrown by an Error handler goes to Utils.ReportError instead of
        // propagating.
        Utils.ReportError(e, "Error");
      }
    }

    protected void Fire_Error(Exception e)
    {
      // A null exception raises nothing.
      if (e != null)
        Fire_Error(e.Message, e.GetType().ToString(), e.StackTrace);
    }

    public delegate void WriteLogHandler(string line);
    private event WriteLogHandler WriteLog;
    protected void Fire_WriteLog(LogLevel logLevel, string line)
    {
      try
      {
        // A line is passed on only when its level is at or below m_logLevel in the enum's order;
        // an exception from a log handler is raised as an Error event.
        if (WriteLog != null && logLevel <= m_logLevel)
          WriteLog(line);
      }
      catch (Exception e)
      {
        Fire_Error(e);
      }
    }
  }

  [ComVisible(true)]
  [Guid("1A680E5E-0420-44b0-BBF1-94D291A92670")]
  [ProgId("SPListDb.ListDataSaver")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComSourceInterfaces(typeof(_IMMTSharePointEvents))]
  public class ListDataSaver : OBDAVIAFireEventsImpl, IMMTSharePointDataSource
  {
    /// <summary>
    /// Credentials from the latest connect callback, kept on the instance after the dialog closes.
    /// </summary>
    ICredentials m_creds;

    public bool SaveFromListToFile(string langId, DataSourceFormat cacheFormat 
      , ref string pCachePath, ref string pSiteUrl, ref string pUserName, ref string pListTitle)
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(true);
      Utils.SetUICulture(langId);
      // TLS 1.1 and 1.2 are added to the process-wide protocol set without removing any protocol
      // already enabled.
      System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
      try
      {
        // The ref values are copied to locals because a lambda cannot capture ref parameters; the
        // OK callback updates the locals, and they are copied back only when the dialog returns
        // OK.
        string cachePath = pCachePath;
        string webUrl = pSiteUrl;
        string userName = pUserName;
        string listTitle = pListTitle;

        using (SPConnectDlg dlg = new SPConnectDlg(cachePath, cacheFormat, webUrl, userName, listTitle
          , (x, url, user, pwd) =>
          {
            m_creds = Utils.GetSPCredentials(user, pwd, Fire_WriteLog);
            x.ShowListsPreview(m_creds);
          }
          , (path, url, user, list) =>
          { // onOk
            cachePath = path;
            webUrl = url;
            userName = user;
            listTitle = list;
          }
          , Fire_Error
          , Fire_WriteLog
        ))
        {
          if (dlg.ShowDialog() == DialogResult.OK)
          {
            pCachePath = cachePath;
            pSiteUrl = webUrl;
            pUserName = userName;
            pListTitle = listTitle;
            return true;
          }
        }
      }
      catch { }
      // Any exception, including one from the dialog, is swallowed and yields false, just as a
      // cancel does.
      return false;
    }

    public bool UpdateFileFromList(string langId, DataSourceFormat cacheFormat, string cachePath, string webUrl, string userName, string listTitle)
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(true);
      Utils.SetUICulture(langId);
      System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
      try
      {
        using (SPConnectDlg dlg = new SPConnectDlg(cachePath, cacheFormat, webUrl, userName, listTitle
          , (x, url, user, pwd) =>
          {
            m_creds = Utils.GetSPCredentials(user, pwd, Fire_WriteLog);
            // Here the connect callback refreshes the list data instead of showing a preview, and
            // no OK callback is passed, so the inputs are never changed.
            x.UpdateListData(m_creds);
          }
          , Fire_Error
          , Fire_WriteLog
        ))
        {
          if (dlg.ShowDialog() == DialogResult.OK)
          {
            return true;
          }
        }
      }
      catch { }
      return false;
    }

    /// <summary>
    /// Write-only; sets the threshold that Fire_WriteLog compares each line's level against.
    /// </summary>
    public LogLevel LogLevel { set { m_logLevel = value; } }
  }
}
