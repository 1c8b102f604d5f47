/*
 * Write-only counterpart of IMMTParams in the view-model layer, with setters for most of the same
 * settings so a target object can be filled in. It has no setter for WarnAttachs, LangName,
 * LogLevel, OfficeVersion or the code and version properties. It replaces the three exclusion
 * properties with SetExclusionsData.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime;

namespace OBDAVIAWizard.ViewModel
{
    public interface IMMTParamsOut
    {
        //Access from VBA
        string DocFullName { set; }
        string To { set; }
        string Cc { set; }
        string Bcc { set; }
        string Subject { set; }
        string[] Attachments { set; }
        bool WarnEmptyTo { set; }

        OBDAVIAWizard.OBDAVIAFormat Format { set; }
        string SaveToPath { set; }

        OBDAVIAWizard.OBDAVIARange Range { set; }
        UInt32 RecFirst { set; }
        UInt32 RecLast { set; }
        string SaveToNameTemplate { set; }
        string SaveToDateTimeFmt { set; }
        UInt16 SendingDelayMinutes { set; }

        bool GATrackingEnabled { set; }
        string GATrackingID { set; }
        string GATrackingCN { set; }
        bool GATrackingCNFromSubj { set; }

        bool EnableProfileSelection { set; }
        bool UseDefAccount { set; }

        /// <summary>
        /// Path, sheet and range are set in a single call so the three stay consistent with one
        /// another; ExclusionList is set on its own.
        /// </summary>
        void SetExclusionsData(string path, string sheet, string range);
        string[] ExclusionList { set; }

        string DetailReportTitle { set; }
        string DetailReportFile { set; }

        bool CollapseEmptyParagraphs { set; }
        string AttachNameFromField { set; }
        byte[] RtfBodyTpl { set; }

        bool DisableNews { set; }

        //V2.0 protection methods
        bool UseOptionsLater { set; }
        bool UseAttachedDocAsMsgText { set; }
        string AttachedDocPwdField { set; }
        string AttachedDocPassword { set; }
        string AttachedDocOwnerPwdField { set; }
        string AttachedDocOwnerPassword { set; }
        OBDAVIAWizard.OBDAVIAPdfPermissionFlags PdfPermissions { set; }

    }
}
