using System;
using System.IO;
using OBDAVIAWizard;
using OBDAVIAWizard.ViewModel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace OBDAVIAWizard.Tests
{
    public class AddPasswordsToPdfTests : IDisposable
    {
        readonly string _path = Path.Combine(Path.GetTempPath(), "obdavia-" + Guid.NewGuid().ToString("N") + ".pdf");

        public AddPasswordsToPdfTests()
        {
            var doc = new PdfDocument();
            doc.AddPage();
            doc.Save(_path);
        }

        public void Dispose() { File.Delete(_path); }

        [Fact]
        public void EncryptsInPlaceWithTheAskedPermissions()
        {
            IMMTWizard wizard = new MailMergeWizard();
            wizard.AddPasswordsToPdf(_path, "user123", "owner456",
                OBDAVIAPdfPermissionFlags.Print | OBDAVIAPdfPermissionFlags.FormsFill);

            Assert.ThrowsAny<Exception>(() => PdfReader.Open(_path, PdfDocumentOpenMode.Import).Dispose());
            Assert.ThrowsAny<Exception>(() => PdfReader.Open(_path, "wrong", PdfDocumentOpenMode.Import).Dispose());

            using (var doc = PdfReader.Open(_path, "user123", PdfDocumentOpenMode.Import))
            {
                Assert.Equal(1, doc.PageCount);
                var s = doc.SecuritySettings;
                Assert.True(s.PermitPrint);
                Assert.True(s.PermitFormsFill);
                Assert.False(s.PermitModifyDocument);
                Assert.False(s.PermitExtractContent);
                Assert.False(s.PermitAnnotations);
                Assert.False(s.PermitAssembleDocument);
                Assert.False(s.PermitFullQualityPrint);
            }
            using (var doc = PdfReader.Open(_path, "owner456", PdfDocumentOpenMode.Import))
                Assert.Equal(1, doc.PageCount);
        }
    }

    public class ParamsFromHostTests
    {
        [Fact]
        public void LoadsTheHostSettingsAndForwardsLanguageBack()
        {
            var host = new FakeHost
            {
                DocFullName = @"C:\docs\Letter.v2.docx?x=1",
                RecFirst = 5,
                RecLast = 3,
                SaveToPath = Path.GetDirectoryName(typeof(ParamsFromHostTests).Assembly.Location),
                Attachments = new[] { "a.txt", "a.txt", "FIELD\"Doc\"" },
                LangName = "English",
            };
            var p = new Params(new Model(IntPtr.Zero, "", new[] { OBDAVIAFormat.Text }, new[] { "Email", "Name" }, 10, null, host));

            Assert.Equal("Letter.v2", p.DocShortName);
            Assert.Equal("Email", p.To);             // empty To falls back to the first field
            Assert.Equal(3u, p.RecFirst);            // first is clamped to the host's last
            Assert.Equal(3u, p.RecLast);
            Assert.True(p.SaveToPathEnabled);        // the save-to folder exists
            Assert.Equal(new[] { "a.txt", "FIELD\"Doc\"" }, p.Attachments);

            p.LangName = "German";
            Assert.Equal("German", host.LangName);

            host.RecLast = 0;
            host.RecFirst = 0;
            host.SaveToPath = "/nonexistent/x.pdf";
            p = new Params(new Model(IntPtr.Zero, "", new[] { OBDAVIAFormat.Text }, new[] { "Email" }, 10, null, host));
            Assert.Equal(1u, p.RecFirst);
            Assert.Equal(1u, p.RecLast);
            Assert.False(p.SaveToPathEnabled);
        }

        [Fact]
        public void HostCallbacksAreCalledThroughTheParams()
        {
            var host = new FakeHost { DocFullName = "Doc.docx", To = "x@example.com", CodeText = "old" };
            var p = new Params(new Model(IntPtr.Zero, "", new[] { OBDAVIAFormat.Text }, new[] { "Email" }, 1, null, host));

            byte[] body = null;
            Assert.Equal("edited", p.OnEditBody(new[] { "Email" }, null, ref body));
            Assert.Equal(new byte[] { 1, 2 }, body);

            host.CodeText = "new";
            Assert.True(p.OnEnterCode());
            Assert.Equal("new", p.CodeText);     // the licence text is read again after code entry
        }
    }

    class FakeHost : IMMTParams
    {
        public string DocFullName { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }
        public string Bcc { get; set; }
        public string Subject { get; set; }
        public string[] Attachments { get; set; } = new string[0];
        public bool WarnEmptyTo { get; set; }
        public bool WarnAttachs { get; set; }
        public OBDAVIAFormat Format { get; set; }
        public string SaveToPath { get; set; }
        public OBDAVIARange Range { get; set; }
        public uint RecFirst { get; set; }
        public uint RecLast { get; set; }
        public string SaveToNameTemplate { get; set; }
        public string SaveToDateTimeFmt { get; set; }
        public ushort SendingDelayMinutes { get; set; }
        public bool GATrackingEnabled { get; set; }
        public string GATrackingID { get; set; }
        public string GATrackingCN { get; set; }
        public bool GATrackingCNFromSubj { get; set; }
        public bool EnableProfileSelection { get; set; }
        public bool UseDefAccount { get; set; }
        public string ExclusionsPath { get; set; }
        public string ExclusionsSheet { get; set; }
        public string ExclusionsRange { get; set; }
        public string[] ExclusionList { get; set; }
        public string DetailReportTitle { get; set; }
        public string DetailReportFile { get; set; }
        public bool CollapseEmptyParagraphs { get; set; }
        public string AttachNameFromField { get; set; }
        public byte[] RtfBodyTpl { get; set; }
        public int OfficeVersion { get; set; }
        public string LangName { get; set; }
        public OBDAVIALogLevel LogLevel { get; set; }
        public bool DisableNews { get; set; }
        public OBDAVIACodeType CodeType { get; set; }
        public string CodeText { get; set; }
        public string VersionText { get; set; }
        public bool UseOptionsLater { get; set; }
        public bool UseAttachedDocAsMsgText { get; set; }
        public string AttachedDocPwdField { get; set; }
        public string AttachedDocPassword { get; set; }
        public string AttachedDocOwnerPwdField { get; set; }
        public string AttachedDocOwnerPassword { get; set; }
        public OBDAVIAPdfPermissionFlags PdfPermissions { get; set; }

        public string OnEditBody(string[] fieldNames, object wdDocs, ref byte[] rtfBodyTpl) { rtfBodyTpl = new byte[] { 1, 2 }; return "edited"; }
        public string OnBrowse4SaveToPath(string initFolder, string curFolder, OBDAVIAFormat fmt) => curFolder;
        public bool OnExclusionList(ref string exclPath, ref string exclSheet, ref string exclRange, out string[] exclRecips) { exclRecips = new string[0]; return false; }
        public void OnHelp(string category) { }
        public void OnOpenLogFile() { }
        public void OnBrowseLogs() { }
        public void OnSendLogs() { }
        public bool OnEnterCode() => true;
        public bool GetCodeTypeAdvanced(out OBDAVIACodeType codeType) { codeType = CodeType; return true; }
        public void OnShowProLimitedInfo(IntPtr owner) { }
        public OBDAVIAFormatInfo GetFormatInfo(OBDAVIAFormat format) => new OBDAVIAFormatInfo { Format = format };
    }
}
