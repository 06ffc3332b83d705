using System;
using System.Runtime.InteropServices;

// The native types of the file-selection module, in their 32-bit layouts. The offsets Module1 reads
// fix the sizes; a type that is only passed by pointer is empty. The C++ library types are those of
// msvcp90 (basic_string<wchar_t> is 28 bytes, its text at +4 or behind the pointer there).

namespace std
{
    /// <summary>
    /// basic_string&lt;wchar_t&gt;.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    public struct StdString
    {
    }

    /// <summary>
    /// basic_string&lt;char&gt;.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal struct StdStringBase
    {
    }

    /// <summary>
    /// vector&lt;gcroot&lt;IntPtr&gt;&gt;: +0 the owned _Aux_cont, +4 its allocator, +8 the element
    /// allocator, +12 first, +16 last, +20 end of storage.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct NativeVector
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct VectorStorage
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct VectorStorageBase
    {
    }

    /// <summary>
    /// A checked iterator: +0 the container's _Aux_cont, +4 the element pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct VectorConstIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct VectorIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct RandomIteratorBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct IteratorBaseWrapper
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _Iterator_base_aux
    {
    }

    /// <summary>
    /// The container base: +0 the _Aux_cont it owns, +4 the allocator of that object.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _Container_base_aux
    {
    }

    /// <summary>
    /// The object iterators bind to: the container it belongs to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct _Aux_cont
    {
    }

    internal struct AuxContAllocator
    {
    }

    internal struct NativeSwapHelper
    {
    }

    internal struct NativeCopyHelper
    {
    }

    internal struct NativeMoveHelper
    {
    }

    internal struct NativeAssignHelper
    {
    }

    /// <summary>
    /// set&lt;wstring&gt;: +0 the owned _Aux_cont, +8 the key comparer, +12 the node allocator,
    /// +24 the head node, +28 the size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct StringSet
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct StringTree
    {
        /// <summary>
        /// +0 the container's _Aux_cont, +4 the node.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct iterator
        {
        }

        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct const_iterator
        {
        }
    }

    internal struct StringLess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct TreeNodeBase
    {
        /// <summary>
        /// +0 left, +4 parent, +8 right, +12 the key, +40 the colour (0 red, 1 black), +41 the nil flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 44)]
        internal struct _Node
        {
        }
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct TreeNodes
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct TreeTraits
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct TreeValue
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct TreeContainerBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct TreeIteratorBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct TreeIteratorCore
    {
    }

    internal struct TreeNodeAllocator
    {
    }

    internal struct TreeNodePtrAllocator
    {
    }

    internal struct ios_base
    {
    }

    internal struct WideIos
    {
    }

    internal struct WideOStream
    {
        /// <summary>
        /// +0 the stream, +4 whether it is ready for output.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct sentry
        {
        }
    }

    internal struct WideStreamBuf
    {
    }

    internal struct WideStringStream
    {
    }

    internal struct locale
    {
        /// <summary>
        /// +0 the vtable, +4 the reference count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct facet
        {
        }
    }

    /// <summary>
    /// +0 the next node, +4 the facet.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct _Fac_node
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct exception
    {
    }

    /// <summary>
    /// The exception and its message, a basic_string&lt;char&gt; at +12.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 40)]
    internal struct logic_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 40)]
    internal struct runtime_error
    {
    }

    internal struct forward_iterator_tag
    {
    }

    internal struct random_access_iterator_tag
    {
    }

    internal struct _Nonscalar_ptr_iterator_tag
    {
    }

    internal struct _Range_checked_iterator_tag
    {
    }

    internal struct _Unchanged_checked_iterator_base_type_tag
    {
    }

    internal struct _Undefined_move_tag
    {
    }
}

namespace ATL
{
    /// <summary>
    /// CComBSTR: the BSTR.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct CComBSTR
    {
    }

    /// <summary>
    /// CComVariant: a VARIANT, the type at +0 and the value at +8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    internal struct CComVariant
    {
    }

    /// <summary>
    /// CAtlException: the HRESULT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct CAtlException
    {
    }

