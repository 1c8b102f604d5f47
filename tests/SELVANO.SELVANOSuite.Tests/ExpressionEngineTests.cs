using System;
using System.Collections.Generic;
using System.IO;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

namespace SELVANO.SELVANOSuite.Tests
{
    /// <summary>
    /// Expressions evaluated through QuaveFenContext and its ExpressionEngine, built as the QuaveFen handlers build
    /// them: the web.config settings plus the caller's session id, with the web services and the engine enabled.
    /// </summary>
    public class ExpressionEngineTests
    {
        private static QuaveFenContext newContext(Dictionary<string, string> settings = null)
        {
            settings = settings ?? new Dictionary<string, string>();
            settings["sessionid"] = "0a1b2c3d";
            return new QuaveFenContext(settings, new[] { ContextService.WebServices, ContextService.ExpressionEngine });
        }

        private static T eval<T>(string expression, Dictionary<string, object> variables = null, Dictionary<string, string> settings = null)
        {
            using (QuaveFenContext context = newContext(settings))
            {
                return context.getExpressionEngine().evaluateExpression<T>(expression, variables ?? new Dictionary<string, object>());
            }
        }

        [Fact]
        public void StringFunctions()
        {
            Assert.Equal("WORLD!", eval<string>("ToUpper(SubString('hello world', 6, 5)) + Replace(Trim('  ? '), '?', '!')"));
            Assert.Equal("a-b-c", eval<string>("Concatenate(StringToArray('a,b,c', ','), '-')"));
        }

        [Fact]
        public void DateFunctions()
        {
            Assert.Equal("2020-02-29", eval<string>("DateToString(AddMonths(NewDateTime(2020, 1, 31), 1), false, 'yyyy-MM-dd')"));
        }

        [Fact]
        public void ArrayFunctions()
        {
            Assert.Equal(6.0, Convert.ToDouble(eval<object>("Sum(Array(1, 2, 3))")));
            DataArray result = eval<DataArray>("ArraySort(ArrayWhere(Array(5, 1, 4, 2), '[item] > 1'))");
            Assert.Equal(new object[] { 2, 4, 5 }, result.getData().ToArray());
            Assert.Null(eval<object>("ArrayExcept([none], Array(1, 2))", new Dictionary<string, object> { { "none", null } }));
        }

        [Fact]
        public void DatasetFunctions()
        {
            Dictionary<string, object> variables = new Dictionary<string, object>();
            variables["people"] = eval<DataSet>("AddDatasetRow(AddDatasetRow(AddDatasetRow(CreateDataset(Array('name', 'age')), 'ann', 31), 'bob', 25), 'cid', 40)");
            variables["towns"] = eval<DataSet>("AddDatasetRow(AddDatasetRow(CreateDataset(Array('who', 'town')), 'ann', 'Oulu'), 'cid', 'Turku')");

            DataSet older = eval<DataSet>("Where([people], '[age] > 30')", variables);
            Assert.Equal(2, older.rowsCount());
            Assert.Equal("cid", older.getCell("name", 1));

            Assert.Equal("Turku", eval<object>("DatasetCell(InnerJoin(Where([people], '[age] > 30'), [towns], '[name] == [who]'), 'town', 2)", variables));
        }

        [Fact]
        public void DatasetRowsAndBuildHierarchyKeepEveryRow()
        {
            Dictionary<string, object> variables = new Dictionary<string, object> { { "none", null } };
            variables["letters"] = eval<DataSet>("AddDatasetRow(AddDatasetRow(AddDatasetRow(CreateDataset(Array('n')), 'a'), 'b'), 'c')");
            DataSet rest = eval<DataSet>("DatasetRows([letters], 1)", variables);
            Assert.Equal(2, rest.rowsCount());
            Assert.Equal("b", rest.getCell("n", 0));

            // A top-level row has no parent id.
            DataSet tree = eval<DataSet>("BuildHierarchy(AddDatasetRow(AddDatasetRow(CreateDataset(Array('id', 'parent')), 'A', [none]), 'B', 'A'), 'id', 'id', 'parent', 'hid', 'hparent', 'level')", variables);
            Assert.Equal(2, tree.rowsCount());
            Assert.Equal("A", tree.getCell("hparent", 1));
            Assert.Equal(1, tree.getCell("level", 1));
        }

        [Fact]
        public void AggregateIntervalsWeighsByTimeAndKeepsTheLastRow()
        {
            Dictionary<string, object> variables = new Dictionary<string, object>();
            variables["days"] = eval<DataSet>("AddDatasetRow(AddDatasetRow(AddDatasetRow(CreateDataset(Array('v', 's', 'e')), 1.0, NewDateTime(2024, 1, 1), NewDateTime(2024, 1, 2)), " +
                "2.0, NewDateTime(2024, 1, 2), NewDateTime(2024, 1, 3)), 3.0, NewDateTime(2024, 1, 3), NewDateTime(2024, 1, 4))");
            DataSet average = eval<DataSet>("AggregateIntervals([days], 'averageskipempties', 'distribute', true, 'v', 's', 'e', Array(NewDateTime(2024, 1, 1), NewDateTime(2024, 1, 4)))", variables);
            Assert.Equal(2.0, average.getCell("v", 0));

            // The last row ends on the last target point.
            DataSet sums = eval<DataSet>("AggregateIntervals([days], 'sum', 'end', false, 'v', 's', 'e', Array(NewDateTime(2024, 1, 1), NewDateTime(2024, 1, 3), NewDateTime(2024, 1, 4)))", variables);
            Assert.Equal(new object[] { 1.0, 5.0 }, new[] { sums.getCell("v", 0), sums.getCell("v", 1) });
        }

