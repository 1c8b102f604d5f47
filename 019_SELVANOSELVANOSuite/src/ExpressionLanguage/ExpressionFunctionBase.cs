/*
 * Base class for expression-language function classes. The constructor checks the argument count
 * against the limits each subclass passes in, then evaluates every argument once, in order, into
 * an array. Subclasses implement evaluate() and read those values through the getMandatory and
 * getOptional helpers. The helpers apply null, empty-string and array rules and convert scalar
 * values to the requested type with invariant culture. Error messages name the concrete subclass
 * and number parameters from 1.
 */
using NCalc;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SELVANO.SELVANOSuite.ExpressionLanguage
{
    public abstract class ExpressionFunctionBase
    {
        /// <summary>
        /// The same namespace string that ExpressionEngine searches for built-in functions.
        /// </summary>
        public const string EXPRESSION_LANGUAGE_FUNCTIONS_NAMESPACE = "SELVANO.SELVANOSuite.ExpressionLanguage.Functions";
        protected WebServicesExtensions.IContextManager context;
        /// <summary>
        /// Inclusive bounds on the argument count; substringof, for example, passes 2 and 2.
        /// </summary>
        private int minimumNumberOfParameters;
        private int maximumNumberOfParameters;
        /// <summary>
        /// Argument values evaluated in the constructor. The getters read these stored values, so
        /// reading a parameter twice does not evaluate its expression again.
        /// </summary>
        private object[] parameters;
        /// <summary>
        /// Never null after construction; a null dictionary is replaced by an empty one.
        /// </summary>
        protected IDictionary<string, object> contextArguments;

        public abstract object evaluate();

        public ExpressionFunctionBase(IFunctionArguments arguments, WebServicesExtensions.IContextManager context, IDictionary<string, object> contextArguments, int minimumNumberOfParameters, int maximumNumberOfParameters)
        {
            this.context = context;
            this.minimumNumberOfParameters = minimumNumberOfParameters;
            this.maximumNumberOfParameters = maximumNumberOfParameters;

            // Both count checks run before any argument is evaluated.
            if (minimumNumberOfParameters > arguments.getParametersCount())
            {
                throw new Exception("Function \"" + GetType().Name + "\" doesn't have enough parameters (at least " + this.minimumNumberOfParameters + " parameters must be defined)");
            }

            if (maximumNumberOfParameters < arguments.getParametersCount())
            {
                throw new Exception("Function \"" + GetType().Name + "\" has too many parameters (maximum number of parameters is " + maximumNumberOfParameters + ", found " + arguments.getParametersCount() + " parameters)");
            }

            if (contextArguments == null)
            {
                this.contextArguments = new Dictionary<string, object>();
            }
            else
            {
                this.contextArguments = contextArguments;
            }

            parameters = new object[arguments.getParametersCount()];
            // Arguments are evaluated in order, and an exception from any one of them stops
            // construction.
            for (int i = 0; i < arguments.getParametersCount(); i++)
            {
                parameters[i] = arguments.evaluateParameter(i);
            }

        }

        /// <summary>
        /// Returns parameter with a given number. If null values are allowed, null value may be returned. If parameter with a given number is even not defined in parameters, an exception occurs. 
        /// </summary>
        /// <param name="parameterNumber"></param>
        /// <param name="allowNullValue"> </param>
        /// <returns></returns>
        public Object getMandatoryParameter(int parameterNumber, bool allowNullValue = false)
        {
            // Also reached when a subclass reads an index beyond the arguments actually given.
            if (parameterNumber >= parameters.Length)
            {
                throw new Exception("Function \"" + GetType().Name + "\" doesn't have enough parameters (at least " + minimumNumberOfParameters + " parameters must be defined)");
            }

            object result = parameters[parameterNumber];
            if(result == null)
            {
                if(!allowNullValue)
                {
                    // parameterNumber 0 gives "1. parameter must not be null", because the int
                    // addition runs before the string concatenation.
                    throw new Exception(parameterNumber + 1 + ". parameter must not be null in function \"" + GetType().Name + "\"");
                }
                return null;
            }

            return result;
        }

        public int getParametersCount()
        {
            return parameters.Length;
        }

        /// <summary>
        /// Returns converted value of parameter with a given number. If null values are allowed, null value may be returned. If parameter with a given number is even not defined in parameters, an exception occurs.
        /// </summary>
        /// <param name="parameterNumber"></param>
        /// <returns></returns>
        public T getMandatoryParameter<T>(int parameterNumber, bool allowNullValue = false, bool allowEmptyStringValue = true)
        {
            if(parameterNumber >= parameters.Length)
            {
                throw new Exception("Function \"" + GetType().Name + "\" doesn't have enough parameters (at least " + minimumNumberOfParameters + " parameters must be defined)");
            }

            object result = parameters[parameterNumber];
            if (result == null)
            {
                if (!allowNullValue)
                {
                    throw new Exception(parameterNumber + 1 + ". parameter must not be null in function \"" + GetType().Name + "\"");
                }
                return default(T);
            }

            // Arrays are rejected before any conversion; getMandatoryArrayParameter reads them
            // instead.
            if (result is DataArray)
            {
                throw new Exception(parameterNumber + 1 + ". parameter must not be an array");
            }

            if (typeof(T) == typeof(string))
            {
                string resultStr = null;
                try
                {
                    // Any non-null value converts to invariant-culture text, so 1.5 becomes "1.5"
                    // whatever the server locale.
                    resultStr = Convert.ToString(result, CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    throw new Exception(parameterNumber + 1 + ". parameter type must be \"" + WebServicesExtensions.QPRWSECommonFunctions.convertToSimplifiedTypes(typeof(T).Name)
                    + "\" in function \"" + GetType().Name + "\" (encountered type is \"" + WebServicesExtensions.QPRWSECommonFunctions.convertToSimplifiedTypes(result.GetType().Name) + "\")", e);
                }
                // With allowEmptyStringValue false, "" throws, while whitespace-only text passes.
                if (!allowEmptyStringValue && resultStr == "")
                {
                    throw new Exception(parameterNumber + 1 + ". parameter must not be an empty string value in function \"" + GetType().Name + "\"");
                }
                return (T)(object)Convert.ToString(result, CultureInfo.InvariantCulture);
            }

            try
            {
                if (typeof(T) == typeof(long))
                {
                    // Convert.ToInt64 accepts numeric types and numeric strings. A string such as
                    // "abc" throws FormatException, and the catch below reports it as a type
                    // error.
                    return (T)(object)Convert.ToInt64(result, CultureInfo.InvariantCulture);
                }
                if (typeof(T) == typeof(int) || typeof(T) == typeof(short))
                {
                    // Convert.ToInt32 rounds to the nearest integer with ties to even, so 3.7
                    // gives 4 and 2.5 gives 2.
                    return (T)(object)Convert.ToInt32(result, CultureInfo.InvariantCulture);
                }
                if (typeof(T) == typeof(double))
                {
                    return (T)(object)Convert.ToDouble(result, CultureInfo.InvariantCulture);
                }
                if (typeof(T) == typeof(bool))
                {
                    // Convert.ToBoolean accepts "true" or "False" as strings and treats non-zero
                    // numbers as true. The string "1" throws.
                    return (T)(object)Convert.ToBoolean(result, CultureInfo.InvariantCulture);
                }
                if (typeof(T) == typeof(DateTime))
                {
                    // Strings are parsed with invariant culture, so ISO-style text parses, while
                    // day-first text may fail or be read month-first.
                    return (T)(object)Convert.ToDateTime(result, CultureInfo.InvariantCulture);
                }
                // Other types are only cast, with no conversion. A mismatch raises
                // InvalidCastException, which the catch below reports.
                return (T)result;
            }catch(Exception e)
            {
                throw new Exception(parameterNumber + 1 + ". parameter type must be \"" + WebServicesExtensions.QPRWSECommonFunctions.convertToSimplifiedTypes(typeof(T).Name)
                    + "\" in function \"" + GetType().Name + "\" (encountered type is \"" + WebServicesExtensions.QPRWSECommonFunctions.convertToSimplifiedTypes(result.GetType().Name) + "\")", e); 
            }

        }

        /// <summary>
        /// Returns converted value of parameter with a given number. If null values are allowed, null value may be returned. If parameter with a given number is not defined, parameter's default value is returned.
        /// </summary>
        /// <param name="parameterNumber"></param>
        /// <param name="defaultValue"></param>
        /// <param name="allowNullValue"></param>
        /// <returns></returns>
        public T getOptionalParameter<T>(int parameterNumber, T defaultValue, bool allowNullValue, bool allowEmptyStringValue = true)
        {
            // Only a missing argument yields defaultValue. A given argument goes through all the
            // mandatory checks, so an explicit null still throws when allowNullValue is false.
            if (parameterNumber >= parameters.Length)
            {
                return defaultValue;
            }

            return getMandatoryParameter<T>(parameterNumber, allowNullValue, allowEmptyStringValue);
        }

        /// <summary>
        /// Like getMandatoryParameter, but requires a DataArray value and does no conversion.
        /// </summary>
        public DataArray getMandatoryArrayParameter(int parameterNumber, bool allowNullValue = false)
        {
            if (parameterNumber >= parameters.Length)
            {
                throw new Exception("Function \"" + GetType().Name + "\" doesn't have enough parameters (at least " + minimumNumberOfParameters + " parameters must be defined)");
            }

            object result = parameters[parameterNumber];
            if (result == null)
            {
                if (!allowNullValue)
                {
                    throw new Exception(parameterNumber + 1 + ". parameter must not be null in function \"" + GetType().Name + "\"");
                }
                return null;
            }

            if (!(result is DataArray))
            {
                throw new Exception(parameterNumber + 1 + ". parameter must be an array in function \"" + GetType().Name + "\"");
            }

            return (DataArray)result;
        }

        public T[] getMandatoryArrayParameter<T>(int parameterNumber, bool allowNullValue = false, bool allowEmptyStringValue = true)
        {
            // allowNullValue governs the array itself here and is also passed on to toArray for
            // its elements.
            DataArray resultArray = getMandatoryArrayParameter(parameterNumber, allowNullValue);
            if(resultArray == null)
            {
                return null;
            }

            T[] result = null;
            try
            {
                // Element conversion and the element null and empty rules are left to
                // DataArray.toArray. Its errors are wrapped with the 1-based parameter number.
                result = resultArray.toArray<T>(allowNullValue, allowEmptyStringValue);
            }
            catch(Exception e)
            {
                throw new Exception("Error in getting " + (parameterNumber + 1) + ". paramater value", e);
            }
            return result;
        }


        public DataArray getOptionalArrayParameter(int parameterNumber, bool allowNullValue)
        {
            // A missing argument and an allowed null both return null, so callers cannot tell the
            // two cases apart.
            if (parameterNumber >= parameters.Length)
            {
                return null;
            }

            return getMandatoryArrayParameter(parameterNumber, allowNullValue);
        }

        public T[] getOptionalArrayParameter<T>(int parameterNumber, bool allowNullValue, bool allowEmptyStringValue = true)
        {
            // Returns null when the argument is missing; otherwise it behaves like the typed
            // mandatory array getter.
            if (parameterNumber >= parameters.Length)
            {
                return null;
            }

            return getMandatoryArrayParameter<T>(parameterNumber, allowNullValue, allowEmptyStringValue);
        }
    }
}
