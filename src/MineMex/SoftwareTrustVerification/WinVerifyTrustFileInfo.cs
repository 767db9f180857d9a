/*
 * Sequential Unicode layout matching the Windows WINTRUST_FILE_INFO structure used by
 * WinVerifyTrust. StructSize takes the marshaled size, and the pointer fields are raw IntPtr
 * values that the caller must supply.
 */
using System;
using System.Runtime.InteropServices;

namespace MineMex.SoftwareTrustVerification
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct WinVerifyTrustFileInfo
    {
        public UInt32 StructSize;                       //cbStruct
        public IntPtr FilePath;                //pcwszFilePath
        public IntPtr FileHandle;                    //hFile
        public IntPtr SubjectType;                      //pgKnownSubject
    };
}
