/*
 * Raw COM interop for the Windows shell file dialogs. Each interface struct holds only the
 * object's vtable pointer, and its static methods call one slot of that table through an unmanaged
 * stdcall function pointer, passing the object pointer first as COM requires. The usual sequence
 * is to create the dialog with CoCreateInstance from IFileOpenDialog's CLSID and IID, set it up
 * with SetOptions, SetFileTypes, SetFolder and SetTitle, call Show, then read GetResults,
 * GetItemAt and GetDisplayName, releasing every interface pointer it received. tagOFNW and
 * GetSaveFileNameW serve the older common save dialog.
 */
using System;
using System.Runtime.InteropServices;

namespace VistaFileOpenDialog
{
    /// <summary>
    /// One file type of the shell dialogs: pointers to its name and its patterns.
    /// </summary>
    public unsafe struct COMDLG_FILTERSPEC
    {
        /// <summary>
        /// Both are null-terminated UTF-16 strings, for example a name and the pattern list
        /// "*.jpg;*.png". They must stay valid, and not be moved by the collector, while
        /// SetFileTypes runs.
        /// </summary>
        public UInt16* pszName;
        public UInt16* pszSpec;
    }

    /// <summary>
    /// The shell's IShellItem, reached through its vtable.
    /// </summary>
    public unsafe struct IShellItem
    {
        /// <summary>
        /// Passed to SHCreateItemFromParsingName to get a folder item for SetFolder.
        /// </summary>
        public static readonly Guid IID = new Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe");
        /// <summary>
        /// Asks GetDisplayName for the full file-system path. The shell allocates the returned
        /// string, and it is freed with CoTaskMemFree.
        /// </summary>
        public const UInt32 SIGDN_FILESYSPATH = 0x80058000;

        /// <summary>
        /// A COM object pointer points at this vtable pointer. Slots 0 to 2 are IUnknown's
        /// QueryInterface, AddRef and Release, so every slot index here counts past them.
        /// </summary>
        public void** lpVtbl;

        public static UInt32 Release(IShellItem* p) { return ((delegate* unmanaged[Stdcall]<IShellItem*, UInt32>)p->lpVtbl[2])(p); }
        /// <summary>
        /// Slot 5 follows BindToHandler and GetParent. A negative HRESULT means *ppszName holds
        /// nothing usable.
        /// </summary>
        public static int GetDisplayName(IShellItem* p, UInt32 sigdnName, UInt16** ppszName) { return ((delegate* unmanaged[Stdcall]<IShellItem*, UInt32, UInt16**, int>)p->lpVtbl[5])(p, sigdnName, ppszName); }
    }

    /// <summary>
    /// The shell's IShellItemArray, reached through its vtable.
    /// </summary>
    public unsafe struct IShellItemArray
    {
        public void** lpVtbl;

        public static UInt32 Release(IShellItemArray* p) { return ((delegate* unmanaged[Stdcall]<IShellItemArray*, UInt32>)p->lpVtbl[2])(p); }
        /// <summary>
        /// Slots 7 and 8 follow BindToHandler, GetPropertyStore, GetPropertyDescriptionList and
        /// GetAttributes. Each item from GetItemAt is owned by the caller and must be released.
        /// </summary>
        public static int GetCount(IShellItemArray* p, UInt32* pdwNumItems) { return ((delegate* unmanaged[Stdcall]<IShellItemArray*, UInt32*, int>)p->lpVtbl[7])(p, pdwNumItems); }
        public static int GetItemAt(IShellItemArray* p, UInt32 dwIndex, IShellItem** ppsi) { return ((delegate* unmanaged[Stdcall]<IShellItemArray*, UInt32, IShellItem**, int>)p->lpVtbl[8])(p, dwIndex, ppsi); }
    }

    /// <summary>
    /// The shell's open dialog (IFileOpenDialog, which extends IModalWindow and IFileDialog),
    /// reached through its vtable.
    /// </summary>
    public unsafe struct IFileOpenDialog
    {
        /// <summary>
        /// Given to CoCreateInstance together with IID and CLSCTX_INPROC_SERVER.
        /// </summary>
        public static readonly Guid CLSID = new Guid("dc1c5a9c-e88a-4dde-a5a1-60f82a20aef7");
        public static readonly Guid IID = new Guid("d57c7288-d4ad-4768-be02-9d969532d960");

        public void** lpVtbl;

