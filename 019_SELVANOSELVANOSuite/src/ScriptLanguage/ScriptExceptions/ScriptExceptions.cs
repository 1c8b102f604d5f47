/*
 * Exceptions that script operations throw to leave a block early: a script-raised error with its
 * text, loop break and continue signals, and a return that carries its evaluated value.
 */
using System;

namespace SELVANO.SELVANOSuite.ScriptLanguage.ScriptExceptions
{
	public class UserException : Exception
	{
		public string message;
		public UserException( string message )
		{
			this.message = message;
		}
	}

	public class BreakException : Exception
	{
		public BreakException() : base()
		{
		}
	}

	public class ContinueException : Exception
	{
		public ContinueException() : base()
		{
		}
	}

	public class ValueReturnedException : Exception
	{
		public object returnValue;
		public ValueReturnedException( object returnValue )
		{
			this.returnValue = returnValue;
		}

		/// <summary>
		/// Copies only returnValue, so a while loop can rethrow a return from its body with the
		/// same value.
		/// </summary>
		public ValueReturnedException( ValueReturnedException valueReturnedException )
		{
			this.returnValue = valueReturnedException.returnValue;
		}
	}
}
