/*
 * Adapts NCalc's FunctionArgs to IFunctionArguments by exposing the argument count, per-argument
 * evaluation and the Result slot that NCalc reads back.
 */
using System.Web;

namespace SELVANO.SELVANOSuite.ExpressionLanguage
{
    public class FunctionArguments : IFunctionArguments
    {
        NCalc.FunctionArgs nCalcArgument;

        public FunctionArguments(NCalc.FunctionArgs nCalcArgument)
        {
            this.nCalcArgument = nCalcArgument;
        }

        public int getParametersCount()
        {
            return nCalcArgument.Parameters.Length;
        }

        public object evaluateParameter(int index)
        {
            // Evaluates the argument expression on every call, since nothing is cached here.
            return nCalcArgument.Parameters[index].Evaluate();
        }

        public object getResult()
        {
            return nCalcArgument.Result;
        }

        public void setResult(object result)
        {
            nCalcArgument.Result = result;
        }

    }
}
