/*
 * Contracts between the expression engine, parsed expressions and function implementations. The
 * engine evaluates expression text with named arguments, while IFunctionArguments gives a function
 * its parameter count, evaluation of each parameter by index, and a slot for the result.
 */
using System.Collections.Generic;
using System.Reflection;

namespace SELVANO.SELVANOSuite.ExpressionLanguage
{
    public interface IExpression
    {
        object Evaluate();
        bool HasErrors();
        string getExpressionAsString();
        string getError();
        void setExpressionArguments(IDictionary<string, object> arguments);
    }

    public interface IExpressionEngine
    {
        /// <summary>
        /// Functions here call this with a dictionary whose keys become named parameters, such as
        /// [value] in Transform.
        /// </summary>
        T evaluateExpression<T>(string expression, IDictionary<string, object> arguments = null);
        object evaluateExpression(IExpression expression, IDictionary<string, object> arguments = null);
        IExpression convertToExpression(string inputString);
        void evaluateAdditionalFunction(string name, IFunctionArguments args, IDictionary<string, object> contextArguments);
        void addAssembly(Assembly assembly);
    }

    public interface IFunctionArguments
    {
        int getParametersCount();
        object evaluateParameter(int index);
        object getResult();
        void setResult(object result);
    }
}
