namespace QualeVex.Security.Cryptography
{
    using System.IO;
    using System.Xml.Linq;

    /// <summary>
    /// Creates XML-DSig signatures.
    /// </summary>
    public interface ISigner
    {
        /// <summary>
        /// Returns a copy of the document with an enveloped ds:Signature, carrying the given id, as
        /// the last child of its root; reference is the URI of the signed content ("" for the
        /// whole document).
        /// </summary>
        XElement Sign(XElement document, string reference, string id);

        /// <summary>
        /// Returns a detached ds:Signature, carrying the given id, over the data read from the
        /// stream's current position; reference is the URI written into it, or null for none.
        /// </summary>
        XElement Sign(Stream data, string reference, string id);
    }
}
