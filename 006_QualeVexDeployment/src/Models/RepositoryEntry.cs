/*
 * Pairs an appcast with the stream of the file it describes; neither may be null, and the stream
 * is held as given.
 */
namespace QualeVex.Deployment.Models
{
    using System;
    using System.IO;

    public class RepositoryEntry
    {
        public RepositoryEntry(Appcast appcast, Stream content)
        {
            Appcast = appcast ?? throw new ArgumentNullException(nameof(appcast));
            Content = content ?? throw new ArgumentNullException(nameof(content));
        }

        public Appcast Appcast { get; }
        public Stream Content { get; }
    }
}
