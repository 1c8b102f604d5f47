using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.ScriptLanguage.ScriptExceptions;

namespace SELVANO.SELVANOSuite.ScriptLanguage
{
	/*
	 * <function name="xxx" parameters="a,b">
	 * ...
	 * </function>
	 */
	/// <summary>
	/// One function of a script. Its variables live in a stack of levels: each block run adds a
	/// level and drops it at its end, and an expression sees the variables of every level.
	/// </summary>
	public class ScriptFunction : IScriptFunction
	{
		public ScriptEngine scriptEngine;
		private XElement functionElement;
		private string functionName;
		private string[] parameterNames;
		private List<Dictionary<string, object>> variableStack = new List<Dictionary<string, object>>();

		public ScriptFunction( XElement functionElement, ScriptEngine scriptEngine )
		{
			this.functionElement = functionElement;
			this.scriptEngine = scriptEngine;
			XAttribute nameAttribute = functionElement.Attribute( "name" );
			if( nameAttribute == null || string.IsNullOrEmpty( nameAttribute.Value ) )
			{
				throw new Exception( "Script function must have attribute \"name\"" );
			}
			this.functionName = nameAttribute.Value;
			XAttribute parametersAttribute = functionElement.Attribute( "parameters" );
			this.parameterNames = parametersAttribute == null ? new string[0] : Array.ConvertAll( parametersAttribute.Value.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ), p => p.Trim() );
		}

		/// <summary>
		/// Runs the function with its parameters as variables; returns the value of the return
		/// operation that ends it, or null when it runs to its end.
		/// </summary>
		public object executeFunction( object[] parameters )
		{
			if( parameters.Length != parameterNames.Length )
			{
				throw new Exception( "Script function \"" + functionName + "\" takes " + parameterNames.Length + " parameters but got " + parameters.Length );
			}
			Dictionary<string, object> parameterVariables = new Dictionary<string, object>();
			for( int i = 0; i < parameters.Length; i++ )
			{
				parameterVariables[parameterNames[i]] = parameters[i];
			}
			try
			{
				executeSubBlock( functionElement, parameterVariables );
			}
			catch( ValueReturnedException valueReturnedException )
			{
				return valueReturnedException.returnValue;
			}
			return null;
		}

		/// <summary>
		/// Runs the child elements of the block in order, each handed the operation that ran before it.
		/// </summary>
		public void executeSubBlock( XElement parentBlock, Dictionary<string, object> additionalVariables = null )
		{
			addStackLevel();
			try
			{
				if( additionalVariables != null )
				{
					foreach( string name in additionalVariables.Keys )
					{
						variableStack[variableStack.Count - 1][name] = additionalVariables[name];
					}
				}
				ScriptOperation previousScriptOperation = null;
				foreach( XElement element in parentBlock.Elements() )
				{
					Type operationType = scriptEngine.findClass( element.Name.LocalName );
					if( operationType == null )
					{
						throw new Exception( "Unknown script operation \"" + element.Name.LocalName + "\" in function \"" + functionName + "\"" );
					}
					ScriptOperation operation;
					try
					{
						operation = ( ScriptOperation )Activator.CreateInstance( operationType, element, this );
					}
					catch( TargetInvocationException e )
					{
						ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
						throw;
					}
					operation.evaluate( previousScriptOperation );
					previousScriptOperation = operation;
				}
			}
			finally
			{
				removeStackLevel();
			}
		}

		public void addStackLevel()
		{
			variableStack.Add( new Dictionary<string, object>() );
		}

		public void removeStackLevel()
		{
			variableStack.RemoveAt( variableStack.Count - 1 );
		}

		public bool existsVariable( string name )
		{
			return variableStack.Exists( level => level.ContainsKey( name ) );
		}

		/// <summary>
		/// A variable already in scope gets the new value; otherwise the variable is made in the
		/// innermost level.
		/// </summary>
		public void addVariable( string name, object value )
		{
			if( existsVariable( name ) )
			{
				setVariableValue( name, value );
			}
			else
			{
				variableStack[variableStack.Count - 1][name] = value;
			}
		}

		public void setVariableValue( string name, object value )
		{
			for( int i = variableStack.Count - 1; i >= 0; i-- )
			{
				if( variableStack[i].ContainsKey( name ) )
				{
					variableStack[i][name] = value;
					return;
				}
			}
			throw new Exception( "Variable \"" + name + "\" is not defined in function \"" + functionName + "\"" );
		}

		public Dictionary<string, object> getVariablesInScope()
		{
			Dictionary<string, object> variables = new Dictionary<string, object>();
			foreach( Dictionary<string, object> level in variableStack )
			{
				foreach( string name in level.Keys )
				{
					variables[name] = level[name];
				}
			}
			return variables;
		}

		public string getFunctionName()
		{
			return functionName;
		}
	}
}
