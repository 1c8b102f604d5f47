using System;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.ScriptLanguage.ScriptExceptions;

namespace SELVANO.SELVANOSuite.ScriptLanguage.ScriptOperations
{
	/*
	 * <break/>
	 */
	/// <summary>
	/// Ends the enclosing while loop.
	/// </summary>
	public class @break : ScriptOperation
	{
		public @break( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, false, new string[0], new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			throw new BreakException();
		}
	}

	/*
	 * <continue/>
	 */
	/// <summary>
	/// Skips the rest of the enclosing while loop's pass.
	/// </summary>
	public class @continue : ScriptOperation
	{
		public @continue( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, false, new string[0], new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			throw new ContinueException();
		}
	}
}
