using System;
using System.Runtime.InteropServices;

namespace QualeVex.Core.Windows
{
    /// <summary>
    /// The GUID is the COM IMessageFilter interface id. Keep the COM member order
    /// (HandleInComingCall, RetryRejectedCall, MessagePending), because COM calls by vtable slot.
    /// </summary>
    [ComImport, System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000016-0000-0000-C000-000000000046")]
    public interface IMessageFilter
    {
        /// <summary>
        /// PreserveSig passes the integer result straight back to COM instead of mapping it to or
        /// from an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        Int32 HandleInComingCall(Int32 dwCallType, IntPtr hTaskCaller, Int32 dwTickCount, IntPtr lpInterfaceInfo);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        Int32 RetryRejectedCall(IntPtr hTaskCallee, Int32 dwTickCount, Int32 dwRejectType);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        Int32 MessagePending(IntPtr hTaskCallee, Int32 dwTickCount, Int32 dwPendingType);
    }
    #region Enums
    public enum PENDINGMSG : Int32
    {
        PENDINGMSG_CANCELCALL = 0,        // /* Speed over fairness, cancel the call */
        PENDINGMSG_WAITNOPROCESS = 1,     // /* Do not dispatch any messages */
        PENDINGMSG_WAITDEFPROCESS = 2			// /* Dispatch messages to default proc */
    }

    /// <summary>
    /// These are the result codes HandleInComingCall returns, and they must keep the COM numeric
    /// values.
    /// </summary>
    public enum SERVERCALL : Int32
    {
        SERVERCALL_ISHANDLED = 0,
        SERVERCALL_REJECTED = 1,
        SERVERCALL_RETRYLATER = 2
    }
    #endregion
}
