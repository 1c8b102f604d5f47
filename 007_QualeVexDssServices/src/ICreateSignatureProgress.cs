using System;
using QualeVex.Dss.V1;

namespace QualeVex.Dss.Services
{
	/// <summary>
	/// Receives every message of a signing exchange, sent and received, as it passes.
	/// </summary>
	public interface ICreateSignatureProgress : IProgress<CreateSignatureRequest>, IProgress<CreateSignatureResponse>
	{
	}
}
