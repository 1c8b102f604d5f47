/*
 * Walks a structure depth-first by evaluating expressions. From a start value, the recursion
 * expression yields the next items, and each item is walked in turn. The return expression then
 * combines the current item with its children's results. Both expressions see the caller's context
 * arguments plus currentrecursionstep, and the return expression also sees recursionresult.
 * traversedItems is shared by every step of one evaluate call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class executerecursion : ExpressionFunctionBase
    {
        /// <summary>
        /// Items are added in visiting order just before they are walked, and the start value is
        /// never added. As an instance field it is not cleared between evaluate calls on the same
        /// object.
        /// </summary>
        private List<Object> traversedItems = new List<Object>();

        public executerecursion(IFunctionArguments args, IContextManager context, IDictionary<string, Object> contextArguments)
            : base(args, context, contextArguments, 4, 4)
        {

        }

        public override Object evaluate()
        {
            string returnExpression = getMandatoryParameter<string>(0, false, false);
            string recursionExpression = getMandatoryParameter<string>(1, false, false);
            Object initialValue = getMandatoryParameter<Object>(2, true, true);
            bool excludeTraversed = getMandatoryParameter<bool>(3, false, false);

            return executeRecursionStep(initialValue, returnExpression, recursionExpression, excludeTraversed);
        }

        private Object executeRecursionStep(Object initialValue, string returnExpression, string recursionExpression, bool excludeTraversed)
        {
            // Step 1: evaluate recursion expression, output -> list of objectids
            List<Object> rsOutput = new List<object>();

            // Copy parent scope
            Dictionary<string, Object> newContextArguments = new Dictionary<string, Object>();
            foreach (string caKey in this.contextArguments.Keys)
                newContextArguments[caKey] = this.contextArguments[caKey];

            // Add current recursion step
            newContextArguments["currentrecursionstep"] = initialValue;

            // Evaluate recursion expression
            Object[] traverseItems = context.getExpressionEngine().evaluateExpression<DataArray>(
                        recursionExpression, newContextArguments).getData().ToArray();

            // Step 2: recurse all results
            for (int i = 0; i < traverseItems.Length; i++)
            {
                // Items are marked before their recursion starts, so deeper steps skip them too.
                // For example, start R yields A and B, and A yields B: A is walked and B is walked
                // inside A. Back in R, B is skipped, so R's recursionresult holds only A's result.
                // Contains uses Equals. With excludeTraversed false, every item is walked, repeats
                // included.
                if (!excludeTraversed || !traversedItems.Contains(traverseItems[i]))
                {
                    traversedItems.Add(traverseItems[i]);
                    rsOutput.Add(executeRecursionStep(traverseItems[i], returnExpression, recursionExpression, excludeTraversed));
                }
            }

            // Step 3: evaluate return expression in a recordset, inputs:
            // all parent inputs, list of results from recursion expression run, current recursion stept

            // Copy parent scope
            newContextArguments = new Dictionary<string, Object>();
            foreach (string caKey in this.contextArguments.Keys)
                newContextArguments[caKey] = this.contextArguments[caKey];
            // Own stuff
            newContextArguments["recursionresult"] = new DataArray(rsOutput);
            newContextArguments["currentrecursionstep"] = initialValue;

            return context.getExpressionEngine().evaluateExpression<Object>(returnExpression, newContextArguments);


        }
    }
}