        [Fact]
        public void JoinsAndLookupsOnRepeatedOrMissingKeys()
        {
            Dictionary<string, object> variables = new Dictionary<string, object>();
            variables["people"] = eval<DataSet>("AddDatasetRow(AddDatasetRow(CreateDataset(Array('name', 'age')), 'ann', 31), 'bob', 25)");
            variables["visits"] = eval<DataSet>("AddDatasetRow(AddDatasetRow(AddDatasetRow(CreateDataset(Array('who', 'town')), 'ann', 'Oulu'), 'ann', 'Turku'), 'bob', 'Pori')");
            DataSet joined = eval<DataSet>("InnerJoinEquals([people], [visits], 'name', 'who')", variables);
            Assert.Equal(3, joined.rowsCount());
            Assert.Equal("Turku", joined.getCell("town", 1));

            Assert.Equal("none", eval<object>("GetDictionaryKey(Dictionary(Array('.txt'), Array('text')), '.pdf', 'none')"));
        }

        [Fact]
        public void ControlFunctions()
        {
            Dictionary<string, object> variables = new Dictionary<string, object> { { "x", 41 } };
            Assert.Equal(42, eval<object>("Eval('[x] + 1')", variables));
            Assert.Equal(10, eval<object>("Loop(Array(1, 2, 3, 4), 'if([index] == 0, [value], [previousresult] + [value])')"));
            // Counts the nodes of a tree of depth 2 and fan-out 2: 1 + 2 + 4.
            Assert.Equal(7.0, Convert.ToDouble(eval<object>(
                "ExecuteRecursion('1 + Sum([recursionresult])', 'if([currentrecursionstep] < 2, Array([currentrecursionstep] + 1, [currentrecursionstep] + 1), Array())', 0, false)")));
        }

        [Fact]
        public void XmlFunctions()
        {
            Dictionary<string, object> variables = new Dictionary<string, object> { { "xml", "<r xmlns='urn:t'><item id='7'>seven</item></r>" } };
            Assert.Equal("7", eval<string>("SelectXmlAttribute(XmlDocument([xml]), 't:item', 't', 'urn:t', 'id')", variables));
        }

        [Fact]
        public void IdFunctions()
        {
            Assert.Equal("123/456", eval<string>("ModelIdFromFullId('PG.123.456') + '/' + ObjectIdFromFullId('PG.123.456')"));
        }

        [Fact]
        public void SettingsAndLogFunctions()
        {
            Dictionary<string, string> settings = new Dictionary<string, string> { { "greeting", "hi" }, { "loglevel", "verbose" } };
            using (QuaveFenContext context = newContext(settings))
            {
                IExpressionEngine engine = context.getExpressionEngine();
                Assert.Equal("hi", engine.evaluateExpression<string>("ApplicationSetting('greeting')", new Dictionary<string, object>()));
                string[] log = engine.evaluateExpression<string[]>("GetLog('yyyy')", new Dictionary<string, object>());
                Assert.Contains(log, line => line.EndsWith(" Start function: ApplicationSetting"));
            }
        }

        [Fact]
        public void LocalFileFunctions()
        {
            string dir = Path.Combine(Path.GetTempPath(), "selvano-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Dictionary<string, object> variables = new Dictionary<string, object> { { "dir", dir }, { "file", Path.Combine(dir, "usage.log") } };
                eval<object>("UsageLog('first', [file], '3')", variables);
                Assert.Equal("first" + Environment.NewLine, File.ReadAllText(Path.Combine(dir, "usage.log")));
                DataFile loaded = eval<DataFile>("LoadFileFromDisk([file])", variables);
                Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "usage.log")), loaded.getData());
                DataSet files = eval<DataSet>("ListFiles([dir])", variables);
                Assert.Equal("usage.log", files.getCell("filename", 0));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ErrorPaths()
        {
            Exception unknown = Assert.ThrowsAny<Exception>(() => eval<object>("NoSuchFunction(1)"));
            Assert.Contains("NoSuchFunction", unknown.ToString());

            Exception tooFew = Assert.ThrowsAny<Exception>(() => eval<object>("SubString('abc')"));
            Assert.Contains("doesn't have enough parameters", tooFew.ToString());

            Dictionary<string, string> settings = new Dictionary<string, string> { { "disallowedfunctions", "loadfilefromdisk, eval" } };
            Exception disallowed = Assert.ThrowsAny<Exception>(() => eval<object>("Eval('1')", null, settings));
            Assert.Contains("is not allowed", disallowed.ToString());
        }
    }
}
