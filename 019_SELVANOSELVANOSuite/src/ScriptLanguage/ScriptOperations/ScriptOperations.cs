/*
 * Script operations that each interpret one XML element of a script function. evaluate receives
 * the sibling operation evaluated just before, and if, elseif and else use it to chain branches
 * through their public conditionResult flags. Condition and value attributes are evaluated by the
 * context's expression engine against the function's variables in scope, and block bodies run
 * through executeSubBlock. Control leaves a block by exceptions: return throws
 * ValueReturnedException, throw raises UserException, try catches only UserException, and while
 * turns BreakException and ContinueException into loop exit and next iteration.
 */
using System;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.ScriptLanguage.ScriptExceptions;

namespace SELVANO.SELVANOSuite.ScriptLanguage.ScriptOperations
{
	/*
	 * <else>
	 * ...
	 * </else>
	 */
	public class @else : ScriptOperation
	{
		public @else( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, true, new string[0], new string[0] )
		{
		}

		/// <summary>
		/// Runs the body only when the preceding if or elseif did not take its branch; an elseif's
		/// flag is also true when an earlier branch of the chain ran, so one true branch suppresses
		/// the else.
		/// </summary>
		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			if( previousScriptOperation is @if )
			{
				if( ( ( @if )previousScriptOperation ).conditionResult )
				{
					return;
				}
			}
			else if( previousScriptOperation is elseif )
			{
				if( ( ( elseif )previousScriptOperation ).conditionResult )
				{
					return;
				}
			}
			else
			{
				// Any other previous sibling, including null for a first child, makes an else
				// outside an if chain an error.
				throw new Exception( "\"else\" must have \"if\" or \"elseif\" as a previous tag" );
			}

