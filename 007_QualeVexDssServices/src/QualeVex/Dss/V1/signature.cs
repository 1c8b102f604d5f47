/*
 * Defines the protobuf enums used by the signing messages: the signature format requested and the
 * way the input to be signed is delivered.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace QualeVex.Dss.V1 {
    /// <summary>
    /// Zero is the protobuf default, so an unset field reads as Unspecified.
    /// </summary>
    public enum SignatureType {
      [pbr::OriginalName("SIGNATURE_TYPE_UNSPECIFIED")] Unspecified = 0,
      [pbr::OriginalName("SIGNATURE_TYPE_XADES")] Xades = 1,
      [pbr::OriginalName("SIGNATURE_TYPE_ASIC_WITH_XADES")] AsicWithXades = 2,
      [pbr::OriginalName("SIGNATURE_TYPE_ASICE_WITH_XADES")] AsiceWithXades = 3,
      [pbr::OriginalName("SIGNATURE_TYPE_ASICS_WITH_XADES")] AsicsWithXades = 4,
    }

    /// <summary>
    /// The signers pass Link for Graph DriveItems, Digest for precomputed hashes and Data for
    /// streamed document bytes.
    /// </summary>
    public enum InputType {
      [pbr::OriginalName("INPUT_TYPE_UNSPECIFIED")] Unspecified = 0,
      [pbr::OriginalName("INPUT_TYPE_LINK")] Link = 1,
      [pbr::OriginalName("INPUT_TYPE_DIGEST")] Digest = 2,
      [pbr::OriginalName("INPUT_TYPE_DATA")] Data = 3,
    }
}
#endregion Designer generated code
