using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ScriptLanguage
{
	/*
	 * <script>
	 *   <function name="xxx" parameters="a,b">...</function>
	 * </script>
	 */
	/// <summary>
	/// Holds the functions of one or more XML scripts and runs them by name. Expressions in the
	/// scripts are evaluated by the context's expression engine.
	/// </summary>
	public class ScriptEngine : IScriptEngine
	{
		public const string SCRIPT_OPERATIONS_NAMESPACE = "SELVANO.SELVANOSuite.ScriptLanguage.ScriptOperations";

		public IContextManager context;
		private Dictionary<string, ScriptFunction> functions = new Dictionary<string, ScriptFunction>();
		private XmlNamespaceManager namespaceManager = new XmlNamespaceManager( new NameTable() );

		public ScriptEngine( string[] sources, IContextManager context )
		{
			this.context = context;
			foreach( string source in sources )
			{
				XDocument document = XDocument.Parse( source );
				foreach( XElement functionElement in document.XPathSelectElements( "/script/function", namespaceManager ) )
				{
					ScriptFunction function = new ScriptFunction( functionElement, this );
					if( functions.ContainsKey( function.getFunctionName() ) )
					{
						throw new Exception( "Script function \"" + function.getFunctionName() + "\" is defined more than once" );
					}
					functions.Add( function.getFunctionName(), function );
				}
			}
		}

		public object executeFunction( string functionName, object[] parameters )
		{
			ScriptFunction function;
			if( !functions.TryGetValue( functionName, out function ) )
			{
				throw new Exception( "Script function \"" + functionName + "\" was not found" );
			}
			return function.executeFunction( parameters );
		}

		public XmlNamespaceManager getNamespaceManager()
		{
			return namespaceManager;
		}

		/// <summary>
		/// The operation class of an element name, or null when there is none.
		/// </summary>
		public Type findClass( string className )
		{
			Type type = typeof( ScriptOperation ).Assembly.GetType( SCRIPT_OPERATIONS_NAMESPACE + "." + className );
			return type != null && typeof( ScriptOperation ).IsAssignableFrom( type ) ? type : null;
		}
	}
}
