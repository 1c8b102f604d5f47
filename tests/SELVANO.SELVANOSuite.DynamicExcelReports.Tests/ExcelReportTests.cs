using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using Xunit;

namespace SELVANO.SELVANOSuite.DynamicExcelReports.Tests
{
    /// <summary>
    /// Reports filled as QuaveFen's DynamicExcelReportsHttpHandler fills them: the web.config settings (here the
    /// template folder) plus the caller's session, a DynamicExcelReportsContext, the report name and the query
    /// string's parameters as texts, then ExcelWorkbook's bytes.
    /// </summary>
    public class ExcelReportTests : IDisposable
    {
        private readonly string templates = Path.Combine(Path.GetTempPath(), "der-" + Guid.NewGuid().ToString("N"));

        public ExcelReportTests()
        {
            Directory.CreateDirectory(templates);
        }

        public void Dispose()
        {
            Directory.Delete(templates, true);
        }

        private Dictionary<string, string> settings()
        {
            return new Dictionary<string, string> { { "dertemplatesphysicalpath", templates }, { "sessionid", "0a1b2c3d" } };
        }

        private ExcelWorkbook run(string report, params (string key, object value)[] parameters)
        {
            using (DynamicExcelReportsContext context = new DynamicExcelReportsContext(settings()))
            {
                return new ExcelWorkbook(report, null, parameters.ToDictionary(p => p.key, p => p.value), context);
            }
        }

        private void writeSales()
        {
            Workbooks.write(Path.Combine(templates, "sales.xlsx"),
                ("Report", new[] {
                    new[] { "<#reportsettings name=\"Sales {year}\" validate=\"true\">", "Year: <#exp value==\"[year]\">!" },
                    new[] { "<#parameter inputname=\"year\" datatype=\"integer\" validation=\"[value] > 2000\" validationmessage=\"Years start at 2001.\">", "<#exp value==\"[next]\">" },
                    new[] { "<#variable name=\"next\" value==\"[year] + 1\">", "<#exp value==\"'SUM(B2,1)'\" formula=\"true\">" },
                    new[] { "<#par inputname=\"region\" defaultvalue=\"North\">", "<#exp value==\"[region] = 'North'\">" } }));
        }

        [Fact]
        public void ExpressionsParametersAndVariablesFillCells()
        {
            writeSales();
            using (ExcelWorkbook workbook = run("sales", ("year", "2024")))
            {
                Assert.Equal("Sales 2024", workbook.reportName);
                Assert.Equal("xlsx", workbook.excelFileExtension);
                Assert.Equal("attachment", workbook.contentDispositionType);
                Dictionary<string, string> cells = Workbooks.read(workbook.getContentAsByteArray())["Report"];
                Assert.Equal("Year: 2024!", cells["B1"]);
                Assert.Equal("2025", cells["B2"]);
                Assert.Equal("=SUM(B2,1)", cells["B3"]);
                Assert.Equal("TRUE", cells["B4"]);
                // The definition tags leave no cell behind.
                Assert.False(cells.ContainsKey("A1") || cells.ContainsKey("A2") || cells.ContainsKey("A3") || cells.ContainsKey("A4"));
            }
        }

        [Fact]
        public void ErrorsNameTheTagAndTheReport()
        {
            writeSales();
            ContextException invalid = Assert.Throws<ContextException>(() => run("sales", ("year", "1999")));
            Assert.Equal("Report", invalid.contextType);
            Assert.Equal("sales (year=\"1999\")", invalid.contextName);
            Assert.Contains(chain(invalid), e => e.Message.Contains("Years start at 2001."));

            ContextException missing = Assert.Throws<ContextException>(() => run("sales"));
            Assert.Contains(chain(missing), e => e.Message == "Parameter \"year\" is not provided to the report");

            Workbooks.write(Path.Combine(templates, "broken.xlsx"), ("Report", new[] { new[] { "ok", "<#exp value==\"1 + * 2\">" } }));
            ContextException broken = Assert.Throws<ContextException>(() => run("broken"));
            Exception tagError = chain(broken).First(e => e is ContextException && ((ContextException)e).contextType == "Tag");
            Assert.Equal("<#exp value==\"1 + * 2\">", ((ContextException)tagError).contextName);
        }

        private static IEnumerable<Exception> chain(Exception e)
        {
            for (; e != null; e = e.InnerException) yield return e;
        }

        [Fact]
        public void LoopOverArrayFillsRows()
        {
            Workbooks.write(Path.Combine(templates, "loop.xlsx"),
                ("Main", new[] { new[] { "Items" }, new[] { "<#loop sheet=\"Item\" loopparameter=\"item\" list==\"Array('pen', 'ink', 'cap')\">" }, new[] { "End" } }),
                ("Item", new[] { new[] { "<#exp value==\"[item]\">", "<#exp value==\"[loopindex] + 1\">", "<#par inputname=\"item\">", "<#par inputname=\"loopindex\">" } }));
            using (ExcelWorkbook workbook = run("loop"))
            {
                var sheets = Workbooks.read(workbook.getContentAsByteArray());
                Assert.Equal(new[] { "Main" }, sheets.Keys.ToArray());
                Assert.Equal(new Dictionary<string, string> { { "A1", "Items" }, { "A2", "pen" }, { "B2", "1" }, { "A3", "ink" }, { "B3", "2" }, { "A4", "cap" }, { "B4", "3" }, { "A5", "End" } }, sheets["Main"]);
            }
        }

