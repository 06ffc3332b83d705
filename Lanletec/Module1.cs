/*
 * Keeps the load and unload bookkeeping of the module and declares the C runtime, C++ library,
 * Win32 and shell entry points it calls. It also lays out by hand the native objects behind a WPF
 * file-selection control. RunModuleStartup counts the domain and sets up an encoded exit list;
 * OnAppDomainUnload runs that list and, for the last domain, the process list. CFileSelectOpetion
 * is a COM object whose vtables are built from delegates. LoadFileSelect hosts a shell list and a
 * folder tree whose callbacks filter items through a red-black set of extensions and report
 * selections to an IFileOpenManagerUpdate handler. Layouts are read at fixed byte offsets, with
 * pointers 4 bytes apart.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using TreeNode = std.TreeNodeBase._Node;

internal unsafe partial class Module1
{
  /// <summary>
  /// Set to 1 through Interlocked.Exchange by the first OnAppDomainUnload that passes its check.
  /// The exit work therefore runs once, even though that handler is subscribed to both DomainUnload
  /// and ProcessExit. ClearExitInProgress resets it.
  /// </summary>
  [FixedAddressValueType]
  internal static int exitInProgress;

  /// <summary>
  /// ResetMainProgress puts this back to NotStarted; the other three progress fields below have
  /// reset methods of the same shape.
  /// </summary>
  [FixedAddressValueType]
  internal static CrtImplementationDetails.Progress.State mainProgress;

  [FixedAddressValueType]
  internal static bool needsCleanup;

  [FixedAddressValueType]
  internal static CrtImplementationDetails.Progress.State workerProgress;

  /// <summary>
  /// RunModuleInitializers sets this to 1 after subscribing OnAppDomainUnload. While it is 0 that
  /// handler returns at once, so an unload before initialization finished runs no exit routines.
  /// </summary>
  [FixedAddressValueType]
  internal static int exitRegistered;

  [FixedAddressValueType]
  internal static CrtImplementationDetails.Progress.State primaryProgress;

  [FixedAddressValueType]
  internal static CrtImplementationDetails.Progress.State secondaryProgress;

  /// <summary>
  /// Capacity of the domain exit list in routines. It is 32 once _initatexit_app_domain has
  /// allocated its 128-byte block, one 4-byte function pointer per slot.
  /// </summary>
  [FixedAddressValueType]
  internal static uint __exit_list_size_app_domain;

  /// <summary>
  /// Start of the domain exit list, stored as _encode_pointer returned it. Null means no list:
  /// _atexit_m_appdomain then fails with -1 and RunExitList returns at once.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe delegate*<void>* __onexitbegin_app_domain;

  /// <summary>
  /// Encoded pointer one slot past the last routine added. It equals the begin pointer while the
  /// list is empty and is advanced by _atexit_m_appdomain.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe delegate*<void>* __onexitend_app_domain;

  /// <summary>
  /// IntPtr form of a normal GCHandle to the domain's lock object, or null when none is held.
  /// StoreAppDomainValue allocates it and FreeAppDomainValue frees and clears it.
  /// </summary>
  [FixedAddressValueType]
  internal unsafe static void* appDomainHandle;

  /// <summary>
  /// Number of EnsureAppDomainValue calls not yet matched by a release. When ReleaseAppDomainLock
  /// or ReleaseAppDomainLockCount brings it to 0, the handle above is freed.
  /// </summary>
  [FixedAddressValueType]
  internal static int appDomainLockCount;

  /// <summary>
  /// How native startup went: the DllMain and vcclrit reasons stay uint.MaxValue until their
  /// entry points run.
  /// </summary>
  internal static uint __native_dllmain_reason = uint.MaxValue;

  /// <summary>
  /// IsVcclrItInitialized reports whether this differs from uint.MaxValue, and IsNativeStateUnset
  /// returns true whenever it does.
  /// </summary>
  internal static uint __native_vcclrit_reason = uint.MaxValue;

  /// <summary>
  /// OnProcessExit sets this back to __uninitialized after _cexit; IsStartupPending compares it
  /// only when IsNativeSetupRequired is true.
  /// </summary>
  internal static __enative_startup_state __native_startup_state;

  /// <summary>
  /// Cleared by OnProcessExit. IsStartupPending consults it only when IsVtableSetupRequired returns
  /// true.
  /// </summary>
  internal static bool vtablesInitialized;

  /// <summary>
  /// Cleared by OnProcessExit together with the flags next to it.
  /// </summary>
  internal static bool nativeInitialized;

  /// <summary>
  /// When true, OnProcessExit also calls _cexit and resets the startup state, then clears this flag
  /// so a second call skips that step.
  /// </summary>
  internal static bool nativeInitializedFromModule;

  /// <summary>
  /// Set by RunModuleInitializers once the domain exit list and the unload handler are in place;
  /// IsNativeModuleLoaded returns it.
  /// </summary>
  internal static bool nativeModuleLoaded;

  /// <summary>
  /// The number of application domains that have this module loaded.
  /// </summary>
  internal static int domainCount;

  /// <summary>
  /// The process exit list: begin and end are stored encoded, with room for exitListSize routines.
  /// </summary>
  internal static uint exitListSize;

  /// <summary>
  /// Encoded begin of the process exit list. _initatexit_m writes it, and _exit_callback consumes
  /// and clears it through RunExitList.
  /// </summary>
  internal static unsafe delegate*<void>* onExitBegin;

  /// <summary>
  /// Encoded end of the process exit list, one slot past its last routine; _initatexit_m sets it
  /// equal to the begin pointer.
  /// </summary>
  internal static unsafe delegate*<void>* onExitEnd;

  /// <summary>
  /// The facets registered for release at module exit, newest first.
  /// </summary>
  internal static unsafe std._Fac_node* facetListHead;

  /// <summary>
  /// Stages of native startup, held in __native_startup_state.
  /// </summary>
  internal enum __enative_startup_state
  {
    __uninitialized,
    __initializing,
    __initialized,
  }

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* _getFiberPtrId();

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void _amsg_exit(int rterrnum);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void __security_init_cookie();

  [DllImport("kernel32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void Sleep(uint dwMilliseconds);

  /// <summary>
  /// Every load failure in this class surfaces as a TypeLoadException. This overload keeps the
  /// exception that caused it as InnerException.
  /// </summary>
  internal static void ThrowModuleLoadException(string message, Exception innerException)
  {
    throw new TypeLoadException(message, innerException);
  }

  internal static void ThrowModuleLoadException(string message)
  {
    throw new TypeLoadException(message);
  }

  internal static void ThrowModuleLoadFailure()
  {
    throw new TypeLoadException("The C++ module failed to load.");
  }

  /// <summary>
  /// ExitAppDomainSafely calls this when undoing a failed load throws too. With both arguments null
  /// the AggregateException is empty, but the TypeLoadException is still thrown, so this method
  /// never returns normally.
  /// </summary>
  internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
  {
    // Both the load error and the error of the cleanup after it are kept; either may be missing.
    System.Collections.Generic.List<Exception> errors = new System.Collections.Generic.List<Exception>();
    if (innerException != null)
    {
      errors.Add(innerException);
    }
    if (nestedException != null)
    {
      errors.Add(nestedException);
    }
    throw new TypeLoadException("The C++ module failed to load.", new AggregateException(errors));
  }

  /// <summary>
  /// The same handler goes on both events, so OnAppDomainUnload can be called twice in one process;
  /// its exitInProgress exchange makes the second call do nothing. The event subscriptions keep the
  /// handler delegate reachable.
  /// </summary>
  internal static void RegisterModuleUninitializer(EventHandler handler)
  {
    AppDomain.CurrentDomain.DomainUnload += handler;
    AppDomain.CurrentDomain.ProcessExit += handler;
  }

  /// <summary>
  /// _cexit runs the C runtime's exit processing without ending the process. In this class only
  /// OnProcessExit calls it, and only when nativeInitializedFromModule is true.
  /// </summary>
  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void _cexit();

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "?terminate@@YAXXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void terminate();

  /// <summary>
  /// Writes only the int at byte 4 and returns the same pointer, so the call can be chained inside
  /// a constructor sequence.
  /// </summary>
  internal unsafe static std.locale.facet* InitFacet(std.locale.facet* facet)
  {
    // A new facet has no references yet; the derived facet sets its vtable.
    *(int*)((byte*)facet + 4) = 0;
    return facet;
  }

  /// <summary>
  /// This-call imports of the narrow std::string. e is the object being constructed, destroyed or
  /// read; it is passed as the hidden this argument and must point at storage of the string's full
  /// size.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??0?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@ABV01@@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.StdStringBase* ConstructNarrowString(std.StdStringBase* e, std.StdStringBase* other);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??1?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@XZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void DestroyNarrowString(std.StdStringBase* e);

  /// <summary>
  /// c_str returns a pointer into the string's own buffer, which stays valid until the string
  /// changes or is destroyed.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?c_str@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBEPBDXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern sbyte* NarrowStringCStr(std.StdStringBase* e);

  /// <summary>
  /// Pairs with delete below. The block is not zeroed, so the caller must write every field before
  /// reading it.
  /// </summary>
  internal unsafe static void* @new(uint size)
  {
    // Native objects of this module live in the process heap, freed by delete.
    return Marshal.AllocHGlobal((int)size).ToPointer();
  }

  internal unsafe static void delete(void* pointer)
  {
    if (pointer != null)
    {
      Marshal.FreeHGlobal(new IntPtr(pointer));
    }
  }

  /// <summary>
  /// Array and scalar blocks come from the same heap, so deleting an array needs no element count
  /// here.
  /// </summary>
  internal unsafe static void DeleteArray(void* pointer)
  {
    delete(pointer);
  }

  /// <summary>
  /// _Lockit takes one of the C++ library's global locks, chosen by kind number. Each LockitEnter
  /// must be matched by a LockitLeave with the same kind, as _Fac_tidy_m does in its finally block.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_Lockit_ctor@_Lockit@std@@SAXH@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void LockitEnter(int _Kind);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_Lockit_dtor@_Lockit@std@@SAXH@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void LockitLeave(int _Kind);

  /// <summary>
  /// Copy constructor and destructor of std::exception, again taking the object as the hidden this
  /// argument.
  /// </summary>
  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??0exception@std@@QAE@ABV01@@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.exception* ConstructException(std.exception* e, std.exception* other);

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??1exception@std@@UAE@XZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void DestroyException(std.exception* e);

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void abort();

  /// <summary>
  /// Every pointer stored in the exit-list fields goes through _encode_pointer, and it is read back
  /// with _decode_pointer before use.
  /// </summary>
  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void* _encode_pointer(void* ptr);

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void* _decode_pointer(void* ptr);

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void* _encoded_null();

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* pExPtrs);

  /// <summary>
  /// Builds a narrow std::string from a null-terminated char string.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??0?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@PBD@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.StdStringBase* ConstructNarrowString(std.StdStringBase* e, sbyte* _Ptr);

  /// <summary>
  /// Wide std::wstring constructors. StdString throughout this class is that wide string, and every
  /// one constructed must be released with DestroyWideString.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??0?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QAE@XZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.StdString* ConstructWideString(std.StdString* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??0?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QAE@PB_W@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.StdString* ConstructWideString(std.StdString* e, char* _Ptr);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??1?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QAE@XZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void DestroyWideString(std.StdString* e);

  /// <summary>
  /// Returns the string's own null-terminated buffer. The managed code here copies it with new
  /// string before the string is destroyed.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?c_str@?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QBEPB_WXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern char* WideStringCStr(std.StdString* e);

  /// <summary>
  /// The helper has no fields, so assignment only hands back the target. Several other Assign and
  /// Convert helpers below work the same way.
  /// </summary>
  internal unsafe static std.NativeMoveHelper* AssignMoveHelper(std.NativeMoveHelper* e, std.NativeMoveHelper* other)
  {
    return e;
  }

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?what@exception@std@@UBEPBDXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern sbyte* ExceptionWhat(std.exception* e);

  /// <summary>
  /// VariantCopy clears the destination before copying, so the destination must already hold a
  /// valid VARIANT. AssignComVariant sets its type to VT_EMPTY first for that reason.
  /// </summary>
  [DllImport("oleaut32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int VariantCopy(tagVARIANT* pvargDest, tagVARIANT* pvargSrc);

  /// <summary>
  /// SysAllocStringByteLen copies len bytes. ComBstrToWide pairs it with SysStringByteLen so that
  /// embedded null characters survive the copy.
  /// </summary>
  [DllImport("oleaut32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern char* SysAllocStringByteLen(sbyte* psz, uint len);

  [DllImport("oleaut32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern uint SysStringByteLen(char* bstr);

  /// <summary>
  /// The runtime's invalid-parameter handler. The iterator checks below call it when an iterator is
  /// unbound, out of range or compared across containers.
  /// </summary>
  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void _invalid_parameter_noinfo();

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void __CxxUnregisterExceptionObject(void* pObjectInfo, int exceptionNotRethrown);

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern int __CxxQueryExceptionSize();

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int __CxxDetectRethrow(void* pExceptionPointers);

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int __CxxRegisterExceptionObject(void* pExceptionPointers, void* pStorage);

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int __CxxExceptionFilter(void* pExceptionPointers, void* pType, int adjectives, void* pBuildObj);

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void _CxxThrowException(void* pExceptionObject, _s__ThrowInfo* pThrowInfo);

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??0exception@std@@QAE@XZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.exception* ConstructException(std.exception* e);

  [DllImport("msvcr90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??0exception@std@@QAE@ABQBD@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.exception* ConstructException(std.exception* e, sbyte** _What);

  /// <summary>
  /// Length in characters, not counting the terminator; str must be null-terminated.
  /// </summary>
  internal unsafe static uint GetWideStringValue(char* str)
  {
    return wcslen(str);
  }

  /// <summary>
  /// Compares one UTF-16 code unit by value.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool EqualWideChars(ushort* _Left, ushort* _Right)
  {
    return *_Left == *_Right;
  }

  internal static ushort GetDefaultWideChar()
  {
    // char_traits<wchar_t>::eof(): the value a stream gives when no character is available.
    return 0xFFFF;
  }

  /// <summary>
  /// ios_base state and flag imports. Of the two IosFlags overloads, one reads the flags and the
  /// other sets them and returns the previous value.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?good@ios_base@std@@QBE_NXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  public unsafe static extern bool IosGood(std.ios_base* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?rdstate@ios_base@std@@QBEHXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int IosRdState(std.ios_base* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?flags@ios_base@std@@QBEHXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int IosFlags(std.ios_base* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?flags@ios_base@std@@QAEHH@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int IosFlags(std.ios_base* e, int _Newfmtflags);

  /// <summary>
  /// The ??_D entry is the destructor that also tears down the virtual base, so it is the one to
  /// call for a complete stringstream built with ConstructStringStream.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??_D?$basic_stringstream@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QAEXXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void DestroyStringStream(std.WideStringStream* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?clear@?$basic_ios@_WU?$char_traits@_W@std@@@std@@QAEXH_N@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void IosClear(std.WideIos* e, int _State, [MarshalAs(UnmanagedType.U1)] bool _Reraise);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?rdbuf@?$basic_ios@_WU?$char_traits@_W@std@@@std@@QBEPAV?$basic_streambuf@_WU?$char_traits@_W@std@@@2@XZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.WideStreamBuf* IosRdBuf(std.WideIos* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??6?$basic_ostream@_WU?$char_traits@_W@std@@@std@@QAEAAV01@H@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.WideOStream* WriteInt(std.WideOStream* e, int _Val);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?flush@?$basic_ostream@_WU?$char_traits@_W@std@@@std@@QAEAAV12@XZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.WideOStream* FlushStream(std.WideOStream* e);

  /// <summary>
  /// A nonzero isMostDerived tells the constructor to build the virtual basic_ios base as well, as
  /// a complete object needs.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??0?$basic_stringstream@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QAE@H@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.WideStringStream* ConstructStringStream(std.WideStringStream* e, int _Mode, int isMostDerived);

  /// <summary>
  /// str() writes a new wstring into result and returns it; the caller must destroy that string.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?str@?$basic_stringstream@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QBE?AV?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@2@XZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.StdString* StringStreamStr(std.WideStringStream* e, std.StdString* result);

  /// <summary>
  /// sputc returns the character written, or the end-of-file value 0xFFFF (the one
  /// GetDefaultWideChar gives) on failure.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?sputc@?$basic_streambuf@_WU?$char_traits@_W@std@@@std@@QAEG_W@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern ushort StreamBufPutChar(std.WideStreamBuf* e, [MarshalAs(UnmanagedType.U2)] char _Ch);

  /// <summary>
  /// _Lock and _Unlock bracket writes to the buffer and must be paired.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?_Lock@?$basic_streambuf@_WU?$char_traits@_W@std@@@std@@UAEXXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void StreamBufLock(std.WideStreamBuf* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?fill@?$basic_ios@_WU?$char_traits@_W@std@@@std@@QBE_WXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U2)]
  public unsafe static extern char IosFill(std.WideIos* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?_Unlock@?$basic_streambuf@_WU?$char_traits@_W@std@@@std@@UAEXXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void StreamBufUnlock(std.WideStreamBuf* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?tie@?$basic_ios@_WU?$char_traits@_W@std@@@std@@QBEPAV?$basic_ostream@_WU?$char_traits@_W@std@@@2@XZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.WideOStream* IosTie(std.WideIos* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?_Osfx@?$basic_ostream@_WU?$char_traits@_W@std@@@std@@QAEXXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void StreamSuffix(std.WideOStream* e);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "?sputn@?$basic_streambuf@_WU?$char_traits@_W@std@@@std@@QAEHPB_WH@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int StreamBufPutN(std.WideStreamBuf* e, char* _Ptr, int _Count);

  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "?uncaught_exception@std@@YA_NXZ", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  public static extern bool IsUncaughtException();

  /// <summary>
  /// Win32 and shell imports follow. The pointer-sized wParam and lParam are declared as 32-bit
  /// values, matching the 4-byte pointers used by the layouts in this class.
  /// </summary>
  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern ushort RegisterClassW(tagWNDCLASSW* lpWndClass);

  [DllImport("gdi32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void* GetStockObject(int i);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern HICON__* LoadCursorW(HINSTANCE__* hInstance, char* lpCursorName);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int GetClientRect(HWND__* hWnd, tagRECT* lpRect);

  [DllImport("kernel32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern HINSTANCE__* GetModuleHandleW(char* lpModuleName);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern HWND__* CreateWindowExW(uint dwExStyle, char* lpClassName, char* lpWindowName, uint dwStyle, int X, int Y, int nWidth, int nHeight, HWND__* hWndParent, HMENU__* hMenu, HINSTANCE__* hInstance, void* lpParam);

  [DllImport("kernel32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern uint GetTickCount();

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int DefWindowProcW(HWND__* hWnd, uint Msg, uint wParam, int lParam);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int DestroyWindow(HWND__* hWnd);

  [DllImport("shlwapi.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int StrCmpIW(char* psz1, char* psz2);

  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int SHCreateItemFromParsingName(char* pszPath, IBindCtx* pbc, _GUID* riid, void** ppv);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int SetWindowPos(HWND__* hWnd, HWND__* hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

  /// <summary>
  /// Used for the reference count of CFileSelectOpetion at byte 16; both return the new value.
  /// </summary>
  [DllImport("kernel32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int InterlockedDecrement(int* Addend);

  [DllImport("kernel32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int InterlockedIncrement(int* Addend);

  /// <summary>
  /// QISearch walks a QITAB array until it reaches an entry with a null IID. For a match it adds
  /// the entry's offset to that, and AddRefs the interface it hands out.
  /// </summary>
  [DllImport("shlwapi.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int QISearch(void* that, QITAB* pqit, _GUID* riid, void** ppv);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern short GetKeyState(int nVirtKey);

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int _wcsnicmp(char* string1, char* string2, uint count);

  [DllImport("ole32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void CoTaskMemFree(void* pv);

  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int SHCreateShellItem(_ITEMIDLIST* pidlParent, IShellFolder* psfParent, _ITEMIDLIST* pidl, IShellItem** ppsi);

  [DllImport("comctl32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int ImageList_Destroy(_IMAGELIST* himl);

  [DllImport("comctl32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern HICON__* ImageList_GetIcon(_IMAGELIST* himl, int i, uint flags);

  [DllImport("comctl32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int ImageList_Add(_IMAGELIST* himl, HBITMAP__* hbmImage, HBITMAP__* hbmMask);

  [DllImport("comctl32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern _IMAGELIST* ImageList_Create(int cx, int cy, uint flags, int cInitial, int cGrow);

  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern uint SHGetFileInfoW(char* pszPath, uint dwFileAttributes, _SHFILEINFOW* psfi, uint cbFileInfo, uint uFlags);

  [DllImport("shlwapi.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int StrRetToBufW(_STRRET* pstr, _ITEMIDLIST* pidl, char* pszBuf, uint cchBuf);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern HWND__* SetFocus(HWND__* hWnd);

  [DllImport("kernel32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void OutputDebugStringW(char* lpOutputString);

  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int SHGetDesktopFolder(IShellFolder** ppshf);

  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int SHGetMalloc(IMalloc** ppMalloc);

  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int SHCreateItemFromIDList(_ITEMIDLIST* pidl, _GUID* riid, void** ppv);

  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void ILFree(_ITEMIDLIST* pidl);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int SendMessageW(HWND__* hWnd, uint Msg, uint wParam, int lParam);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern HWND__* GetWindow(HWND__* hWnd, uint uCmd);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int ShowWindow(HWND__* hWnd, int nCmdShow);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern HWND__* FindWindowExW(HWND__* hWndParent, HWND__* hWndChildAfter, char* lpszClass, char* lpszWindow);

  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int SHCreateItemInKnownFolder(_GUID* kfid, uint dwKFFlags, char* pszItem, _GUID* riid, void** ppv);

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int GetWindowRect(HWND__* hWnd, tagRECT* lpRect);

  [DllImport("ole32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int CoCreateInstance(_GUID* rclsid, IUnknown* pUnkOuter, uint dwClsContext, _GUID* riid, void** ppv);

  [DllImport("shlwapi.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int IUnknown_SetSite(IUnknown* punk, IUnknown* punkSite);

  /// <summary>
  /// Used by IsEqualGUID for a 16-byte comparison.
  /// </summary>
  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int memcmp(void* buffer1, void* buffer2, uint count);

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern uint wcslen(char* str);

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern void* memset(void* dest, int c, uint count);

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern uint wcsnlen(char* str, uint numberOfElements);

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int memcpy_s(void* dest, uint destSize, void* src, uint count);

  /// <summary>
  /// Copy constructor of the wide string, used when a key is copied into a new set node.
  /// </summary>
  [DllImport("msvcp90.dll", ExactSpelling = false, CallingConvention = CallingConvention.ThisCall, EntryPoint = "??0?$basic_string@_WU?$char_traits@_W@std@@V?$allocator@_W@2@@std@@QAE@ABV01@@Z", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern std.StdString* ConstructWideString(std.StdString* e, std.StdString* other);

  /// <summary>
  /// Compares the two strings as ordinal UTF-16 code units, the order the filter set is kept in.
  /// Each side is copied into a managed string up to its first null character. Example: ".MP3"
  /// sorts before ".mp3" because 'M' is 0x4D and 'm' is 0x6D.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool WideStringLess(std.StdString* _Left, std.StdString* _Right)
  {
    return string.CompareOrdinal(new string(WideStringCStr(_Left)), new string(WideStringCStr(_Right))) < 0;
  }

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int _wcslwr_s(char* str, uint numberOfElements);

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int wcscpy_s(char* dest, uint destSize, char* src);

  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int _wsplitpath_s(char* path, char* drive, uint driveNumberOfElements, char* dir, uint dirNumberOfElements, char* fname, uint nameNumberOfElements, char* ext, uint extNumberOfElements);

  /// <summary>
  /// The managed concatenation is pinned only for the constructor call, which copies the characters
  /// into e; e must be unconstructed storage.
  /// </summary>
  internal unsafe static std.StdString* ConcatWideString(std.StdString* e, char* _Left, std.StdString* _Right)
  {
    fixed (char* text = new string(_Left) + new string(WideStringCStr(_Right)))
    {
      return ConstructWideString(e, text);
    }
  }

  [DllImport("kernel32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int lstrlenW(char* lpString);

  /// <summary>
  /// wcschr returns a pointer to the first occurrence of c, or null. Searching for the null
  /// character finds the terminator.
  /// </summary>
  [DllImport("msvcrt.dll", ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcschr", PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern char* FindWideCharNative(char* str, [MarshalAs(UnmanagedType.U2)] char c);

  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern _ITEMIDLIST* ILFindLastID(_ITEMIDLIST* pidl);

  /// <summary>
  /// SHILCreateFromPath allocates the ID list and the caller frees it with ILFree, as
  /// InitShellProxy and DisposeShellProxy do.
  /// </summary>
  [DllImport("shell32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int SHILCreateFromPath(char* pszPath, _ITEMIDLIST** ppidl, uint* rgfInOut);

  /// <summary>
  /// The reasons below are DllMain reason codes: 1 is process attach and 0 is process detach.
  /// uint.MaxValue means no call was recorded.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsDllMainInitialized()
  {
    return __native_dllmain_reason != uint.MaxValue;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsDllMainProcessAttach()
  {
    return __native_dllmain_reason == 1;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsDllMainProcessDetach()
  {
    return __native_dllmain_reason == 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsVcclrItInitialized()
  {
    return __native_vcclrit_reason != uint.MaxValue;
  }

  /// <summary>
  /// Traced case by case: no DllMain reason gives true; a recorded vcclrit reason gives true;
  /// process attach gives false; process detach gives false; any other reason, such as thread
  /// attach (2), gives true.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsNativeStateUnset()
  {
    if (__native_dllmain_reason == uint.MaxValue)
    {
      return true;
    }
    if (__native_vcclrit_reason != uint.MaxValue)
    {
      return true;
    }
    if (__native_dllmain_reason == 1)
    {
      return false;
    }
    return __native_dllmain_reason != 0;
  }

  /// <summary>
  /// Ignores the cookie and returns 0.
  /// </summary>
  internal static unsafe int NoOpCookieCallback(void* cookie)
  {
    GC.KeepAlive(int.MaxValue);
    return 0;
  }

  /// <summary>
  /// Both IsVtableSetupRequired and IsNativeSetupRequired return false here, so neither condition
  /// can hold and this returns false.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsStartupPending()
  {
    if (IsVtableSetupRequired() && !vtablesInitialized)
    {
      return true;
    }
    if (IsNativeSetupRequired() && !nativeInitialized && __native_startup_state == __enative_startup_state.__uninitialized)
    {
      return true;
    }
    return false;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsNativeModuleLoaded()
  {
    return nativeModuleLoaded;
  }

  /// <summary>
  /// These setters each put one flag or progress state back to its start value; none of them
  /// touches the exit lists.
  /// </summary>
  internal static void ClearExitRegistered()
  {
    exitRegistered = 0;
  }

  internal static void ClearExitInProgress()
  {
    exitInProgress = 0;
  }

  internal static void ClearNeedsCleanup()
  {
    needsCleanup = false;
  }

  internal static void ResetPrimaryProgress()
  {
    primaryProgress = CrtImplementationDetails.Progress.State.NotStarted;
  }

  internal static void ResetWorkerProgress()
  {
    workerProgress = CrtImplementationDetails.Progress.State.NotStarted;
  }

  internal static void ResetSecondaryProgress()
  {
    secondaryProgress = CrtImplementationDetails.Progress.State.NotStarted;
  }

  internal static void ResetMainProgress()
  {
    mainProgress = CrtImplementationDetails.Progress.State.NotStarted;
  }

  /// <summary>
  /// The message is set before the step, so if InitializeDefaultAppDomain throws, the handler in
  /// RunModuleStartup reports this text. e must already hold a handle from AllocLanguageSupport.
  /// </summary>
  internal static unsafe void ReportDefaultAppDomainLoadFailure(CrtImplementationDetails.LanguageSupport* e)
  {
    SetGCHandleMessage((StringRoot*)e, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
    InitializeDefaultAppDomain();
  }

  /// <summary>
  /// Same pattern for subscribing the unload handler: the message first, then the step it
  /// describes.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void ReportUnloadRegistrationFailure(CrtImplementationDetails.LanguageSupport* e)
  {
    SetGCHandleMessage((StringRoot*)e, "The C++ module failed to load during registration for the unload events.\n");
    RegisterModuleUninitializer(new EventHandler(OnAppDomainUnload));
  }

  internal static void RunAppExitCallback()
  {
    _app_exit_callback();
  }

  /// <summary>
  /// The cookie is ignored and 0 is returned. The process exit list runs first, then the flags are
  /// cleared, so a later call finds an empty list and skips _cexit.
  /// </summary>
  internal static unsafe int OnProcessExit(void* cookie)
  {
    _exit_callback();
    vtablesInitialized = false;
    if (nativeInitializedFromModule)
    {
      // _cexit runs only when the module itself started the native runtime, and the state is reset
      // so that a later start would begin again.
      _cexit();
      __native_startup_state = __enative_startup_state.__uninitialized;
      nativeInitializedFromModule = false;
    }
    nativeInitialized = false;
    return 0;
  }

  /// <summary>
  /// Subscribed to both DomainUnload and ProcessExit. Example with two domains loaded: domainCount
  /// is 2. The first unload brings it to 1 and runs only that domain's list. The last unload brings
  /// it to 0 and also runs CleanupModule.
  /// </summary>
  [PrePrepareMethod]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static void OnAppDomainUnload(object source, EventArgs arguments)
  {
    // Interlocked.Exchange returns the old value, so only the first caller with exitRegistered set
    // sees 0 and goes on.
    if (exitRegistered != 0 && Interlocked.Exchange(ref exitInProgress, 1) == 0)
    {
      // The count is taken before the domain list runs, so the decision about process cleanup does
      // not depend on what those routines do.
      bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
      _app_exit_callback();
      if (lastDomain)
      {
        CleanupModule();
      }
    }
  }

  /// <summary>
  /// Undoes the domainCount increment of a failed RunModuleStartup and runs the exit lists it would
  /// have run at unload. Anything thrown here is folded, with the original failure, into one
  /// TypeLoadException.
  /// </summary>
  [DebuggerStepThrough]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static unsafe void ExitAppDomainSafely(CrtImplementationDetails.LanguageSupport* e, Exception innerException)
  {
    try
    {
      bool lastDomain = Interlocked.Decrement(ref domainCount) == 0;
      RunAppExitCallback();
      if (lastDomain)
      {
        CleanupModule();
      }
    }
    catch (Exception ex)
    {
      ThrowNestedModuleLoadException(innerException, ex);
    }
    catch
    {
      ThrowNestedModuleLoadException(innerException, null);
    }
  }

  /// <summary>
  /// Loads the module into the current domain. The domain is counted before RunModuleInitializers
  /// runs. A failure after counting is undone through ExitAppDomainSafely, and then a
  /// TypeLoadException carrying the last step message is thrown.
  /// </summary>
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [DebuggerStepThrough]
  internal static unsafe void RunModuleStartup(CrtImplementationDetails.LanguageSupport* e)
  {
    bool counted = false;
    // The constrained region makes the finally block below run to completion even under a thread
    // abort, so domainCount and counted stay in step.
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      SetGCHandleMessage((StringRoot*)e, "The C++ module failed to load.\n");
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
      }
      finally
      {
        // Incrementing inside the finally keeps an asynchronous exception from landing between the
        // count and the counted flag.
        Interlocked.Increment(ref domainCount);
        counted = true;
      }
      RunModuleInitializers(e);
    }
    catch (Exception ex)
    {
      // Only a counted domain is uncounted. If that cleanup throws, the nested exception from
      // ExitAppDomainSafely replaces the one on the next line.
      if (counted)
      {
        ExitAppDomainSafely(e, ex);
      }
      // The message is whatever the last SetGCHandleMessage stored, so it names the step that
      // failed.
      ThrowModuleLoadException(GetGCHandleMessage((StringRoot*)e), ex);
    }
    catch
    {
      if (counted)
      {
        ExitAppDomainSafely(e, null);
      }
      ThrowModuleLoadException(GetGCHandleMessage((StringRoot*)e), null);
    }
  }

  /// <summary>
  /// The LanguageSupport object starts with the GC handle slot used for step messages. This must
  /// run before RunModuleStartup and be paired with FreeLanguageSupport.
  /// </summary>
  internal static unsafe CrtImplementationDetails.LanguageSupport* AllocLanguageSupport(CrtImplementationDetails.LanguageSupport* e)
  {
    AllocGCHandle((StringRoot*)e);
    return e;
  }

  internal static unsafe void FreeLanguageSupport(CrtImplementationDetails.LanguageSupport* e)
  {
    FreeGCHandle((StringRoot*)e);
  }

  /// <summary>
  /// Allocates a normal handle with no target and stores its IntPtr in the first pointer-sized slot
  /// of e.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe StringRoot* AllocGCHandle(StringRoot* e)
  {
    IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
    *(void**)e = intPtr.ToPointer();
    return e;
  }

  /// <summary>
  /// Frees the handle and zeroes the slot. A zero slot does not convert to a valid GCHandle, so
  /// this must run once per allocation.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void FreeGCHandle(StringRoot* e)
  {
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    gCHandle.Free();
    *(void**)e = null;
  }

  /// <summary>
  /// Replaces the handle's target. The handle itself stays, so no allocation happens per step.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe StringRoot* SetGCHandleMessage(StringRoot* e, string message)
  {
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    gCHandle.Target = message;
    return e;
  }

  internal static unsafe string GetGCHandleMessage(StringRoot* e)
  {
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    return (string)gCHandle.Target;
  }

  internal static unsafe std._Container_base_aux* AssignContainerBaseAux(std._Container_base_aux* e, std._Container_base_aux* other)
  {
    return e;
  }

  /// <summary>
  /// The message std::string sits 12 bytes into the logic_error object; c_str returns its buffer,
  /// valid while the exception lives.
  /// </summary>
  internal static unsafe sbyte* GetLogicErrorMessage(std.logic_error* e)
  {
    return NarrowStringCStr((std.StdStringBase*)((byte*)e + 12));
  }

  /// <summary>
  /// Same layout as logic_error: the message string is at byte 12.
  /// </summary>
  internal static unsafe sbyte* GetRuntimeErrorMessage(std.runtime_error* e)
  {
    return NarrowStringCStr((std.StdStringBase*)((byte*)e + 12));
  }

  /// <summary>
  /// Adds pf to the domain exit list. A missing or full list is treated as fatal, and the process
  /// is aborted rather than losing the routine.
  /// </summary>
  internal static unsafe void _AtModuleExit_m(delegate*<void> pf)
  {
    if (_atexit_m_appdomain(pf) != 0)
    {
      abort();
    }
  }

  /// <summary>
  /// Fac_node layout: the next pointer at byte 0 and the facet pointer at byte 4.
  /// </summary>
  internal static unsafe std._Fac_node* InitFacetNode(std._Fac_node* e, std._Fac_node* _Nextarg, std.locale.facet* _Facptrarg)
  {
    *(std._Fac_node**)e = _Nextarg;
    *(std.locale.facet**)((byte*)e + 4) = _Facptrarg;
    return e;
  }

  /// <summary>
  /// Runs from the domain exit list that RegisterFacet enrolls it in. Under library lock 0 it pops
  /// each node from the head and deletes it together with its facet, leaving facetListHead null.
  /// </summary>
  internal static unsafe void _Fac_tidy_m()
  {
    int lockKind = 0;
    bool locked = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
      }
      finally
      {
        // Taking the lock in the finally of an empty try keeps the lock and the locked flag in
        // step, so the outer finally releases only a lock that was taken.
        LockitEnter(lockKind);
        locked = true;
      }
      while (facetListHead != null)
      {
        std._Fac_node* node = facetListHead;
        // The head moves on before the node is deleted, so the list never points at freed memory.
        facetListHead = *(std._Fac_node**)facetListHead;
        DeleteFacetNode(node, 1u);
      }
    }
    finally
    {
      if (locked)
      {
        LockitLeave(lockKind);
      }
    }
  }

  /// <summary>
  /// Bit 1 of flags also frees the node's memory after destroying it. With 0 the node is only
  /// destroyed, which still releases its facet.
  /// </summary>
  internal static unsafe void* DeleteFacetNode(std._Fac_node* e, uint flags)
  {
    DestroyFacetNode(e);
    if ((flags & 1u) != 0u)
    {
      delete(e);
    }
    return e;
  }

  /// <summary>
  /// Pushes e onto the facet list, newest first. The first registration into an empty list enrolls
  /// _Fac_tidy_m with the domain exit list. Tidying empties the list, so a later registration
  /// enrolls it again.
  /// </summary>
  internal static unsafe void RegisterFacet(std.locale.facet* e)
  {
    if (facetListHead == null)
    {
      _AtModuleExit_m(&_Fac_tidy_m);
    }
    // Eight bytes: the next pointer and the facet pointer, four bytes each.
    std._Fac_node* node = (std._Fac_node*)@new(8u);
    bool constructed = false;
    std._Fac_node* result;
    try
    {
      if (node != null)
      {
        *(std._Fac_node**)node = facetListHead;
        *(std.locale.facet**)((byte*)node + 4) = e;
        result = node;
      }
      else
      {
        result = null;
      }
      // constructed is set only once the node is filled in. If filling it throws, the finally
      // frees the node.
      constructed = true;
    }
    finally
    {
      if (!constructed)
      {
        delete(node);
      }
    }
    facetListHead = result;
  }

  internal static unsafe std.NativeCopyHelper* AssignNativeCopyHelper(std.NativeCopyHelper* e, std.NativeCopyHelper* other)
  {
    return e;
  }

  /// <summary>
  /// Returns the stored handle boxed as a GCHandle, or null when no handle is held.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe ValueType GetAppDomainValue()
  {
    if (appDomainHandle != null)
    {
      return GCHandle.FromIntPtr(new IntPtr(appDomainHandle));
    }
    return null;
  }

  /// <summary>
  /// Stores value behind a new normal GCHandle in appDomainHandle.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void SetAppDomainValue(object value)
  {
    appDomainHandle = null;
    StoreAppDomainValue(value);
  }

  /// <summary>
  /// True only when a handle is held and its target is not null.
  /// </summary>
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool HasAppDomainValue()
  {
    return GetAppDomainLockObject() != null;
  }

  /// <summary>
  /// Counts one more user of the domain lock object, creating the object on first use. Example:
  /// from nothing, the first call creates it and leaves the count at 1; a second call only raises
  /// it to 2.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void EnsureAppDomainValue()
  {
    if (!HasAppDomainValue())
    {
      object lockObject = new object();
      appDomainHandle = null;
      StoreAppDomainValue(lockObject);
      appDomainLockCount = 0;
    }
    appDomainLockCount = appDomainLockCount + 1;
  }

  /// <summary>
  /// Drops one use. At 0 the handle is freed, and the next EnsureAppDomainValue makes a new lock
  /// object.
  /// </summary>
  [DebuggerStepThrough]
  internal static void ReleaseAppDomainLock()
  {
    appDomainLockCount = appDomainLockCount - 1;
    if (appDomainLockCount == 0)
    {
      FreeAppDomainValue();
    }
  }

  /// <summary>
  /// Monitor.Enter throws ArgumentNullException when no lock object exists, so EnsureAppDomainValue
  /// must have run first.
  /// </summary>
  [DebuggerStepThrough]
  internal static void EnterAppDomainLock()
  {
    Monitor.Enter(GetAppDomainLockObject());
  }

  [DebuggerStepThrough]
  internal static void ExitAppDomainLock()
  {
    Monitor.Exit(GetAppDomainLockObject());
  }

  /// <summary>
  /// Enters only when a lock object exists and reports whether it did; a caller should exit only
  /// after true.
  /// </summary>
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryEnterAppDomainLock()
  {
    bool entered = false;
    if (HasAppDomainValue())
    {
      Monitor.Enter(GetAppDomainLockObject());
      entered = true;
    }
    return entered;
  }

  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryExitAppDomainLock()
  {
    bool exited = false;
    if (HasAppDomainValue())
    {
      Monitor.Exit(GetAppDomainLockObject());
      exited = true;
    }
    return exited;
  }

  /// <summary>
  /// Adds a use of the lock object and reports whether it exists afterwards.
  /// </summary>
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool EnsureAppDomainReady()
  {
    EnsureAppDomainValue();
    return HasAppDomainValue();
  }

  /// <summary>
  /// Same as ReleaseAppDomainLock.
  /// </summary>
  [DebuggerStepThrough]
  internal static void ReleaseAppDomainLockCount()
  {
    appDomainLockCount = appDomainLockCount - 1;
    if (appDomainLockCount == 0)
    {
      FreeAppDomainValue();
    }
  }

  /// <summary>
  /// Sets up the process exit list: 128 bytes give 32 slots of 4-byte function pointers, with begin
  /// and end equal while empty. Returns 1 on success and 0 when no lock object could be obtained.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe int _initatexit_m()
  {
    int result = 0;
    if (EnsureAppDomainReady())
    {
      IntPtr block = Marshal.AllocHGlobal(128);
      onExitBegin = (delegate*<void>*)_encode_pointer(block.ToPointer());
      onExitEnd = onExitBegin;
      exitListSize = 32u;
      result = 1;
    }
    return result;
  }

  /// <summary>
  /// Does the same for the current domain's list, but returns 1 even when no list was made;
  /// _atexit_m_appdomain then fails for lack of one.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe int _initatexit_app_domain()
  {
    if (EnsureAppDomainReady())
    {
      IntPtr block = Marshal.AllocHGlobal(128);
      __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(block.ToPointer());
      __onexitend_app_domain = __onexitbegin_app_domain;
      __exit_list_size_app_domain = 32u;
    }
    return 1;
  }

  [DebuggerStepThrough]
  internal static ModuleHandle GetThisModuleHandle()
  {
    return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
  }

  /// <summary>
  /// The argument carries a metadata method token, not a real pointer. It is resolved in this
  /// module, and its native entry point is returned.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
  {
    ModuleHandle moduleHandle = GetThisModuleHandle();
    RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
    IntPtr functionPointer = methodHandle.GetFunctionPointer();
    return (delegate*<void*>)functionPointer.ToPointer();
  }

  /// <summary>
  /// Placement new: returns _Where and ignores size, because the object is built in storage the
  /// caller already owns.
  /// </summary>
  internal static unsafe void* @new(uint size, void* _Where)
  {
    return _Where;
  }

  /// <summary>
  /// Placement delete frees nothing.
  /// </summary>
  internal static unsafe void delete(void* e, void* where)
  {
  }

  /// <summary>
  /// An _Aux_cont is one pointer back to its container; iterators reach their container through it.
  /// </summary>
  internal static unsafe std._Aux_cont* SetAuxContainer(std._Aux_cont* e, std._Container_base_aux* _Pcont)
  {
    *(std._Container_base_aux**)e = _Pcont;
    return e;
  }

  internal static unsafe std._Container_base_aux* GetAuxContainer(std._Aux_cont* e)
  {
    return *(std._Container_base_aux**)e;
  }

  internal static unsafe std._Container_base_aux* InitContainerBaseAux(std._Container_base_aux* e)
  {
    return e;
  }

  internal static unsafe void DisposeContainerBaseAux(std._Container_base_aux* e)
  {
  }

  /// <summary>
  /// An iterator's first slot holds the _Aux_cont of its container. Null marks an unbound iterator,
  /// which IsIteratorValid reports as invalid.
  /// </summary>
  internal static unsafe std._Iterator_base_aux* ResetIteratorBaseAux(std._Iterator_base_aux* e)
  {
    *(void**)e = null;
    return e;
  }

  /// <summary>
  /// Copies the container's first slot, its _Aux_cont pointer, into the iterator, so every iterator
  /// of one container holds the same value.
  /// </summary>
  internal static unsafe void BindIteratorToContainer(std._Iterator_base_aux* e, std._Container_base_aux* _Pcont)
  {
    *(void**)e = *(void**)_Pcont;
  }

  /// <summary>
  /// Despite the name, this compares the bound _Aux_cont pointers, that is, whether both iterators
  /// belong to the same container. The callers compare positions themselves.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsSameIteratorPosition(std._Iterator_base_aux* e, std._Iterator_base_aux* _Other)
  {
    return *(void**)e == *(void**)_Other;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsIteratorValid(std._Iterator_base_aux* e)
  {
    return *(void**)e != null;
  }

  /// <summary>
  /// The HRESULT is the first field of the exception object.
  /// </summary>
  internal static unsafe ATL.CAtlException* SetAtlExceptionHResult(ATL.CAtlException* e, int hr)
  {
    *(int*)e = hr;
    return e;
  }

  /// <summary>
  /// The copy takes its own reference through InitComPtrBase.
  /// </summary>
  internal static unsafe ATL.CComPtr* CopyComPtr(ATL.CComPtr* e, ATL.CComPtr* lp)
  {
    InitComPtrBase((ATL.CComPtrBase*)e, *(IUnknown**)lp);
    return e;
  }

  internal static unsafe ATL.UnknownQIPtr* CopyUnknownQIPtr(ATL.UnknownQIPtr* e, ATL.UnknownQIPtr* lp)
  {
    InitUnknownPtr((ATL.UnknownPtr*)e, *(IUnknown**)lp);
    return e;
  }

  internal static unsafe void DisposeUnknownPtr(ATL.UnknownPtr* e)
  {
    ReleaseUnknownPtrBase((ATL.UnknownPtrBase*)e);
  }

  /// <summary>
  /// Copies the BSTR of src into e. When src holds a string but the copy came back null, the
  /// allocation failed, and E_OUTOFMEMORY is thrown.
  /// </summary>
  internal static unsafe ATL.CComBSTR* AssignComBstr(ATL.CComBSTR* e, ATL.CComBSTR* src)
  {
    *(char**)e = ComBstrToWide(src);
    if (!IsComBstrEmpty(src) && IsComBstrEmpty(e))
    {
      ThrowAtlHResult(-2147024882);
    }
    return e;
  }

  /// <summary>
  /// Returns a new BSTR that the caller owns. An empty source gives null; otherwise the copy has
  /// the same byte length, so embedded null characters are kept.
  /// </summary>
  internal static unsafe char* ComBstrToWide(ATL.CComBSTR* e)
  {
    char* copy;
    if (IsComBstrEmpty(e))
    {
      copy = null;
    }
    else if (*(char**)e != null)
    {
      copy = SysAllocStringByteLen((sbyte*)*(char**)e, SysStringByteLen(*(char**)e));
    }
    else
    {
      copy = SysAllocStringByteLen(null, 0u);
    }
    return copy;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsComBstrEmpty(ATL.CComBSTR* e)
  {
    return *(char**)e == null;
  }

  /// <summary>
  /// The type field is set to VT_EMPTY before the copy, so VariantCopy's clearing of the
  /// destination finds nothing to free.
  /// </summary>
  internal static unsafe ATL.CComVariant* AssignComVariant(ATL.CComVariant* e, ATL.CComVariant* varSrc)
  {
    *(short*)e = 0;
    SetVariantFromSource(e, (tagVARIANT*)varSrc);
    return e;
  }

  internal static unsafe int CopyVariant(ATL.CComVariant* e, tagVARIANT* pSrc)
  {
    return VariantCopy((tagVARIANT*)e, pSrc);
  }

  /// <summary>
  /// On failure the destination becomes a VT_ERROR (10) variant holding the HRESULT at byte 8, and
  /// then the HRESULT is thrown as an exception.
  /// </summary>
  internal static unsafe void SetVariantFromSource(ATL.CComVariant* e, tagVARIANT* pSrc)
  {
    int hr = CopyVariant(e, pSrc);
    if (hr < 0)
    {
      *(short*)e = 10;
      *(int*)((byte*)e + 8) = hr;
      ThrowAtlHResult(hr);
    }
  }

  /// <summary>
  /// Destroys the vector; bit 1 of flags also frees its memory.
  /// </summary>
  internal static unsafe void* DeleteVector(std.NativeVector* e, uint flags)
  {
    DestroyVector(e);
    if ((flags & 1u) != 0u)
    {
      delete(e);
    }
    return e;
  }

  internal static unsafe ATL.UnknownPtr* InitUnknownPtr(ATL.UnknownPtr* e, IUnknown* lp)
  {
    InitUnknownPtrBase((ATL.UnknownPtrBase*)e, lp);
    return e;
  }

  /// <summary>
  /// Vector layout: the _Aux_cont pointer at byte 0 and the allocator at byte 8. The first element
  /// pointer is at 12, one past the last element at 16, and the end of storage at 20. Elements are
  /// 4-byte GC handle roots.
  /// </summary>
  internal static unsafe std.VectorIterator* VectorBegin(std.NativeVector* e, std.VectorIterator* result)
  {
    InitMutableVectorIterator(result, *(IntPtrRoot**)((byte*)e + 12), (std._Container_base_aux*)e);
    return result;
  }

  internal static unsafe std.VectorIterator* VectorEnd(std.NativeVector* e, std.VectorIterator* result)
  {
    InitMutableVectorIterator(result, *(IntPtrRoot**)((byte*)e + 16), (std._Container_base_aux*)e);
    return result;
  }

  /// <summary>
  /// Checked dereference: the iterator must be bound and must point before the container's
  /// last-element pointer at byte 16; otherwise the invalid-parameter handler runs.
  /// </summary>
  internal static unsafe IntPtrRoot* DereferenceVectorIterator(std.VectorConstIterator* e)
  {
    if (!IsIteratorValid((std._Iterator_base_aux*)e))
    {
      _invalid_parameter_noinfo();
    }
    if (*(byte**)((byte*)e + 4) >= *(byte**)((byte*)GetIteratorContainer((std._Iterator_base_aux*)e) + 16))
    {
      _invalid_parameter_noinfo();
    }
    return *(IntPtrRoot**)((byte*)e + 4);
  }

  /// <summary>
  /// Moves forward one 4-byte element after the same checks, so stepping forward from end is
  /// reported.
  /// </summary>
  internal static unsafe std.VectorConstIterator* IncrementVectorIterator(std.VectorConstIterator* e)
  {
    if (!IsIteratorValid((std._Iterator_base_aux*)e))
    {
      _invalid_parameter_noinfo();
    }
    if (*(byte**)((byte*)e + 4) >= *(byte**)((byte*)GetIteratorContainer((std._Iterator_base_aux*)e) + 16))
    {
      _invalid_parameter_noinfo();
    }
    *(byte**)((byte*)e + 4) += 4;
    return e;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool AreVectorIteratorsDifferent(std.VectorConstIterator* e, std.VectorConstIterator* _Right)
  {
    return !AreVectorIteratorsEqual(e, _Right);
  }

  /// <summary>
  /// Boxes value into a new normal GCHandle, whose IntPtr fills the root's only slot.
  /// </summary>
  internal static unsafe IntPtrRoot* AllocIntPtrRoot(IntPtrRoot* e, nint value)
  {
    IntPtr intPtr = (IntPtr)GCHandle.Alloc(value);
    *(void**)e = intPtr.ToPointer();
    return e;
  }

  /// <summary>
  /// The copy gets its own handle to the same target, so freeing either root leaves the other
  /// valid.
  /// </summary>
  internal static unsafe IntPtrRoot* CopyIntPtrRoot(IntPtrRoot* e, IntPtrRoot* source)
  {
    GCHandle sourceHandle = (GCHandle)new IntPtr(*(void**)source);
    IntPtr intPtr = (IntPtr)GCHandle.Alloc(sourceHandle.Target);
    *(void**)e = intPtr.ToPointer();
    return e;
  }

  /// <summary>
  /// Frees the handle and zeroes the slot; the slot must hold a live handle when this is called.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void FreeIntPtrRoot(IntPtrRoot* e)
  {
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    gCHandle.Free();
    *(void**)e = null;
  }

  /// <summary>
  /// Unboxes the handle's target, which must be a boxed nint.
  /// </summary>
  internal static unsafe nint GetIntPtrRootValue(IntPtrRoot* e)
  {
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    return (nint)gCHandle.Target;
  }

  internal static unsafe void DisposeVectorStorage(std.VectorStorage* e)
  {
    DisposeVectorStorageBase((std.VectorStorageBase*)e);
  }

  /// <summary>
  /// Capacity is (end of storage - first) / 4, and a vector with no storage gives 0. Example: first
  /// at 0x1000 and end at 0x1010 give 16 &gt;&gt; 2 = 4.
  /// </summary>
  internal static unsafe uint GetVectorCapacity(std.NativeVector* e)
  {
    int capacity;
    if (*(int*)((byte*)e + 12) == 0)
    {
      capacity = 0;
    }
    else
    {
      capacity = *(int*)((byte*)e + 20) - *(int*)((byte*)e + 12) >> 2;
    }
    return (uint)capacity;
  }

  /// <summary>
  /// Size is (last - first) / 4; an empty vector with both pointers null gives 0.
  /// </summary>
  internal static unsafe uint GetVectorSize(std.NativeVector* e)
  {
    return (uint)(*(int*)((byte*)e + 16) - *(int*)((byte*)e + 12) >> 2);
  }

  /// <summary>
  /// Resets the three pointers, then allocates room for _Capacity elements without constructing
  /// any. Returns false for 0 and throws above GetVectorMaxSize. Example: _Capacity 3 gives first =
  /// last = p and end = p + 12.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ReserveVectorCapacity(std.NativeVector* e, uint _Capacity)
  {
    *(int*)((byte*)e + 12) = 0;
    *(int*)((byte*)e + 16) = 0;
    *(int*)((byte*)e + 20) = 0;
    bool allocated;
    if (_Capacity == 0u)
    {
      allocated = false;
    }
    else
    {
      if (GetVectorMaxSize(e) < _Capacity)
      {
        ThrowVectorTooLong();
      }
      else
      {
        *(IntPtrRoot**)((byte*)e + 12) = AllocateVectorStorage((std.NativeSwapHelper*)((byte*)e + 8), _Capacity);
        *(IntPtrRoot**)((byte*)e + 16) = *(IntPtrRoot**)((byte*)e + 12);
        *(IntPtrRoot**)((byte*)e + 20) = (IntPtrRoot*)(*(byte**)((byte*)e + 12) + (int)_Capacity * 4);
      }
      allocated = true;
    }
    return allocated;
  }

  /// <summary>
  /// Frees each element's handle, then the storage, and leaves the vector empty with all three
  /// pointers zero. For an empty vector only the pointers are rewritten.
  /// </summary>
  internal static unsafe void ClearVector(std.NativeVector* e)
  {
    if (*(int*)((byte*)e + 12) != 0)
    {
      DestroyVectorRange(e, *(IntPtrRoot**)((byte*)e + 12), *(IntPtrRoot**)((byte*)e + 16));
      FreeVectorStorage((std.NativeSwapHelper*)((byte*)e + 8), *(IntPtrRoot**)((byte*)e + 12), (uint)(*(int*)((byte*)e + 20) - *(int*)((byte*)e + 12) >> 2));
    }
    *(int*)((byte*)e + 12) = 0;
    *(int*)((byte*)e + 16) = 0;
    *(int*)((byte*)e + 20) = 0;
  }

  /// <summary>
  /// Constructs _Count copies of *_Val starting at _Ptr and returns the slot after the last one.
  /// Example: _Count 2 at 0x2000 returns 0x2008.
  /// </summary>
  internal static unsafe IntPtrRoot* FillVectorElements(std.NativeVector* e, IntPtrRoot* _Ptr, uint _Count, IntPtrRoot* _Val)
  {
    UninitializedFill(_Ptr, _Count, _Val, (std.NativeSwapHelper*)((byte*)e + 8));
    return (IntPtrRoot*)((byte*)_Ptr + (int)(_Count * 4u));
  }

  internal static unsafe std.NativeSwapHelper* InitSwapHelper(std.NativeSwapHelper* e)
  {
    return e;
  }

  internal static unsafe std.NativeSwapHelper* AssignSwapHelper(std.NativeSwapHelper* e, std.NativeSwapHelper* other)
  {
    return e;
  }

  /// <summary>
  /// Both iterators must be bound to the same container; the element pointers then decide equality.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool AreVectorIteratorsEqual(std.VectorConstIterator* e, std.VectorConstIterator* _Right)
  {
    if (!IsIteratorValid((std._Iterator_base_aux*)e) || !IsSameIteratorPosition((std._Iterator_base_aux*)e, (std._Iterator_base_aux*)_Right))
    {
      _invalid_parameter_noinfo();
    }
    return *(int*)((byte*)e + 4) == *(int*)((byte*)_Right + 4);
  }

  internal static unsafe std.VectorIterator* InitMutableVectorIterator(std.VectorIterator* e, IntPtrRoot* _Ptr, std._Container_base_aux* _Pvector)
  {
    InitVectorIterator((std.VectorConstIterator*)e, _Ptr, _Pvector);
    return e;
  }

  internal static unsafe void FreeAuxContainer(std.AuxContAllocator* e, std._Aux_cont* _Ptr, uint count)
  {
    delete(_Ptr);
  }

  /// <summary>
  /// The bound comes from the allocator at byte 8.
  /// </summary>
  internal static unsafe uint GetVectorMaxSize(std.NativeVector* e)
  {
    return GetMaxAllocationCount((std.NativeSwapHelper*)((byte*)e + 8));
  }

  internal static unsafe void DestroyVectorRange(std.NativeVector* e, IntPtrRoot* _First, IntPtrRoot* _Last)
  {
    DestroyRange(_First, _Last, (std.NativeSwapHelper*)((byte*)e + 8));
  }

  internal static unsafe void FreeVectorStorage(std.NativeSwapHelper* e, IntPtrRoot* _Ptr, uint count)
  {
    delete(_Ptr);
  }

  /// <summary>
  /// Returns raw storage for _Count roots; nothing in it is constructed.
  /// </summary>
  internal static unsafe IntPtrRoot* AllocateVectorStorage(std.NativeSwapHelper* e, uint _Count)
  {
    return AllocateIntPtrRoots(_Count, (IntPtrRoot*)null);
  }

  /// <summary>
  /// Binds the iterator to _Pvector at _Ptr, after checking that _Ptr lies between the first
  /// element (byte 12) and one past the last (byte 16), both ends allowed.
  /// </summary>
  internal static unsafe std.VectorConstIterator* InitVectorIterator(std.VectorConstIterator* e, IntPtrRoot* _Ptr, std._Container_base_aux* _Pvector)
  {
    InitRandomIteratorBase((std.RandomIteratorBase*)e);
    if (_Pvector == null || *(byte**)((byte*)_Pvector + 12) > (byte*)_Ptr || !((byte*)_Ptr <= *(byte**)((byte*)_Pvector + 16)))
    {
      _invalid_parameter_noinfo();
    }
    BindIteratorToContainer((std._Iterator_base_aux*)e, _Pvector);
    *(IntPtrRoot**)((byte*)e + 4) = _Ptr;
    return e;
  }

  /// <summary>
  /// Difference in elements: bytes divided by 4, with the sign kept by the arithmetic shift.
  /// Example: 12 bytes apart gives 3, and -12 gives -3.
  /// </summary>
  internal static unsafe int IteratorDistance(std.VectorConstIterator* e, std.VectorConstIterator* _Right)
  {
    if (!IsIteratorValid((std._Iterator_base_aux*)e) || !IsSameIteratorPosition((std._Iterator_base_aux*)e, (std._Iterator_base_aux*)_Right))
    {
      _invalid_parameter_noinfo();
    }
    return *(int*)((byte*)e + 4) - *(int*)((byte*)_Right + 4) >> 2;
  }

  internal static unsafe std.RandomIteratorBase* InitRandomIteratorBase(std.RandomIteratorBase* e)
  {
    InitIteratorBaseWrapper((std.IteratorBaseWrapper*)e);
    return e;
  }

  internal static unsafe std.IteratorBaseWrapper* InitIteratorBaseWrapper(std.IteratorBaseWrapper* e)
  {
    ResetIteratorBaseAux((std._Iterator_base_aux*)e);
    return e;
  }

  internal static unsafe std._Aux_cont* AllocateAuxContainers(std.AuxContAllocator* e, uint _Count)
  {
    return AllocateAuxConts(_Count, (std._Aux_cont*)null);
  }

  /// <summary>
  /// The largest element count whose byte size fits in 32 bits at 4 bytes each; the comparison
  /// keeps the result at least 1.
  /// </summary>
  internal static unsafe uint GetMaxAllocationCount(std.NativeSwapHelper* e)
  {
    uint count = 1073741823u;
    return 0u < count ? count : 1u;
  }

  internal static unsafe std.VectorIterator* OffsetIterator(std.VectorIterator* e, int _Off)
  {
    AdvanceIterator((std.VectorConstIterator*)e, _Off);
    return e;
  }

  /// <summary>
  /// Checked move by _Off elements: the result must stay within [first, last], measured in bytes at
  /// 4 per element. Example: at first with size 2, _Off 2 reaches last and is accepted, while _Off
  /// 3 is reported.
  /// </summary>
  internal static unsafe std.VectorConstIterator* AdvanceIterator(std.VectorConstIterator* e, int _Off)
  {
    if (!IsIteratorValid((std._Iterator_base_aux*)e))
    {
      _invalid_parameter_noinfo();
    }
    if (*(byte**)((byte*)e + 4) + _Off * 4 > *(byte**)((byte*)GetIteratorContainer((std._Iterator_base_aux*)e) + 16) || *(byte**)((byte*)e + 4) + _Off * 4 < *(byte**)((byte*)GetIteratorContainer((std._Iterator_base_aux*)e) + 12))
    {
      _invalid_parameter_noinfo();
    }
    *(byte**)((byte*)e + 4) += _Off * 4;
    return e;
  }

  internal static unsafe IntPtrRoot* CopyToUninitialized(std.NativeVector* e, IntPtrRoot* _First, IntPtrRoot* _Last, IntPtrRoot* _Ptr)
  {
    return UninitializedCopy(_First, _Last, _Ptr, (std.NativeSwapHelper*)((byte*)e + 8));
  }

  internal static unsafe std.AuxContAllocator* ConvertAllocator(std.AuxContAllocator* e, std.NativeSwapHelper* other)
  {
    return e;
  }

  /// <summary>
  /// Plain pointers need no unwrapping, so the tag overload returns the pointer stored at _It.
  /// </summary>
  internal static unsafe IntPtrRoot* GetCheckedBase(IntPtrRoot** _It)
  {
    return GetCheckedBase(_It, default(std._Unchanged_checked_iterator_base_type_tag));
  }

  internal static unsafe std.random_access_iterator_tag* GetIteratorCategory(std.random_access_iterator_tag* e, IntPtrRoot** first, IntPtrRoot** second)
  {
    return e;
  }

  internal static unsafe std._Nonscalar_ptr_iterator_tag GetPointerCategory(IntPtrRoot** first, IntPtrRoot** second)
  {
    return default(std._Nonscalar_ptr_iterator_tag);
  }

  /// <summary>
  /// Frees each root's handle in [_First, _Last); the slots themselves are left for the storage
  /// free.
  /// </summary>
  internal static unsafe void DestroyRange(IntPtrRoot* _First, IntPtrRoot* _Last, std.NativeSwapHelper* _Al, std._Nonscalar_ptr_iterator_tag tag)
  {
    for (; _First != _Last; _First = (IntPtrRoot*)((byte*)_First + 4))
    {
      DestroyElement(_Al, _First);
    }
  }

  /// <summary>
  /// Retargets the existing handles in [_First, _Last) to the value of _Val; no handle is
  /// allocated.
  /// </summary>
  internal static unsafe void FillRange(IntPtrRoot* _First, IntPtrRoot* _Last, IntPtrRoot* _Val)
  {
    for (; _First != _Last; _First = (IntPtrRoot*)((byte*)_First + 4))
    {
      AssignHandleElement(_First, _Val);
    }
  }

  internal static unsafe std._Undefined_move_tag GetMoveCategory(IntPtrRoot** e)
  {
    return default(std._Undefined_move_tag);
  }

  internal static unsafe void ConstructElement(std.NativeSwapHelper* e, IntPtrRoot* _Ptr, IntPtrRoot* _Val)
  {
    ConstructIntPtrRoot(_Ptr, _Val);
  }

  internal static unsafe void DestroyElement(std.NativeSwapHelper* e, IntPtrRoot* _Ptr)
  {
    DestroyIntPtrRoot(_Ptr);
  }

  /// <summary>
  /// Assignment keeps the destination's own handle and changes only its target, so destination and
  /// source stay independent.
  /// </summary>
  internal static unsafe IntPtrRoot* AssignHandleElement(IntPtrRoot* e, IntPtrRoot* source)
  {
    nint value = GetIntPtrRootValue(source);
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    gCHandle.Target = value;
    return e;
  }

  internal static unsafe IntPtrRoot* GetCheckedBase(IntPtrRoot** _It, std._Unchanged_checked_iterator_base_type_tag tag)
  {
    return *_It;
  }

  /// <summary>
  /// The destination slots must already hold live roots, since assignment writes through their
  /// handles. Returns the slot after the last one written.
  /// </summary>
  internal static unsafe IntPtrRoot* CopyRangeForward(IntPtrRoot* _First, IntPtrRoot* _Last, IntPtrRoot* _Dest, std.forward_iterator_tag iteratorTag, std._Nonscalar_ptr_iterator_tag pointerTag, std._Range_checked_iterator_tag checkedTag)
  {
    for (; _First != _Last; _Dest = (IntPtrRoot*)((byte*)_Dest + 4), _First = (IntPtrRoot*)((byte*)_First + 4))
    {
      AssignHandleElement(_Dest, _First);
    }
    return _Dest;
  }

  /// <summary>
  /// Roots have no move support, so moving is a copy into slots that hold nothing yet.
  /// </summary>
  internal static unsafe IntPtrRoot* MoveRange(IntPtrRoot* _First, IntPtrRoot* _Last, IntPtrRoot* _Dest, std.NativeSwapHelper* _Al, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag checkedTag)
  {
    return UninitializedCopyRange(_First, _Last, _Dest, _Al);
  }

  /// <summary>
  /// Flags 0: the handle is freed but the slot's memory is not.
  /// </summary>
  internal static unsafe void DestroyIntPtrRoot(IntPtrRoot* _Ptr)
  {
    DeleteIntPtrRoot(_Ptr, 0u);
  }

  internal static unsafe void* DeleteIntPtrRoot(IntPtrRoot* e, uint flags)
  {
    FreeIntPtrRoot(e);
    if ((flags & 1u) != 0u)
    {
      delete(e);
    }
    return e;
  }

  /// <summary>
  /// Walks back from the end of both ranges, so when the destination overlaps the source at higher
  /// addresses, each source slot is read before it is overwritten. _Dest is the end of the
  /// destination; the return value is its start.
  /// </summary>
  internal static unsafe IntPtrRoot* CopyRangeBackward(IntPtrRoot* _First, IntPtrRoot* _Last, IntPtrRoot* _Dest, std.forward_iterator_tag iteratorTag, std._Nonscalar_ptr_iterator_tag pointerTag, std._Range_checked_iterator_tag checkedTag)
  {
    while (_First != _Last)
    {
      _Last = (IntPtrRoot*)((byte*)_Last - 4);
      _Dest = (IntPtrRoot*)((byte*)_Dest - 4);
      AssignHandleElement(_Dest, _Last);
    }
    return _Dest;
  }

  /// <summary>
  /// CCreateWindow layout: the window's own handle at byte 0, the parent at byte 4 and the tree
  /// flag byte at byte 8.
  /// </summary>
  internal static unsafe CCreateWindow* InitCreateWindow(CCreateWindow* e)
  {
    *(void**)e = null;
    *(void**)((byte*)e + 4) = null;
    *(sbyte*)((byte*)e + 8) = 0;
    return e;
  }

  /// <summary>
  /// Destroys the window only if one was made, then clears the handle so a second call does
  /// nothing.
  /// </summary>
  internal static unsafe void DestroyCreateWindow(CCreateWindow* e)
  {
    if (*(HWND__**)e != null)
    {
      DestroyWindow(*(HWND__**)e);
    }
    *(void**)e = null;
  }

  /// <summary>
  /// Message 2 is WM_DESTROY, answered here with 0; every other message goes to the default
  /// procedure.
  /// </summary>
  internal static unsafe int HandleWindowMessage(HWND__* hWnd, uint message, uint wParam, int lParam)
  {
    int result;
    if (message != 2u)
    {
      result = DefWindowProcW(hWnd, message, wParam, lParam);
    }
    else
    {
      result = 0;
    }
    return result;
  }

  internal static unsafe void SetCreateWindowIsTree(CCreateWindow* e, [MarshalAs(UnmanagedType.U1)] bool isTree)
  {
    *(bool*)((byte*)e + 8) = isTree;
  }

  internal static unsafe HWND__* GetCreateWindowHandle(CCreateWindow* e)
  {
    return *(HWND__**)e;
  }

  /// <summary>
  /// The sentry's ok flag is the byte at offset 4.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsSentryOk(std.WideOStream.sentry* e)
  {
    return *((byte*)e + 4) != 0;
  }

  /// <summary>
  /// These casts change nothing at run time; AsUnknown returns its argument.
  /// </summary>
  internal static unsafe IServiceProvider* AsServiceProvider(IServiceProvider* e)
  {
    AsUnknown((IUnknown*)e);
    return e;
  }

  internal static unsafe INameSpaceTreeControlEvents* AsTreeControlEvents(INameSpaceTreeControlEvents* e)
  {
    AsUnknown((IUnknown*)e);
    return e;
  }

  internal static unsafe ICommDlgBrowser* AsCommDlgBrowser(ICommDlgBrowser* e)
  {
    AsUnknown((IUnknown*)e);
    return e;
  }

  internal static unsafe IShellItemFilter* AsShellItemFilter(IShellItemFilter* e)
  {
    AsUnknown((IUnknown*)e);
    return e;
  }

  internal static unsafe void DisposeExplorerBrowserPtr(ATL.ExplorerBrowserPtr* e)
  {
    ReleaseExplorerBrowserPtr((ATL.ExplorerBrowserPtrBase*)e);
  }

  internal static unsafe void DisposeNameSpaceTreePtr(ATL.NameSpaceTreePtr* e)
  {
    ReleaseNameSpaceTreePtr((ATL.NameSpaceTreePtrBase*)e);
  }

  internal static unsafe IUnknown* AsUnknown(IUnknown* e)
  {
    return e;
  }

  internal static unsafe void DisposeShellItemPtr(ATL.ShellItemPtr* e)
  {
    ReleaseShellItemPtr((ATL.ShellItemPtrBase*)e);
  }

  /// <summary>
  /// Byte 32 holds the list host window and byte 36 the tree host window. A null pair means no
  /// controls are attached.
  /// </summary>
  internal static unsafe void SetExplorerWindows(CFileSelectOpetion* e, HWND__* hWndExplorer, HWND__* hWndNameSpaceTreeControl)
  {
    *(HWND__**)((byte*)e + 32) = hWndExplorer;
    *(HWND__**)((byte*)e + 36) = hWndNameSpaceTreeControl;
  }

  internal static unsafe void DisposeFolderViewPtr(ATL.FolderViewPtr* e)
  {
    ReleaseFolderViewPtr((ATL.FolderViewPtrBase*)e);
  }

  internal static unsafe void DisposeShellFolderPtr(ATL.ShellFolderPtr* e)
  {
    ReleaseShellFolderPtr((ATL.ShellFolderPtrBase*)e);
  }

  internal static unsafe void DisposeAuxComPtr(ATL.AuxComPtr* e)
  {
    ReleaseAuxComPtr((ATL.AuxComPtrBase*)e);
  }

  internal static unsafe void DisposePersistFilePtr(ATL.PersistFilePtr* e)
  {
    ReleasePersistFilePtr((ATL.PersistFilePtrBase*)e);
  }

  internal static unsafe void DisposeMallocPtr(ATL.MallocPtr* e)
  {
    ReleaseMallocPtr((ATL.MallocPtrBase*)e);
  }

  internal static unsafe void DisposeShellFolder2Ptr(ATL.ShellFolder2Ptr* e)
  {
    ReleaseShellFolder2Ptr((ATL.ShellFolder2PtrBase*)e);
  }

  /// <summary>
  /// e points 8 bytes into the object, at the ICommDlgBrowser interface. The view is stored first
  /// so that ApplyViewSettings can find its IFolderView2.
  /// </summary>
  internal static unsafe int OnViewWindowCreated(CFileSelectOpetion* e, IShellView* psv)
  {
    StoreShellView((CFileSelectOpetion*)((byte*)e - 8), psv);
    int result;
    // Returns S_OK when the view settings were applied (ApplyViewSettings reports nonzero), and
    // S_FALSE when they were not.
    if (ApplyViewSettings((CFileSelectOpetion*)((byte*)e - 8)) != 0)
    {
      result = 0;
    }
    else
    {
      result = 1;
    }
    return result;
  }

  internal static unsafe void DisposeImageFactoryPtr(ATL.ImageFactoryPtr* e)
  {
    ReleaseImageFactoryPtr((ATL.ImageFactoryPtrBase*)e);
  }

  /// <summary>
  /// Reached through ICommDlgBrowser, with e at object + 8. Change code 2 is CDBOSC_SELCHANGE; only
  /// selection changes are reported, and S_OK is returned for every change.
  /// </summary>
  internal static unsafe int OnViewStateChanged(CFileSelectOpetion* e, IShellView* psv, uint uChange)
  {
    if (uChange == 2u)
    {
      NotifySelectionChanged((CFileSelectOpetion*)((byte*)e - 8));
    }
    return 0;
  }

  internal static unsafe void DisposeKnownFolderPtr(ATL.KnownFolderPtr* e)
  {
    ReleaseKnownFolderPtr((ATL.KnownFolderPtrBase*)e);
  }

  internal static unsafe void DisposeSecondaryComPtr(ATL.SecondaryComPtr* e)
  {
    ReleaseSecondaryComPtr((ATL.SecondaryComPtrBase*)e);
  }

  /// <summary>
  /// Sits in the tree's OnItemClick slot, with e at object + 4. A click with an item and a
  /// registered handler goes to SelectShellItem; otherwise S_FALSE lets the tree handle the click
  /// itself.
  /// </summary>
  internal static unsafe int OnSelectionChanged(CFileSelectOpetion* e, IShellItem* psi, uint nstceHitTest, uint nstceClickType)
  {
    int result;
    if (psi != null && GetUpdateHandler((UpdateHandlerRoot*)((byte*)e - 4 + 40)) != null)
    {
      result = SelectShellItem((CFileSelectOpetion*)((byte*)e - 4), psi);
    }
    else
    {
      result = 1;
    }
    return result;
  }

  /// <summary>
  /// The tree's remaining events answer with fixed results: S_FALSE here, S_OK for the state and
  /// expand events, and E_NOTIMPL for the rest.
  /// </summary>
  internal static unsafe int OnPropertyItemCommit(CFileSelectOpetion* e, IShellItem* psi)
  {
    return 1;
  }

  internal static unsafe int OnItemStateChanging(CFileSelectOpetion* e, IShellItem* psi, uint nstcisMask, uint nstcisState)
  {
    return 0;
  }

  internal static unsafe int OnItemStateChanged(CFileSelectOpetion* e, IShellItem* psi, uint nstcisMask, uint nstcisState)
  {
    return 0;
  }

  /// <summary>
  /// OnKeyboardInput, with e at object + 4. WM_KEYDOWN (256) of 'A' (65) while Control (17) is down
  /// selects every list item and moves focus to the list host's grandchild window. S_FALSE lets the
  /// tree process the key as well.
  /// </summary>
  internal static unsafe int HandleKeyboardMessage(CFileSelectOpetion* e, uint uMsg, uint wParam, int lParam)
  {
    if (uMsg == 256u && 65u == wParam && (GetKeyState(17) & 32768) != 0)
    {
      SelectAllItems((CFileSelectOpetion*)((byte*)e - 4));
      // GetWindow with 5 (GW_CHILD), twice: the list host's first child, then that window's first
      // child.
      SetFocus(GetWindow(GetWindow(*(HWND__**)((byte*)e - 4 + 32), 5u), 5u));
    }
    return 1;
  }

  internal static unsafe int OnBeforeExpand(CFileSelectOpetion* e, IShellItem* psi)
  {
    return 0;
  }

  internal static unsafe int OnAfterExpand(CFileSelectOpetion* e, IShellItem* psi)
  {
    return 0;
  }

  internal static unsafe int OnBeginLabelEdit(CFileSelectOpetion* e, IShellItem* psi)
  {
    return 0;
  }

  internal static unsafe int OnEndLabelEdit(CFileSelectOpetion* e, IShellItem* psi)
  {
    return 0;
  }

  /// <summary>
  /// E_NOTIMPL: the tree shows no custom tooltip.
  /// </summary>
  internal static unsafe int OnGetToolTip(CFileSelectOpetion* e, IShellItem* psi, char* pszTip, int cchTip)
  {
    return -2147467263;
  }

  internal static unsafe int OnBeforeItemDelete(CFileSelectOpetion* e, IShellItem* psi)
  {
    return -2147467263;
  }

  internal static unsafe int OnItemAdded(CFileSelectOpetion* e, IShellItem* psi, int fIsRoot)
  {
    return -2147467263;
  }

  internal static unsafe int OnItemDeleted(CFileSelectOpetion* e, IShellItem* psi, int fIsRoot)
  {
    return -2147467263;
  }

  /// <summary>
  /// The out pointer is set to null before E_NOTIMPL is reported, as COM requires on failure.
  /// </summary>
  internal static unsafe int OnBeforeContextMenu(CFileSelectOpetion* e, IShellItem* psi, _GUID* riid, void** ppv)
  {
    *ppv = null;
    return -2147467263;
  }

  internal static unsafe int OnAfterContextMenu(CFileSelectOpetion* e, IShellItem* psi, IContextMenu* pcmIn, _GUID* riid, void** ppv)
  {
    *ppv = null;
    return -2147467263;
  }

  internal static unsafe int OnBeforeStateImageChange(CFileSelectOpetion* e, IShellItem* psi)
  {
    return 0;
  }

  internal static unsafe int OnGetDefaultIconIndex(CFileSelectOpetion* e, IShellItem* psi, int* piDefaultIcon, int* piOpenIcon)
  {
    return -2147467263;
  }

  /// <summary>
  /// The reference count sits at byte 16, right after the four vtable pointers; the new count is
  /// returned.
  /// </summary>
  internal static unsafe uint AddRefFileSelect(CFileSelectOpetion* e)
  {
    return (uint)InterlockedIncrement((int*)((byte*)e + 16));
  }

  /// <summary>
  /// A null handler is ignored, so the handle keeps the previous handler.
  /// </summary>
  internal static unsafe void SetFileOpenUpdateHandler(CFileSelectOpetion* e, IFileOpenManagerUpdate pHandler)
  {
    if (pHandler != null)
    {
      SetUpdateHandler((UpdateHandlerRoot*)((byte*)e + 40), pHandler);
    }
  }

  /// <summary>
  /// Sizes the list host's first child, and that child's first child, to the rectangle. Flags 6
  /// (SWP_NOMOVE | SWP_NOZORDER) keep their position and order. The WPF rectangle's double sizes
  /// are truncated.
  /// </summary>
  internal static unsafe void ResizeListWindows(CFileSelectOpetion* e, ref System.Windows.Rect rcList)
  {
    if (*(HWND__**)((byte*)e + 32) != null)
    {
      HWND__* child = GetWindow(*(HWND__**)((byte*)e + 32), 5u);
      if (child != null)
      {
        SetWindowPos(child, null, 0, 0, (int)rcList.Width, (int)rcList.Height, 6u);
        child = GetWindow(child, 5u);
        if (child != null)
        {
          SetWindowPos(child, null, 0, 0, (int)rcList.Width, (int)rcList.Height, 6u);
        }
      }
    }
  }

  /// <summary>
  /// Only the first child of the tree host is resized.
  /// </summary>
  internal static unsafe void ResizeTreeWindow(CFileSelectOpetion* e, ref System.Windows.Rect rcTree)
  {
    if (*(HWND__**)((byte*)e + 36) != null)
    {
      HWND__* child = GetWindow(*(HWND__**)((byte*)e + 36), 5u);
      if (child != null)
      {
        SetWindowPos(child, null, 0, 0, (int)rcTree.Width, (int)rcTree.Height, 6u);
      }
    }
  }

  /// <summary>
  /// Parsing replaces the filter, and the refresh makes the shown list use it; the refresh does
  /// nothing before a view exists.
  /// </summary>
  internal static unsafe void SetFileFilter(CFileSelectOpetion* e, char* fileFilter)
  {
    ParseFilter((CFileFilter*)((byte*)e + 44), fileFilter);
    RefreshView(e);
  }

  internal static unsafe void DisposeShellItemArrayPtr(ATL.ShellItemArrayPtr* e)
  {
    ReleaseShellItemArrayPtr((ATL.ShellItemArrayPtrBase*)e);
  }

  internal static unsafe void DisposeShellViewPtr(ATL.ShellViewPtr* e)
  {
    ReleaseShellViewPtr((ATL.ShellViewPtrBase*)e);
  }

  /// <summary>
  /// Returns S_OK without writing pgrfFlags.
  /// </summary>
  internal static unsafe int GetSelectionFlags(CFileSelectOpetion* e, IShellItem* psi, uint* pgrfFlags)
  {
    return 0;
  }

  /// <summary>
  /// nNull is ignored; the pointer starts empty.
  /// </summary>
  internal static unsafe ATL.ExplorerBrowserPtr* InitExplorerBrowserPtr(ATL.ExplorerBrowserPtr* e, int nNull)
  {
    InitExplorerBrowserPtrBase((ATL.ExplorerBrowserPtrBase*)e, nNull);
    return e;
  }

  /// <summary>
  /// Assigning the pointer already held changes no reference count. Any other pointer goes through
  /// AssignComPointer, which references it before releasing the old one.
  /// </summary>
  internal static unsafe IExplorerBrowser* AssignExplorerBrowserPtr(ATL.ExplorerBrowserPtr* e, IExplorerBrowser* lp)
  {
    IExplorerBrowser* result;
    if (IsDifferentExplorerBrowser((ATL.ExplorerBrowserPtrBase*)e, lp))
    {
      result = (IExplorerBrowser*)AssignComPointer((IUnknown**)e, (IUnknown*)lp);
    }
    else
    {
      result = GetExplorerBrowser((ATL.ExplorerBrowserPtrBase*)e);
    }
    return result;
  }

  internal static unsafe IExplorerBrowser* GetExplorerBrowser(ATL.ExplorerBrowserPtrBase* e)
  {
    return *(IExplorerBrowser**)e;
  }

  internal static unsafe IExplorerBrowser** GetExplorerBrowserAddress(ATL.ExplorerBrowserPtrBase* e)
  {
    return (IExplorerBrowser**)e;
  }

  /// <summary>
  /// The same stored pointer, reinterpreted as the no-AddRef view; no reference is taken.
  /// </summary>
  internal static unsafe ATL.NoAddRefExplorerBrowser* GetExplorerBrowserNoAddRef(ATL.ExplorerBrowserPtrBase* e)
  {
    return *(ATL.NoAddRefExplorerBrowser**)e;
  }

  /// <summary>
  /// True when no interface is held.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsExplorerBrowserNull(ATL.ExplorerBrowserPtrBase* e)
  {
    return *(void**)e == null;
  }

  internal static unsafe ATL.NameSpaceTreePtr* InitNameSpaceTreePtr(ATL.NameSpaceTreePtr* e, int nNull)
  {
    InitNameSpaceTreePtrBase((ATL.NameSpaceTreePtrBase*)e, nNull);
    return e;
  }

  internal static unsafe INameSpaceTreeControl* AssignNameSpaceTreePtr(ATL.NameSpaceTreePtr* e, INameSpaceTreeControl* lp)
  {
    INameSpaceTreeControl* result;
    if (IsDifferentNameSpaceTree((ATL.NameSpaceTreePtrBase*)e, lp))
    {
      result = (INameSpaceTreeControl*)AssignComPointer((IUnknown**)e, (IUnknown*)lp);
    }
    else
    {
      result = GetNameSpaceTree((ATL.NameSpaceTreePtrBase*)e);
    }
    return result;
  }

  internal static unsafe INameSpaceTreeControl* GetNameSpaceTree(ATL.NameSpaceTreePtrBase* e)
  {
    return *(INameSpaceTreeControl**)e;
  }

  internal static unsafe INameSpaceTreeControl** GetNameSpaceTreeAddress(ATL.NameSpaceTreePtrBase* e)
  {
    return (INameSpaceTreeControl**)e;
  }

  internal static unsafe ATL.NoAddRefNameSpaceTree* GetNameSpaceTreeNoAddRef(ATL.NameSpaceTreePtrBase* e)
  {
    return *(ATL.NoAddRefNameSpaceTree**)e;
  }

  /// <summary>
  /// The root holds a normal GCHandle, whose target may be null, so the handler object stays
  /// reachable from native memory.
  /// </summary>
  internal static unsafe UpdateHandlerRoot* AllocUpdateHandlerRoot(UpdateHandlerRoot* e, IFileOpenManagerUpdate handler)
  {
    IntPtr intPtr = (IntPtr)GCHandle.Alloc(handler);
    *(void**)e = intPtr.ToPointer();
    return e;
  }

  /// <summary>
  /// The copy gets its own handle to the same handler.
  /// </summary>
  internal static unsafe UpdateHandlerRoot* CopyUpdateHandlerRoot(UpdateHandlerRoot* e, UpdateHandlerRoot* source)
  {
    GCHandle sourceHandle = (GCHandle)new IntPtr(*(void**)source);
    IntPtr intPtr = (IntPtr)GCHandle.Alloc(sourceHandle.Target);
    *(void**)e = intPtr.ToPointer();
    return e;
  }

  /// <summary>
  /// Frees the handle and zeroes the slot; it must run once per allocated root.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void FreeUpdateHandlerRoot(UpdateHandlerRoot* e)
  {
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    gCHandle.Free();
    *(void**)e = null;
  }

  /// <summary>
  /// Changes the target of the existing handle.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe UpdateHandlerRoot* SetUpdateHandler(UpdateHandlerRoot* e, IFileOpenManagerUpdate handler)
  {
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    gCHandle.Target = handler;
    return e;
  }

  /// <summary>
  /// Returns null while no handler has been set.
  /// </summary>
  internal static unsafe IFileOpenManagerUpdate GetUpdateHandler(UpdateHandlerRoot* e)
  {
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    return (IFileOpenManagerUpdate)gCHandle.Target;
  }

  /// <summary>
  /// Same as GetUpdateHandler.
  /// </summary>
  internal static unsafe IFileOpenManagerUpdate ReadUpdateHandler(UpdateHandlerRoot* e)
  {
    GCHandle gCHandle = (GCHandle)new IntPtr(*(void**)e);
    return (IFileOpenManagerUpdate)gCHandle.Target;
  }

  /// <summary>
  /// Both overloads leave the pointer empty.
  /// </summary>
  internal static unsafe ATL.ShellItemPtr* InitShellItemPtr(ATL.ShellItemPtr* e)
  {
    InitShellItemPtrBase((ATL.ShellItemPtrBase*)e);
    return e;
  }

  internal static unsafe ATL.ShellItemPtr* InitShellItemPtr(ATL.ShellItemPtr* e, int nNull)
  {
    InitShellItemPtrBase((ATL.ShellItemPtrBase*)e, nNull);
    return e;
  }

  internal static unsafe IShellItem* AssignShellItemPtr(ATL.ShellItemPtr* e, IShellItem* lp)
  {
    IShellItem* result;
    if (IsDifferentShellItem((ATL.ShellItemPtrBase*)e, lp))
    {
      result = (IShellItem*)AssignComPointer((IUnknown**)e, (IUnknown*)lp);
    }
    else
    {
      result = GetShellItem((ATL.ShellItemPtrBase*)e);
    }
    return result;
  }

  internal static unsafe IShellItem* GetShellItem(ATL.ShellItemPtrBase* e)
  {
    return *(IShellItem**)e;
  }

  internal static unsafe IShellItem** GetShellItemAddress(ATL.ShellItemPtrBase* e)
  {
    return (IShellItem**)e;
  }

  internal static unsafe ATL.NoAddRefShellItem* GetShellItemNoAddRef(ATL.ShellItemPtrBase* e)
  {
    return *(ATL.NoAddRefShellItem**)e;
  }

  internal static unsafe ATL.FolderViewPtr* InitFolderViewPtr(ATL.FolderViewPtr* e, int nNull)
  {
    InitFolderViewPtrBase((ATL.FolderViewPtrBase*)e, nNull);
    return e;
  }

  internal static unsafe IFolderView2* AssignFolderViewPtr(ATL.FolderViewPtr* e, IFolderView2* lp)
  {
    IFolderView2* result;
    if (IsDifferentFolderView((ATL.FolderViewPtrBase*)e, lp))
    {
      result = (IFolderView2*)AssignComPointer((IUnknown**)e, (IUnknown*)lp);
    }
    else
    {
      result = GetFolderView((ATL.FolderViewPtrBase*)e);
    }
    return result;
  }

  internal static unsafe IFolderView2* GetFolderView(ATL.FolderViewPtrBase* e)
  {
    return *(IFolderView2**)e;
  }

  internal static unsafe IFolderView2** GetFolderViewAddress(ATL.FolderViewPtrBase* e)
  {
    return (IFolderView2**)e;
  }

  internal static unsafe ATL.NoAddRefFolderView* GetFolderViewNoAddRef(ATL.FolderViewPtrBase* e)
  {
    return *(ATL.NoAddRefFolderView**)e;
  }

  internal static unsafe ATL.ShellFolderPtr* InitShellFolderPtr(ATL.ShellFolderPtr* e)
  {
    InitShellFolderPtrBase((ATL.ShellFolderPtrBase*)e);
    return e;
  }

  internal static unsafe ATL.ShellFolderPtr* InitShellFolderPtr(ATL.ShellFolderPtr* e, int nNull)
  {
    InitShellFolderPtrBase((ATL.ShellFolderPtrBase*)e, nNull);
    return e;
  }

  internal static unsafe IShellFolder* AssignShellFolderPtr(ATL.ShellFolderPtr* e, IShellFolder* lp)
  {
    IShellFolder* result;
    if (IsDifferentShellFolder((ATL.ShellFolderPtrBase*)e, lp))
    {
      result = (IShellFolder*)AssignComPointer((IUnknown**)e, (IUnknown*)lp);
    }
    else
    {
      result = GetShellFolder((ATL.ShellFolderPtrBase*)e);
    }
    return result;
  }

  internal static unsafe IShellFolder* GetShellFolder(ATL.ShellFolderPtrBase* e)
  {
    return *(IShellFolder**)e;
  }

  internal static unsafe IShellFolder** GetShellFolderAddress(ATL.ShellFolderPtrBase* e)
  {
    return (IShellFolder**)e;
  }

  internal static unsafe ATL.AuxComPtr* InitAuxComPtr(ATL.AuxComPtr* e, int nNull)
  {
    InitAuxComPtrBase((ATL.AuxComPtrBase*)e, nNull);
    return e;
  }

  internal static unsafe ATL.NoAddRefAux* GetAuxNoAddRef(ATL.AuxComPtrBase* e)
  {
    return *(ATL.NoAddRefAux**)e;
  }

  internal static unsafe ATL.PersistFilePtr* InitPersistFilePtr(ATL.PersistFilePtr* e, int nNull)
  {
    InitPersistFilePtrBase((ATL.PersistFilePtrBase*)e, nNull);
    return e;
  }

  internal static unsafe IPersistFile** GetPersistFileAddress(ATL.PersistFilePtrBase* e)
  {
    return (IPersistFile**)e;
  }

  internal static unsafe ATL.NoAddRefPersistFile* GetPersistFileNoAddRef(ATL.PersistFilePtrBase* e)
  {
    return *(ATL.NoAddRefPersistFile**)e;
  }

  internal static unsafe ATL.MallocPtr* InitMallocPtr(ATL.MallocPtr* e, int nNull)
  {
    InitMallocPtrBase((ATL.MallocPtrBase*)e, nNull);
    return e;
  }

  internal static unsafe IMalloc** GetMallocAddress(ATL.MallocPtrBase* e)
  {
    return (IMalloc**)e;
  }

  internal static unsafe ATL.NoAddRefMalloc* GetMallocNoAddRef(ATL.MallocPtrBase* e)
  {
    return *(ATL.NoAddRefMalloc**)e;
  }

  internal static unsafe ATL.ShellFolder2Ptr* InitShellFolder2Ptr(ATL.ShellFolder2Ptr* e, int nNull)
  {
    InitShellFolder2PtrBase((ATL.ShellFolder2PtrBase*)e, nNull);
    return e;
  }

  internal static unsafe IShellFolder2* GetShellFolder2(ATL.ShellFolder2PtrBase* e)
  {
    return *(IShellFolder2**)e;
  }

  internal static unsafe IShellFolder2** GetShellFolder2Address(ATL.ShellFolder2PtrBase* e)
  {
    return (IShellFolder2**)e;
  }

  internal static unsafe ATL.NoAddRefShellFolder2* GetShellFolder2NoAddRef(ATL.ShellFolder2PtrBase* e)
  {
    return *(ATL.NoAddRefShellFolder2**)e;
  }

  internal static unsafe ATL.ImageFactoryPtr* InitImageFactoryPtr(ATL.ImageFactoryPtr* e, int nNull)
  {
    InitImageFactoryPtrBase((ATL.ImageFactoryPtrBase*)e, nNull);
    return e;
  }

  internal static unsafe IShellItemImageFactory** GetImageFactoryAddress(ATL.ImageFactoryPtrBase* e)
  {
    return (IShellItemImageFactory**)e;
  }

  internal static unsafe ATL.NoAddRefImageFactory* GetImageFactoryNoAddRef(ATL.ImageFactoryPtrBase* e)
  {
    return *(ATL.NoAddRefImageFactory**)e;
  }

  internal static unsafe ATL.KnownFolderPtr* InitKnownFolderPtr(ATL.KnownFolderPtr* e, int nNull)
  {
    InitKnownFolderPtrBase((ATL.KnownFolderPtrBase*)e, nNull);
    return e;
  }

  internal static unsafe IKnownFolder** GetKnownFolderAddress(ATL.KnownFolderPtrBase* e)
  {
    return (IKnownFolder**)e;
  }

  internal static unsafe ATL.NoAddRefKnownFolder* GetKnownFolderNoAddRef(ATL.KnownFolderPtrBase* e)
  {
    return *(ATL.NoAddRefKnownFolder**)e;
  }

  internal static unsafe ATL.SecondaryComPtr* InitSecondaryComPtr(ATL.SecondaryComPtr* e, int nNull)
  {
    InitSecondaryComPtrBase((ATL.SecondaryComPtrBase*)e, nNull);
    return e;
  }

  internal static unsafe ATL.NoAddRefSecondary* GetSecondaryNoAddRef(ATL.SecondaryComPtrBase* e)
  {
    return *(ATL.NoAddRefSecondary**)e;
  }

  internal static unsafe ATL.ShellItemArrayPtr* InitShellItemArrayPtr(ATL.ShellItemArrayPtr* e)
  {
    InitShellItemArrayPtrBase((ATL.ShellItemArrayPtrBase*)e);
    return e;
  }

  internal static unsafe IShellItemArray** GetShellItemArrayAddress(ATL.ShellItemArrayPtrBase* e)
  {
    return (IShellItemArray**)e;
  }

  internal static unsafe ATL.NoAddRefShellItemArray* GetShellItemArrayNoAddRef(ATL.ShellItemArrayPtrBase* e)
  {
    return *(ATL.NoAddRefShellItemArray**)e;
  }

  internal static unsafe ATL.ShellViewPtr* InitShellViewPtr(ATL.ShellViewPtr* e, int nNull)
  {
    InitShellViewPtrBase((ATL.ShellViewPtrBase*)e, nNull);
    return e;
  }

  internal static unsafe IShellView** GetShellViewAddress(ATL.ShellViewPtrBase* e)
  {
    return (IShellView**)e;
  }

  internal static unsafe ATL.NoAddRefShellView* GetShellViewNoAddRef(ATL.ShellViewPtrBase* e)
  {
    return *(ATL.NoAddRefShellView**)e;
  }

  /// <summary>
  /// Each Init*PtrBase below only nulls the held pointer; nNull carries no value.
  /// </summary>
  internal static unsafe ATL.ExplorerBrowserPtrBase* InitExplorerBrowserPtrBase(ATL.ExplorerBrowserPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDifferentExplorerBrowser(ATL.ExplorerBrowserPtrBase* e, IExplorerBrowser* pT)
  {
    return !IsSameExplorerBrowser(e, pT);
  }

  internal static unsafe ATL.NameSpaceTreePtrBase* InitNameSpaceTreePtrBase(ATL.NameSpaceTreePtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDifferentNameSpaceTree(ATL.NameSpaceTreePtrBase* e, INameSpaceTreeControl* pT)
  {
    return !IsSameNameSpaceTree(e, pT);
  }

  internal static unsafe ATL.ShellItemPtrBase* InitShellItemPtrBase(ATL.ShellItemPtrBase* e)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.ShellItemPtrBase* InitShellItemPtrBase(ATL.ShellItemPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDifferentShellItem(ATL.ShellItemPtrBase* e, IShellItem* pT)
  {
    return !IsSameShellItem(e, pT);
  }

  internal static unsafe ATL.FolderViewPtrBase* InitFolderViewPtrBase(ATL.FolderViewPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDifferentFolderView(ATL.FolderViewPtrBase* e, IFolderView2* pT)
  {
    return !IsSameFolderView(e, pT);
  }

  internal static unsafe ATL.ShellFolderPtrBase* InitShellFolderPtrBase(ATL.ShellFolderPtrBase* e)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.ShellFolderPtrBase* InitShellFolderPtrBase(ATL.ShellFolderPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDifferentShellFolder(ATL.ShellFolderPtrBase* e, IShellFolder* pT)
  {
    return !IsSameShellFolder(e, pT);
  }

  internal static unsafe ATL.AuxComPtrBase* InitAuxComPtrBase(ATL.AuxComPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.PersistFilePtrBase* InitPersistFilePtrBase(ATL.PersistFilePtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.MallocPtrBase* InitMallocPtrBase(ATL.MallocPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.ShellFolder2PtrBase* InitShellFolder2PtrBase(ATL.ShellFolder2PtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.ImageFactoryPtrBase* InitImageFactoryPtrBase(ATL.ImageFactoryPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.KnownFolderPtrBase* InitKnownFolderPtrBase(ATL.KnownFolderPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.SecondaryComPtrBase* InitSecondaryComPtrBase(ATL.SecondaryComPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.ShellItemArrayPtrBase* InitShellItemArrayPtrBase(ATL.ShellItemArrayPtrBase* e)
  {
    *(void**)e = null;
    return e;
  }

  internal static unsafe ATL.ShellViewPtrBase* InitShellViewPtrBase(ATL.ShellViewPtrBase* e, int nNull)
  {
    *(void**)e = null;
    return e;
  }

  /// <summary>
  /// Raw pointer equality, not COM identity: two different interface pointers of one object compare
  /// as different.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsSameExplorerBrowser(ATL.ExplorerBrowserPtrBase* e, IExplorerBrowser* pT)
  {
    return *(IExplorerBrowser**)e == pT;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsSameNameSpaceTree(ATL.NameSpaceTreePtrBase* e, INameSpaceTreeControl* pT)
  {
    return *(INameSpaceTreeControl**)e == pT;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsSameShellItem(ATL.ShellItemPtrBase* e, IShellItem* pT)
  {
    return *(IShellItem**)e == pT;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsSameFolderView(ATL.FolderViewPtrBase* e, IFolderView2* pT)
  {
    return *(IFolderView2**)e == pT;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsSameShellFolder(ATL.ShellFolderPtrBase* e, IShellFolder* pT)
  {
    return *(IShellFolder**)e == pT;
  }

  /// <summary>
  /// Views a typed out pointer as the void** that CoCreateInstance and QueryInterface fill.
  /// </summary>
  internal static unsafe void** AsVoidPointers(INameSpaceTreeControl** pp)
  {
    return (void**)pp;
  }

  internal static unsafe void** AsVoidPointers(IShellItem** pp)
  {
    return (void**)pp;
  }

  internal static unsafe void** AsVoidPointers(IExplorerBrowser** pp)
  {
    return (void**)pp;
  }

  internal static unsafe void** AsVoidPointers(IFolderView2** pp)
  {
    return (void**)pp;
  }

  internal static unsafe void** AsVoidPointers(IShellFolder** pp)
  {
    return (void**)pp;
  }

  internal static unsafe void** AsVoidPointers(IShellFolder2** pp)
  {
    return (void**)pp;
  }

  internal static unsafe void** AsVoidPointers(IShellItemImageFactory** pp)
  {
    return (void**)pp;
  }

  internal static unsafe void** AsVoidPointers(IShellView** pp)
  {
    return (void**)pp;
  }

  /// <summary>
  /// Byte comparison of the two 16-byte GUIDs; returns 1 when they are equal, else 0.
  /// </summary>
  internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
  {
    return memcmp(rguid1, rguid2, 16u) == 0 ? 1 : 0;
  }

  internal static unsafe int AreGuidsEqual(_GUID* guidOne, _GUID* guidOther)
  {
    return IsEqualGUID(guidOne, guidOther);
  }

  internal static unsafe int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
  {
    return SendMessageW(hWnd, Msg, wParam, lParam);
  }

  /// <summary>
  /// CFileFilter layout: the count of accepted patterns at byte 0 and the extension set from byte
  /// 4.
  /// </summary>
  internal static unsafe CFileFilter* InitFileFilter(CFileFilter* e)
  {
    *(int*)e = 0;
    InitStringSet((std.StringSet*)((byte*)e + 4));
    return e;
  }

  internal static unsafe void DisposeStringSet(std.StringSet* e)
  {
    DisposeStringTree((std.StringTree*)e);
  }

  internal static unsafe void DisposeFileFilter(CFileFilter* e)
  {
    DisposeStringSet((std.StringSet*)((byte*)e + 4));
  }

  /// <summary>
  /// An existing directory is accepted whatever the filter says. Anything else, including a path
  /// that does not exist, is judged by its extension.
  /// </summary>
  internal static unsafe int ValidatePath(CFileFilter* e, std.StdString* strFilePath)
  {
    int result;
    int isDirectory = DirectoryExists(e, strFilePath);
    if (isDirectory != 0)
    {
      result = isDirectory;
    }
    else
    {
      result = IsFileAccepted(e, strFilePath);
    }
    return result;
  }

  internal static unsafe int GetFilterCount(CFileFilter* e)
  {
    return *(int*)e;
  }

  /// <summary>
  /// 1 when a file exists at the path, else 0.
  /// </summary>
  internal static unsafe int FileExists(CFileFilter* e, std.StdString* strFilePath)
  {
    return System.IO.File.Exists(new string(WideStringCStr(strFilePath))) ? 1 : 0;
  }

  internal static unsafe int DirectoryExists(CFileFilter* e, std.StdString* strDir)
  {
    return System.IO.Directory.Exists(new string(WideStringCStr(strDir))) ? 1 : 0;
  }

  /// <summary>
  /// end() of the tree is its head node, stored at byte 24.
  /// </summary>
  internal static unsafe std.StringTree.iterator* GetTreeEnd(std.StringTree* e, std.StringTree.iterator* result)
  {
    InitTreeIterator(result, *(TreeNode**)((byte*)e + 24), e);
    return result;
  }

  /// <summary>
  /// Frees every node below the root, then points root, leftmost and rightmost back at the head and
  /// sets the size at byte 28 to 0. This leaves the same empty tree that InitMap builds.
  /// </summary>
  internal static unsafe void ClearMap(std.StringTree* e)
  {
    EraseSubtree(e, *GetRootLink(e));
    *GetRootLink(e) = *(TreeNode**)((byte*)e + 24);
    *(int*)((byte*)e + 28) = 0;
    *GetHeadLink(e) = *(TreeNode**)((byte*)e + 24);
    *GetTailLink(e) = *(TreeNode**)((byte*)e + 24);
  }

  /// <summary>
  /// A default iterator: unbound, with no node.
  /// </summary>
  internal static unsafe std.StringTree.const_iterator* InitConstIterator(std.StringTree.const_iterator* e)
  {
    InitTreeIteratorBase((std.TreeIteratorBase*)e);
    *(void**)((byte*)e + 4) = null;
    return e;
  }

  /// <summary>
  /// The iterators must share a container; equal node pointers then mean equal positions.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsSameConstIterator(std.StringTree.const_iterator* e, std.StringTree.const_iterator* _Right)
  {
    if (!IsIteratorValid((std._Iterator_base_aux*)e) || !IsSameIteratorPosition((std._Iterator_base_aux*)e, (std._Iterator_base_aux*)_Right))
    {
      _invalid_parameter_noinfo();
    }
    return *(int*)((byte*)e + 4) == *(int*)((byte*)_Right + 4);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDifferentConstIterator(std.StringTree.const_iterator* e, std.StringTree.const_iterator* _Right)
  {
    return !IsSameConstIterator(e, _Right);
  }

  internal static unsafe void DisposeTreeBase(std.TreeValue* e)
  {
    DisposeTreeNodes((std.TreeNodes*)e);
  }

  internal static unsafe std.TreeIteratorBase* InitTreeIteratorBase(std.TreeIteratorBase* e)
  {
    InitTreeIteratorCore((std.TreeIteratorCore*)e);
    return e;
  }

  internal static unsafe void DisposeTreeNodes(std.TreeNodes* e)
  {
    DisposeTreeNodeBase((std.TreeNodeBase*)e);
  }

  internal static unsafe std.TreeIteratorCore* InitTreeIteratorCore(std.TreeIteratorCore* e)
  {
    ResetIteratorBaseAux((std._Iterator_base_aux*)e);
    return e;
  }

  internal static unsafe void DisposeTreeNodeBase(std.TreeNodeBase* e)
  {
    DisposeTreeTraits((std.TreeTraits*)e);
  }

  internal static unsafe void DisposeTreeTraits(std.TreeTraits* e)
  {
    DisposeTreeContainerBase((std.TreeContainerBase*)e);
  }

  /// <summary>
  /// Node layout: left at 0, parent at 4, right at 8, the wide string key at 12, the colour byte at
  /// 40 (0 red, 1 black) and the nil flag at 41, which is set only on the head.
  /// </summary>
  internal static unsafe sbyte* GetNodeIsNil(TreeNode* _Pnode)
  {
    return (sbyte*)((byte*)_Pnode + 41);
  }

  internal static unsafe std.StdString* GetNodeKey(TreeNode* _Pnode)
  {
    return GetKeyOf(GetNodeValue(_Pnode));
  }

  /// <summary>
  /// Returns the address of the slot, so callers can both read and rewrite the link.
  /// </summary>
  internal static unsafe TreeNode** GetNodeLeft(TreeNode* _Pnode)
  {
    return (TreeNode**)_Pnode;
  }

  internal static unsafe TreeNode** GetNodeRight(TreeNode* _Pnode)
  {
    return (TreeNode**)((byte*)_Pnode + 8);
  }

  /// <summary>
  /// begin() is the leftmost node, kept in the head's left link.
  /// </summary>
  internal static unsafe std.StringTree.iterator* GetTreeBegin(std.StringTree* e, std.StringTree.iterator* result)
  {
    InitTreeIterator(result, *GetHeadLink(e), e);
    return result;
  }

  /// <summary>
  /// An iterator at the first node not less than _Keyval, or at end.
  /// </summary>
  internal static unsafe std.StringTree.iterator* LowerBound(std.StringTree* e, std.StringTree.iterator* result, std.StdString* _Keyval)
  {
    InitTreeIterator(result, FindLowerBoundNode(e, _Keyval), e);
    return result;
  }

  /// <summary>
  /// Frees the subtree under _Rootnode: the right side by recursion and the left side by the loop,
  /// so recursion depth follows right links only. The nil head stops both. Each node's left link is
  /// read before that node is freed.
  /// </summary>
  internal static unsafe void EraseSubtree(std.StringTree* e, TreeNode* _Rootnode)
  {
    TreeNode* node = _Rootnode;
    while (*GetNodeIsNil(node) == 0)
    {
      EraseSubtree(e, *GetNodeRight(node));
      node = *GetNodeLeft(node);
      DestroyTreeNode((std.TreeNodeAllocator*)((byte*)e + 12), _Rootnode);
      FreeTreeNode((std.TreeNodeAllocator*)((byte*)e + 12), _Rootnode, 1u);
      _Rootnode = node;
    }
  }

  /// <summary>
  /// The head's left link holds the leftmost node, its right link the rightmost node, and its
  /// parent link the root.
  /// </summary>
  internal static unsafe TreeNode** GetHeadLink(std.StringTree* e)
  {
    return GetNodeLeft(*(TreeNode**)((byte*)e + 24));
  }

  internal static unsafe TreeNode** GetTailLink(std.StringTree* e)
  {
    return GetNodeRight(*(TreeNode**)((byte*)e + 24));
  }

  internal static unsafe TreeNode** GetRootLink(std.StringTree* e)
  {
    return GetNodeParent(*(TreeNode**)((byte*)e + 24));
  }

  internal static unsafe std.StdString* GetKeyOf(std.StdString* _Val)
  {
    return _Val;
  }

  internal static unsafe std.NativeAssignHelper* InitNativeAssignHelper(std.NativeAssignHelper* e)
  {
    return e;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool CompareKeys(std.StringLess* e, std.StdString* _Left, std.StdString* _Right)
  {
    return WideStringLess(_Left, _Right);
  }

  internal static unsafe std.StringTree.iterator* InitTreeIterator(std.StringTree.iterator* e, TreeNode* _Pnode, std.StringTree* _Plist)
  {
    InitConstIterator((std.StringTree.const_iterator*)e, _Pnode, _Plist);
    return e;
  }

  internal static unsafe std.StringTree.iterator* DecrementTreeIterator(std.StringTree.iterator* e)
  {
    PreDecrementConstIterator((std.StringTree.const_iterator*)e);
    return e;
  }

  internal static unsafe TreeNode* GetIteratorNode(std.StringTree.const_iterator* e)
  {
    return *(TreeNode**)((byte*)e + 4);
  }

  /// <summary>
  /// Despite the name, this returns the colour byte at offset 40.
  /// </summary>
  internal static unsafe sbyte* GetNodeValueAddress(TreeNode* _Pnode)
  {
    return (sbyte*)((byte*)_Pnode + 40);
  }

  internal static unsafe TreeNode** GetNodeParent(TreeNode* _Pnode)
  {
    return (TreeNode**)((byte*)_Pnode + 4);
  }

  internal static unsafe std.StdString* GetNodeValue(TreeNode* _Pnode)
  {
    return (std.StdString*)((byte*)_Pnode + 12);
  }

  internal static unsafe uint GetMapMaxSize(std.StringTree* e)
  {
    return GetMaxNodeCount((std.NativeAssignHelper*)((byte*)e + 20));
  }

  /// <summary>
  /// An empty tree: the head is marked nil, and its root, leftmost and rightmost links point to
  /// itself. Begin and end are then both the head, and every search loop stops at once.
  /// </summary>
  internal static unsafe void InitMap(std.StringTree* e)
  {
    *(TreeNode**)((byte*)e + 24) = BuyHeadNode(e);
    *GetNodeIsNil(*(TreeNode**)((byte*)e + 24)) = 1;
    *GetRootLink(e) = *(TreeNode**)((byte*)e + 24);
    *GetHeadLink(e) = *(TreeNode**)((byte*)e + 24);
    *GetTailLink(e) = *(TreeNode**)((byte*)e + 24);
    *(int*)((byte*)e + 28) = 0;
  }

  /// <summary>
  /// Lower-bound walk: go right past keys less than the search key; otherwise remember the node and
  /// go left. Example: with keys .mp3 and .wav, a search for .ogg ends at .wav; a search for .zip
  /// finds no such node and returns the head, end().
  /// </summary>
  internal static unsafe TreeNode* FindLowerBoundNode(std.StringTree* e, std.StdString* _Keyval)
  {
    TreeNode* node = *GetRootLink(e);
    TreeNode* bound = *(TreeNode**)((byte*)e + 24);
    while (*GetNodeIsNil(node) == 0)
    {
      // The remembered node is always not less than the key, and every node passed on the right is
      // less than it.
      if (CompareKeys((std.StringLess*)((byte*)e + 8), GetNodeKey(node), _Keyval))
      {
        node = *GetNodeRight(node);
      }
      else
      {
        bound = node;
        node = *GetNodeLeft(node);
      }
    }
    return bound;
  }

  /// <summary>
  /// Moves the right child up into the place of _Wherenode. The parent link
  /// (or the root when _Wherenode was the root) is updated before _Wherenode becomes the pivot's
  /// left child.
  /// </summary>
  internal static unsafe void RotateLeft(std.StringTree* e, TreeNode* _Wherenode)
  {
    TreeNode* pivot = *GetNodeRight(_Wherenode);
    *GetNodeRight(_Wherenode) = *GetNodeLeft(pivot);
    // Nil links are the head, whose parent link holds the root. Rewriting that link here would
    // lose the root, so nil children are skipped.
    if (*GetNodeIsNil(*GetNodeLeft(pivot)) == 0)
    {
      *GetNodeParent(*GetNodeLeft(pivot)) = _Wherenode;
    }
    *GetNodeParent(pivot) = *GetNodeParent(_Wherenode);
    // _Wherenode's parent link still names its old parent here, and the branches use it to decide
    // where pivot goes.
    if (_Wherenode == *GetRootLink(e))
    {
      *GetRootLink(e) = pivot;
    }
    else if (_Wherenode == *GetNodeLeft(*GetNodeParent(_Wherenode)))
    {
      *GetNodeLeft(*GetNodeParent(_Wherenode)) = pivot;
    }
    else
    {
      *GetNodeRight(*GetNodeParent(_Wherenode)) = pivot;
    }
    *GetNodeLeft(pivot) = _Wherenode;
    *GetNodeParent(_Wherenode) = pivot;
  }

  /// <summary>
  /// This is the mirror of RotateLeft: the left child moves up into the place of _Wherenode.
  /// </summary>
  internal static unsafe void RotateRight(std.StringTree* e, TreeNode* _Wherenode)
  {
    TreeNode* pivot = *GetNodeLeft(_Wherenode);
    *GetNodeLeft(_Wherenode) = *GetNodeRight(pivot);
    // As in RotateLeft, the head's parent link is left untouched.
    if (*GetNodeIsNil(*GetNodeRight(pivot)) == 0)
    {
      *GetNodeParent(*GetNodeRight(pivot)) = _Wherenode;
    }
    *GetNodeParent(pivot) = *GetNodeParent(_Wherenode);
    if (_Wherenode == *GetRootLink(e))
    {
      *GetRootLink(e) = pivot;
    }
    else if (_Wherenode == *GetNodeRight(*GetNodeParent(_Wherenode)))
    {
      *GetNodeRight(*GetNodeParent(_Wherenode)) = pivot;
    }
    else
    {
      *GetNodeLeft(*GetNodeParent(_Wherenode)) = pivot;
    }
    *GetNodeRight(pivot) = _Wherenode;
    *GetNodeParent(_Wherenode) = pivot;
  }

  internal static unsafe std.NativeAssignHelper* CopyNativeAssignHelper(std.NativeAssignHelper* e, std.NativeAssignHelper* other)
  {
    return e;
  }

  internal static unsafe void FreeTreeNode(std.TreeNodeAllocator* e, TreeNode* _Ptr, uint count)
  {
    delete(_Ptr);
  }

  internal static unsafe void DestroyTreeNode(std.TreeNodeAllocator* e, TreeNode* _Ptr)
  {
    // Destroys the key string but leaves the node memory.
    DestroyNode(_Ptr);
  }

  /// <summary>
  /// Node links need no destruction.
  /// </summary>
  internal static unsafe void DestroyNodeLink(std.TreeNodePtrAllocator* e, TreeNode** _Ptr)
  {
    DisposeNodeLink(_Ptr);
  }

  /// <summary>
  /// Binds a tree iterator; a null tree is reported through the invalid-parameter handler.
  /// </summary>
  internal static unsafe std.StringTree.const_iterator* InitConstIterator(std.StringTree.const_iterator* e, TreeNode* _Pnode, std.StringTree* _Plist)
  {
    InitTreeIteratorBase((std.TreeIteratorBase*)e);
    *(TreeNode**)((byte*)e + 4) = _Pnode;
    if (_Plist == null)
    {
      _invalid_parameter_noinfo();
    }
    BindIteratorToContainer((std._Iterator_base_aux*)e, (std._Container_base_aux*)_Plist);
    return e;
  }

  internal static unsafe std.StringTree.const_iterator* PreDecrementConstIterator(std.StringTree.const_iterator* e)
  {
    DecrementIterator(e);
    return e;
  }

  /// <summary>
  /// The comparison keeps the maximum at least 1.
  /// </summary>
  internal static unsafe uint GetMaxNodeCount(std.NativeAssignHelper* e)
  {
    uint count = 153391689u;
    return 0u < count ? count : 1u;
  }

  internal static unsafe TreeNode* AllocateNodes(std.TreeNodeAllocator* e, uint _Count)
  {
    return AllocateTreeNodes(_Count, (TreeNode*)null);
  }

  /// <summary>
  /// Moves to the previous node. From end, the nil head, it goes to the rightmost node, and an
  /// empty tree is reported as an error. Otherwise it takes the rightmost node of the left subtree,
  /// or climbs while the current node is a left child and stops at the parent.
  /// </summary>
  internal static unsafe void DecrementIterator(std.StringTree.const_iterator* e)
  {
    if (!IsIteratorValid((std._Iterator_base_aux*)e))
    {
      _invalid_parameter_noinfo();
    }
    TreeNode** current = (TreeNode**)((byte*)e + 4);
    if (*GetNodeIsNil(*current) != 0)
    {
      *current = *GetNodeRight(*current);
      if (*GetNodeIsNil(*current) != 0)
      {
        _invalid_parameter_noinfo();
      }
    }
    else if (*GetNodeIsNil(*GetNodeLeft(*current)) == 0)
    {
      *current = FindRightmostNode(*GetNodeLeft(*current));
    }
    else
    {
      TreeNode* parent;
      while (true)
      {
        parent = *GetNodeParent(*current);
        if (*GetNodeIsNil(parent) != 0 || *current != *GetNodeLeft(parent))
        {
          break;
        }
        *current = parent;
      }
      if (*GetNodeIsNil(*current) != 0)
      {
        _invalid_parameter_noinfo();
      }
      else
      {
        *current = parent;
      }
    }
  }

  /// <summary>
  /// Follows right links until the next one is nil; _Pnode itself must not be nil.
  /// </summary>
  internal static unsafe TreeNode* FindRightmostNode(TreeNode* _Pnode)
  {
    while (*GetNodeIsNil(*GetNodeRight(_Pnode)) == 0)
    {
      _Pnode = *GetNodeRight(_Pnode);
    }
    return _Pnode;
  }

  /// <summary>
  /// Follows left links until the next one is nil.
  /// </summary>
  internal static unsafe TreeNode* FindLeftmostNode(TreeNode* _Pnode)
  {
    while (*GetNodeIsNil(*GetNodeLeft(_Pnode)) == 0)
    {
      _Pnode = *GetNodeLeft(_Pnode);
    }
    return _Pnode;
  }

  internal static unsafe void ConstructNodeLink(std.TreeNodePtrAllocator* e, TreeNode** _Ptr, TreeNode** _Val)
  {
    AssignNodeLink(_Ptr, _Val);
  }

  internal static unsafe std.StringTree.const_iterator* AdvanceConstIterator(std.StringTree.const_iterator* e)
  {
    StepConstIterator(e);
    return e;
  }

  /// <summary>
  /// Moves to the next node; stepping from end is reported. With a right subtree it goes to that
  /// subtree's leftmost node, else it climbs while the current node is a right child. Example: root
  /// B with children A and C. From A the climb stops at B; from C it passes B and reaches the head,
  /// so the iterator becomes end().
  /// </summary>
  internal static unsafe void StepConstIterator(std.StringTree.const_iterator* e)
  {
    if (!IsIteratorValid((std._Iterator_base_aux*)e))
    {
      _invalid_parameter_noinfo();
    }
    TreeNode** current = (TreeNode**)((byte*)e + 4);
    if (*GetNodeIsNil(*current) != 0)
    {
      _invalid_parameter_noinfo();
    }
    else if (*GetNodeIsNil(*GetNodeRight(*current)) == 0)
    {
      *current = FindLeftmostNode(*GetNodeRight(*current));
    }
    else
    {
      TreeNode* parent;
      while (true)
      {
        parent = *GetNodeParent(*current);
        if (*GetNodeIsNil(parent) != 0 || *current != *GetNodeRight(parent))
        {
          break;
        }
        *current = parent;
      }
      *current = parent;
    }
  }

  /// <summary>
  /// Flags 0: only the key string is destroyed.
  /// </summary>
  internal static unsafe void DestroyNode(TreeNode* _Ptr)
  {
    DeleteNode(_Ptr, 0u);
  }

  internal static unsafe void DisposeNodeLink(TreeNode** _Ptr)
  {
  }

  /// <summary>
  /// Swapping a byte with itself is skipped.
  /// </summary>
  internal static unsafe void SwapBytes(sbyte* _Left, sbyte* _Right)
  {
    if (_Left != _Right)
    {
      sbyte value = *_Left;
      *_Left = *_Right;
      *_Right = value;
    }
  }

  internal static unsafe std.TreeNodePtrAllocator* ConvertNodeLinkAllocator(std.TreeNodePtrAllocator* e, std.NativeAssignHelper* other)
  {
    return e;
  }

  internal static unsafe std.TreeNodeAllocator* ConvertNodeAllocator(std.TreeNodeAllocator* e, std.NativeAssignHelper* other)
  {
    return e;
  }

  /// <summary>
  /// Placement construction of a node link at _Ptr from *_Val; a null slot is left alone.
  /// </summary>
  internal static unsafe void AssignNodeLink(TreeNode** _Ptr, TreeNode** _Val)
  {
    TreeNode** slot = (TreeNode**)@new(4u, _Ptr);
    if (slot != null)
    {
      *slot = *_Val;
    }
  }

  internal static unsafe std.AuxContAllocator* ConvertAuxAllocator(std.AuxContAllocator* e, std.NativeAssignHelper* other)
  {
    return e;
  }

  /// <summary>
  /// Destroys the key; bit 1 of flags also frees the node.
  /// </summary>
  internal static unsafe void* DeleteNode(TreeNode* e, uint flags)
  {
    DestroyNodeValue(e);
    if ((flags & 1u) != 0u)
    {
      delete(e);
    }
    return e;
  }

  internal static unsafe void DestroyNodeValue(TreeNode* e)
  {
    DestroyWideString((std.StdString*)((byte*)e + 12));
  }

  internal static unsafe char* FindWideChar(char* _Str, [MarshalAs(UnmanagedType.U2)] char _Ch)
  {
    return FindWideCharNative(_Str, _Ch);
  }

  /// <summary>
  /// Destroys the window; bit 1 of flags also frees the object.
  /// </summary>
  internal static unsafe void* DeleteCreateWindow(CCreateWindow* e, uint flags)
  {
    DestroyCreateWindow(e);
    if ((flags & 1u) != 0u)
    {
      delete(e);
    }
    return e;
  }

  /// <summary>
  /// Returns the text before the last directory separator, or an empty string when there is none or
  /// the name is null or empty. Example: C:\a\b.mp3 gives C:\a, and C:\b.mp3 gives C: with no
  /// trailing separator. Only Path.DirectorySeparatorChar counts as a separator.
  /// </summary>
  internal static unsafe string GetDirectoryName(Lanletec.FileSelect.CShellProxy* e, string FullFileName)
  {
    string directory;
    if (!string.IsNullOrEmpty(FullFileName))
    {
      int separator = FullFileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
      directory = separator >= 0 ? FullFileName.Substring(0, separator) : string.Empty;
    }
    else
    {
      directory = string.Empty;
    }
    return directory;
  }

  /// <summary>
  /// Releases the proxy's folder and ID list; bit 1 of flags also frees the proxy.
  /// </summary>
  internal static unsafe void* DeleteShellProxy(Lanletec.FileSelect.CShellProxy* e, uint flags)
  {
    DisposeShellProxy(e);
    if ((flags & 1u) != 0u)
    {
      delete(e);
    }
    return e;
  }

  internal static unsafe IShellFolder2* AssignShellFolder2Ptr(ATL.ShellFolder2Ptr* e, IShellFolder2* lp)
  {
    IShellFolder2* result;
    if (IsDifferentShellFolder2((ATL.ShellFolder2PtrBase*)e, lp))
    {
      result = (IShellFolder2*)AssignComPointer((IUnknown**)e, (IUnknown*)lp);
    }
    else
    {
      result = GetShellFolder2((ATL.ShellFolder2PtrBase*)e);
    }
    return result;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsDifferentShellFolder2(ATL.ShellFolder2PtrBase* e, IShellFolder2* pT)
  {
    return !IsSameShellFolder2(e, pT);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsSameShellFolder2(ATL.ShellFolder2PtrBase* e, IShellFolder2* pT)
  {
    return *(IShellFolder2**)e == pT;
  }

  /// <summary>
  /// This module carries no native image: there are no native vtables to fix up and no native CRT
  /// to start, so startup never waits for either.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsVtableSetupRequired()
  {
    return false;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsNativeSetupRequired()
  {
    return false;
  }

  /// <summary>
  /// The default domain keeps the process exit list.
  /// </summary>
  internal static void InitializeDefaultAppDomain()
  {
    // The result of _initatexit_m is ignored. Without a lock object the process list is not
    // created, and _exit_callback then finds nothing to run.
    _initatexit_m();
  }

  /// <summary>
  /// Sets up this domain's exit list and asks to be told when the domain unloads.
  /// </summary>
  internal static unsafe void RunModuleInitializers(CrtImplementationDetails.LanguageSupport* e)
  {
    // The domain list is made before anything can be enrolled in it. exitRegistered is set only
    // after the handler is subscribed, since the handler checks it.
    _initatexit_app_domain();
    RegisterModuleUninitializer(new EventHandler(OnAppDomainUnload));
    exitRegistered = 1;
    nativeModuleLoaded = true;
  }

  /// <summary>
  /// Adds a routine to this domain's exit list. Returns 0, or -1 when the list is missing or full.
  /// </summary>
  internal static unsafe int _atexit_m_appdomain(delegate*<void> pf)
  {
    // Example: in a fresh 32-slot list begin equals end, so pf goes into slot 0 and end moves to
    // slot 1. Once end - begin reaches 32, further calls return -1.
    if (__onexitbegin_app_domain == null)
    {
      return -1;
    }
    delegate*<void>* begin = (delegate*<void>*)_decode_pointer(__onexitbegin_app_domain);
    delegate*<void>* end = (delegate*<void>*)_decode_pointer(__onexitend_app_domain);
    if (end - begin >= __exit_list_size_app_domain)
    {
      return -1;
    }
    *end = pf;
    // The advanced end is encoded again before it is stored, like every stored list pointer.
    __onexitend_app_domain = (delegate*<void>*)_encode_pointer(end + 1);
    return 0;
  }

  /// <summary>
  /// Runs the current domain's exit list.
  /// </summary>
  internal static unsafe void _app_exit_callback()
  {
    RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
  }

  /// <summary>
  /// Runs the process exit list.
  /// </summary>
  internal static unsafe void _exit_callback()
  {
    RunExitList(ref onExitBegin, ref onExitEnd);
  }

  /// <summary>
  /// Runs the routines of an exit list, the last added first, then frees the list, so a second
  /// call finds nothing to run.
  /// </summary>
  internal static unsafe void RunExitList(ref delegate*<void>* encodedBegin, ref delegate*<void>* encodedEnd)
  {
    if (encodedBegin == null)
    {
      return;
    }
    delegate*<void>* begin = (delegate*<void>*)_decode_pointer(encodedBegin);
    delegate*<void>* end = (delegate*<void>*)_decode_pointer(encodedEnd);
    // Both fields are cleared before any routine runs, so a routine that starts another run finds
    // no list instead of running the same routines twice.
    encodedBegin = null;
    encodedEnd = null;
    while (end > begin)
    {
      end--;
      // Empty slots are skipped.
      if (*end != null)
      {
        (*end)();
      }
    }
    // Frees the block allocated by _initatexit_m or _initatexit_app_domain.
    Marshal.FreeHGlobal(new IntPtr(begin));
  }

  /// <summary>
  /// The last domain is gone: the process exit routines run and the domain value is freed.
  /// </summary>
  internal static void CleanupModule()
  {
    _exit_callback();
    FreeAppDomainValue();
  }

  /// <summary>
  /// The lock object, or null when no handle is held.
  /// </summary>
  internal static unsafe object GetAppDomainLockObject()
  {
    if (appDomainHandle == null)
    {
      return null;
    }
    return GCHandle.FromIntPtr(new IntPtr(appDomainHandle)).Target;
  }

  /// <summary>
  /// Overwrites appDomainHandle with a new normal handle to value.
  /// </summary>
  internal static unsafe void StoreAppDomainValue(object value)
  {
    appDomainHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
  }

  /// <summary>
  /// Frees the handle and clears the field, so a second call does nothing.
  /// </summary>
  internal static unsafe void FreeAppDomainValue()
  {
    if (appDomainHandle != null)
    {
      GCHandle.FromIntPtr(new IntPtr(appDomainHandle)).Free();
      appDomainHandle = null;
    }
  }

  /// <summary>
  /// A node owns its facet: the facet's scalar deleting destructor (vtable slot 0) frees it.
  /// </summary>
  internal static unsafe void DestroyFacetNode(std._Fac_node* e)
  {
    std.locale.facet* facet = *(std.locale.facet**)((byte*)e + 4);
    // Flag 1 asks the destructor to free the memory as well; a null facet pointer is skipped.
    if (facet != null)
    {
      ((delegate* unmanaged[Thiscall]<std.locale.facet*, uint, void*>)(*(void***)facet)[0])(facet, 1u);
    }
  }

  /// <summary>
  /// The container owns the _Aux_cont its iterators bind to; it is allocated with the container.
  /// </summary>
  internal static unsafe void InitOwnedAux(std._Container_base_aux* e)
  {
    // The allocator sits at byte 4 of the container.
    std._Aux_cont* aux = AllocateAuxContainers((std.AuxContAllocator*)((byte*)e + 4), 1u);
    // The aux points back at the container, and the container's first slot points at the aux;
    // BindIteratorToContainer copies that slot into iterators.
    SetAuxContainer(aux, e);
    *(std._Aux_cont**)e = aux;
  }

  /// <summary>
  /// Frees the aux and clears the container's first slot.
  /// </summary>
  internal static unsafe void FreeOwnedAux(std._Container_base_aux* e)
  {
    FreeAuxContainer((std.AuxContAllocator*)((byte*)e + 4), *(std._Aux_cont**)e, 1u);
    *(void**)e = null;
  }

  /// <summary>
  /// Iterator to aux to container: two pointer reads.
  /// </summary>
  internal static unsafe std._Container_base_aux* GetIteratorContainer(std._Iterator_base_aux* e)
  {
    return GetAuxContainer(*(std._Aux_cont**)e);
  }

  /// <summary>
  /// One pointer-sized block per aux.
  /// </summary>
  internal static unsafe std._Aux_cont* AllocateAuxConts(uint _Count, std._Aux_cont* unused)
  {
    return (std._Aux_cont*)@new(_Count * (uint)sizeof(void*));
  }

  /// <summary>
  /// Four bytes per root; the storage is not initialised.
  /// </summary>
  internal static unsafe IntPtrRoot* AllocateIntPtrRoots(uint _Count, IntPtrRoot* unused)
  {
    return (IntPtrRoot*)@new(_Count * 4u);
  }

  /// <summary>
  /// sizeof(TreeNode) bytes per node, not initialised; the callers fill every link.
  /// </summary>
  internal static unsafe TreeNode* AllocateTreeNodes(uint _Count, TreeNode* unused)
  {
    return (TreeNode*)@new(_Count * (uint)sizeof(TreeNode));
  }

  /// <summary>
  /// An empty vector: its _Aux_cont and no storage.
  /// </summary>
  internal static unsafe std.NativeVector* InitVector(std.NativeVector* e)
  {
    // The aux must exist before the storage fields are reset.
    InitOwnedAux((std._Container_base_aux*)e);
    ReserveVectorCapacity(e, 0u);
    return e;
  }

  /// <summary>
  /// Elements and storage go first, then the aux through DisposeVectorStorage.
  /// </summary>
  internal static unsafe void DestroyVector(std.NativeVector* e)
  {
    ClearVector(e);
    DisposeVectorStorage((std.VectorStorage*)e);
  }

  internal static unsafe void DisposeVectorStorageBase(std.VectorStorageBase* e)
  {
    FreeOwnedAux((std._Container_base_aux*)e);
  }

  /// <summary>
  /// Thrown by ReserveVectorCapacity when the count exceeds GetVectorMaxSize.
  /// </summary>
  internal static void ThrowVectorTooLong()
  {
    throw new InvalidOperationException("vector<T> too long");
  }

  /// <summary>
  /// Selects the non-scalar overload, which frees each element's handle.
  /// </summary>
  internal static unsafe void DestroyRange(IntPtrRoot* _First, IntPtrRoot* _Last, std.NativeSwapHelper* _Al)
  {
    DestroyRange(_First, _Last, _Al, GetPointerCategory(&_First, &_Last));
  }

  /// <summary>
  /// Copies the range into storage that holds no elements yet; returns the end of the copy.
  /// </summary>
  internal static unsafe IntPtrRoot* UninitializedCopy(IntPtrRoot* _First, IntPtrRoot* _Last, IntPtrRoot* _Dest, std.NativeSwapHelper* _Al)
  {
    // Each destination slot gets a new handle to the source's value through ConstructElement.
    for (; _First != _Last; _Dest = (IntPtrRoot*)((byte*)_Dest + 4), _First = (IntPtrRoot*)((byte*)_First + 4))
    {
      ConstructElement(_Al, _Dest, _First);
    }
    return _Dest;
  }

  internal static unsafe IntPtrRoot* UninitializedCopyRange(IntPtrRoot* _First, IntPtrRoot* _Last, IntPtrRoot* _Dest, std.NativeSwapHelper* _Al)
  {
    return UninitializedCopy(_First, _Last, _Dest, _Al);
  }

  /// <summary>
  /// Each slot gets its own handle to the value of _Val.
  /// </summary>
  internal static unsafe void UninitializedFill(IntPtrRoot* _First, uint _Count, IntPtrRoot* _Val, std.NativeSwapHelper* _Al)
  {
    for (; _Count != 0u; _Count--, _First = (IntPtrRoot*)((byte*)_First + 4))
    {
      ConstructElement(_Al, _First, _Val);
    }
  }

  /// <summary>
  /// Placement copy: the new root holds its own handle to the source's value.
  /// </summary>
  internal static unsafe void ConstructIntPtrRoot(IntPtrRoot* _Ptr, IntPtrRoot* _Val)
  {
    // A null slot is skipped, as placement new on null storage is.
    if (_Ptr != null)
    {
      CopyIntPtrRoot(_Ptr, _Val);
    }
  }

  /// <summary>
  /// The aux first, then the head node, so the set is empty but usable.
  /// </summary>
  internal static unsafe void InitStringSet(std.StringSet* e)
  {
    InitOwnedAux((std._Container_base_aux*)e);
    InitMap((std.StringTree*)e);
  }

  /// <summary>
  /// The nodes first, then the head node, then the aux through DisposeTreeBase and the chain below
  /// it.
  /// </summary>
  internal static unsafe void DisposeStringTree(std.StringTree* e)
  {
    ClearMap(e);
    FreeTreeNode((std.TreeNodeAllocator*)((byte*)e + 12), *(TreeNode**)((byte*)e + 24), 1u);
    DisposeTreeBase((std.TreeValue*)e);
  }

  /// <summary>
  /// End of the disposal chain from DisposeStringTree: frees the set's aux.
  /// </summary>
  internal static unsafe void DisposeTreeContainerBase(std.TreeContainerBase* e)
  {
    FreeOwnedAux((std._Container_base_aux*)e);
  }

  /// <summary>
  /// The head node: links cleared, coloured black (the colour byte is the one GetNodeValueAddress
  /// gives), not yet marked nil; InitMap does the rest.
  /// </summary>
  internal static unsafe TreeNode* BuyHeadNode(std.StringTree* e)
  {
    // One node from the allocator at byte 12 of the tree.
    TreeNode* node = AllocateNodes((std.TreeNodeAllocator*)((byte*)e + 12), 1u);
    *GetNodeLeft(node) = null;
    *GetNodeParent(node) = null;
    *GetNodeRight(node) = null;
    *GetNodeValueAddress(node) = 1;
    *GetNodeIsNil(node) = 0;
    return node;
  }

  /// <summary>
  /// Inserts a copy of the key unless the set holds it, then restores the red-black balance.
  /// </summary>
  internal static unsafe void InsertSetKey(std.StringSet* set, std.StdString* key)
  {
    // Tree layout used below: the comparator at byte 8, the allocator at 12, the head at 24 and
    // the size at 28.
    std.StringTree* e = (std.StringTree*)set;
    std.StringLess* less = (std.StringLess*)((byte*)e + 8);
    TreeNode* head = *(TreeNode**)((byte*)e + 24);
    TreeNode* parent = head;
    TreeNode* node = *GetRootLink(e);
    bool addLeft = true;
    // Descends from the root, remembering the last real node as the parent and the side the key
    // belongs on.
    while (*GetNodeIsNil(node) == 0)
    {
      parent = node;
      if (CompareKeys(less, key, GetNodeKey(node)))
      {
        addLeft = true;
        node = *GetNodeLeft(node);
      }
      else if (CompareKeys(less, GetNodeKey(node), key))
      {
        addLeft = false;
        node = *GetNodeRight(node);
      }
      else
      {
        // Neither key is less than the other, so the set already holds this key and nothing
        // changes.
        return;
      }
    }

    // The new node is a red leaf whose children are the nil head.
    node = AllocateNodes((std.TreeNodeAllocator*)((byte*)e + 12), 1u);
    *GetNodeLeft(node) = head;
    *GetNodeRight(node) = head;
    *GetNodeParent(node) = parent;
    // The key is copied, so the caller keeps its own string and destroys it.
    ConstructWideString(GetNodeValue(node), key);
    *GetNodeValueAddress(node) = 0;
    *GetNodeIsNil(node) = 0;
    *(int*)((byte*)e + 28) += 1;
    // First node: it becomes root, leftmost and rightmost at once.
    if (parent == head)
    {
      *GetRootLink(e) = node;
      *GetHeadLink(e) = node;
      *GetTailLink(e) = node;
    }
    else if (addLeft)
    {
      *GetNodeLeft(parent) = node;
      // A left child of the leftmost node is the new leftmost.
      if (parent == *GetHeadLink(e))
      {
        *GetHeadLink(e) = node;
      }
    }
    else
    {
      *GetNodeRight(parent) = node;
      // A right child of the rightmost node is the new rightmost.
      if (parent == *GetTailLink(e))
      {
        *GetTailLink(e) = node;
      }
    }

    // A red node under a red parent is repaired upwards; the black head ends the walk.
    while (*GetNodeValueAddress(*GetNodeParent(node)) == 0)
    {
      parent = *GetNodeParent(node);
      TreeNode* grandparent = *GetNodeParent(parent);
      // The parent is the grandparent's left child; the else branch is the mirror image.
      if (parent == *GetNodeLeft(grandparent))
      {
        TreeNode* uncle = *GetNodeRight(grandparent);
        // Red uncle: parent and uncle turn black, the grandparent turns red, and the check moves
        // two levels up.
        if (*GetNodeValueAddress(uncle) == 0)
        {
          *GetNodeValueAddress(parent) = 1;
          *GetNodeValueAddress(uncle) = 1;
          *GetNodeValueAddress(grandparent) = 0;
          node = grandparent;
          continue;
        }
        // An inner child is first rotated to the outside, so that one rotation at the grandparent
        // finishes the repair.
        if (node == *GetNodeRight(parent))
        {
          node = parent;
          RotateLeft(e, node);
        }
        *GetNodeValueAddress(*GetNodeParent(node)) = 1;
        *GetNodeValueAddress(*GetNodeParent(*GetNodeParent(node))) = 0;
        // After recolouring, rotating the grandparent right puts the black parent on top; the
        // node's parent is then black, and the loop ends.
        RotateRight(e, *GetNodeParent(*GetNodeParent(node)));
      }
      else
      {
        TreeNode* uncle = *GetNodeLeft(grandparent);
        // Mirror of the red-uncle case above.
        if (*GetNodeValueAddress(uncle) == 0)
        {
          *GetNodeValueAddress(parent) = 1;
          *GetNodeValueAddress(uncle) = 1;
          *GetNodeValueAddress(grandparent) = 0;
          node = grandparent;
          continue;
        }
        if (node == *GetNodeLeft(parent))
        {
          node = parent;
          RotateRight(e, node);
        }
        *GetNodeValueAddress(*GetNodeParent(node)) = 1;
        *GetNodeValueAddress(*GetNodeParent(*GetNodeParent(node))) = 0;
        // Example of this branch: inserting .mp3, .ogg, then .wav leaves .wav red under red .ogg,
        // with a nil, hence black, uncle. .ogg turns black and .mp3 red, and rotating .mp3 left
        // makes .ogg the root over .mp3 and .wav. The root is then painted black.
        RotateLeft(e, *GetNodeParent(*GetNodeParent(node)));
      }
    }
    *GetNodeValueAddress(*GetRootLink(e)) = 1;
  }

  /// <summary>
  /// Whether the set holds the key: the first node not less than it must not be greater either.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ContainsSetKey(std.StringSet* set, string key)
  {
    std.StringTree* e = (std.StringTree*)set;
    fixed (char* text = key)
    {
      std.StdString value;
      // The managed key becomes a temporary wide string so that it is compared by the same ordinal
      // rule the set is kept in.
      ConstructWideString(&value, text);
      TreeNode* node = FindLowerBoundNode(e, &value);
      // The lower bound is not less than the key, so if the key is not less than it either, they
      // are equal. Example: seeking .ogg in {.mp3, .wav} finds .wav, and .ogg < .wav, so the
      // result is false.
      bool found = *GetNodeIsNil(node) == 0 && !CompareKeys((std.StringLess*)((byte*)e + 8), &value, GetNodeKey(node));
      // The temporary is destroyed before the return, inside the fixed block.
      DestroyWideString(&value);
      return found;
    }
  }

  /// <summary>
  /// CComPtr assignment: the new pointer is referenced before the old one is released, so
  /// assigning a pointer to itself keeps it alive.
  /// </summary>
  internal static unsafe IUnknown* AssignComPointer(IUnknown** pp, IUnknown* lp)
  {
    if (lp != null)
    {
      IUnknown.AddRef(lp);
    }
    if (*pp != null)
    {
      IUnknown.Release(*pp);
    }
    *pp = lp;
    return lp;
  }

  /// <summary>
  /// Releases the held pointer and leaves the smart pointer empty.
  /// </summary>
  internal static unsafe void ReleaseComPointer(IUnknown** pp)
  {
    // The field is cleared before Release, so code run by the release sees an empty pointer.
    IUnknown* p = *pp;
    if (p != null)
    {
      *pp = null;
      IUnknown.Release(p);
    }
  }

  /// <summary>
  /// The smart pointer owns one reference to lp.
  /// </summary>
  internal static unsafe ATL.CComPtrBase* InitComPtrBase(ATL.CComPtrBase* e, IUnknown* lp)
  {
    *(IUnknown**)e = lp;
    if (lp != null)
    {
      IUnknown.AddRef(lp);
    }
    return e;
  }

  internal static unsafe ATL.UnknownPtrBase* InitUnknownPtrBase(ATL.UnknownPtrBase* e, IUnknown* lp)
  {
    InitComPtrBase((ATL.CComPtrBase*)e, lp);
    return e;
  }

  internal static unsafe void ReleaseUnknownPtrBase(ATL.UnknownPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseExplorerBrowserPtr(ATL.ExplorerBrowserPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseNameSpaceTreePtr(ATL.NameSpaceTreePtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseShellItemPtr(ATL.ShellItemPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseShellItemArrayPtr(ATL.ShellItemArrayPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseFolderViewPtr(ATL.FolderViewPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseShellFolderPtr(ATL.ShellFolderPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseShellFolder2Ptr(ATL.ShellFolder2PtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseShellViewPtr(ATL.ShellViewPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseImageFactoryPtr(ATL.ImageFactoryPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseKnownFolderPtr(ATL.KnownFolderPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseMallocPtr(ATL.MallocPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleasePersistFilePtr(ATL.PersistFilePtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseAuxComPtr(ATL.AuxComPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  internal static unsafe void ReleaseSecondaryComPtr(ATL.SecondaryComPtrBase* e)
  {
    ReleaseComPointer((IUnknown**)e);
  }

  /// <summary>
  /// ThrowExceptionForHR throws for failure codes and returns for success codes.
  /// </summary>
  internal static void ThrowAtlHResult(int hr)
  {
    Marshal.ThrowExceptionForHR(hr);
  }

  [DllImport("user32.dll", ExactSpelling = false, CallingConvention = CallingConvention.StdCall, PreserveSig = true, SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public unsafe static extern int DestroyIcon(HICON__* hIcon);

  /// <summary>
  /// Signature of the host window procedure; wParam and lParam are 32-bit, as in the imports above.
  /// </summary>
  internal unsafe delegate int WindowProc(HWND__* hWnd, uint message, uint wParam, int lParam);

  /// <summary>
  /// The window procedure of the host windows, kept alive while the classes are registered.
  /// </summary>
  private static WindowProc s_windowProc;

  /// <summary>
  /// Creates the host window filling the WPF parent; the tree and the list get window classes of
  /// their own. Returns 0, or 1 when no window could be made.
  /// </summary>
  internal static unsafe int CreateChildWindow(CCreateWindow* e, HWND__* hParent)
  {
    // One delegate serves every class this method registers.
    if (s_windowProc == null)
    {
      s_windowProc = new WindowProc(HandleWindowMessage);
    }
    HINSTANCE__* instance = GetModuleHandleW(null);
    // The tree flag byte at offset 8 chooses the class. The literal stays pinned while the class
    // name and the window use it.
    fixed (char* className = *(bool*)((byte*)e + 8) ? "LanletecFileTree" : "LanletecFileList")
    {
      tagWNDCLASSW windowClass = default(tagWNDCLASSW);
      // Native thunk of the static delegate; it stays valid as long as s_windowProc holds the
      // delegate.
      windowClass.lpfnWndProc = Marshal.GetFunctionPointerForDelegate(s_windowProc).ToPointer();
      windowClass.hInstance = instance;
      // 32512 is IDC_ARROW, passed as an integer resource ID in place of a name.
      windowClass.hCursor = LoadCursorW(null, (char*)32512);
      // Stock object 0 is WHITE_BRUSH.
      windowClass.hbrBackground = GetStockObject(0);
      windowClass.lpszClassName = className;
      // A class an earlier control registered stays registered; the window is made either way.
      RegisterClassW(&windowClass);

      tagRECT rc;
      // The child takes the parent's whole client area.
      GetClientRect(hParent, &rc);
      // WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS | WS_CLIPCHILDREN
      HWND__* hWnd = CreateWindowExW(0u, className, null, 0x56000000u, 0, 0, rc.right - rc.left, rc.bottom - rc.top, hParent, null, instance, null);
      *(HWND__**)e = hWnd;
      *(HWND__**)((byte*)e + 4) = hParent;
      // Returns 0 with a window and 1 without one; the handles are stored either way.
      return hWnd != null ? 0 : 1;
    }
  }

  /// <summary>
  /// Points into the string's own buffer.
  /// </summary>
  internal static unsafe char* GetStringBuffer(std.StdString* e)
  {
    return WideStringCStr(e);
  }

  // CFileSelectOpetion: the COM object behind the file list and the folder tree. Each interface
  // pointer of it is handed to the callback of its entry as the object itself.

  internal unsafe delegate int ComQueryInterface(void* self, _GUID* riid, void** ppv);
  /// <summary>
  /// With no UnmanagedFunctionPointer attribute, these delegates marshal with the platform default
  /// (stdcall on x86), the convention COM vtables call with. Each takes the interface pointer
  /// first, as this.
  /// </summary>
  internal unsafe delegate uint ComRefCount(void* self);
  internal unsafe delegate int ComQueryService(CFileSelectOpetion* self, _GUID* guidService, _GUID* riid, void** ppv);
  internal unsafe delegate int ComItemEvent(CFileSelectOpetion* self, IShellItem* item);
  internal unsafe delegate int ComViewEvent(CFileSelectOpetion* self, IShellView* view);
  internal unsafe delegate int ComFolderEvent(CFileSelectOpetion* self, _ITEMIDLIST* pidlFolder);
  internal unsafe delegate int ComItemFlagEvent(CFileSelectOpetion* self, IShellView* view, uint flag);
  internal unsafe delegate int ComItemPairEvent(CFileSelectOpetion* self, IShellView* view, _ITEMIDLIST* pidl);
  internal unsafe delegate int ComItemStateEvent(CFileSelectOpetion* self, IShellItem* item, uint mask, uint state);
  internal unsafe delegate int ComKeyboardEvent(CFileSelectOpetion* self, uint uMsg, uint wParam, int lParam);
  internal unsafe delegate int ComToolTipEvent(CFileSelectOpetion* self, IShellItem* item, char* pszTip, int cchTip);
  internal unsafe delegate int ComItemRootEvent(CFileSelectOpetion* self, IShellItem* item, int fIsRoot);
  internal unsafe delegate int ComContextMenuEvent(CFileSelectOpetion* self, IShellItem* item, _GUID* riid, void** ppv);
  internal unsafe delegate int ComAfterContextMenuEvent(CFileSelectOpetion* self, IShellItem* item, IContextMenu* menu, _GUID* riid, void** ppv);
  internal unsafe delegate int ComIconIndexEvent(CFileSelectOpetion* self, IShellItem* item, int* piDefaultIcon, int* piOpenIcon);

  /// <summary>
  /// The entry points of the four interfaces, kept alive for as long as their vtables exist.
  /// </summary>
  private static Delegate[] s_fileSelectThunks;

  /// <summary>
  /// The four vtables in one block: IServiceProvider from 0, INameSpaceTreeControlEvents from 4,
  /// ICommDlgBrowser from 25, IExplorerBrowserEvents from 31.
  /// </summary>
  private static unsafe void** s_fileSelectVtables;

  /// <summary>
  /// QISearch table: one entry per interface plus a null terminator.
  /// </summary>
  private static unsafe QITAB* s_fileSelectInterfaces;

  /// <summary>
  /// The IUnknown entries of the interface at an offset in the object.
  /// </summary>
  private sealed class FileSelectInterface
  {
    /// <summary>
    /// Byte offset of this interface's vtable pointer within the object.
    /// </summary>
    private int m_offset;

    public FileSelectInterface(int offset)
    {
      m_offset = offset;
    }

    /// <summary>
    /// The caller passes the interface's address; subtracting the offset gives the object start,
    /// which QISearch and the reference count use.
    /// </summary>
    public unsafe int QueryInterface(void* self, _GUID* riid, void** ppv)
    {
      return QueryInterfaceFileSelect((CFileSelectOpetion*)((byte*)self - m_offset), riid, ppv);
    }

    public unsafe uint AddRef(void* self)
    {
      return AddRefFileSelect((CFileSelectOpetion*)((byte*)self - m_offset));
    }

    public unsafe uint Release(void* self)
    {
      return ReleaseFileSelect((CFileSelectOpetion*)((byte*)self - m_offset));
    }
  }

  /// <summary>
  /// Every service request is answered from the object's own interfaces; the service GUID is
  /// ignored.
  /// </summary>
  private static unsafe int QueryServiceFileSelect(CFileSelectOpetion* e, _GUID* guidService, _GUID* riid, void** ppv)
  {
    return QueryInterfaceFileSelect(e, riid, ppv);
  }

  /// <summary>
  /// OnSelectionChanged(IShellItemArray*): the click already reports the selection (E_NOTIMPL).
  /// </summary>
  private static unsafe int OnSelectionArrayChanged(CFileSelectOpetion* e, IShellItem* psia)
  {
    return -2147467263;
  }

  /// <summary>
  /// IExplorerBrowserEvents' navigation always goes ahead.
  /// </summary>
  private static unsafe int OnNavigation(CFileSelectOpetion* e, _ITEMIDLIST* pidlFolder)
  {
    return 0;
  }

  /// <summary>
  /// e is at object + 12, and 4 bytes back is object + 8, the address OnViewWindowCreated expects.
  /// </summary>
  private static unsafe int OnBrowserViewCreated(CFileSelectOpetion* e, IShellView* psv)
  {
    return OnViewWindowCreated((CFileSelectOpetion*)((byte*)e - 4), psv);
  }

  /// <summary>
  /// Builds the vtables and the QISearch table once. Each event goes to the Module1 callback of
  /// the same name, which is given the interface pointer it was called on; OnViewWindowCreated
  /// takes the object 8 bytes before its argument, so IExplorerBrowserEvents (at +12) hands it
  /// the address at +8.
  /// </summary>
  internal static unsafe void InitFileSelectVtables()
  {
    // The tables are built once and kept for the life of the process.
    if (s_fileSelectVtables != null)
    {
      return;
    }
    FileSelectInterface serviceProvider = new FileSelectInterface(0);
    FileSelectInterface treeEvents = new FileSelectInterface(4);
    FileSelectInterface dialogBrowser = new FileSelectInterface(8);
    FileSelectInterface browserEvents = new FileSelectInterface(12);
    // The order must match each interface's vtable slot order exactly, since a caller picks an
    // entry by position.
    Delegate[] thunks = new Delegate[]
    {
      // IServiceProvider at +0: the browser asks its site for the ICommDlgBrowser.
      new ComQueryInterface(serviceProvider.QueryInterface),
      new ComRefCount(serviceProvider.AddRef),
      new ComRefCount(serviceProvider.Release),
      new ComQueryService(QueryServiceFileSelect),
      // INameSpaceTreeControlEvents at +4.
      new ComQueryInterface(treeEvents.QueryInterface),
      new ComRefCount(treeEvents.AddRef),
      new ComRefCount(treeEvents.Release),
      new ComItemStateEvent(OnSelectionChanged),
      new ComItemEvent(OnPropertyItemCommit),
      new ComItemStateEvent(OnItemStateChanging),
      new ComItemStateEvent(OnItemStateChanged),
      new ComItemEvent(OnSelectionArrayChanged),
      new ComKeyboardEvent(HandleKeyboardMessage),
      new ComItemEvent(OnBeforeExpand),
      new ComItemEvent(OnAfterExpand),
      new ComItemEvent(OnBeginLabelEdit),
      new ComItemEvent(OnEndLabelEdit),
      new ComToolTipEvent(OnGetToolTip),
      new ComItemEvent(OnBeforeItemDelete),
      new ComItemRootEvent(OnItemAdded),
      new ComItemRootEvent(OnItemDeleted),
      new ComContextMenuEvent(OnBeforeContextMenu),
      new ComAfterContextMenuEvent(OnAfterContextMenu),
      new ComItemEvent(OnBeforeStateImageChange),
      new ComIconIndexEvent(OnGetDefaultIconIndex),
      // ICommDlgBrowser at +8.
      new ComQueryInterface(dialogBrowser.QueryInterface),
      new ComRefCount(dialogBrowser.AddRef),
      new ComRefCount(dialogBrowser.Release),
      new ComViewEvent(OnViewDefaultCommand),
      new ComItemFlagEvent(OnViewStateChanged),
      new ComItemPairEvent(IncludeViewObject),
      // IExplorerBrowserEvents at +12.
      new ComQueryInterface(browserEvents.QueryInterface),
      new ComRefCount(browserEvents.AddRef),
      new ComRefCount(browserEvents.Release),
      new ComFolderEvent(OnNavigation),
      new ComViewEvent(OnBrowserViewCreated),
      new ComFolderEvent(OnNavigation),
      new ComFolderEvent(OnNavigation),
    };
    // One function pointer per delegate, in the same order. The delegates stay reachable through
    // s_fileSelectThunks, so the pointers remain valid.
    void** vtables = (void**)Marshal.AllocHGlobal(thunks.Length * sizeof(void*)).ToPointer();
    for (int i = 0; i < thunks.Length; i++)
    {
      vtables[i] = Marshal.GetFunctionPointerForDelegate(thunks[i]).ToPointer();
    }

    // Same order as the vtable pointers in the object, so entry i has offset i * 4. Example:
    // ICommDlgBrowser is entry 2, at byte 8.
    Guid[] iids = { IServiceProvider.IID, INameSpaceTreeControlEvents.IID, ICommDlgBrowser.IID, IExplorerBrowserEvents.IID };
    _GUID* guids = (_GUID*)Marshal.AllocHGlobal(iids.Length * sizeof(Guid)).ToPointer();
    QITAB* table = (QITAB*)Marshal.AllocHGlobal((iids.Length + 1) * sizeof(QITAB)).ToPointer();
    for (int i = 0; i < iids.Length; i++)
    {
      *(Guid*)((byte*)guids + i * sizeof(Guid)) = iids[i];
      table[i].piid = (_GUID*)((byte*)guids + i * sizeof(Guid));
      table[i].dwOffset = i * 4;
    }
    // The terminating entry with a null IID ends QISearch's walk.
    table[iids.Length].piid = null;
    table[iids.Length].dwOffset = 0;

    // The vtable field, the one the early return tests, is stored last.
    s_fileSelectThunks = thunks;
    s_fileSelectInterfaces = table;
    s_fileSelectVtables = vtables;
  }

  /// <summary>
  /// A new object with one reference, the caller's, and nothing loaded yet.
  /// </summary>
  internal static unsafe CFileSelectOpetion* CreateFileSelectOpetion()
  {
    // The vtables and the interface table must exist before an object points at them.
    InitFileSelectVtables();
    // Object layout: vtable pointers at 0, 4, 8 and 12, count at 16, browser at 20, tree at 24,
    // shell view at 28, host windows at 32 and 36, handler root at 40, filter at 44, folder view
    // at 80, browser cookie at 84, tree cookie at 88 and tree icon at 92.
    CFileSelectOpetion* e = (CFileSelectOpetion*)@new((uint)sizeof(CFileSelectOpetion));
    *(void***)e = s_fileSelectVtables;
    *(void***)((byte*)e + 4) = s_fileSelectVtables + 4;
    *(void***)((byte*)e + 8) = s_fileSelectVtables + 25;
    *(void***)((byte*)e + 12) = s_fileSelectVtables + 31;
    *(int*)((byte*)e + 16) = 1;
    InitExplorerBrowserPtr((ATL.ExplorerBrowserPtr*)((byte*)e + 20), 0);
    InitNameSpaceTreePtr((ATL.NameSpaceTreePtr*)((byte*)e + 24), 0);
    InitShellViewPtr((ATL.ShellViewPtr*)((byte*)e + 28), 0);
    SetExplorerWindows(e, null, null);
    // A handle with no target, so GetUpdateHandler returns null until SetFileOpenUpdateHandler
    // sets one.
    AllocUpdateHandlerRoot((UpdateHandlerRoot*)((byte*)e + 40), null);
    InitFileFilter((CFileFilter*)((byte*)e + 44));
    InitFolderViewPtr((ATL.FolderViewPtr*)((byte*)e + 80), 0);
    *(uint*)((byte*)e + 84) = 0u;
    *(uint*)((byte*)e + 88) = 0u;
    *(HICON__**)((byte*)e + 92) = null;
    return e;
  }

  /// <summary>
  /// e must be the object start. On success QISearch has added a reference for the caller.
  /// </summary>
  internal static unsafe int QueryInterfaceFileSelect(CFileSelectOpetion* e, _GUID* riid, void** ppv)
  {
    return QISearch(e, s_fileSelectInterfaces, riid, ppv);
  }

  /// <summary>
  /// Drops one reference; the last one frees the object.
  /// </summary>
  internal static unsafe uint ReleaseFileSelect(CFileSelectOpetion* e)
  {
    // The value comes back from the interlocked decrement, so only one caller sees 0.
    uint count = (uint)InterlockedDecrement((int*)((byte*)e + 16));
    if (count == 0u)
    {
      // The controls are taken down first, releasing what they hold; then the filter, the handler
      // handle and the icon; and last the memory.
      UnloadFileSelect(e);
      DisposeFileFilter((CFileFilter*)((byte*)e + 44));
      FreeUpdateHandlerRoot((UpdateHandlerRoot*)((byte*)e + 40));
      SetTreeIcon(e, null);
      delete(e);
    }
    return count;
  }

  /// <summary>
  /// Starts the ExplorerBrowser in the list host and the NameSpaceTreeControl, rooted at the
  /// desktop, in the tree host, then shows the initial folder. Returns an HRESULT.
  /// </summary>
  internal static unsafe int LoadFileSelect(CFileSelectOpetion* e, HWND__* hWndList, HWND__* hWndTree, char* initDirectory, char* fileFilter)
  {
    // Host windows first, so resizing and focus code can find them even if a later step fails.
    SetExplorerWindows(e, hWndList, hWndTree);
    // The filter is parsed now. Its refresh does nothing yet, since no view exists.
    SetFileFilter(e, fileFilter);

    Guid clsid = IExplorerBrowser.CLSID;
    Guid iid = IExplorerBrowser.IID;
    // Context 1 is CLSCTX_INPROC_SERVER, and the browser's pointer lands in the smart pointer at
    // byte 20. On an early return, the controls already made stay in the object, and
    // UnloadFileSelect takes them down later.
    int hr = CoCreateInstance((_GUID*)&clsid, null, 1u, (_GUID*)&iid, (void**)GetExplorerBrowserAddress((ATL.ExplorerBrowserPtrBase*)((byte*)e + 20)));
    if (hr < 0)
    {
      return hr;
    }
    IExplorerBrowser* browser = GetExplorerBrowser((ATL.ExplorerBrowserPtrBase*)((byte*)e + 20));
    // The site is set before Initialize, so the browser can reach ICommDlgBrowser through
    // QueryService.
    IUnknown_SetSite((IUnknown*)browser, (IUnknown*)e);
    tagRECT rc;
    GetClientRect(hWndList, &rc);
    FOLDERSETTINGS settings;
    // View mode 4 is FVM_DETAILS, with no folder flags.
    settings.ViewMode = 4u;
    settings.fFlags = 0u;
    hr = IExplorerBrowser.Initialize(browser, hWndList, &rc, &settings);
    if (hr >= 0)
    {
      // Events go to the IExplorerBrowserEvents interface at byte 12; the cookie is stored at byte
      // 84 for Unadvise.
      hr = IExplorerBrowser.Advise(browser, (byte*)e + 12, (uint*)((byte*)e + 84));
    }
    if (hr < 0)
    {
      return hr;
    }

    clsid = INameSpaceTreeControl.CLSID;
    iid = INameSpaceTreeControl.IID;
    hr = CoCreateInstance((_GUID*)&clsid, null, 1u, (_GUID*)&iid, (void**)GetNameSpaceTreeAddress((ATL.NameSpaceTreePtrBase*)((byte*)e + 24)));
    if (hr < 0)
    {
      return hr;
    }
    INameSpaceTreeControl* tree = GetNameSpaceTree((ATL.NameSpaceTreePtrBase*)((byte*)e + 24));
    GetClientRect(hWndTree, &rc);
    // NSTCS_HASEXPANDOS | NSTCS_HASLINES | NSTCS_SHOWSELECTIONALWAYS
    hr = INameSpaceTreeControl.Initialize(tree, hWndTree, &rc, 0x83u);
    if (hr >= 0)
    {
      // Events go to the INameSpaceTreeControlEvents interface at byte 4; the cookie is stored at
      // byte 88.
      hr = INameSpaceTreeControl.TreeAdvise(tree, (IUnknown*)((byte*)e + 4), (uint*)((byte*)e + 88));
    }
    if (hr < 0)
    {
      return hr;
    }

    // The desktop's ID list is the empty one.
    ushort desktop = 0;
    IShellItem* root;
    iid = IShellItem.IID;
    hr = SHCreateItemFromIDList((_ITEMIDLIST*)&desktop, (_GUID*)&iid, (void**)&root);
    if (hr < 0)
    {
      return hr;
    }
    // SHCONTF_FOLDERS, NSTCRS_EXPANDED
    hr = INameSpaceTreeControl.AppendRoot(tree, root, 0x20u, 0x2u, null);
    // The tree keeps its own reference to the root.
    IUnknown.Release((IUnknown*)root);
    if (hr < 0)
    {
      return hr;
    }
    // The initial folder is shown last, and its result becomes the result of the load.
    return ChangeFileSelectDirectory(e, initDirectory);
  }

  /// <summary>
  /// Takes the shell controls down, which gives back the references they hold on this object.
  /// </summary>
  internal static unsafe void UnloadFileSelect(CFileSelectOpetion* e)
  {
    IExplorerBrowser* browser = GetExplorerBrowser((ATL.ExplorerBrowserPtrBase*)((byte*)e + 20));
    if (browser != null)
    {
      // The cookie saved by Advise ends the event connection.
      IExplorerBrowser.Unadvise(browser, *(uint*)((byte*)e + 84));
      // The site is cleared before Destroy, so the browser lets go of this object.
      IUnknown_SetSite((IUnknown*)browser, null);
      IExplorerBrowser.Destroy(browser);
    }
    INameSpaceTreeControl* tree = GetNameSpaceTree((ATL.NameSpaceTreePtrBase*)((byte*)e + 24));
    if (tree != null)
    {
      INameSpaceTreeControl.TreeUnadvise(tree, *(uint*)((byte*)e + 88));
      // Removing every root lets the tree drop the items it holds.
      INameSpaceTreeControl.RemoveAllRoots(tree);
    }
    // The views are released before the controls that made them, and then the host windows are
    // forgotten.
    DisposeFolderViewPtr((ATL.FolderViewPtr*)((byte*)e + 80));
    DisposeShellViewPtr((ATL.ShellViewPtr*)((byte*)e + 28));
    DisposeNameSpaceTreePtr((ATL.NameSpaceTreePtr*)((byte*)e + 24));
    DisposeExplorerBrowserPtr((ATL.ExplorerBrowserPtr*)((byte*)e + 20));
    SetExplorerWindows(e, null, null);
  }

  /// <summary>
  /// A parsing name, usually a file-system path. If creation fails, its HRESULT is returned and
  /// item stays null.
  /// </summary>
  internal static unsafe int ChangeFileSelectDirectory(CFileSelectOpetion* e, char* path)
  {
    IShellItem* item = null;
    Guid iid = IShellItem.IID;
    return BrowseToNewItem(e, SHCreateItemFromParsingName(path, null, (_GUID*)&iid, (void**)&item), item);
  }

  /// <summary>
  /// The same from an ID list; the list is not freed here.
  /// </summary>
  internal static unsafe int ChangeFileSelectDirectory(CFileSelectOpetion* e, _ITEMIDLIST* pidl)
  {
    IShellItem* item = null;
    Guid iid = IShellItem.IID;
    return BrowseToNewItem(e, SHCreateItemFromIDList(pidl, (_GUID*)&iid, (void**)&item), item);
  }

  /// <summary>
  /// Browses to an item just created with the given result, then releases it.
  /// </summary>
  internal static unsafe int BrowseToNewItem(CFileSelectOpetion* e, int hr, IShellItem* item)
  {
    if (hr >= 0)
    {
      hr = BrowseToShellItem(e, item);
      // The browser has taken its own reference by now.
      IUnknown.Release((IUnknown*)item);
    }
    return hr;
  }

  /// <summary>
  /// Shows the folder in the list and selects it in the tree. E_UNEXPECTED before the load.
  /// </summary>
  internal static unsafe int BrowseToShellItem(CFileSelectOpetion* e, IShellItem* item)
  {
    IExplorerBrowser* browser = GetExplorerBrowser((ATL.ExplorerBrowserPtrBase*)((byte*)e + 20));
    if (browser == null)
    {
      // E_UNEXPECTED: LoadFileSelect has not made the browser.
      return -2147418113;
    }
    int hr = IExplorerBrowser.BrowseToObject(browser, (IUnknown*)item, 0u);
    INameSpaceTreeControl* tree = GetNameSpaceTree((ATL.NameSpaceTreePtrBase*)((byte*)e + 24));
    if (hr >= 0 && tree != null)
    {
      INameSpaceTreeControl.EnsureItemVisible(tree, item);
      // Mask and state 1 (NSTCIS_SELECTED) select the item, after EnsureItemVisible brings it into
      // view.
      INameSpaceTreeControl.SetItemState(tree, item, 1u, 1u);
    }
    return hr;
  }

  /// <summary>
  /// The file-system path of an item, or its desktop parsing name when it has none; the caller
  /// frees it with CoTaskMemFree.
  /// </summary>
  internal static unsafe int GetShellItemPath(IShellItem* item, char** path)
  {
    int hr = IShellItem.GetDisplayName(item, 0x80058000u, path);
    if (hr < 0)
    {
      hr = IShellItem.GetDisplayName(item, 0x80028000u, path);
    }
    return hr;
  }

  /// <summary>
  /// Keeps the icon given with the latest tree selection, destroying the one before it.
  /// </summary>
  internal static unsafe void SetTreeIcon(CFileSelectOpetion* e, HICON__* hIcon)
  {
    HICON__* previous = *(HICON__**)((byte*)e + 92);
    if (previous != null)
    {
      DestroyIcon(previous);
    }
    *(HICON__**)((byte*)e + 92) = hIcon;
  }

  /// <summary>
  /// A click on a tree folder: the list shows it and the managed side gets its path and small icon.
  /// Returns S_FALSE, so the tree goes on to select the folder itself.
  /// </summary>
  internal static unsafe int SelectShellItem(CFileSelectOpetion* e, IShellItem* psi)
  {
    IExplorerBrowser* browser = GetExplorerBrowser((ATL.ExplorerBrowserPtrBase*)((byte*)e + 20));
    if (browser != null)
    {
      // The browse result is ignored; the report below happens regardless.
      IExplorerBrowser.BrowseToObject(browser, (IUnknown*)psi, 0u);
    }
    char* path;
    if (GetShellItemPath(psi, &path) >= 0)
    {
      _SHFILEINFOW info = default(_SHFILEINFOW);
      // SHGFI_ICON | SHGFI_SMALLICON
      SHGetFileInfoW(path, 0u, &info, (uint)sizeof(_SHFILEINFOW), 0x101u);
      // The icon stays owned by the object and remains valid until the next selection replaces it,
      // so the handler may use it until then.
      SetTreeIcon(e, info.hIcon);
      std.StdString text;
      ConstructWideString(&text, path);
      try
      {
        // The string lives only for this call, so a handler that keeps the text must copy it.
        GetUpdateHandler((UpdateHandlerRoot*)((byte*)e + 40)).OnChangeSelectedItemTree(&text, info.hIcon);
      }
      finally
      {
        DestroyWideString(&text);
      }
      // The display name from GetDisplayName is freed with the COM task allocator.
      CoTaskMemFree(path);
    }
    return 1;
  }

  /// <summary>
  /// A managed callback that takes a native wide string pointer.
  /// </summary>
  internal unsafe delegate void StdStringCall(std.StdString* text);

  /// <summary>
  /// Hands the text to a managed callback as a std::wstring that lives for the call only.
  /// </summary>
  internal static unsafe void PassAsStdString(char* text, StdStringCall call)
  {
    std.StdString value;
    ConstructWideString(&value, text);
    try
    {
      call(&value);
    }
    finally
    {
      DestroyWideString(&value);
    }
  }

  /// <summary>
  /// Reports the list's selection as one batch: "_Begin", each selected path, "_End".
  /// </summary>
  internal static unsafe void NotifySelectionChanged(CFileSelectOpetion* e)
  {
    IFileOpenManagerUpdate handler = GetUpdateHandler((UpdateHandlerRoot*)((byte*)e + 40));
    IFolderView2* view = GetFolderView((ATL.FolderViewPtrBase*)((byte*)e + 80));
    // Without both a handler and a view nothing is reported, not even the markers.
    if (handler == null || view == null)
    {
      return;
    }
    fixed (char* begin = "_Begin")
    {
      PassAsStdString(begin, handler.OnChangeSelectedItemList);
    }
    IShellItemArray* selection;
    // 0 is SVGIO_SELECTION. Example: two selected files give _Begin, the first path, the second
    // path, then _End. Items whose path cannot be read are left out, and _End is still sent when
    // the selection cannot be read.
    if (IFolderView2.GetSelection(view, 0, &selection) >= 0)
    {
      uint count = 0u;
      IShellItemArray.GetCount(selection, &count);
      for (uint i = 0u; i < count; i++)
      {
        IShellItem* item;
        char* path;
        if (IShellItemArray.GetItemAt(selection, i, &item) >= 0)
        {
          if (GetShellItemPath(item, &path) >= 0)
          {
            PassAsStdString(path, handler.OnChangeSelectedItemList);
            CoTaskMemFree(path);
          }
          IUnknown.Release((IUnknown*)item);
        }
      }
      IUnknown.Release((IUnknown*)selection);
    }
    fixed (char* end = "_End")
    {
      PassAsStdString(end, handler.OnChangeSelectedItemList);
    }
  }

  /// <summary>
  /// A double click in the list (ICommDlgBrowser at +8). A file is reported and not opened
  /// (S_OK); a folder or stack is reported as a stack item and the browser opens it (S_FALSE).
  /// </summary>
  internal static unsafe int OnViewDefaultCommand(CFileSelectOpetion* e, IShellView* psv)
  {
    // e is at object + 8, the ICommDlgBrowser pointer.
    CFileSelectOpetion* self = (CFileSelectOpetion*)((byte*)e - 8);
    IFileOpenManagerUpdate handler = GetUpdateHandler((UpdateHandlerRoot*)((byte*)self + 40));
    IFolderView2* view = GetFolderView((ATL.FolderViewPtrBase*)((byte*)self + 80));
    IShellItemArray* selection;
    if (handler == null || view == null || IFolderView2.GetSelection(view, 0, &selection) < 0)
    {
      // S_FALSE leaves the double click to the browser's default handling.
      return 1;
    }
    int result = 1;
    IShellItem* item;
    // Only the first selected item is considered.
    if (IShellItemArray.GetItemAt(selection, 0u, &item) >= 0)
    {
      uint attributes = 0u;
      char* path;
      // SFGAO_FOLDER
      IShellItem.GetAttributes(item, 0x20000000u, &attributes);
      if (GetShellItemPath(item, &path) >= 0)
      {
        // When GetAttributes fails, attributes stays 0 and the item is treated as a file.
        if ((attributes & 0x20000000u) != 0u)
        {
          PassAsStdString(path, handler.OnDoubleClickStackItem);
        }
        else
        {
          PassAsStdString(path, handler.OnDoubleClickItemList);
          result = 0;
        }
        CoTaskMemFree(path);
      }
      IUnknown.Release((IUnknown*)item);
    }
    IUnknown.Release((IUnknown*)selection);
    return result;
  }

  /// <summary>
  /// Whether the list shows an item (ICommDlgBrowser at +8): folders and items without a file
  /// path always, files when the filter accepts them. S_OK shows it, S_FALSE hides it.
  /// </summary>
  internal static unsafe int IncludeViewObject(CFileSelectOpetion* e, IShellView* psv, _ITEMIDLIST* pidl)
  {
    // e is at object + 8, as in OnViewDefaultCommand.
    CFileSelectOpetion* self = (CFileSelectOpetion*)((byte*)e - 8);
    IFolderView2* view;
    Guid iid = IFolderView2.IID;
    if (IUnknown.QueryInterface((IUnknown*)psv, &iid, (void**)&view) < 0)
    {
      // If the view has no IFolderView2, the item is shown.
      return 0;
    }
    // S_OK, meaning show, unless a file-system path is found and the filter rejects it.
    int result = 0;
    IShellFolder* folder;
    iid = IShellFolder.IID;
    if (IFolderView2.GetFolder(view, &iid, (void**)&folder) >= 0)
    {
      IShellItem* item;
      char* path;
      if (SHCreateShellItem(null, folder, pidl, &item) >= 0)
      {
        // 0x80058000 asks for the file-system path; items without one fail here and stay shown.
        if (IShellItem.GetDisplayName(item, 0x80058000u, &path) >= 0)
        {
          std.StdString text;
          ConstructWideString(&text, path);
          CoTaskMemFree(path);
          // Directories pass, and files pass when their extension is accepted.
          result = ValidatePath((CFileFilter*)((byte*)self + 44), &text) != 0 ? 0 : 1;
          DestroyWideString(&text);
        }
        IUnknown.Release((IUnknown*)item);
      }
      IUnknown.Release((IUnknown*)folder);
    }
    IUnknown.Release((IUnknown*)view);
    return result;
  }

  /// <summary>
  /// Keeps the view the browser created and its IFolderView2.
  /// </summary>
  internal static unsafe void StoreShellView(CFileSelectOpetion* e, IShellView* psv)
  {
    // The smart pointer at byte 28 takes its own reference, and a null view empties it.
    AssignComPointer((IUnknown**)GetShellViewAddress((ATL.ShellViewPtrBase*)((byte*)e + 28)), (IUnknown*)psv);
    IFolderView2* view;
    Guid iid = IFolderView2.IID;
    // A null view leaves the folder view at byte 80 as it was.
    if (psv != null && IUnknown.QueryInterface((IUnknown*)psv, &iid, (void**)&view) >= 0)
    {
      AssignFolderViewPtr((ATL.FolderViewPtr*)((byte*)e + 80), view);
      // AssignFolderViewPtr took its own reference, so the one QueryInterface gave is released.
      IUnknown.Release((IUnknown*)view);
    }
  }

  /// <summary>
  /// Shows the list in the details view. Nonzero when the view took it.
  /// </summary>
  internal static unsafe int ApplyViewSettings(CFileSelectOpetion* e)
  {
    IFolderView2* view = GetFolderView((ATL.FolderViewPtrBase*)((byte*)e + 80));
    // FVM_DETAILS
    return view != null && IFolderView2.SetCurrentViewMode(view, 4u) >= 0 ? 1 : 0;
  }

  /// <summary>
  /// Enumerates the list again, so a new filter takes effect. Nothing to do before a view exists.
  /// </summary>
  internal static unsafe void RefreshView(CFileSelectOpetion* e)
  {
    IShellView* view = *GetShellViewAddress((ATL.ShellViewPtrBase*)((byte*)e + 28));
    if (view != null)
    {
      IShellView.Refresh(view);
    }
  }

  internal static unsafe void SelectAllItems(CFileSelectOpetion* e)
  {
    IFolderView2* view = GetFolderView((ATL.FolderViewPtrBase*)((byte*)e + 80));
    int count = 0;
    // SVGIO_ALLVIEW; each item gets SVSI_SELECT.
    if (view != null && IFolderView2.ItemCount(view, 2u, &count) >= 0)
    {
      // Each index is selected on its own.
      for (int i = 0; i < count; i++)
      {
        IFolderView2.SelectItem(view, i, 1u);
      }
    }
  }

  /// <summary>
  /// Selects in the tree the folder the list shows and reports it as the tree's selection.
  /// E_UNEXPECTED before a view exists.
  /// </summary>
  internal static unsafe int SelectCurrentFolder(CFileSelectOpetion* e)
  {
    IFolderView2* view = GetFolderView((ATL.FolderViewPtrBase*)((byte*)e + 80));
    if (view == null)
    {
      return -2147418113;
    }
    // The folder that the view shows.
    IShellItem* folder;
    Guid iid = IShellItem.IID;
    int hr = IFolderView2.GetFolder(view, &iid, (void**)&folder);
    if (hr >= 0)
    {
      INameSpaceTreeControl* tree = GetNameSpaceTree((ATL.NameSpaceTreePtrBase*)((byte*)e + 24));
      if (tree != null)
      {
        INameSpaceTreeControl.EnsureItemVisible(tree, folder);
        INameSpaceTreeControl.SetItemState(tree, folder, 1u, 1u);
      }
      // SelectShellItem browses the list to the folder it already shows and reports it with its
      // icon; its result is ignored.
      SelectShellItem(e, folder);
      IUnknown.Release((IUnknown*)folder);
    }
    return hr;
  }

  /// <summary>
  /// Paints the background of the tree view inside the NameSpaceTreeControl (TVM_SETBKCOLOR).
  /// </summary>
  internal static unsafe void SetTreeBackColor(CFileSelectOpetion* e, uint color)
  {
    HWND__* host = *(HWND__**)((byte*)e + 36);
    // GetWindow with 5 (GW_CHILD): the control is the tree host's first child.
    HWND__* control = host != null ? GetWindow(host, 5u) : null;
    if (control == null)
    {
      return;
    }
    fixed (char* className = "SysTreeView32")
    {
      // The tree view is searched for among the control's direct children only.
      HWND__* treeView = FindWindowExW(control, null, className, null);
      if (treeView != null)
      {
        // The colour is a COLORREF passed as lParam.
        SendMessage(treeView, 0x111Du, 0u, (int)color);
      }
    }
  }

  /// <summary>
  /// The filter lists patterns such as "*.mp3;*.wav"; each keeps its extension from the last dot,
  /// in lower case, and "*.*" keeps ".*", which accepts every file. No pattern accepts every file.
  /// </summary>
  internal static unsafe void ParseFilter(CFileFilter* e, char* fileFilter)
  {
    // The earlier patterns are dropped first, so a null filter leaves no pattern, and then every
    // file is accepted.
    ClearMap((std.StringTree*)((byte*)e + 4));
    *(int*)e = 0;
    if (fileFilter == null)
    {
      return;
    }
    // Example: "*.MP3; *.wav;readme" keeps .mp3 and .wav and skips readme, which has no dot; the
    // count becomes 2. A repeated extension is stored once but counted each time, and an empty
    // string yields no pattern.
    foreach (string pattern in new string(fileFilter).Split(';'))
    {
      int dot = pattern.LastIndexOf('.');
      if (dot < 0)
      {
        continue;
      }
      // The extension runs from the last dot. Trimming removes spaces after it, and lower casing
      // matches what IsFileAccepted compares.
      fixed (char* extension = pattern.Substring(dot).Trim().ToLowerInvariant())
      {
        std.StdString key;
        ConstructWideString(&key, extension);
        InsertSetKey((std.StringSet*)((byte*)e + 4), &key);
        DestroyWideString(&key);
      }
      *(int*)e += 1;
    }
  }

  internal static unsafe int IsFileAccepted(CFileFilter* e, std.StdString* strFilePath)
  {
    // No pattern means no filtering.
    if (GetFilterCount(e) == 0)
    {
      return 1;
    }
    std.StringSet* extensions = (std.StringSet*)((byte*)e + 4);
    // The extension from the last dot, lower cased: "a.tar.GZ" gives ".gz". A name without one
    // gives an empty string, which only ".*" accepts.
    string extension = System.IO.Path.GetExtension(new string(WideStringCStr(strFilePath))).ToLowerInvariant();
    return ContainsSetKey(extensions, extension) || ContainsSetKey(extensions, ".*") ? 1 : 0;
  }

  /// <summary>
  /// Binds to the folder of the file and finds the file in it. Returns an HRESULT; on failure the
  /// proxy stays empty and gives no properties.
  /// </summary>
  internal static unsafe int InitShellProxy(Lanletec.FileSelect.CShellProxy* e, string FullFileName)
  {
    *(void**)e = null;
    *(_ITEMIDLIST**)((byte*)e + 4) = null;
    *(_ITEMIDLIST**)((byte*)e + 8) = null;
    // Proxy layout: the IShellFolder2 at byte 0, the last ID at byte 4 and the full ID list at
    // byte 8; all three are cleared before any step can fail.
    IShellFolder* desktop;
    int hr = SHGetDesktopFolder(&desktop);
    if (hr < 0)
    {
      return hr;
    }
    fixed (char* directory = GetDirectoryName(e, FullFileName), file = FullFileName)
    {
      _ITEMIDLIST* folder;
      // The folder's ID list is made from its path and freed right after binding.
      hr = SHILCreateFromPath(directory, &folder, null);
      if (hr >= 0)
      {
        Guid iid = IShellFolder2.IID;
        // The desktop binds the folder, and the IShellFolder2 goes straight into the proxy's smart
        // pointer.
        hr = IShellFolder.BindToObject(desktop, folder, null, &iid, (void**)GetShellFolder2Address((ATL.ShellFolder2PtrBase*)e));
        ILFree(folder);
      }
      if (hr >= 0)
      {
        _ITEMIDLIST* item;
        hr = SHILCreateFromPath(file, &item, null);
        // The last ID points into the full list at byte 8, which alone owns the memory.
        if (hr >= 0)
        {
          *(_ITEMIDLIST**)((byte*)e + 8) = item;
          *(_ITEMIDLIST**)((byte*)e + 4) = ILFindLastID(item);
        }
      }
    }
    // The desktop folder is released on every path once it has been obtained.
    IUnknown.Release((IUnknown*)desktop);
    return hr;
  }

  /// <summary>
  /// The text of the folder's detail column for the file, or an empty string.
  /// </summary>
  internal static unsafe object GetShellProperty(Lanletec.FileSelect.CShellProxy* e, MusicInfoPropertyID propertyID)
  {
    IShellFolder2* folder = GetShellFolder2((ATL.ShellFolder2PtrBase*)e);
    _ITEMIDLIST* item = *(_ITEMIDLIST**)((byte*)e + 4);
    SHELLDETAILS details;
    // 260 characters (MAX_PATH); StrRetToBufW cuts longer text.
    char* text = stackalloc char[260];
    // The property ID is used directly as the detail column index.
    if (folder == null || item == null
      || IShellFolder2.GetDetailsOf(folder, item, (uint)propertyID, &details) < 0
      || StrRetToBufW(&details.str, item, text, 260u) < 0)
    {
      return string.Empty;
    }
    return new string(text);
  }

  internal static unsafe void DisposeShellProxy(Lanletec.FileSelect.CShellProxy* e)
  {
    // Only the full ID list at byte 8 is freed, since byte 4 points inside it.
    ReleaseShellFolder2Ptr((ATL.ShellFolder2PtrBase*)e);
    _ITEMIDLIST* item = *(_ITEMIDLIST**)((byte*)e + 8);
    if (item != null)
    {
      ILFree(item);
    }
    *(_ITEMIDLIST**)((byte*)e + 4) = null;
    *(_ITEMIDLIST**)((byte*)e + 8) = null;
  }
}
