using System;
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services
{
	/// <summary>
	/// Receives every message of a validation exchange, sent and received, as it passes.
	/// </summary>
	public interface IValidateSignatureProgress : IProgress<ValidateSignatureRequest>, IProgress<ValidateSignatureResponse>
	{
	}
}
