namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
	/// <summary>
	/// The type of the selvano webservices endpoint.
	/// </summary>
	public enum SELVANOWebServicesEndpoint { wshttp, webhttp };
}
