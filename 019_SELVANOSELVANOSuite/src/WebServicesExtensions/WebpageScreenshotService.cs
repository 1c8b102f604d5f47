/*
 * Takes screenshots of web pages by driving one long-lived external process over its standard
 * streams. The process is started on the first request and reused by later ones. Each request
 * writes one line of JSON options to the process input. It then reads output lines until one
 * starts with "imagedata:", and decodes the base64 remainder into a DataFile. Dispose stops the
 * process and clears it, so a later request would start a new one.
 */
using SELVANO.SELVANOSuite.ExpressionLanguage;
using System;
using System.Diagnostics;
using System.IO.Compression;

namespace SELVANO.SELVANOSuite.WebServicesExtensions
{
	/// <summary>
	/// Uses a tool to take rendered screenshot of the webpage.
	/// </summary>
	public class WebpageScreenshotService : IWebpageScreenshotService, IDisposable
	{
		IContextManager context;

		public WebpageScreenshotService(IContextManager context)
		{
			this.context = context;
		}

		/// <summary>
		/// Holds the process shared by all calls on this instance; null means none has been started
		/// yet or it was disposed.
		/// </summary>
		private Process browserProcess = null;

		private void startBrowser()
		{
			if (browserProcess != null)
				return;

			var installpath = context.getOptionalApplicationSetting("installpath", @"C:\inetpub\wwwroot\QuaveFen\");
			var fileName = System.IO.Path.Combine(installpath, "bin", "phantomjs.exe");
			var arguments = System.IO.Path.Combine(installpath, "bin", "WebpageasimageFunctionScript.js");
			var startInfo = new ProcessStartInfo();
			startInfo.FileName = fileName;
			startInfo.Arguments = arguments;
			startInfo.UseShellExecute = false;
			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			startInfo.UseShellExecute = false;
			startInfo.ErrorDialog = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardInput = true;
			startInfo.RedirectStandardError = true;

			try
			{
				browserProcess = Process.Start(startInfo);
				// Starts reading standard error asynchronously, so that stream is consumed while
				// standard output is read line by line in takeScreenshot.
				browserProcess.BeginErrorReadLine();
			}
			catch (Exception ex)
			{
				throw new Exception("Error in starting phantomjs.exe process with following arguments. FileName: \"" + fileName + "\", Arguments: \"" + arguments, ex);
			}
		}

		public DataFile takeScreenshot(string pageUrl, int width, int height, double zoom = 1, int renderingDelay = 0, int timeout = 30000)
		{
			startBrowser();

			// Backslashes are escaped before quotes so the added escape characters are not
			// doubled; zoom uses invariant culture, so 1.5 is written as 1.5 and not 1,5.
			string jsonOptions =
				"{\"pageUrl\": \"" + pageUrl.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" +
				", \"width\": " + width +
				", \"height\": " + height +
				", \"zoom\": " + zoom.ToString(System.Globalization.CultureInfo.InvariantCulture) +
				", \"renderingDelay\": " + renderingDelay +
				", \"timeout\": " + timeout +
				"}";

			browserProcess.StandardInput.WriteLine(jsonOptions);

			string result = null;
			int rowCount = 0;
			while (true)
			{
				result = browserProcess.StandardOutput.ReadLine();
				// Other output lines are skipped; the loop stops at the image line, at end of
				// stream, or once more than 10000 lines have been skipped.
				if (rowCount > 10000 || result == null || result.StartsWith("imagedata:"))
					break;

				rowCount++;
			}

			if (string.IsNullOrEmpty(result))
				throw new Exception("Web page screenshot image is empty");

			// Removes the 10-character "imagedata:" prefix, leaving only the base64 data.
			result = result.Substring(10);

			//convert base64 string to bytes
			byte[] imageBytes = null;
			try
			{
				imageBytes = Convert.FromBase64String(result);
			}
			catch (Exception)
			{
				throw new Exception("Conversion to base64 string failed. Data: " + result);
			}

			return new DataFile(imageBytes);
		}

		#region IDisposable Support
		public void Dispose()
		{
			if (browserProcess != null)
			{
				// Sends "exit" on the same input used for requests, waits up to 10 seconds, and
				// kills the process only if it is still running.
				browserProcess.StandardInput.WriteLine("exit");
				browserProcess.WaitForExit(10000);
				if (!browserProcess.HasExited)
					browserProcess.Kill();

				browserProcess.Close();
				browserProcess.Dispose();
				browserProcess = null;
			}
		}
		#endregion
	}
}
