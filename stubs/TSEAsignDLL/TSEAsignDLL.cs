// Stand-in for TSEAsignDLL, the wrapper of the A-Trust asign TSE SDK (German KassenSichV). The driver calls themselves go to
// lorvoRa.bradelor.TSE.asign, which answers "no TSE"; this class holds what the callers use beside them: the codes the
// driver returns (cast for the log text), the lifecycle states, and the conversions of its time stamps and buffers.
using System;
using System.Runtime.InteropServices;

public static class TSEAsignDLL
{
    /// <summary>Result of a driver call; 0 is success</summary>
    public enum ErrorCodes
    {
        NO_TSE = -1,
        EXECUTION_OK = 0,
    }

    /// <summary>Result of a user log-in; 0 is success</summary>
    public enum AuthenticationResult
    {
        AUTHENTICATION_OK = 0,
        AUTHENTICATION_FAILED = 1,
    }

    /// <summary>Result of unblocking a user with the PUK; 0 is success</summary>
    public enum UnblockResult
    {
        UNBLOCK_OK = 0,
        UNBLOCK_FAILED = 1,
    }

    /// <summary>Lifecycle of the TSE: 0 unknown, 1 not initialized, 2 active, 3 deactivated, 4 disabled</summary>
    public enum LifecycleState
    {
        UNKNOWN = 0,
        NOT_INITIALIZED = 1,
        Active = 2,
        DEACTIVATED = 3,
        DISABLED = 4,
    }

    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>Copies Length bytes of the unmanaged buffer that Buffer points at</summary>
    public static byte[] CharStarStarToByteArray(ref IntPtr Buffer, uint Length)
    {
        byte[] Data = new byte[Length];
        if (Buffer != IntPtr.Zero && Length > 0)
        {
            Marshal.Copy(Buffer, Data, 0, (int)Length);
        }
        return Data;
    }

    /// <summary>Seconds since 1970-01-01 UTC as a UTC time</summary>
    public static DateTime UnixTimeStampToDateTime(long UnixTimeStamp)
    {
        return Epoch.AddSeconds(UnixTimeStamp);
    }

    /// <summary>A UTC time as seconds since 1970-01-01 UTC</summary>
    public static long DateTimeUtcToUnixTimeStamp(DateTime DateTimeUtc)
    {
        return (long)(DateTimeUtc - Epoch).TotalSeconds;
    }
}
