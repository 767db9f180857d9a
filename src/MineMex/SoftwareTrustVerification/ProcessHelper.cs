namespace MineMex.SoftwareTrustVerification
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// The WinVerifyTrust call of wintrust.dll. Where the library is absent (Mono on Linux) the
  /// call throws DllNotFoundException, and SoftwareTrustVerification then reads the file as
  /// unsigned.
  /// </summary>
  internal static class ProcessHelper
  {
    internal static WinVerifyTrustReturn CallWinVerifyTrust(IntPtr windowHandle, Guid actionId, WinVerifyTrustData trustData)
    {
      return WinVerifyTrust(windowHandle, actionId, ref trustData);
    }

    [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
    private static extern WinVerifyTrustReturn WinVerifyTrust(
        [In] IntPtr windowHandle,
        [In] [MarshalAs(UnmanagedType.LPStruct)] Guid actionId,
        [In] ref WinVerifyTrustData trustData);
  }
}
