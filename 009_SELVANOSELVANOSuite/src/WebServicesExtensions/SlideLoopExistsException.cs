/*
 * Exception carrying no message or inner exception.
 */
using System;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{	
	public class SlideLoopExistsException : Exception
	{
		public SlideLoopExistsException() : base()
		{
		}
	}
}
