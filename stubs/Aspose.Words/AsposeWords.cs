// Stand-in for the licensed Aspose.Words library (not used: it needs a paid licence), with only the members that
// 018's DynamicWordReportsHttpHandler calls. Its licence check stays in force: no licence can be verified here, so
// SetLicense always refuses. The PDF conversion hands on to LibreOffice (soffice) when it is installed.
using System;
using System.Diagnostics;
using System.IO;

namespace Aspose.Words
{
    public enum SaveFormat
    {
        Pdf
    }

    public class License
    {
        /// <summary>
        /// Looks for the licence file as given and in the application's folder. A missing file is refused; so is a
        /// present one, as this stand-in cannot verify a licence.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            string path = File.Exists(licenseName) ? licenseName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, licenseName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Cannot find license '" + licenseName + "'.", licenseName);
            }
            throw new InvalidOperationException("The license '" + licenseName + "' cannot be verified by the Aspose.Words stand-in.");
        }
    }

    public class Document
    {
        private readonly byte[] data;

        /// <summary>Reads a .docx document from the whole stream.</summary>
        public Document(Stream stream)
        {
            stream.Position = 0;
            MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);
            data = ms.ToArray();
        }

        /// <summary>Converts the document with "soffice --headless --convert-to pdf" and writes the PDF to the stream.</summary>
        public void Save(Stream stream, SaveFormat saveFormat)
        {
            string folder = Path.Combine(Path.GetTempPath(), "aspose-words-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllBytes(Path.Combine(folder, "document.docx"), data);
                ProcessStartInfo start = new ProcessStartInfo("soffice", "--headless --convert-to pdf --outdir \"" + folder + "\" \"" + Path.Combine(folder, "document.docx") + "\"");
                start.UseShellExecute = false;
                start.RedirectStandardError = true;
                Process process;
                try
                {
                    process = Process.Start(start);
                }
                catch (Exception e)
                {
                    throw new NotSupportedException("PDF conversion needs LibreOffice (soffice), which is not installed.", e);
                }
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                string pdf = Path.Combine(folder, "document.pdf");
                if (!File.Exists(pdf))
                {
                    throw new InvalidOperationException("PDF conversion failed: " + errors);
                }
                byte[] bytes = File.ReadAllBytes(pdf);
                stream.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
