namespace QualeVex.Security.Cryptography
{
    using System.IO;
    using System.Xml.Linq;

    /// <summary>
    /// Checks XML-DSig signatures made by an <see cref="ISigner"/>.
    /// </summary>
    public interface IVerifier
    {
        /// <summary>
        /// True when the document holds a ds:Signature with the given id that signs the whole
        /// document with the trusted key.
        /// </summary>
        bool Verify(XElement signedDocument, string id);

        /// <summary>
        /// True when the detached signature signs the data read from the stream's current
        /// position with the trusted key.
        /// </summary>
        bool Verify(Stream data, XElement signature);
    }
}
