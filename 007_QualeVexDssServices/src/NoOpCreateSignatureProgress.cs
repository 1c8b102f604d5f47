/*
 * Progress sink that discards every reported signature-creation request and response.
 */
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services
{
	internal class NoOpCreateSignatureProgress : ICreateSignatureProgress
	{
		public void Report(CreateSignatureRequest value)
		{
		}

		public void Report(CreateSignatureResponse value)
		{
		}
	}
}
