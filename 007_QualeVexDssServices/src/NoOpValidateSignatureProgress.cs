/*
 * Progress sink that discards every reported signature-validation request and response.
 */
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services
{
	internal class NoOpValidateSignatureProgress : IValidateSignatureProgress
	{
		public void Report(ValidateSignatureRequest value)
		{
		}

		public void Report(ValidateSignatureResponse value)
		{
		}
	}
}
