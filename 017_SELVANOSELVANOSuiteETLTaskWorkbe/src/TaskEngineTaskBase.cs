/*
 * Base class for configured tasks. The constructor evaluates header properties once and stores row
 * property formulas, turning literal values into quoted string expressions. evaluateRowProperties
 * recomputes the row properties against the header properties and the input values it is given.
 * getMandatoryProperty and getOptionalProperty look a name up in the latest row properties first,
 * then in the header properties, and require the stored value to be of the requested type.
 * Subclasses implement processTask, which the engine calls right after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.Xml.Schema;
using System.Xml.XPath;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench
{
    public abstract class TaskEngineTaskBase
    {
        /// <summary>
        /// Filled once in the constructor and not changed afterwards.
        /// </summary>
        protected Dictionary<string, Object> headerProperties = new Dictionary<string, object>(); //Evaluated header properties
        /// <summary>
        /// Expression source text per row property name, with literal values already converted to
        /// string expressions.
        /// </summary>
        protected Dictionary<string, string> rowPropertyFormulas = new Dictionary<string, string>(); //Row property formulas
        
        /// <summary>
        /// Replaced on every evaluateRowProperties call and empty until the first call, so before
        /// that, lookups fall through to header properties.
        /// </summary>
        protected Dictionary<string, Object> rowProperties = new Dictionary<string, object>(); //Row properties
        protected XElement configuration;
        protected IContextManager context;
        /// <summary>
        /// Only read here: its entries are copied into each evaluation environment.
        /// </summary>
        protected Dictionary<string, Object> commonParameters;

        public TaskEngineTaskBase(XElement configuration, IContextManager context, Dictionary<string, Object> commonParameters) {
            this.configuration = configuration;
            this.context = context;
            this.commonParameters = commonParameters;

            List<string> headerPropertyLog = new List<string>();

            //Evaluate header properties
            foreach (XElement property in configuration.XPathSelectElements("integration:headerproperty", TaskEngineConfiguration.namespaceManager))
            {
                // Rebuilt for each header property, so an expression can refer to common
                // parameters and to header properties defined earlier, but not to later ones. A
                // header property that shares a name with a common parameter overrides it here
                // when the next header property is evaluated.
                Dictionary<string, object> evaluationParameters = new Dictionary<string, object>();
                foreach (string parameterName in this.commonParameters.Keys)
                {
                    evaluationParameters.Add(parameterName, this.commonParameters[parameterName]);
                }
                foreach (string propertyName in this.headerProperties.Keys) {
                    evaluationParameters[propertyName] = this.headerProperties[propertyName];
                }

                Object value = null;
                // The duplicate check comes before evaluation, so a repeated name is reported as a
                // duplicate and its expression is never run.
                if (this.headerProperties.ContainsKey(property.Attribute("name").Value))
                {
                    throw new Exception("Header property \"" + property.Attribute("name").Value + "\" appears at least two times.");
                }
                // When both attributes exist, value wins, and the result stays a string.
                if (property.Attribute("value") != null)
                {
                    value = property.Attribute("value").Value;
                }
                else
                if (property.Attribute("expression") != null)
                {
                    // The result can be of any type, for example a dataset. Failures are wrapped
                    // with the property name.
                    try
                    {
                        //Dynamic values are possible with expressions
                        value = this.context.getExpressionEngine().evaluateExpression<Object>(property.Attribute("expression").Value, evaluationParameters);
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Error evaluating header property \"" + property.Attribute("name").Value + "\"", e);
                    }
                }
                else
                {
                    throw new Exception("Either \"value\" or \"expression\" attribute must be defined for header property \"" + property.Attribute("name").Value + "\"");
                }

                this.headerProperties.Add(property.Attribute("name").Value, value);
                // A null value concatenates as empty text, giving name="".
                headerPropertyLog.Add(property.Attribute("name").Value + "=\"" + value + "\"");
            }
            // Logged at Verbose level, with each value rendered through its ToString.
            this.context.getLogger().writeLog("Headerproperties(" + String.Join(", ", headerPropertyLog) + ")", LogLevel.Verbose);

            //Store row property definitions
            foreach (XElement property in configuration.XPathSelectElements("integration:rowproperty", TaskEngineConfiguration.namespaceManager))
            {
                // Row property names must be unique, checked independently of header property
                // names.
                if (rowPropertyFormulas.ContainsKey(property.Attribute("name").Value))
                {
                    throw new Exception("Row property \"" + property.Attribute("name").Value + "\" appears two times.");
                }
                // The value is wrapped in single quotes. Backslashes are doubled before quotes are
                // escaped, so the added quote escapes are not doubled again: It's a\b becomes
                // 'It\'s a\\b'. Swapping the two Replace calls would give It\\'s instead.
                if (property.Attribute("value") != null)
                {
                    //Literal strings are handles as expressions
                    rowPropertyFormulas.Add(property.Attribute("name").Value, "'" + property.Attribute("value").Value.Replace("\\", @"\\").Replace("'", @"\'") + "'");
                } else
                if (property.Attribute("expression") != null)
                {
                    rowPropertyFormulas.Add(property.Attribute("name").Value, property.Attribute("expression").Value);
                } else
                {
                    throw new Exception("Either \"value\" or \"expression\" attribute must be defined for row property \"" + property.Attribute("name").Value + "\"");
                }
            }
        }

        /**
         * Obtain property value that must be defined
         */
        public T getMandatoryProperty<T>(string propertyName) {
            object propertyValue = null;
            // A row property shadows a header property with the same name.
            if (this.rowProperties.ContainsKey(propertyName))
            {
                propertyValue = this.rowProperties[propertyName];
                // A null value fails the is-T check, so a property that exists with a null value
                // throws this type error.
                if (!(propertyValue is T))
                {
                    throw new Exception("Property value was not of type " + typeof(T).Name + " in property \"" + propertyName + "\".");
                }
                return (T)propertyValue;
            }
            if (!this.headerProperties.ContainsKey(propertyName))
            {
                throw new Exception("Property \"" + propertyName + "\" was not found.");
            }
            propertyValue= this.headerProperties[propertyName];
            if (!(propertyValue is T))
            {
                throw new Exception("Property value was not of type " + typeof(T).Name + " type in property \"" + propertyName + "\".");
            }
            return (T)propertyValue;
        }

        /**
         * Obtain property value that may be optionally set
         */
        public T getOptionalProperty<T>(string propertyName, T defaultValue)
        {
            object propertyValue = null;
            // The default is returned only when the name is absent from both dictionaries; a
            // present but null or mistyped value throws.
            if (this.rowProperties.ContainsKey(propertyName))
            {
                propertyValue = this.rowProperties[propertyName];
                if (!(propertyValue is T))
                {
                    throw new Exception("Property value was not of type " + typeof(T).Name + " type in property \"" + propertyName + "\".");
                }
                return (T)propertyValue;
            }
            if (!this.headerProperties.ContainsKey(propertyName))
            {
                return defaultValue;
            }
            propertyValue = this.headerProperties[propertyName];
            if (!(propertyValue is T))
            {
                throw new Exception("Property value was not of type " + typeof(T).Name + " in property \"" + propertyName + "\".");
            }
            return (T)propertyValue;
        }

        /**
         * Calculate row properties for a row
         */
        public Dictionary<string, Object> evaluateRowProperties(Dictionary<string, Object> inputArguments)
        {
    
            // Starting from an empty dictionary keeps earlier rows' values from leaking into this
            // row.
            this.rowProperties = new Dictionary<string, object>();

            //Build evaluation environment consisting of header and input properties
            Dictionary<string, Object> environment = new Dictionary<string, object>();
            foreach (string propertyName in headerProperties.Keys)  environment[propertyName] = headerProperties[propertyName];
            // Input values override header properties of the same name. Common parameters are not
            // part of this environment, unlike during header evaluation.
            foreach (string propertyName in inputArguments.Keys) environment[propertyName] = inputArguments[propertyName];

            List<string> rowPropertyLog = new List<string>();

            //Evaluate row properties
            foreach (string propertyName in rowPropertyFormulas.Keys)
            {
                Object value = null;
                // Each formula sees header properties, input values and the row properties already
                // evaluated, because each result is added to the environment at 535.
                try
                {
                    //Evaluate row property
                    value = context.getExpressionEngine().evaluateExpression<Object>(rowPropertyFormulas[propertyName], environment);
                }
                catch (Exception e)
                {
                    throw new Exception("Error evaluating row property \"" + propertyName + "\"", e);
                }
                this.rowProperties.Add(propertyName, value);
                environment[propertyName] = value;
                rowPropertyLog.Add(propertyName + "=\"" + value + "\"");
            }
            context.getLogger().writeLog("Headerproperties(" + String.Join(", ", rowPropertyLog) + ")", LogLevel.Verbose);
            // Returns the whole environment (header properties, input values and row properties),
            // not only the row properties.
            return environment;
        }

        /// <summary>
        /// Called by the engine once, right after construction.
        /// </summary>
        public abstract void processTask();
    }
}
