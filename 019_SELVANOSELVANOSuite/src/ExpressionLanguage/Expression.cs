using NCalc;
using System;
using System.Collections.Generic;

namespace SELVANO.SELVANOSuite.ExpressionLanguage {
    /// <summary>
    /// An expression class to be used inside the ExpressionLanguage
    /// </summary>
    public class Expression : NCalc.Expression, IExpression {
        private IExpressionEngine expressionEngine;
        /// <summary>
        /// Creates a expression from the String defined as parameter
        /// </summary>
        /// <param name="expression">Expression in String-type to interpret</param>
        /// <param name="expressionEngine">Related expression engine which created this object</param>
        public Expression(string expression, IExpressionEngine expressionEngine) : base(expression) {
            this.expressionEngine = expressionEngine;
            // Every function NCalc does not know is routed to the engine through this handler. It
            // is hooked here so the handler is in place before any evaluation.
            EvaluateFunction += (name, args) => evaluateAdditionalFunction(name, args, Parameters);
        }

        /// <summary>
        /// Used to resolve the values of the variables found in the expression
        /// </summary>
        /// <param name="arguments">parameters of the variables</param>
        public void setExpressionArguments(IDictionary<string, object> arguments = null) {
            // A null dictionary leaves the existing parameters as they are.
            if (arguments == null) {
                return;
            }
            foreach (var key in arguments.Keys) {
                // An existing parameter with the same key is overwritten. Parameters not in the
                // dictionary are kept.
                Parameters[key] = arguments[key];
            }
        }

        /// <summary>
        /// Gets the name of the variable or string of the expression, 
        /// if not available "No expression string was available" will be returned
        /// </summary>
        /// <returns>The string based on this expression</returns>
        public string getExpressionAsString() {
            // The parsed form is preferred over the original text when both exist.
            if (ParsedExpression != null) {
                return ParsedExpression.ToString();
            } else if (OriginalExpression != null) {
                return OriginalExpression.ToString();
            }
            return "No expression string was available";
        }

        /// <summary>
        /// Returns the error message if any is found
        /// </summary>
        /// <returns>Error message or null if no error was found</returns>
        public string getError() {
            return Error;
        }
        /// <summary>
        /// Evaluates more complex function calls by wrapping available information to a wrapper
        /// </summary>
        /// <param name="name">Function name to evaluate</param>
        /// <param name="nCalcArgument">Parameters used in the function</param>
        /// <param name="contextArguments">More contextual parametes used in the function</param>
        public void evaluateAdditionalFunction(string name, FunctionArgs nCalcArgument, IDictionary<string, object> contextArguments) {
            // The NCalc arguments are wrapped so the engine works through IFunctionArguments, not
            // NCalc types.
            IFunctionArguments args = new FunctionArguments(nCalcArgument);
            expressionEngine.evaluateAdditionalFunction(name, args, contextArguments);
        }
    }
}
