#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace QualeVex.Dss.V1 {
}
#endregion
