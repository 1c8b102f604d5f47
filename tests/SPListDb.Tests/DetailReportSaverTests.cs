using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ClosedXML.Excel;
using SPListDb;
using Xunit;

namespace SPListDb.Tests
{
    public class DetailReportSaverTests
    {
        internal static List<string> CatchErrors(OBDAVIAFireEventsImpl source)
        {
            // The COM event is private: a COM client sinks it through _IMMTSharePointEvents.
            var errors = new List<string>();
            OBDAVIAFireEventsImpl.ErrorHandler handler = (msg, src, trace) => { lock (errors) errors.Add(msg); };
            typeof(OBDAVIAFireEventsImpl).GetEvent("Error", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetAddMethod(true).Invoke(source, new object[] { handler });
            return errors;
        }

        [Fact]
        public void WritesTypedRowsWithColumnFormats()
        {
            var path = Path.Combine(Path.GetTempPath(), "spdb-report-" + Guid.NewGuid() + ".xlsx");
            var report = new DetailReportSaver();
            report.Open2(LogLevel.Full, new[] { "Recipient", "Pages", "Status" },
                new[] { OBDAVIADetailReportColType.Text, OBDAVIADetailReportColType.Number, OBDAVIADetailReportColType.Text });
            report.AddLine(new[] { "anna@northwind.example", "3", "Sent" });
            report.AddLine(new[] { "luis@contoso.example", "12", "Failed" });
            report.SaveTo2(path, "Messages", new[]
            {
                new OBDAVIADetailReportColFmt { Name = "Status", CellValue = "Failed", IsBold = true, FontColor = "FFFF0000" },
                new OBDAVIADetailReportColFmt { Name = "Unknown", IsItalic = true },
            });
            report.Close();

            using (var book = new XLWorkbook(path))
            {
                var sheet = book.Worksheet("Messages");
                Assert.Equal("Recipient", sheet.Cell(1, 1).GetString());
                Assert.Equal("luis@contoso.example", sheet.Cell(3, 1).GetString());
                Assert.Equal(XLDataType.Number, sheet.Cell(3, 2).DataType);
                Assert.Equal(12, sheet.Cell(3, 2).GetValue<int>());
                Assert.True(sheet.Cell(3, 3).Style.Font.Bold);
                Assert.False(sheet.Cell(2, 3).Style.Font.Bold);
                Assert.Single(sheet.Tables);
                Assert.Equal(3, sheet.LastRowUsed().RowNumber());
            }
            File.Delete(path);
        }

        [Fact]
        public void WritesOneColumnReport()
        {
            var path = Path.Combine(Path.GetTempPath(), "spdb-report-" + Guid.NewGuid() + ".xlsx");
            var report = new DetailReportSaver();
            report.Open(LogLevel.Full, new[] { "Recipient" });
            report.AddLine(new[] { "anna@northwind.example" });
            report.SaveTo(path, "Recipients");
            report.Close();

            using (var book = new XLWorkbook(path))
                Assert.Equal("anna@northwind.example", book.Worksheet("Recipients").Cell(2, 1).GetString());
            File.Delete(path);
        }

        [Fact]
        public void RejectsBadInputAndReportsIt()
        {
            var report = new DetailReportSaver();
            var errors = CatchErrors(report);

            Assert.Throws<InvalidDataException>(() => report.AddLine(new[] { "a", "b" }));
            Assert.Throws<InvalidDataException>(() => report.Open(LogLevel.None, new string[0]));
            report.Open(LogLevel.None, new[] { "Recipient", "Status" });
            var e = Assert.Throws<InvalidDataException>(() => report.AddLine(new[] { "a", "b", "c" }));
            Assert.Contains("columns count is 2, passed cell values count is 3", e.Message);
            report.Close();
            Assert.Throws<InvalidDataException>(() => report.AddLine(new[] { "a", "b" }));

            Assert.Equal(4, errors.Count);
            Assert.Equal(e.Message, errors[2]);
        }
    }
}
