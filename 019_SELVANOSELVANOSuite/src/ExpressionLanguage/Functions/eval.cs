/*
 * Evaluates a string argument as an expression through the context's expression engine, with the
 * caller's context arguments in scope, and returns whatever it yields; null or empty text comes
 * back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Security;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class eval : ExpressionFunctionBase
    {

        public eval(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments)
            : base(args, context, contextArguments, 1, 1)
        {

        }

        public override Object evaluate()
        {
            string expression = getMandatoryParameter<string>(0, true, true);
            if (String.IsNullOrEmpty(expression))
                return expression;

            // Copy parent scope
            Dictionary<string, Object> newContextArguments = new Dictionary<string, Object>();
            // Entries go into a new dictionary so that changes the engine makes to it stay out of
            // the caller's dictionary; the objects the entries point to are shared, not cloned.
            foreach (string caKey in this.contextArguments.Keys)
                newContextArguments[caKey] = this.contextArguments[caKey];

            Object output = null;
            try
            {
                output = context.getExpressionEngine().evaluateExpression<Object>(expression, newContextArguments);
            }
            catch (Exception e)
            {
                // Any failure is rethrown with the expression text in the message and the original
                // exception kept as the inner exception.
                throw new Exception("Error in function Eval when evaluating expression: " + expression, e);
            }
            return output;
        }

    }
}
