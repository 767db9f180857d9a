using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace MineMex.SoftwareTrustVerification
{
    //Defined in windows SDK, adjusted from
    /*
     * typedef struct WINTRUST_DATA {
        DWORD           cbStruct;
        LPVOID          pPolicyCallbackData;
        LPVOID          pSIPClientData;
        DWORD           dwUIChoice;
        DWORD           fdwRevocationChecks;
        DWORD           dwUnionChoice;
        [switch_is(dwUnionChoice)] union {
            [case(WTD_CHOICE_FILE)]
                WINTRUST_FILE_INFO*         pFile;
            [case(WTD_CHOICE_CATALOG)]
                WINTRUST_CATALOG_INFO*      pCatalog;
            [case(WTD_CHOICE_BLOB)]
                WINTRUST_BLOB_INFO*         pBlob;
            [case(WTD_CHOICE_SIGNER)]
                WINTRUST_SGNR_INFO*         pSgnr;
            [case(WTD_CHOICE_CERT)]
                WINTRUST_CERT_INFO*         pCert;
        };
        DWORD           dwStateAction;
        HANDLE          hWVTStateData;
        WCHAR           *pwszURLReference;
        DWORD           dwProvFlags;
        DWORD           dwUIContext;
    #if (NTDDI_VERSION >= NTDDI_WIN8)
        LPWINTRUST_SIGNATURE_SETTINGS pSignatureSettings;
    #endif // NTDDI_WIN8
    } WINTRUST_DATA, *PWINTRUST_DATA;
     */

    /// <summary>
    /// Satisfies the WINTRUST_DATA structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WinVerifyTrustData
    {
        public UInt32/*DWORD*/ StructSize;                       //cbStruct
        public IntPtr/*LPVOID*/     PolicyCallbackData;             //pPolicyCallbackData
        public IntPtr/*LPVOID*/     SubjInterfacePkg;             //pSIPClientData
        public WinVerifyTrustDataUiChoice UserInterfaceChoice;            //dwUIChoice
        public WinVerifyTrustDataRevocationChecks RevocationChecks;              //fdwRevocationChecks

        /*
         * Not the full structure
         */

        public WinVerifyTrustDataChoice UnionChoice;                   //dwUnionChoice
        public IntPtr/*WINTRUST_FILE_INFO*/   UnionPointer;               //pFile
        public WinVerifyTrustDataStateAction StateAction;                     //dwStateAction
        public IntPtr/*HANDLE*/     StateData;                      //hWVTStateData
        [MarshalAs(UnmanagedType.LPWStr)]
        public String/*LPWSTR*/     UrlReference;                   //pwszURLReference
        public WinVerifyTrustDataProviderFlags ProviderFlags;                       //dwProvFlags
        public WinVerifyTrustDataUiContext UserInterfaceContext;                     //dwUIContext
    };

    #region contained enums

    /// <summary>
    /// Satisfies WTD_CHOICE_* in WINTRUST_DATA (in WinTrust.h).
    /// </summary>
    internal enum WinVerifyTrustDataChoice:uint /*WinDWORD*/
    {
        File = 1,                       //WTD_CHOICE_FILE
        Catalog,                        //WTD_CHOICE_CATALOG
        Blob,                           //WTD_CHOICE_BLOB
        Signer,                         //WTD_CHOICE_SIGNER
        Certificate                     //WTD_CHOICE_CERT
    };

    /// <summary>
    /// Satisfies WTD_* in WINTRUST_DATA (in WinTrust.h).
    /// </summary>
    [Flags]
    internal enum WinVerifyTrustDataProviderFlags:uint /*WinDWORD*/
    {
        UseIe4TrustFlag = 0x00000001,               //WTD_USE_IE4_TRUST_FLAG
        NoIe4ChainFlag = 0x00000002,               //WTD_NO_IE4_CHAIN_FLAG
        NoPolicyUsageFlag = 0x00000004,               //WTD_NO_POLICY_USAGE_FLAG
        RevocationCheckNone = 0x00000010,               //WTD_REVOCATION_CHECK_NONE
        RevocationCheckEndCert = 0x00000020,               //WTD_REVOCATION_CHECK_END_CERT
        RevocationCheckChain = 0x00000040,               //WTD_REVOCATION_CHECK_CHAIN
        RevocationCheckChainExcludeRoot = 0x00000080,               //WTD_REVOCATION_CHECK_CHAIN_EXCLUDE_ROOT
        SaferFlag = 0x00000100,               //WTD_SAFER_FLAG
        HashOnlyFlag = 0x00000200,               //WTD_HASH_ONLY_FLAG
        UseDefaultOsverCheck = 0x00000400,               //WTD_USE_DEFAULT_OSVER_CHECK
        LifetimeSigningFlag = 0x00000800,               //WTD_LIFETIME_SIGNING_FLAG
        CacheOnlyUrlRetrieval = 0x00001000                //WTD_CACHE_ONLY_URL_RETRIEVAL
    };

    /// <summary>
    /// Satisfies WTD_REVOCATION_CHECK_* in WINTRUST_DATA (in WinTrust.h).
    /// </summary>
    internal enum WinVerifyTrustDataRevocationChecks:uint /*WinDWORD*/
    {
        None = 0x00000000,                  //WTD_REVOKE_NONE
        WholeChain = 0x00000001                  //WTD_REVOKE_WHOLECHAIN
    };

    /// <summary>
    /// Satisfies WTD_STATEACTION_* in WINTRUST_DATA (in WinTrust.h).
    /// </summary>
    internal enum WinVerifyTrustDataStateAction:uint /*WinDWORD*/
    {
        Ignore = 0x00000000,                //WTD_STATEACTION_IGNORE
        Verify = 0x00000001,                //WTD_STATEACTION_VERIFY
        Close = 0x00000002,                //WTD_STATEACTION_CLOSE
        AutoCache = 0x00000003,                //WTD_STATEACTION_AUTO_CACHE
        AutoCacheFlush = 0x00000004                 //WTD_STATEACTION_AUTO_CACHE_FLUSH
    };

    /// <summary>
    /// Satisfies WTD_UI_* in WINTRUST_DATA (in WinTrust.h).
    /// </summary>
    internal enum WinVerifyTrustDataUiChoice:uint /*WinDWORD*/
    {
        All = 1,                        //WTD_UI_ALL
        None = 2,                        //WTD_UI_NONE
        NoBad = 3,                        //WTD_UI_NOBAD
        NoGood = 4                         //WTD_UI_NOGOOD
    }

    /// <summary>
    /// Satisfies WTD_UICONTEXT_* in WINTRUST_DATA (in WinTrust.h).
    /// </summary>
    internal enum WinVerifyTrustDataUiContext:uint /*WinDWORD*/
    {
        Execute = 0x00000000,               //WTD_UICONTEXT_EXECUTE
        Install = 0x00000001              //WTD_UICONTEXT_INSTALL
    };

    /// <summary>
    /// Satisfies WinVerifyTrust return values (win_types.h)
    /// </summary>
    internal enum WinVerifyTrustReturn:uint
    {
        Success = 0,
        SubjectNotTrusted = 0x800B0004, /* TRUST_E_SUBJECT_NOT_TRUSTED */
        ProviderUnknown = 0x800B0001, /* TRUST_E_PROVIDER_UNKNOWN */
        ActionUnknown = 0x800B0002, /* TRUST_E_ACTION_UNKNOWN */
        SubjectFormUnknown = 0x800B0003 /* TRUST_E_SUBJECT_FORM_UNKNOWN */
    };

    #endregion
}
