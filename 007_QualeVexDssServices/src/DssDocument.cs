/*
 * Holds a document name with its bytes, built from a file path or by copying a whole stream into
 * memory.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace QualeVex.Dss.Services
{
	public class DssDocument
	{
		public DssDocument(string name, byte[] content)
		{
			Name = name;
			Content = content;
		}

		public string Name { get; }
		public byte[] Content { get; }

		public static DssDocument FromFile(string path)
		{
			if (path == null) throw new ArgumentNullException(nameof(path));
			// Only the file-name part is kept as the name, so "docs/a.pdf" becomes "a.pdf".
			return new DssDocument(Path.GetFileName(path), File.ReadAllBytes(path));
		}

		public static async Task<DssDocument> FromStreamAsync(Stream content, string name)
		{
			using (var memoryStream = new MemoryStream())
			{
				// Copies from the stream's current position to its end; the caller keeps ownership
				// of the stream.
				await content.CopyToAsync(memoryStream).ConfigureAwait(false);
				return new DssDocument(name, memoryStream.ToArray());
			}
		}
	}
}