        public static UInt32 Release(IFileOpenDialog* p) { return ((delegate* unmanaged[Stdcall]<IFileOpenDialog*, UInt32>)p->lpVtbl[2])(p); }
        /// <summary>
        /// Slot 3 is IModalWindow's Show. It returns S_OK when the user chose files and a failure
        /// HRESULT when the dialog was cancelled.
        /// </summary>
        public static int Show(IFileOpenDialog* p, IntPtr hwndOwner) { return ((delegate* unmanaged[Stdcall]<IFileOpenDialog*, IntPtr, int>)p->lpVtbl[3])(p, hwndOwner); }
        public static int SetFileTypes(IFileOpenDialog* p, UInt32 cFileTypes, COMDLG_FILTERSPEC* rgFilterSpec) { return ((delegate* unmanaged[Stdcall]<IFileOpenDialog*, UInt32, COMDLG_FILTERSPEC*, int>)p->lpVtbl[4])(p, cFileTypes, rgFilterSpec); }
        /// <summary>
        /// SetOptions replaces every flag, so a caller adding a flag reads GetOptions first and ORs
        /// the new flag in.
        /// </summary>
        public static int SetOptions(IFileOpenDialog* p, UInt32 fos) { return ((delegate* unmanaged[Stdcall]<IFileOpenDialog*, UInt32, int>)p->lpVtbl[9])(p, fos); }
        public static int GetOptions(IFileOpenDialog* p, UInt32* pfos) { return ((delegate* unmanaged[Stdcall]<IFileOpenDialog*, UInt32*, int>)p->lpVtbl[10])(p, pfos); }
        public static int SetFolder(IFileOpenDialog* p, IShellItem* psi) { return ((delegate* unmanaged[Stdcall]<IFileOpenDialog*, IShellItem*, int>)p->lpVtbl[12])(p, psi); }
        public static int SetTitle(IFileOpenDialog* p, UInt16* pszTitle) { return ((delegate* unmanaged[Stdcall]<IFileOpenDialog*, UInt16*, int>)p->lpVtbl[17])(p, pszTitle); }
        /// <summary>
        /// Slot 27 is the first slot after IFileDialog's last method, SetFilter at 26. The array is
        /// only meaningful after Show has succeeded.
        /// </summary>
        public static int GetResults(IFileOpenDialog* p, IShellItemArray** ppenum) { return ((delegate* unmanaged[Stdcall]<IFileOpenDialog*, IShellItemArray**, int>)p->lpVtbl[27])(p, ppenum); }
    }

    /// <summary>
    /// The shell's save dialog (IFileSaveDialog), reached through its vtable.
    /// </summary>
    public unsafe struct IFileSaveDialog
    {
        public static readonly Guid IID = new Guid("84bccd23-5fde-4cdb-aea4-af64b83d78ab");

        public void** lpVtbl;

        public static UInt32 Release(IFileSaveDialog* p) { return ((delegate* unmanaged[Stdcall]<IFileSaveDialog*, UInt32>)p->lpVtbl[2])(p); }
    }

    /// <summary>
    /// OPENFILENAMEW of the common save dialog.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct tagOFNW
    {
        public const UInt32 OFN_OVERWRITEPROMPT = 0x00000002;
        public const UInt32 OFN_HIDEREADONLY = 0x00000004;
        public const UInt32 OFN_PATHMUSTEXIST = 0x00000800;

        /// <summary>
        /// Must be set to the size of this struct before GetSaveFileNameW is called.
        /// </summary>
        public UInt32 lStructSize;
        public IntPtr hwndOwner;
        public IntPtr hInstance;
        public IntPtr lpstrFilter;
        public IntPtr lpstrCustomFilter;
        public UInt32 nMaxCustFilter;
        public UInt32 nFilterIndex;
        /// <summary>
        /// Receives the chosen path. nMaxFile is its length in characters, not in bytes.
        /// </summary>
        public IntPtr lpstrFile;
        public UInt32 nMaxFile;
        public IntPtr lpstrFileTitle;
        public UInt32 nMaxFileTitle;
        public IntPtr lpstrInitialDir;
        public IntPtr lpstrTitle;
        public UInt32 Flags;
        public UInt16 nFileOffset;
        public UInt16 nFileExtension;
        public IntPtr lpstrDefExt;
        public IntPtr lCustData;
        public IntPtr lpfnHook;
        public IntPtr lpTemplateName;
        public IntPtr pvReserved;
        public UInt32 dwReserved;
        public UInt32 FlagsEx;
    }

    unsafe internal static class ShellMethods
    {
        public const UInt32 CLSCTX_INPROC_SERVER = 1;

        [DllImport("ole32.dll")]
        public static extern int CoCreateInstance(ref Guid rclsid, IntPtr pUnkOuter, UInt32 dwClsContext, ref Guid riid, void** ppv);

        [DllImport("shell32.dll")]
        public static extern int SHCreateItemFromParsingName(UInt16* pszPath, IntPtr pbc, ref Guid riid, void** ppv);

        /// <summary>
        /// Returns false both when the user cancels and when the call fails.
        /// </summary>
        [DllImport("comdlg32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetSaveFileNameW(tagOFNW* lpofn);
    }
}
