/*
 * Evaluates expression-language text and resolves named functions to classes through reflection.
 * Expressions are built as Expression objects bound to this engine and evaluated with optional
 * named arguments. evaluateAdditionalFunction receives a function name and its arguments. It
 * searches for a class named after the lowercased name, first in the application namespace and
 * then in the built-in functions namespace. It constructs that class with the arguments, this
 * engine's context manager and the context arguments, and stores the evaluate() result back into
 * the arguments. Failures are rethrown with the expression or function name and the rendered
 * argument values, keeping the original exception as inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Reflection;

namespace SELVANO.SELVANOSuite.ExpressionLanguage
{
    public class ExpressionEngine : IExpressionEngine
    {
        /// <summary>
        /// Provides the logger and is passed to every function instance.
        /// </summary>
        IContextManager context;
        string applicationExpressionFunctionsNamespace;

        /// <summary>
        /// Function names that shouldn't never, ever be executed, not even by accident.
        /// </summary>
        string[] disallowedFunctions;

        /// <summary>
        /// Holds only successful name-to-type lookups; a name that was not found is searched again
        /// on every call.
        /// </summary>
        Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        /// <summary>
        /// Assemblies searched after those loaded in the current AppDomain; addAssembly fills this
        /// list.
        /// </summary>
        List<Assembly> additionalAssemblies = new List<Assembly>();

        public ExpressionEngine(IContextManager context, string applicationExpressionFunctionsNamespace, string[] disallowedFunctions)
        {
            this.context = context;
            this.applicationExpressionFunctionsNamespace = applicationExpressionFunctionsNamespace;
            this.disallowedFunctions = disallowedFunctions;
        }

        public void evaluateAdditionalFunction(string name, IFunctionArguments args, IDictionary<string, object> contextArguments)
        {
            context.getLogger().writeLog("Start function: " + name, LogLevel.Verbose);

            // The name is lowercased before the lookup, so only lowercase entries in
            // disallowedFunctions can match. Array.IndexOf throws if the array is null.
            if (Array.IndexOf(disallowedFunctions, name.ToLower()) > -1)
            {
                throw new Exception("Executing function \"" + name + "\" is not allowed (contact the system administrator or check \"disallowedfunctions\" setting in the Reporting Add-on's installation documentation)");
            }

            Type t = null;

            if (!string.IsNullOrEmpty(applicationExpressionFunctionsNamespace))
            {
                // The class name is the lowercased function name, so Substring becomes
                // "<namespace>.substring". Because the application namespace is tried first, a
                // class there takes precedence over a built-in class of the same name.
                t = findType(applicationExpressionFunctionsNamespace + "." + name.ToLower());
            }

            if (t == null)
            {
                t = findType("SELVANO.SELVANOSuite.ExpressionLanguage.Functions." + name.ToLower());
            }
            
            // When no type matches, the method returns without setting a result or logging the
            // end.
            if (t != null)
            {
                // This order matches the three-argument constructor that function classes such as
                // substringof declare: arguments, context manager, context arguments.
                object[] parameters = { args, context, contextArguments };
                try
                {
                    // Activator.CreateInstance wraps a constructor exception, such as
                    // ExpressionFunctionBase's parameter-count error, in a
                    // TargetInvocationException. The fallback rethrow below uses its
                    // InnerException when one is present.
                    ExpressionFunctionBase function = (ExpressionFunctionBase)Activator.CreateInstance(t, parameters);
                    args.setResult(function.evaluate());
                }
                catch (Exception e)
                {
                    string[] parameterErrorStrings;
                    try
                    {
                        // Parameters are evaluated again only to describe them in the error
                        // message. If this second evaluation also fails, the message leaves the
                        // arguments out.
                        object[] parameterValues = new object[args.getParametersCount()];
                        for (int i = 0; i < args.getParametersCount(); i++)
                        {
                            parameterValues[i] = args.evaluateParameter(i);
                        }
                        parameterErrorStrings = new string[args.getParametersCount()];
                        for (int i = 0; i < args.getParametersCount(); i++)
                        {
                            // Arguments are numbered from 1 and dates are shown as yyyy-MM-dd, so
                            // the entries read "(1): " and "(2): ", each followed by the rendered
                            // value.
                            parameterErrorStrings[i] = "(" + (i + 1) + "): " + QPRWSECommonFunctions.presentObjectAsString(parameterValues[i], "yyyy-MM-dd");
                        }
                    }
                    catch (Exception)
                    {
                        throw new Exception("Error in function \"" + name + "\"", e.InnerException != null ? e.InnerException : e);
                    }
                    throw new Exception("Error in function \"" + name + "\" with following arguments: " + string.Join(", ", parameterErrorStrings), e);
                }
                context.getLogger().writeLog("End function: " + name, LogLevel.Verbose);
            }
        }

        private object evaluateExpressionAsObject(string inputString, IDictionary<string, object> arguments = null)
        {
            // Null or empty text yields null without logging. Every call builds a new Expression
            // from the text.
            if (string.IsNullOrEmpty(inputString))
            {
                return null;
            }
            context.getLogger().writeLog("Start expression: " + inputString, LogLevel.Verbose);
            IExpression expression = new Expression(inputString, this);
            expression.setExpressionArguments(arguments);
            try
            {
                object result = expression.Evaluate();
                context.getLogger().writeLog("End expression: " + inputString, LogLevel.Verbose);
                return result;
            }
            catch (Exception e)
            {
                // Builds "key: value" pairs for the message. Each value is rendered with a
                // yyyy-MM-dd date format and passed through limitErrorMessage with 1000. If
                // rendering throws, the exception is raised without the argument list, but the
                // original exception stays inner in both cases.
                List<string> argumentsArray = new List<string>();
                string expressionError;
                try
                {
                    if (arguments != null)
                    {
                        foreach (string key in arguments.Keys)
                        {
                            argumentsArray.Add(key + ": " + QPRWSECommonFunctions.limitErrorMessage(QPRWSECommonFunctions.presentObjectAsString(arguments[key], "yyyy-MM-dd"), 1000));
                        }
                    }
                }
                catch (Exception)
                {
                    expressionError = expression.getError();
                    throw new Exception("Error in expression \"" + inputString + "\"" + (string.IsNullOrEmpty(expressionError) ? "" : ". Description: " + expressionError), e);
                }
                expressionError = expression.getError();
                throw new Exception("Error in expression \"" + inputString + "\"" + (string.IsNullOrEmpty(expressionError) ? "" : ". Description: " + expressionError) + (argumentsArray.Count > 0 ? ", arguments: " + string.Join(", ", argumentsArray.ToArray()) : ""), e);
            }
        }

        public object evaluateExpression(IExpression expression, IDictionary<string, object> arguments = null)
        {
            // Same flow as evaluateExpressionAsObject but for an expression that is already built;
            // a null expression returns null.
            if (expression == null)
            {
                return null;
            }

            context.getLogger().writeLog("Start expression: " + expression.getExpressionAsString(), LogLevel.Verbose);
            expression.setExpressionArguments(arguments);
            try
            {
                object result = expression.Evaluate();
                context.getLogger().writeLog("End expression: " + expression.getExpressionAsString(), LogLevel.Verbose);
                return result;
            }
            catch (Exception e)
            {
                List<string> argumentsArray = new List<string>();
                string expressionError;
                try
                {
                    if (arguments != null)
                    {
                        foreach (string key in arguments.Keys)
                        {
                            argumentsArray.Add(key + ": " + QPRWSECommonFunctions.limitErrorMessage(QPRWSECommonFunctions.presentObjectAsString(arguments[key], "yyyy-MM-dd"), 1000));
                        }
                    }

                } catch (Exception)
                {
                    expressionError = expression.getError();
                    throw new Exception("Error in expression \"" + expression.getExpressionAsString() + "\"" + (string.IsNullOrEmpty(expressionError) ? "" : ". Description: " + expressionError), e);
                }
                expressionError = expression.getError();
                throw new Exception("Error in expression \"" + expression.getExpressionAsString() + "\"" + (string.IsNullOrEmpty(expressionError) ? "" : ". Description: " + expressionError) + (argumentsArray.Count > 0 ? ", arguments: " + string.Join(", ", argumentsArray.ToArray()) : ""), e);
            }
        }

        /// <summary>
        /// T = expected class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public T evaluateExpression<T>(string expression, IDictionary<string, object> arguments = null)
        {
            object result = this.evaluateExpressionAsObject(expression, arguments);
            // A null result returns default(T). For a value type such as int, an empty expression
            // therefore yields 0 instead of throwing.
            if (result == null)
            {
                return default(T);
            }

            // A result of another runtime type is not converted; it throws with both type names.
            if (!(result is T))
            {
                throw new Exception("Expression was not evaluated as \"" + typeof(T).Name + "\" but \"" + (result == null ? "null" : result.GetType().Name) + "\". Expression: " + expression);
            }

            return (T)result;
        }

        public IExpression convertToExpression(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
            {
                // Empty text becomes a NullValue() expression, so callers always receive an
                // expression object rather than null.
                return new Expression("NullValue()" , this);
            }
            return new Expression(inputString, this);
        }

        public void addAssembly(Assembly assembly)
        {
            additionalAssemblies.Add(assembly);
        }

        public Type findType(string typeName)
        {
            Type result;
            // Checks the cache first, then every assembly loaded in the AppDomain, then the added
            // assemblies, and caches the first hit. Assembly.GetType needs the exact,
            // case-sensitive full name. The method returns null when nothing matches.
            if (!typeCache.TryGetValue(typeName, out result))
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    result = a.GetType(typeName);
                    if (result != null)
                    {
                        typeCache[typeName] = result;
                        return result;
                    }
                }
                foreach (Assembly a in additionalAssemblies)
                {
                    result = a.GetType(typeName);
                    if (result != null)
                    {
                        typeCache[typeName] = result;
                        return result;
                    }
                }
            }
            return result;
        }

    }
}
