namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
	/// <summary>
	/// The SELVANO users authentication method.
	/// </summary>
	public enum SELVANOAuthenticationMode { fixedcredentials, windows, passedsession, commonqprauthentication };
}
