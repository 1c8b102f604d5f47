using System;
using SELVANO.SELVANOSuite.ExpressionLanguage;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
	/// <summary>
	/// Interface for the screenshot service functionality.
	/// </summary>
	public interface IWebpageScreenshotService : IDisposable
	{
		/// <summary>
		/// Takes the screenshot.
		/// </summary>
		/// <param name="pageUrl">The page url.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height. Use 0 to fit the whole page height.</param>
		/// <param name="zoom">The zoom. Note that this effects the size of the resulting image.</param>
		/// <param name="renderingDelay">The rendering delay. Use value greater than 0 to delay the taking of the screenshot.
		/// This can be used to wait for all the images to be loaded.</param>
		/// <param name="timeout">The timeout. Use value greater than 0 to set the page load timeout to some other than the default
		/// value specified in the screenshot service configuration file. Note that the default value may be as long as ten minutes.
		/// </param>
		DataFile takeScreenshot(string pageUrl, int width, int height, double zoom, int renderingDelay, int timeout);
	}
}
