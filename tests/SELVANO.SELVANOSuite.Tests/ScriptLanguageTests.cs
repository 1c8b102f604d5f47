using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.ScriptLanguage;
using SELVANO.SELVANOSuite.ScriptLanguage.ScriptExceptions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

namespace SELVANO.SELVANOSuite.Tests
{
    /// <summary>
    /// XML scripts run through the InitializeScriptEngine and RunScript expression functions of a QuaveFenContext.
    /// </summary>
    public class ScriptLanguageTests
    {
        private const string SCRIPT =
            "<script>" +
            "  <function name='collatz' parameters='start'>" +
            "    <variable name='n' value='start'/>" +
            "    <variable name='steps' value='0'/>" +
            "    <while condition='n != 1'>" +
            "      <if condition='n % 2 = 0'><variable name='n' value='n / 2'/></if>" +
            "      <else><variable name='n' value='3 * n + 1'/></else>" +
            "      <variable name='steps' value='steps + 1'/>" +
            "    </while>" +
            "    <return value='steps'/>" +
            "  </function>" +
            "  <function name='grade' parameters='points'>" +
            "    <if condition='points &gt;= 90'><return value=\"'A'\"/></if>" +
            "    <elseif condition='points &gt;= 50'><return value=\"'B'\"/></elseif>" +
            "    <else><return value=\"'C'\"/></else>" +
            "  </function>" +
            "  <function name='size' parameters='n'>" +
            "    <variable name='result' value=\"''\"/>" +
            "    <if condition='n &gt;= 10'><variable name='result' value=\"result + 'big'\"/></if>" +
            "    <elseif condition='n &gt;= 5'><variable name='result' value=\"result + 'mid'\"/></elseif>" +
            "    <else><variable name='result' value=\"result + 'small'\"/></else>" +
            "    <return value='result'/>" +
            "  </function>" +
            "  <function name='guarded'>" +
            "    <variable name='result' value=\"'before'\"/>" +
            "    <try><throw message='inner'/><variable name='result' value=\"'skipped'\"/></try>" +
            "    <try><while condition='true'><throw message='in loop'/></while><variable name='result' value=\"'skipped'\"/></try>" +
            "    <return value='result'/>" +
            "  </function>" +
            "  <function name='sumodd' parameters='limit'>" +
            "    <variable name='i' value='0'/>" +
            "    <variable name='sum' value='0'/>" +
            "    <while condition='true'>" +
            "      <variable name='i' value='i + 1'/>" +
            "      <if condition='i &gt; limit'><break/></if>" +
            "      <if condition='i % 2 = 0'><continue/></if>" +
            "      <variable name='sum' value='sum + i'/>" +
            "    </while>" +
            "    <return value='sum'/>" +
            "  </function>" +
            "  <function name='fail' parameters='reason'>" +
            "    <sequence><throw message='stopped here'/></sequence>" +
            "  </function>" +
            "</script>";

        private static object eval(string expression, Dictionary<string, object> variables)
        {
            using (QuaveFenContext context = new QuaveFenContext(new Dictionary<string, string>(), new[] { ContextService.ExpressionEngine }))
            {
                return context.getExpressionEngine().evaluateExpression<object>(expression, variables);
            }
        }

        private static Dictionary<string, object> withScript()
        {
            return new Dictionary<string, object> { { "script", SCRIPT } };
        }

        [Fact]
        public void RunScriptReturnsTheValueOfItsReturn()
        {
            Assert.Equal(111, eval("RunScript(InitializeScriptEngine([script]), 'collatz', 27)", withScript()));
            Assert.Equal("B", eval("RunScript(InitializeScriptEngine([script]), 'grade', 75)", withScript()));
            Assert.Equal("C", eval("RunScript(InitializeScriptEngine([script]), 'grade', 10)", withScript()));
            Assert.Equal("big", eval("RunScript(InitializeScriptEngine([script]), 'size', 12)", withScript()));
            Assert.Equal("before", eval("RunScript(InitializeScriptEngine([script]), 'guarded')", withScript()));
            Assert.Equal(25, eval("RunScript(InitializeScriptEngine([script]), 'sumodd', 9)", withScript()));
        }

        [Fact]
        public void EngineKeptInAVariableRunsFunctionsByName()
        {
            Dictionary<string, object> variables = withScript();
            variables["engine"] = eval("InitializeScriptEngine([script])", variables);
            Assert.IsType<ScriptEngine>(variables["engine"]);
            Assert.Equal("A", eval("RunScript([engine], 'grade', 95)", variables));
            Exception missing = Assert.ThrowsAny<Exception>(() => eval("RunScript([engine], 'nosuchfunction')", variables));
            Assert.Contains("\"nosuchfunction\" was not found", messages(missing));
        }

        [Fact]
        public void ThrowOutsideTryEndsInTheScriptException()
        {
            Exception e = Assert.ThrowsAny<Exception>(() => eval("RunScript(InitializeScriptEngine([script]), 'fail', 'x')", withScript()));
            UserException userException = null;
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                userException = userException ?? inner as UserException;
            }
            Assert.NotNull(userException);
            Assert.Equal("stopped here", userException.message);
        }

        [Fact]
        public void BadScriptsAreRefused()
        {
            Dictionary<string, object> variables = new Dictionary<string, object>();
            variables["script"] = "<script><function name='f'><else/></function></script>";
            Assert.Contains("\"else\" must have \"if\" or \"elseif\"", messages(Assert.ThrowsAny<Exception>(() => eval("RunScript(InitializeScriptEngine([script]), 'f')", variables))));
            variables["script"] = "<script><function name='f'><variable value='1'/></function></script>";
            Assert.Contains("must have attribute \"name\"", messages(Assert.ThrowsAny<Exception>(() => eval("RunScript(InitializeScriptEngine([script]), 'f')", variables))));
            variables["script"] = "<script><function name='f' parameters='a'><return value='a'/></function></script>";
            Assert.Contains("takes 1 parameters but got 0", messages(Assert.ThrowsAny<Exception>(() => eval("RunScript(InitializeScriptEngine([script]), 'f')", variables))));
        }

        private static string messages(Exception e)
        {
            string all = "";
            for (; e != null; e = e.InnerException) all += e.Message + "\n";
            return all;
        }
    }
}