        [Fact]
        public void AttributeOfSeveralObjectsThroughAnExpression()
        {
            Workbooks.write(Path.Combine(templates, "steps.xlsx"),
                ("Report", new[] { new[] { "<#par inputname=\"mark\">", "<#att object=\"PG.1.12,PG.1.10\" attribute=\"name\" expression=\"[mark] + ToUpper([value])\" separator=\", \">" } }));
            System.ServiceModel.ServiceHost host = SelvanoWebServices.Program.Start(0, null);
            Dictionary<string, string> settings = new Dictionary<string, string> { { "dertemplatesphysicalpath", templates }, { "sessionid", "test-session-1" },
                { "qprwebserviceaddress", host.BaseAddresses[0] + "wshttp" } };
            try
            {
                using (DynamicExcelReportsContext context = new DynamicExcelReportsContext(settings))
                using (ExcelWorkbook workbook = new ExcelWorkbook("steps", null, new Dictionary<string, object> { { "mark", "*" } }, context))
                {
                    Assert.Equal("*RECEIVE ORDER, *SHIP GOODS", Workbooks.read(workbook.getContentAsByteArray())["Report"]["B1"]);
                }
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void LoopCarriesConditionalFormattingBesideMergedCells()
        {
            string path = Path.Combine(templates, "marked.xlsx");
            Workbooks.write(path,
                ("Main", new[] { new[] { "Items" }, new[] { "<#loop sheet=\"Item\" loopparameter=\"item\" list==\"Array(1, 5, 9)\">" } }),
                ("Item", new[] { new[] { "<#exp value==\"[item]\">", "-", "<#exp value==\"[item] * 2\">", "<#par inputname=\"item\">" } }));
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path, true))
            {
                Worksheet sheet(string name) => ((WorksheetPart)doc.WorkbookPart.GetPartById(doc.WorkbookPart.Workbook.Descendants<Sheet>().Single(s => s.Name == name).Id)).Worksheet;
                Worksheet main = sheet("Main"), item = sheet("Item");
                main.InsertAfter(new MergeCells(new MergeCell() { Reference = "A1:C1" }) { Count = 1 }, main.GetFirstChild<SheetData>());
                // One rule on columns A and C, which the loop turns into two rectangles
                item.InsertAfter(new ConditionalFormatting(new ConditionalFormattingRule(new Formula("A1>4")) { Type = ConditionalFormatValues.Expression, Priority = 1 })
                    { SequenceOfReferences = new ListValue<StringValue>() { InnerText = "A1 C1" } }, item.GetFirstChild<SheetData>());
            }
            using (ExcelWorkbook workbook = run("marked"))
            {
                byte[] content = workbook.getContentAsByteArray();
                Assert.Equal("18", Workbooks.read(content)["Main"]["C4"]);
                using (SpreadsheetDocument doc = SpreadsheetDocument.Open(new MemoryStream(content), false))
                {
                    Assert.Equal(new[] { "A2:A4", "C2:C4" }, doc.WorkbookPart.WorksheetParts.Single().Worksheet.Elements<ConditionalFormatting>()
                        .Select(c => c.SequenceOfReferences.InnerText).OrderBy(r => r));
                }
            }
        }

        [Fact]
        public void DatasetFillsRowsOrANewSheet()
        {
            const string people = "AddDatasetRow(AddDatasetRow(CreateDataset(Array('name', 'age')), 'ann', 31), 'bob', 25)";
            Workbooks.write(Path.Combine(templates, "people.xlsx"),
                ("Main", new[] { new[] { "<#dataset data==\"" + people + "\" headersheet=\"Head\" rowsheet=\"Row\">" }, new[] { "Total" } }),
                ("Mass", new[] { new[] { "<#dataset data==\"" + people + "\" rowsheet=\"Row\" massmode=\"true\">" } }),
                ("Head", new[] { new[] { "<#exp value==\"[columnheader_1]\">", "<#exp value==\"[columnheader_2]\">", "<#par inputname=\"columnheader_1\">", "<#par inputname=\"columnheader_2\">" } }),
                ("Row", new[] { new[] { "<#exp value==\"[name]\">", "<#exp value==\"[column_2] + [loopindex]\">", "<#par inputname=\"name\">", "<#par inputname=\"column_2\">", "<#par inputname=\"loopindex\">" } }));
            using (ExcelWorkbook workbook = run("people"))
            {
                var sheets = Workbooks.read(workbook.getContentAsByteArray());
                Assert.Equal(new[] { "Main", "Mass" }, sheets.Keys.ToArray());
                Assert.Equal(new Dictionary<string, string> { { "A1", "name" }, { "B1", "age" }, { "A2", "ann" }, { "B2", "31" }, { "A3", "bob" }, { "B3", "26" }, { "A4", "Total" } }, sheets["Main"]);
                Assert.Equal(new Dictionary<string, string> { { "A1", "name" }, { "B1", "age" }, { "A2", "ann" }, { "B2", "31" }, { "A3", "bob" }, { "B3", "25" } }, sheets["Mass"]);
            }
        }

