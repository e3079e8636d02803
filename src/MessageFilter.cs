/*
 * Installs a COM message filter on the calling thread through ole32's CoRegisterMessageFilter, so
 * that calls the server rejects as busy are retried instead of failing at once; Register installs
 * a new filter and Revoke clears it by registering null.
 */
using System;
using System.Runtime.InteropServices;

namespace AutoCADWrapper
{
    /// <summary>
    /// Retries the calls that AutoCAD rejects while it is busy. Needs Windows' COM (ole32).
    /// </summary>
    public class MessageFilter : IOleMessageFilter
    {
        private const int SERVERCALL_ISHANDLED = 0;
        private const int SERVERCALL_RETRYLATER = 2;
        private const int PENDINGMSG_WAITDEFPROCESS = 2;

        public static void Register()
        {
            // The previously registered filter is discarded, so Revoke clears filtering rather
            // than restoring an earlier filter.
            CoRegisterMessageFilter(new MessageFilter(), out _);
        }

        public static void Revoke()
        {
            CoRegisterMessageFilter(null, out _);
        }

        public int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo)
        {
            return SERVERCALL_ISHANDLED;
        }

        /// <summary>
        /// dwTickCount is ignored, so retries go on for as long as the server keeps answering
        /// retry-later; any other reject type cancels the call.
        /// </summary>
        public int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType)
        {
            // Retries after 99 ms, or cancels (-1).
            return dwRejectType == SERVERCALL_RETRYLATER ? 99 : -1;
        }

        public int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType)
        {
            return PENDINGMSG_WAITDEFPROCESS;
        }

        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(IOleMessageFilter newFilter, out IOleMessageFilter oldFilter);
    }

    [ComImport, Guid("00000016-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleMessageFilter
    {
        /// <summary>
        /// PreserveSig keeps these ints as the raw return values rather than mapping them to
        /// HRESULTs.
        /// </summary>
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