    // CComPtr<T> and its bases hold the interface pointer at +0; the NoAddRef types are what
    // operator-> gives.
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CComPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CComPtrBase { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct UnknownPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct UnknownPtrBase { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct UnknownQIPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ExplorerBrowserPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ExplorerBrowserPtrBase { }
    internal struct NoAddRefExplorerBrowser { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct NameSpaceTreePtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct NameSpaceTreePtrBase { }
    internal struct NoAddRefNameSpaceTree { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellItemPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellItemPtrBase { }
    internal struct NoAddRefShellItem { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellItemArrayPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellItemArrayPtrBase { }
    internal struct NoAddRefShellItemArray { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellFolderPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellFolderPtrBase { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellFolder2Ptr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellFolder2PtrBase { }
    internal struct NoAddRefShellFolder2 { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellViewPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ShellViewPtrBase { }
    internal struct NoAddRefShellView { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct FolderViewPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct FolderViewPtrBase { }
    internal struct NoAddRefFolderView { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ImageFactoryPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ImageFactoryPtrBase { }
    internal struct NoAddRefImageFactory { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct KnownFolderPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct KnownFolderPtrBase { }
    internal struct NoAddRefKnownFolder { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct MallocPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct MallocPtrBase { }
    internal struct NoAddRefMalloc { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct PersistFilePtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct PersistFilePtrBase { }
    internal struct NoAddRefPersistFile { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct AuxComPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct AuxComPtrBase { }
    internal struct NoAddRefAux { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct SecondaryComPtr { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct SecondaryComPtrBase { }
    internal struct NoAddRefSecondary { }
}

namespace CrtImplementationDetails
{
    internal static class Progress
    {
        internal enum State
        {
            NotStarted,
            Started,
            Finished,
        }
    }

    /// <summary>
    /// The load state of the module: a gcroot holding the message of a load failure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct LanguageSupport
    {
    }

    /// <summary>
    /// Names this module, for its metadata tokens.
    /// </summary>
    internal class ThisModule
    {
    }
}

namespace Lanletec.FileSelect
{
    /// <summary>
    /// Reads the shell's detail columns of one file: +0 the IShellFolder2 of its folder, +4 its
    /// item ID within that folder, +8 its absolute ID list.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct CShellProxy
    {
    }
}

// gcroot<T>: a GCHandle kept as a pointer.
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct StringRoot { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct IntPtrRoot { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct UpdateHandlerRoot { }

/// <summary>
/// The child window a file control hosts: +0 its handle, +4 the parent, +8 whether it hosts the tree.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct CCreateWindow
{
}

/// <summary>
/// The file extensions the list shows: +0 the number of patterns, +4 the set of extensions.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct CFileFilter
{
}

/// <summary>
/// The COM object that hosts the shell's ExplorerBrowser (the file list) and NameSpaceTreeControl
/// (the folder tree) and receives their events. +0 IServiceProvider, +4 INameSpaceTreeControlEvents,
/// +8 ICommDlgBrowser, +12 IExplorerBrowserEvents, +16 the reference count, +20 the ExplorerBrowser,
/// +24 the NameSpaceTreeControl, +28 the IShellView, +32 the list host window, +36 the tree host
/// window, +40 the managed IFileOpenManagerUpdate, +44 the CFileFilter, +80 the IFolderView2, +84 and
/// +88 the cookies of the browser and tree advises, +92 the icon last given for a tree selection.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 96)]
internal struct CFileSelectOpetion
{
}

// Win32 handles.
public struct HWND__ { }
public struct HICON__ { }
internal struct HINSTANCE__ { }
internal struct HMENU__ { }
internal struct HBITMAP__ { }
internal struct _IMAGELIST { }
internal struct _ITEMIDLIST { }
internal struct _EXCEPTION_POINTERS { }
internal struct _s__ThrowInfo { }

[StructLayout(LayoutKind.Sequential)]
internal struct tagRECT
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct tagWNDCLASSW
{
    public uint style;
    public void* lpfnWndProc;
    public int cbClsExtra;
    public int cbWndExtra;
    public HINSTANCE__* hInstance;
    public HICON__* hIcon;
    public HICON__* hCursor;
    public void* hbrBackground;
    public char* lpszMenuName;
    public char* lpszClassName;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _GUID
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct tagVARIANT
{
}

/// <summary>
/// STRRET: the type and a 260-byte union.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 264)]
internal struct _STRRET
{
}

/// <summary>
/// SHELLDETAILS: the format, the width in characters and the text.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct SHELLDETAILS
{
    public int fmt;
    public int cxChar;
    public _STRRET str;
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct _SHFILEINFOW
{
    public HICON__* hIcon;
    public int iIcon;
    public uint dwAttributes;
    public fixed char szDisplayName[260];
    public fixed char szTypeName[80];
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct QITAB
{
    public _GUID* piid;
    public int dwOffset;
}

[StructLayout(LayoutKind.Sequential)]
internal struct FOLDERSETTINGS
{
    public uint ViewMode;
    public uint fFlags;
}

// The COM interfaces, reached through their vtables; each wrapper is the one slot the module calls.
internal unsafe struct IUnknown
{
    public void** lpVtbl;

    public static int QueryInterface(IUnknown* p, Guid* riid, void** ppv) { return ((delegate* unmanaged[Stdcall]<IUnknown*, Guid*, void**, int>)p->lpVtbl[0])(p, riid, ppv); }
    public static uint AddRef(IUnknown* p) { return ((delegate* unmanaged[Stdcall]<IUnknown*, uint>)p->lpVtbl[1])(p); }
    public static uint Release(IUnknown* p) { return ((delegate* unmanaged[Stdcall]<IUnknown*, uint>)p->lpVtbl[2])(p); }
}

internal unsafe struct IServiceProvider
{
    public static readonly Guid IID = new Guid("6d5140c1-7436-11ce-8034-00aa006009fa");
}

internal unsafe struct ICommDlgBrowser
{
    public static readonly Guid IID = new Guid("000214f1-0000-0000-c000-000000000046");
}

internal unsafe struct IExplorerBrowserEvents
{
    public static readonly Guid IID = new Guid("361bbdc1-e4ff-4dab-b0f5-8cb73df5b2b6");
}

internal unsafe struct INameSpaceTreeControlEvents
{
    public static readonly Guid IID = new Guid("93d77985-b3d8-4484-8318-672cdda002ce");
}

internal unsafe struct IExplorerBrowser
{
    public static readonly Guid CLSID = new Guid("71f96385-ddd6-48d3-a0c1-ae06e8b055fb");
    public static readonly Guid IID = new Guid("dfd3b6b5-c10c-4be9-85f6-a66969f402f6");

    public void** lpVtbl;

    public static int Initialize(IExplorerBrowser* p, HWND__* hwndParent, tagRECT* prc, FOLDERSETTINGS* pfs) { return ((delegate* unmanaged[Stdcall]<IExplorerBrowser*, HWND__*, tagRECT*, FOLDERSETTINGS*, int>)p->lpVtbl[3])(p, hwndParent, prc, pfs); }
    public static int Destroy(IExplorerBrowser* p) { return ((delegate* unmanaged[Stdcall]<IExplorerBrowser*, int>)p->lpVtbl[4])(p); }
    public static int Advise(IExplorerBrowser* p, void* psbe, uint* pdwCookie) { return ((delegate* unmanaged[Stdcall]<IExplorerBrowser*, void*, uint*, int>)p->lpVtbl[9])(p, psbe, pdwCookie); }
    public static int Unadvise(IExplorerBrowser* p, uint dwCookie) { return ((delegate* unmanaged[Stdcall]<IExplorerBrowser*, uint, int>)p->lpVtbl[10])(p, dwCookie); }
    public static int BrowseToObject(IExplorerBrowser* p, IUnknown* punk, uint uFlags) { return ((delegate* unmanaged[Stdcall]<IExplorerBrowser*, IUnknown*, uint, int>)p->lpVtbl[14])(p, punk, uFlags); }
}

internal unsafe struct INameSpaceTreeControl
{
    public static readonly Guid CLSID = new Guid("ae054212-3535-4430-83ed-d501aa6680e6");
    public static readonly Guid IID = new Guid("028212a3-b627-47e9-8856-c14265554e4f");

    public void** lpVtbl;

    public static int Initialize(INameSpaceTreeControl* p, HWND__* hwndParent, tagRECT* prc, uint nsctsFlags) { return ((delegate* unmanaged[Stdcall]<INameSpaceTreeControl*, HWND__*, tagRECT*, uint, int>)p->lpVtbl[3])(p, hwndParent, prc, nsctsFlags); }
    public static int TreeAdvise(INameSpaceTreeControl* p, IUnknown* punk, uint* pdwCookie) { return ((delegate* unmanaged[Stdcall]<INameSpaceTreeControl*, IUnknown*, uint*, int>)p->lpVtbl[4])(p, punk, pdwCookie); }
    public static int TreeUnadvise(INameSpaceTreeControl* p, uint dwCookie) { return ((delegate* unmanaged[Stdcall]<INameSpaceTreeControl*, uint, int>)p->lpVtbl[5])(p, dwCookie); }
    public static int AppendRoot(INameSpaceTreeControl* p, IShellItem* psiRoot, uint grfEnumFlags, uint grfRootStyle, IShellItemFilter* pif) { return ((delegate* unmanaged[Stdcall]<INameSpaceTreeControl*, IShellItem*, uint, uint, IShellItemFilter*, int>)p->lpVtbl[6])(p, psiRoot, grfEnumFlags, grfRootStyle, pif); }
    public static int RemoveAllRoots(INameSpaceTreeControl* p) { return ((delegate* unmanaged[Stdcall]<INameSpaceTreeControl*, int>)p->lpVtbl[9])(p); }
    public static int SetItemState(INameSpaceTreeControl* p, IShellItem* psi, uint nstcisMask, uint nstcisFlags) { return ((delegate* unmanaged[Stdcall]<INameSpaceTreeControl*, IShellItem*, uint, uint, int>)p->lpVtbl[11])(p, psi, nstcisMask, nstcisFlags); }
    public static int EnsureItemVisible(INameSpaceTreeControl* p, IShellItem* psi) { return ((delegate* unmanaged[Stdcall]<INameSpaceTreeControl*, IShellItem*, int>)p->lpVtbl[16])(p, psi); }
}

internal unsafe struct IShellItem
{
    public static readonly Guid IID = new Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe");

    public void** lpVtbl;

    public static int GetDisplayName(IShellItem* p, uint sigdnName, char** ppszName) { return ((delegate* unmanaged[Stdcall]<IShellItem*, uint, char**, int>)p->lpVtbl[5])(p, sigdnName, ppszName); }
    public static int GetAttributes(IShellItem* p, uint sfgaoMask, uint* psfgaoAttribs) { return ((delegate* unmanaged[Stdcall]<IShellItem*, uint, uint*, int>)p->lpVtbl[6])(p, sfgaoMask, psfgaoAttribs); }
}

internal unsafe struct IShellItemArray
{
    public void** lpVtbl;

    public static int GetCount(IShellItemArray* p, uint* pdwNumItems) { return ((delegate* unmanaged[Stdcall]<IShellItemArray*, uint*, int>)p->lpVtbl[7])(p, pdwNumItems); }
    public static int GetItemAt(IShellItemArray* p, uint dwIndex, IShellItem** ppsi) { return ((delegate* unmanaged[Stdcall]<IShellItemArray*, uint, IShellItem**, int>)p->lpVtbl[8])(p, dwIndex, ppsi); }
}

internal unsafe struct IShellFolder
{
    public static readonly Guid IID = new Guid("000214e6-0000-0000-c000-000000000046");

    public void** lpVtbl;

    public static int BindToObject(IShellFolder* p, _ITEMIDLIST* pidl, IBindCtx* pbc, Guid* riid, void** ppv) { return ((delegate* unmanaged[Stdcall]<IShellFolder*, _ITEMIDLIST*, IBindCtx*, Guid*, void**, int>)p->lpVtbl[5])(p, pidl, pbc, riid, ppv); }
}

internal unsafe struct IShellFolder2
{
    public static readonly Guid IID = new Guid("93f2f68c-1d1b-11d3-a30e-00c04f79abd1");

    public void** lpVtbl;

    public static int GetDetailsOf(IShellFolder2* p, _ITEMIDLIST* pidl, uint iColumn, SHELLDETAILS* psd) { return ((delegate* unmanaged[Stdcall]<IShellFolder2*, _ITEMIDLIST*, uint, SHELLDETAILS*, int>)p->lpVtbl[18])(p, pidl, iColumn, psd); }
}

internal unsafe struct IShellView
{
    public void** lpVtbl;

    public static int Refresh(IShellView* p) { return ((delegate* unmanaged[Stdcall]<IShellView*, int>)p->lpVtbl[8])(p); }
}

internal unsafe struct IFolderView2
{
    public static readonly Guid IID = new Guid("1af3a467-214f-4298-908e-06b03e0b39f9");

    public void** lpVtbl;

    public static int SetCurrentViewMode(IFolderView2* p, uint viewMode) { return ((delegate* unmanaged[Stdcall]<IFolderView2*, uint, int>)p->lpVtbl[4])(p, viewMode); }
    public static int GetFolder(IFolderView2* p, Guid* riid, void** ppv) { return ((delegate* unmanaged[Stdcall]<IFolderView2*, Guid*, void**, int>)p->lpVtbl[5])(p, riid, ppv); }
    public static int ItemCount(IFolderView2* p, uint uFlags, int* pcItems) { return ((delegate* unmanaged[Stdcall]<IFolderView2*, uint, int*, int>)p->lpVtbl[7])(p, uFlags, pcItems); }
    public static int SelectItem(IFolderView2* p, int iItem, uint dwFlags) { return ((delegate* unmanaged[Stdcall]<IFolderView2*, int, uint, int>)p->lpVtbl[15])(p, iItem, dwFlags); }
    public static int GetSelection(IFolderView2* p, int fNoneImpliesFolder, IShellItemArray** ppsia) { return ((delegate* unmanaged[Stdcall]<IFolderView2*, int, IShellItemArray**, int>)p->lpVtbl[32])(p, fNoneImpliesFolder, ppsia); }
}

internal struct IShellItemFilter { }
internal struct IShellItemImageFactory { }
internal struct IKnownFolder { }
internal struct IMalloc { }
internal struct IPersistFile { }
internal struct IBindCtx { }
internal struct IContextMenu { }
