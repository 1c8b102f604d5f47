/*
 * Contracts for a script engine that runs functions by name and resolves classes, and for a script
 * function that manages variable scopes through stack levels.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ScriptLanguage
{
    public interface IScriptEngine
    {
        object executeFunction(string functionName, object[] parameters);
        /// <summary>
        /// XPath queries over XML need an XmlNamespaceManager to resolve prefixed names.
        /// </summary>
        XmlNamespaceManager getNamespaceManager();
        Type findClass(string className);
    }

    public interface IScriptFunction
    {
        object executeFunction(object[] parameters);
        void executeSubBlock(XElement parentBlock, Dictionary<string, object> additionalVariables = null);
        void addStackLevel();
        void removeStackLevel();
        bool existsVariable(string name);
        void addVariable(string name, object value);
        void setVariableValue(string name, object value);
        Dictionary<string, object> getVariablesInScope();
        string getFunctionName();
    }
}
