/*
 * Builds the default inputs for a WinVerifyTrust file check: the verify action identifier, a
 * handle value of -1 passed as the first argument, and the two interop structures with their size
 * fields set. The signature check fills FilePath on the file info, copies it into unmanaged memory
 * and points the data structure's UnionPointer at it before calling.
 */
namespace MineMex.SoftwareTrustVerification
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.InteropServices;

  internal class WinVerifyTrustTypes
  {
    public static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

    private static Guid winTrustActionGenericVerifyV2 = new Guid("{00AAC56B-CD44-11d0-8CC2-00C04FC295EE}");

    private WinVerifyTrustTypes()
    {
    }

    public static Guid WinTrustActionGenericVerifyV2
    {
      get { return winTrustActionGenericVerifyV2; }
    }

    /// <summary>
    /// Creates the WinTrustFileInfo object, pinvoke call has a very specific type, chose not to use SInt32
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands",
    Justification = "Encapsulated by trusted code")]
    public static WinVerifyTrustFileInfo CreateWinTrustFileInfo()
    {
      // StructSize is the marshaled size; FilePath stays zero until the caller sets it.
      WinVerifyTrustFileInfo winTrustFileInfo = new WinVerifyTrustFileInfo
      {
        StructSize = (uint)Marshal.SizeOf(typeof(WinVerifyTrustFileInfo)),
        FilePath = IntPtr.Zero,
        FileHandle = IntPtr.Zero,
        SubjectType = IntPtr.Zero
      };
      return winTrustFileInfo;
    }

    [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands",
    Justification = "Encapsulated by trusted code")]
    public static WinVerifyTrustData CreateWinTrustDataForFileVerification()
    {
      // Checks run with no UI and revocation over the whole chain, using only cached URL data.
      // Ignore as state action means no state handle is left to close afterward.
      WinVerifyTrustData winTrustData = new WinVerifyTrustData
      {
        StructSize = (uint)Marshal.SizeOf(typeof(WinVerifyTrustData)),
        PolicyCallbackData = IntPtr.Zero,
        SubjInterfacePkg = IntPtr.Zero,
        UserInterfaceChoice = WinVerifyTrustDataUiChoice.None,
        RevocationChecks = WinVerifyTrustDataRevocationChecks.WholeChain,
        UnionChoice = WinVerifyTrustDataChoice.File,
        UnionPointer = IntPtr.Zero,
        StateAction = WinVerifyTrustDataStateAction.Ignore,
        StateData = IntPtr.Zero,
        UrlReference = null,
        ProviderFlags = WinVerifyTrustDataProviderFlags.CacheOnlyUrlRetrieval,
        UserInterfaceContext = WinVerifyTrustDataUiContext.Execute
      };
      return winTrustData;
    }
  }
}
