using System;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ScriptLanguage
{
	/// <summary>
	/// One element of a script function, such as &lt;if&gt; or &lt;variable&gt;. The element name is the
	/// name of the operation class in ScriptOperations.
	/// </summary>
	public abstract class ScriptOperation
	{
		public const string SCRIPTVARATTRIBUTE_CONDITION = "condition";
		public const string SCRIPTVARATTRIBUTE_MESSAGE = "message";
		public const string SCRIPTVARATTRIBUTE_NAME = "name";
		public const string SCRIPTVARATTRIBUTE_VALUE = "value";

		public XElement xmlElement;
		public ScriptFunction scriptFunction;

		/// <summary>
		/// Checks the element: every required attribute must be there, no attribute outside the
		/// required and optional ones is allowed, and only a block operation may hold other
		/// operations.
		/// </summary>
		public ScriptOperation( XElement xmlElement, ScriptFunction scriptFunction, bool isBlock, string[] requiredAttributes, string[] optionalAttributes )
		{
			this.xmlElement = xmlElement;
			this.scriptFunction = scriptFunction;

			string operationName = xmlElement.Name.LocalName;
			foreach( string attributeName in requiredAttributes )
			{
				if( xmlElement.Attribute( attributeName ) == null )
				{
					throw new Exception( "\"" + operationName + "\" must have attribute \"" + attributeName + "\" (function \"" + scriptFunction.getFunctionName() + "\")" );
				}
			}
			foreach( XAttribute attribute in xmlElement.Attributes() )
			{
				if( !attribute.IsNamespaceDeclaration && Array.IndexOf( requiredAttributes, attribute.Name.LocalName ) < 0 && Array.IndexOf( optionalAttributes, attribute.Name.LocalName ) < 0 )
				{
					throw new Exception( "\"" + operationName + "\" does not take attribute \"" + attribute.Name.LocalName + "\" (function \"" + scriptFunction.getFunctionName() + "\")" );
				}
			}
			if( !isBlock && xmlElement.HasElements )
			{
				throw new Exception( "\"" + operationName + "\" can't contain other operations (function \"" + scriptFunction.getFunctionName() + "\")" );
			}
		}

		/// <summary>
		/// Runs the operation; previousScriptOperation is the sibling that ran just before it, or null.
		/// </summary>
		public abstract void evaluate( ScriptOperation previousScriptOperation );
	}
}