			scriptFunction.executeSubBlock( xmlElement, null );
		}
	}

	/*
	 * <elseif condition="xxx">
	 * ...
	 * </elseif>
	 */
	public class elseif : ScriptOperation
	{
		/// <summary>
		/// True when this branch or any earlier branch of the same chain ran, so the next elseif or
		/// else needs to check only this one flag.
		/// </summary>
		public bool conditionResult = false;

		public elseif( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, true, new string[] { SCRIPTVARATTRIBUTE_CONDITION }, new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			if( previousScriptOperation is @if )
			{
				if( ( ( @if )previousScriptOperation ).conditionResult )
				{
					// Passed on, so that later elseif and else siblings also skip.
					this.conditionResult = true;
					return;
				}
			}
			else if( previousScriptOperation is elseif )
			{
				bool previousConditionResult = ( ( elseif )previousScriptOperation ).conditionResult;
				// Set before the check so a true earlier branch passes on; when the earlier branch
				// was false, the evaluation below overwrites it.
				this.conditionResult = true;
				if( previousConditionResult )
				{
					return;
				}
			}
			else
			{
				throw new Exception("\"elseif\" must have \"if\" or \"elseif\" as a previous tag");
			}

			// Reached only when no earlier branch of the chain ran; the condition must evaluate to
			// bool.
			this.conditionResult = this.scriptFunction.scriptEngine.context.getExpressionEngine().evaluateExpression<bool>( this.xmlElement.Attribute( SCRIPTVARATTRIBUTE_CONDITION ).Value, scriptFunction.getVariablesInScope() );
			if( this.conditionResult )
			{
				this.scriptFunction.executeSubBlock( xmlElement, null );
			}
		}
	}

	/*
	 * <if condition="xxx">
	 * ...
	 * </if>
	 */
	public class @if : ScriptOperation
	{
		/// <summary>
		/// Read by a following elseif or else sibling to decide whether to skip.
		/// </summary>
		public bool conditionResult = false;

		public @if( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, true, new string[] { SCRIPTVARATTRIBUTE_CONDITION }, new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			bool conditionResult = this.scriptFunction.scriptEngine.context.getExpressionEngine().evaluateExpression<bool>( this.xmlElement.Attribute( SCRIPTVARATTRIBUTE_CONDITION ).Value, scriptFunction.getVariablesInScope() );
			// Stored even when false, because a following elseif or else needs the false result to
			// run.
			this.conditionResult = conditionResult;

			if( conditionResult )
			{
				scriptFunction.executeSubBlock( xmlElement, null );
			}
		}
	}

	/*
	 * <return value="myValue"></return>
	 */
	public class @return : ScriptOperation
	{
		public @return( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, false, new string[] { SCRIPTVARATTRIBUTE_VALUE }, new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			string value = xmlElement.Attribute( SCRIPTVARATTRIBUTE_VALUE ).Value;

			// The value may be any object; whoever catches the exception receives it as
			// returnValue, and no later operations of the block run.
			throw new ValueReturnedException( scriptFunction.scriptEngine.context.getExpressionEngine().evaluateExpression<object>( value, scriptFunction.getVariablesInScope() ) );
		}
	}

	/*
	 * <sequence></sequence>
	 */
	public class sequence : ScriptOperation
	{
		public sequence( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, true, new string[0], new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			// Runs its children as a sub-block with no condition.
			scriptFunction.executeSubBlock( xmlElement, null );
		}
	}

	/*
	 * <throw message="xxx"></throw>
	 */
	public class @throw : ScriptOperation
	{
		public @throw( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, false, new string[] { SCRIPTVARATTRIBUTE_MESSAGE }, new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			var messageAttribute = xmlElement.Attribute( SCRIPTVARATTRIBUTE_MESSAGE );
			// The message attribute is used as literal text, not evaluated as an expression as the
			// condition and value attributes are.
			throw new UserException( messageAttribute.Value );
		}
	}

	/*
	 * <try>
	 * ...
	 * </try>
	 */
	public class @try : ScriptOperation
	{
		/// <summary>
		/// Set once a UserException from the body has been caught; evaluate never sets it back to
		/// false.
		/// </summary>
		public bool exceptionThrown = false;

		public @try( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, true, new string[0], new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			try
			{
				// Only UserException is caught; break, continue, return and any other failure pass
				// through to the caller.
				scriptFunction.executeSubBlock( xmlElement, null );
			}
			catch( UserException )
			{
				exceptionThrown = true;
			}
		}
	}

	/*
	 * <variable name="xxx" value="yyyy"></variable>
	 */
	public class variable : ScriptOperation
	{
		public variable( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, false, new string[] { SCRIPTVARATTRIBUTE_NAME, SCRIPTVARATTRIBUTE_VALUE }, new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			string name = xmlElement.Attribute( SCRIPTVARATTRIBUTE_NAME ).Value;
			string value = xmlElement.Attribute( SCRIPTVARATTRIBUTE_VALUE ).Value;

			object variableResult = scriptFunction.scriptEngine.context.getExpressionEngine().evaluateExpression<object>( value, scriptFunction.getVariablesInScope() );
			// The stored result may be any object the expression returns, and it is added to the
			// function under the literal name text.
			scriptFunction.addVariable( name, variableResult );
		}
	}

	/*
	 * <while condition="xxx">
	 * </while>
	 */
	public class @while : ScriptOperation
	{
		public @while( XElement xmlElement, ScriptFunction scriptFunction ) : base( xmlElement, scriptFunction, true, new string[] { SCRIPTVARATTRIBUTE_CONDITION }, new string[0] )
		{
		}

		public override void evaluate( ScriptOperation previousScriptOperation )
		{
			while( true )
			{
				// Evaluated before every pass against the current variables, so a body that
				// changes a variable can end the loop.
				bool conditionResult = this.scriptFunction.scriptEngine.context.getExpressionEngine().evaluateExpression<bool>( this.xmlElement.Attribute( SCRIPTVARATTRIBUTE_CONDITION ).Value, this.scriptFunction.getVariablesInScope() );
				if( !conditionResult )
				{
					break;
				}

				try
				{
					// Continue is caught and ignored, so control goes straight to the next
					// condition check.
					scriptFunction.executeSubBlock( xmlElement, null );
				}
				catch( BreakException )
				{
					break;
				}
				catch( ContinueException )
				{
				}
				catch( ValueReturnedException valueReturnedException )
				{
					// Rethrown as a new exception holding the same value, which ends the loop and
					// passes the return on to the function.
					throw new ValueReturnedException( valueReturnedException );
				}
				catch( UserException )
				{
					// A script throw passes on unwrapped, so an enclosing try catches it.
					throw;
				}
				catch( Exception exception )
				{
					// Any other failure is wrapped with the message "while" and the original as
					// InnerException.
					throw new Exception( "while", exception );
				}
			}
		}
	}
}
