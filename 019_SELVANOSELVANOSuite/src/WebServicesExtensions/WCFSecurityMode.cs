namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
	/// <summary>
	/// The WCF security mode.
	/// </summary>
	public enum WCFSecurityMode
	{
		/// <summary>
		/// notconfigured is last, so none is the default value.
		/// </summary>
		none,
		message,
		transport,
		transportwithmessagecredential,
		notconfigured
	};
}