        [Fact]
        public void SubreportInsertsItsSheet()
        {
            Workbooks.write(Path.Combine(templates, "summary.xlsx"),
                ("Main", new[] { new[] { "Head", null, "<#parameter inputname=\"count\" datatype=\"integer\">" }, new[] { "<#subreport sheet=\"Detail\" passallparameters=\"true\" unit=\"pcs\">" }, new[] { "Foot" } }),
                ("Detail", new[] {
                    new[] { "<#exp value==\"[count]\">", "<#exp value==\"[unit]\">", "<#par inputname=\"count\">", "<#par inputname=\"unit\">" },
                    new[] { "<#exp value==\"[count] * 2\">" } }));
            using (ExcelWorkbook workbook = run("summary", ("count", "3")))
            {
                var sheets = Workbooks.read(workbook.getContentAsByteArray());
                Assert.Equal(new[] { "Main" }, sheets.Keys.ToArray());
                Assert.Equal(new Dictionary<string, string> { { "A1", "Head" }, { "A2", "3" }, { "B2", "pcs" }, { "A3", "6" }, { "A4", "Foot" } }, sheets["Main"]);
            }
        }

        [Fact]
        public void LinkAndImage()
        {
            string logo = Path.Combine(templates, "logo.png");
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(40, 20))
            {
                bitmap.Save(logo, System.Drawing.Imaging.ImageFormat.Png);
            }
            Workbooks.write(Path.Combine(templates, "media.xlsx"),
                ("Report", new[] {
                    new[] { "<#par inputname=\"id\">", "<#par inputname=\"logo\">" },
                    new[] { "<#link address==\"'http://example.com/item?id=' + [id]\" text=\"Open item\">" },
                    new[] { "<#image imagedata==\"LoadFileFromDisk([logo])\" dpi=\"96\" maxheight==\"[height] * 2.54 / 96 / 2\" imagename=\"Logo\">" },
                    new[] { "<#image noimagemessage=\"No logo\">" } }));
            using (ExcelWorkbook workbook = run("media", ("id", "7"), ("logo", logo)))
            {
                byte[] content = workbook.getContentAsByteArray();
                Dictionary<string, string> cells = Workbooks.read(content)["Report"];
                Assert.Equal(new Dictionary<string, string> { { "A2", "Open item" }, { "A4", "No logo" } }, cells);
                using (SpreadsheetDocument doc = SpreadsheetDocument.Open(new MemoryStream(content), false))
                {
                    WorksheetPart sheet = doc.WorkbookPart.WorksheetParts.Single();
                    Hyperlink link = sheet.Worksheet.Descendants<Hyperlink>().Single();
                    Assert.Equal("A2", link.Reference.Value);
                    Assert.Equal("http://example.com/item?id=7", sheet.HyperlinkRelationships.Single(r => r.Id == link.Id).Uri.ToString());

                    // 40 x 20 pixels at 96 dpi, halved by maxheight: 0.53 x 0.26 cm, anchored at A3.
                    Xdr.OneCellAnchor anchor = sheet.DrawingsPart.WorksheetDrawing.Elements<Xdr.OneCellAnchor>().Single();
                    Assert.Equal("0", anchor.FromMarker.ColumnId.Text);
                    Assert.Equal("2", anchor.FromMarker.RowId.Text);
                    Assert.Equal(190500L, anchor.Extent.Cx.Value);
                    Assert.Equal(95250L, anchor.Extent.Cy.Value);
                    Assert.Equal("Logo", anchor.Descendants<Xdr.NonVisualDrawingProperties>().Single().Name.Value);
                    using (System.Drawing.Image image = System.Drawing.Image.FromStream(sheet.DrawingsPart.ImageParts.Single().GetStream()))
                    {
                        Assert.Equal(40, image.Width);
                    }
                }
            }
        }

        [Fact]
        public void ExpressionFunctionsServeReportsAndTemplates()
        {
            writeSales();
            // The web application loads all of its assemblies; here the report assembly is loaded by naming it.
            Assert.NotNull(typeof(ExcelWorkbook).Assembly);
            using (QuaveFenContext context = new QuaveFenContext(settings(), new[] { ContextService.ExpressionEngine }))
            {
                byte[] report = context.getExpressionEngine().evaluateExpression<byte[]>("DynamicExcelReport('sales', Array('year'), Array(2030))");
                Assert.Equal("2031", Workbooks.read(report)["Report"]["B2"]);
            }
            using (DynamicExcelReportsContext context = new DynamicExcelReportsContext(settings()))
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(templates, "sales.xlsx")), context.getExpressionEngine().evaluateExpression<DataFile>("ReportTemplateData(' sales ')").getData());
                Assert.Empty(context.getExpressionEngine().evaluateExpression<DataFile>("ReportTemplateData('')").getData());
            }
        }
    }
}
