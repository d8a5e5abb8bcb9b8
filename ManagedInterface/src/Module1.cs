/*
 * Bridges a native module and managed objects. Part of the code tracks native runtime start-up and
 * shutdown for each app domain: a load-failure message kept in a GC handle, a count of active
 * domains, exit callbacks and encoded exit lists. Another part keeps a linked list of locale
 * facets that a module-exit hook empties. Native binding objects call the forwarding methods with
 * a pointer to themselves. Each method steps a fixed number of bytes to a handle slot holding a
 * GCHandle to a managed CSharpI* object, converts native UTF-8 strings, and calls that object. The
 * rest are red-black tree and circular list helpers for the widget factory map and widget list. A
 * Create*Handle call must come before the matching Get* calls, and Free* last.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using std;

internal partial class Module1
{
    /// <summary>
    /// Guard for OnDomainUnload. Interlocked.Exchange there writes 1 and returns the old value, so
    /// only the caller that sees 0 runs the exit callback and cleanup. ClearExitGuard sets it back
    /// to 0 and allows another pass.
    /// </summary>
    [FixedAddressValueType()]
    internal static int ExitHookGuard;

    /// <summary>
    /// Progress marker for the init phase. ResetInitProgressState puts it back to Uninitialized.
    /// </summary>
    [FixedAddressValueType()]
    internal static ModuleSupport.Progress.State InitProgressState;

    /// <summary>
    /// Start-up flag. ClearStartupPending sets it to false.
    /// </summary>
    [FixedAddressValueType()]
    internal static bool StartupPending;

    /// <summary>
    /// Progress marker for the exit phase. ResetExitProgressState puts it back to Uninitialized.
    /// </summary>
    [FixedAddressValueType()]
    internal static ModuleSupport.Progress.State ExitProgressState;

    /// <summary>
    /// OnDomainUnload does nothing while this is 0, because the Interlocked guard is only tried
    /// after this test passes. ClearExitHookRegistered sets it to 0.
    /// </summary>
    [FixedAddressValueType()]
    internal static int ExitHookRegistered;

    /// <summary>
    /// Progress marker for the register phase. ResetRegisterProgressState puts it back to
    /// Uninitialized.
    /// </summary>
    [FixedAddressValueType()]
    internal static ModuleSupport.Progress.State RegisterProgressState;

    /// <summary>
    /// Progress marker for the unload phase. ResetUnloadProgressState puts it back to
    /// Uninitialized.
    /// </summary>
    [FixedAddressValueType()]
    internal static ModuleSupport.Progress.State UnloadProgressState;

    /// <summary>
    /// Entry capacity of the per-domain exit list. _initatexit_app_domain sets it to 32 for a
    /// 128-byte buffer, which is 4 bytes per entry, the pointer width that the +4 offsets elsewhere
    /// in this class assume.
    /// </summary>
    [FixedAddressValueType()]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Start of the per-domain exit list. It holds the value returned by _encode_pointer, not the
    /// raw buffer address, so it must go through _decode_pointer before anyone dereferences it.
    /// </summary>
    [FixedAddressValueType()]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// End of the per-domain exit list, in the same encoded form. It is set equal to the start,
    /// which marks the list as empty.
    /// </summary>
    [FixedAddressValueType()]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw IntPtr form of a GCHandle, or null when none is stored. GetManagedHandleValue turns it
    /// back into a boxed GCHandle. SetManagedHandle and EnsureManagedHandle null it before storing
    /// a new one.
    /// </summary>
    [FixedAddressValueType()]
    internal static unsafe void* ManagedHandleSlot;

    /// <summary>
    /// Nesting depth for EnsureManagedHandle. Each ensure adds one, and ExitLockDepth or
    /// DecrementDepthCounter take one away. ReleaseManagedHandle runs when the depth falls back to
    /// 0.
    /// </summary>
    [FixedAddressValueType()]
    internal static int LockDepth;

    #region Functions
    /// <summary>
    /// Has no DllImport and is marked Unmanaged, so its body is native code inside this module. The
    /// runtime binds it directly rather than loading it from a separate library. The same holds for
    /// the other declarations below that lack DllImport.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _getFiberPtrId ();

    /// <summary>
    /// A cdecl import from the library named in the attribute. SetLastError = true makes the
    /// marshaler save the Win32 last error right after the call, where Marshal.GetLastWin32Error
    /// can read it.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit (int p0);

    /// <summary>
    /// Native function in this module that takes and returns nothing.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie ();

    /// <summary>
    /// The Win32 Sleep API, which takes milliseconds. It uses StdCall, unlike the cdecl runtime
    /// imports around it, because Win32 API functions use that convention.
    /// </summary>
    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep (uint p0);

    /// <summary>
    /// InitializeNativeModule calls this with the last message stored through SetHandleMessage and
    /// the caught exception, so the caller sees which load step failed.
    /// </summary>
    [DllImport("MSCOREE.DLL", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException (string p0, System.Exception p1);

    /// <summary>
    /// Overload that takes only the message, with no inner exception.
    /// </summary>
    [DllImport("MSCOREE.DLL", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException (string p0);

    [DllImport("MSCOREE.DLL", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ReportModuleEvent ();

    /// <summary>
    /// CleanupAfterFailure calls this when the cleanup itself throws. It passes the first load
    /// failure and then the cleanup failure, so neither error is lost.
    /// </summary>
    [DllImport("MSCOREE.DLL", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowNestedModuleLoadException (System.Exception p0, System.Exception p1);

    /// <summary>
    /// InitializeUninitializer hands OnDomainUnload to this, so the handler runs when the domain
    /// unloads.
    /// </summary>
    [DllImport("MSCOREE.DLL", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RegisterModuleUninitializer (System.EventHandler p0);

    /// <summary>
    /// RunExitCleanup calls this only while NativeCrtInitialized is true, and then marks the native
    /// start-up state uninitialized.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit ();

    [DllImport("MSVCR80.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate ();

    /// <summary>
    /// Pairs with _decode_pointer. The exit-list start and end fields hold values produced here,
    /// not plain addresses.
    /// </summary>
    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encode_pointer (void* p0);

    /// <summary>
    /// Turns a value from _encode_pointer back into a usable address. An encoded pointer must go
    /// through this before it is dereferenced.
    /// </summary>
    [DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _decode_pointer (void* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null ();

    /// <summary>
    /// ThisCall passes p0 in the native this position. Every import declared ThisCall in this class
    /// treats its first argument as the object the native method acts on.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.locale.facet* ReleaseFacet (std.locale.facet* p0);

    /// <summary>
    /// Assigns one native string object to another. Overloads further down take a C string, or a C
    /// string plus a byte count, as the source.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeValue* AssignString (std.NativeValue* p0, std.NativeValue* p1);

    /// <summary>
    /// Destroys a native string object in place; the memory behind p0 is not freed here.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyString (std.NativeValue* p0);

    /// <summary>
    /// Returns a pointer to the characters of a native string. Every managed conversion in this
    /// class pairs it with GetStringSize, so the string does not need a terminating zero.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* GetCString (std.NativeValue* p0);

    /// <summary>
    /// Native allocation of p0 bytes. _Facet_Register_m uses it for 8-byte facet nodes, and the
    /// memory goes back through delete.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new (uint p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete (void* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void Deallocate (void* p0);

    /// <summary>
    /// Takes a global native lock of the given kind. _Fac_tidy_m takes kind 0 and must call
    /// UnlockGlobal with the same kind.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void LockGlobal (int p0);

    /// <summary>
    /// Releases the lock that LockGlobal took for the same kind.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void UnlockGlobal (int p0);

    /// <summary>
    /// Copy-constructs the exception at p0 from p1. The overloads further down build one empty or
    /// from a C string.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* ConstructException (std.exception* p0, std.exception* p1);

    /// <summary>
    /// Destroys a native exception object in place.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyException (std.exception* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void abort ();

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter (_EXCEPTION_POINTERS* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeValue* AssignString (std.NativeValue* p0, sbyte* p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeValue* CopyString (std.NativeValue* p0, std.NativeValue* p1);

    /// <summary>
    /// Byte length of a native string. The conversions cast it to int, so a size must stay below
    /// 2^31 for the string constructor to accept it.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetStringSize (std.NativeValue* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeRef* CopyNativeRef (std.NativeRef* p0, std.NativeRef* p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int _purecall ();

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte* GetExceptionMessage (std.exception* p0);

    /// <summary>
    /// MarshalAs U1 marshals the result as a single byte, matching the native one-byte bool.
    /// Default marshaling would treat it as a 4-byte Win32 BOOL. The managed methods below that are
    /// called from native code use the same attribute for their bool results and parameters.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool StringEquals (std.NativeValue* p0, sbyte* p1);

    /// <summary>
    /// Native exception-support routine; its address arguments are passed through unchanged.
    /// </summary>
    [DllImport("MSVCR80.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void __CxxUnregisterExceptionObject (void* p0, int p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize ();

    [DllImport("MSVCR80.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxDetectRethrow (void* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxRegisterExceptionObject (void* p0, void* p1);

    [DllImport("MSVCR80.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxExceptionFilter (void* p0, void* p1, int p2, void* p3);

    [DllImport("MSVCR80.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint StringLength (sbyte* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool CompareInts (int* p0, int* p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int NativeQuery ();

    /// <summary>
    /// Reports the state of the native stream object passed as this, as a one-byte bool.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool StreamGood (std.ios_base* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetStreamFlags (std.ios_base* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int StreamWidth (std.ios_base* p0);

    /// <summary>
    /// Overload that takes a new width value in p1 and returns an int.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int StreamWidth (std.ios_base* p0, int p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.OutStream* WriteEndLine (std.OutStream* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeValue* AssignString (std.NativeValue* p0, sbyte* p1, uint p2);

    /// <summary>
    /// Sets the state bits of a native stream, with a one-byte bool as the third argument.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SetStreamState (std.StreamState* p0, int p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.StreamBuffer* GetStreamBuffer (std.StreamState* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.OutStream* FlushOutStream (std.OutStream* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PutChar (std.StreamBuffer* p0, sbyte p1);

    /// <summary>
    /// LockBuffer and UnlockBuffer must be called in pairs on the same stream buffer.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void LockBuffer (std.StreamBuffer* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void UnlockBuffer (std.StreamBuffer* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.OutStream* GetTiedStream (std.StreamState* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void EndOutput (std.OutStream* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PutChars (std.StreamBuffer* p0, sbyte* p1, int p2);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe sbyte GetFillChar (std.StreamState* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool UncaughtException ();

    /// <summary>
    /// Native destructor for a cookie listener wrapper, compiled into this module.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CookieListenerWrapper_Dtor (CookieListener* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CDropDownWrapper_Dtor (CDropDown* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CEditBoxWrapper_Show (CEditBox* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CEditBoxWrapper_Hide (CEditBox* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CEditBoxWrapper_Dtor (CEditBox* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CEditBoxWrapper_HilightText (CEditBox* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CEditBoxWrapper_SelectAll (CEditBox* p0);

    /// <summary>
    /// Hands three native string objects to the toolbar controller without converting them.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CToolbarWrapper_setFavIcon (ToolbarController* p0, std.NativeValue* p1, std.NativeValue* p2, std.NativeValue* p3);

    /// <summary>
    /// Gives the toolbar controller a widget factory pointer and an int argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CToolbarWrapper_setFactory (ToolbarController* p0, IWidgetFactory* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CToolbarWrapper_initViews (ToolbarController* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CToolbarWrapper_destroyViews (ToolbarController* p0, int p1);

    /// <summary>
    /// Native string concatenation. The overloads at the next two import sites differ only in which
    /// operand is a C string instead of a string object.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeValue* ConcatStrings (std.NativeValue* p0, std.NativeValue* p1, std.NativeValue* p2);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeValue* ConcatStrings (std.NativeValue* p0, std.NativeValue* p1, sbyte* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CToolbarWrapper_setPopupFactory (ToolbarController* p0, IWidgetFactory* p1, int p2);

    /// <summary>
    /// Native destructor that DestroyToolbarController runs before it optionally frees the memory.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ToolbarController_Dtor (ToolbarController* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.OutStream* WriteString (std.OutStream* p0, std.NativeValue* p1);

    /// <summary>
    /// Native constructor that builds a toolbar controller in place at p0 for the given browser
    /// interface.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ToolbarController* ToolbarController_Ctor (ToolbarController* p0, IBrowser* p1);

    /// <summary>
    /// Invalid-parameter handler. The checked tree and list iterator helpers call it when an
    /// iterator has no container, points past the end, or is compared with an iterator of another
    /// container.
    /// </summary>
    [DllImport("MSVCR80.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _invalid_parameter_noinfo ();

    /// <summary>
    /// Throws a native exception object with its throw-info table. StdCall here, unlike the cdecl
    /// runtime imports beside it.
    /// </summary>
    [DllImport("MSVCR80.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException (void* p0, _s__ThrowInfo* p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* ConstructException (std.exception* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.exception* ConstructException (std.exception* p0, sbyte** p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* GetIosArray (std.ios_base* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyStringStream (std.StringStream* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeValue* ConstructString (std.NativeValue* p0, sbyte* p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.OutStream* WriteChars (std.OutStream* p0, sbyte* p1, int p2);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.OutStream* InitOutStream (std.OutStream* p0, int p1, int p2);

    /// <summary>
    /// Builds a native string stream in place from a C string and three int arguments.
    /// </summary>
    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.StringStream* ConstructStringStream (std.StringStream* p0, sbyte* p1, int p2, int p3, int p4);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ResetStringStream (std.StringStream* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.NativeValue* ConcatStrings (std.NativeValue* p0, sbyte* p1, std.NativeValue* p2);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* AllocateMemory (uint p0);
    #endregion

    /// <summary>
    /// uint.MaxValue in __native_dllmain_reason means no DllMain reason has been recorded.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainReasonSet() {
        return __native_dllmain_reason != uint.MaxValue;
    }

    /// <summary>
    /// Reason 1 is the Windows process-attach notification.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProcessAttach() {
        return __native_dllmain_reason == 1u;
    }

    /// <summary>
    /// Reason 0 is the Windows process-detach notification.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProcessDetach() {
        return __native_dllmain_reason == 0u;
    }

    /// <summary>
    /// uint.MaxValue in __native_vcclrit_reason means no reason has been recorded by that path.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsVcclritReasonSet() {
        return __native_vcclrit_reason != uint.MaxValue;
    }

    /// <summary>
    /// Answers false only when a DllMain reason is recorded, no vcclrit reason is set, and that
    /// reason is attach (1) or detach (0). For example, reason 2 returns true; reason 1 with the
    /// vcclrit reason unset returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CanInitializeNatively() {
        if (__native_dllmain_reason == uint.MaxValue) {
            return true;
        }
        if (__native_vcclrit_reason != uint.MaxValue) {
            return true;
        }
        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
    }

    /// <summary>
    /// Ignores its argument and returns 0. This is the same int(void*) shape as RunExitCleanup.
    /// </summary>
    internal static unsafe int KeepAliveCallback(void* cookie) {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is (DllMain path needed and not yet done) or
    /// (vcclrit path needed, not yet done, and native start-up still uninitialized). Either branch
    /// alone makes it true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsNativeInitialization() {
        return ShouldInitForDllMain() && !DllMainInitialized
            || ShouldInitForVcclrit() && !VcclritInitialized && __native_startup_state == __enative_startup_state.__uninitialized;
    }

    /// <summary>
    /// Reports the NativeInitComplete flag as a one-byte bool for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeReady() {
        return NativeInitComplete;
    }

    /// <summary>
    /// Lets OnDomainUnload skip its work again, since it tests this field before touching the
    /// guard.
    /// </summary>
    internal static void ClearExitHookRegistered() {
        ExitHookRegistered = 0;
    }

    internal static void ClearExitGuard() {
        ExitHookGuard = 0;
    }

    internal static void ClearStartupPending() {
        StartupPending = false;
    }

    /// <summary>
    /// The four Reset*ProgressState methods each put one phase marker back to Uninitialized and
    /// leave the others as they are.
    /// </summary>
    internal static void ResetRegisterProgressState() {
        RegisterProgressState = ModuleSupport.Progress.State.Uninitialized;
    }

    internal static void ResetExitProgressState() {
        ExitProgressState = ModuleSupport.Progress.State.Uninitialized;
    }

    internal static void ResetUnloadProgressState() {
        UnloadProgressState = ModuleSupport.Progress.State.Uninitialized;
    }

    internal static void ResetInitProgressState() {
        InitProgressState = ModuleSupport.Progress.State.Uninitialized;
    }

    /// <summary>
    /// Stores the failure text first. If InitializeDefaultDomain throws and the error reaches
    /// InitializeNativeModule's handler, the handler reads the message last stored in this support
    /// block.
    /// </summary>
    internal static unsafe void InitializeDefaultDomainStep(ModuleSupport.LanguageSupport* support) {
        SetHandleMessage((MessageHandle*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultDomain();
    }

    /// <summary>
    /// Sets its own failure text and then subscribes OnDomainUnload through the runtime, so a
    /// registration failure is reported with this text.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(ModuleSupport.LanguageSupport* support) {
        SetHandleMessage((MessageHandle*)support, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(OnDomainUnload));
    }

    /// <summary>
    /// Runs the app exit callback with no other bookkeeping. CleanupAfterFailure calls it on the
    /// failure path.
    /// </summary>
    internal static void RunAppExitCallback() {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callback and clears the DllMain flag. Only if the native C runtime was started
    /// does it call _cexit, set the start-up state back to uninitialized and clear that flag, so a
    /// later load can start it again. It then clears the vcclrit flag. The argument is ignored and
    /// the result is always 0.
    /// </summary>
    internal static unsafe int RunExitCleanup(void* cookie) {
        _exit_callback();
        DllMainInitialized = false;
        if (NativeCrtInitialized) {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            NativeCrtInitialized = false;
        }
        VcclritInitialized = false;
        return 0;
    }

    /// <summary>
    /// Unload handler. PrePrepareMethod and the reliability contract prepare the method in advance,
    /// so unload does not have to compile it. Example: two loaded domains give a count of 2; the
    /// first unload lowers it to 1 and runs only the app exit callback; the second lowers it to 0
    /// and also cleans up native state.
    /// </summary>
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnDomainUnload(object source, EventArgs arguments) {
        // The Exchange is only tried once registration is set, so an early call cannot use up the
        // guard. Only the call that swaps 0 to 1 goes on.
        if (ExitHookRegistered != 0 && Interlocked.Exchange(ref ExitHookGuard, 1) == 0) {
            // Whether this was the last active domain is decided before the callback runs, from
            // the decrement's result rather than a later read.
            bool lastDomain = Interlocked.Decrement(ref ActiveDomainCount) == 0;
            _app_exit_callback();
            if (lastDomain) {
                CleanupNativeState();
            }
        }
    }

    /// <summary>
    /// Failure path of InitializeNativeModule. It reverses the domain-count increment, runs the app
    /// exit callback, and cleans up native state if the count reaches 0.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void CleanupAfterFailure(ModuleSupport.LanguageSupport* support, Exception innerException) {
        try {
            bool lastDomain = Interlocked.Decrement(ref ActiveDomainCount) == 0;
            RunAppExitCallback();
            if (lastDomain) {
                CleanupNativeState();
            }
        } catch (Exception exception) {
            // The cleanup failure is wrapped together with the original load failure, so the
            // caller sees both.
            ThrowNestedModuleLoadException(innerException, exception);
        } catch {
            // The untyped catch receives throws that do not derive from System.Exception. No
            // object is available, so null is passed as the second exception.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Main load entry. It sets a default failure text, counts this domain as active, and runs
    /// every init step through InitializeAll. On any failure it undoes the count, only if it was
    /// taken, and raises a module load exception that carries the most recently stored step
    /// message.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void InitializeNativeModule(ModuleSupport.LanguageSupport* support) {
        // Records whether ActiveDomainCount was raised, so the catch blocks only undo an increment
        // that really happened.
        bool counted = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            // Default text. Later steps such as InitializeDefaultDomainStep overwrite it, so the
            // report names the step that was running.
            SetHandleMessage((MessageHandle*)support, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The empty try with work in finally runs the increment and the flag update inside a
            // finally block, which a thread abort cannot cut off halfway. The count and counted
            // therefore stay in agreement.
            try {
            } finally {
                Interlocked.Increment(ref ActiveDomainCount);
                counted = true;
            }
            // Runs the init steps, passing the same support block so each step can store its
            // failure text in it.
            InitializeAll(support);
        } catch (Exception exception) {
            if (counted) {
                CleanupAfterFailure(support, exception);
            }
            // Reads whichever message the last SetHandleMessage call left in the block.
            ThrowModuleLoadException(GetHandleMessage((MessageHandle*)support), exception);
        } catch {
            if (counted) {
                CleanupAfterFailure(support, null);
            }
            ThrowModuleLoadException(GetHandleMessage((MessageHandle*)support), null);
        }
    }

    /// <summary>
    /// Must run before SetHandleMessage or GetHandleMessage on this block, since those read the
    /// handle this stores. DestroyLanguageSupport frees it.
    /// </summary>
    internal static unsafe ModuleSupport.LanguageSupport* ConstructLanguageSupport(ModuleSupport.LanguageSupport* support) {
        AllocGcHandle((MessageHandle*)support);
        return support;
    }

    /// <summary>
    /// Counterpart of ConstructLanguageSupport. After this, the block's handle slot is null.
    /// </summary>
    internal static unsafe void DestroyLanguageSupport(ModuleSupport.LanguageSupport* support) {
        FreeGcHandle((MessageHandle*)support);
    }

    /// <summary>
    /// Allocates a normal GCHandle with no target and writes its IntPtr into the first
    /// pointer-sized slot of the native memory. The handle stays allocated until FreeGcHandle,
    /// whatever target is later stored.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe MessageHandle* AllocGcHandle(MessageHandle* handle) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(null);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    /// <summary>
    /// Rebuilds the GCHandle from the stored IntPtr, frees it, and nulls the slot so it no longer
    /// refers to a freed handle.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(MessageHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    /// <summary>
    /// Replaces the handle's target with the message string, so later reads return the newest text.
    /// Returns the same pointer.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe MessageHandle* SetHandleMessage(MessageHandle* handle, string message) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Target = message;
        return handle;
    }

    /// <summary>
    /// Casts the target back to string. It is null if no message was set after allocation.
    /// </summary>
    internal static unsafe string GetHandleMessage(MessageHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (string)gcHandle.Target;
    }

    /// <summary>
    /// Returns the slot as a boxed GCHandle, or null when the slot is empty. Callers can test for
    /// null without decoding the pointer.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe ValueType GetManagedHandleValue() {
        if (ManagedHandleSlot != null) {
            IntPtr pointer = new IntPtr(ManagedHandleSlot);
            return GCHandle.FromIntPtr(pointer);
        }
        return null;
    }

    /// <summary>
    /// Empties the slot before storing, so StoreManagedHandle always starts from null.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void SetManagedHandle(object value) {
        ManagedHandleSlot = null;
        StoreManagedHandle(value);
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasManagedHandle() {
        return GetManagedHandle() != null;
    }

    /// <summary>
    /// The first call creates a fresh lock object, stores it, and sets the depth to 0. Every call,
    /// the first included, then adds one. For example, three calls give depth 3, and the third
    /// ExitLockDepth releases the handle.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void EnsureManagedHandle() {
        if (!HasManagedHandle()) {
            object value = new object();
            ManagedHandleSlot = null;
            StoreManagedHandle(value);
            LockDepth = 0;
        }
        LockDepth = LockDepth + 1;
    }

    /// <summary>
    /// Undoes one EnsureManagedHandle. The handle is released when the count returns to 0, so calls
    /// must be paired with ensures.
    /// </summary>
    [DebuggerStepThrough]
    internal static void ExitLockDepth() {
        LockDepth = LockDepth - 1;
        if (LockDepth == 0) {
            ReleaseManagedHandle();
        }
    }

    /// <summary>
    /// Locks on the object held by the managed handle. The handle must already exist, since
    /// Monitor.Enter rejects a null object.
    /// </summary>
    [DebuggerStepThrough]
    internal static void EnterHandleLock() {
        Monitor.Enter(GetManagedHandle());
    }

    [DebuggerStepThrough]
    internal static void ExitHandleLock() {
        Monitor.Exit(GetManagedHandle());
    }

    /// <summary>
    /// Locks only when a handle exists. The result tells the caller whether a matching
    /// TryExitHandleLock or ExitHandleLock is owed.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterHandleLock() {
        bool entered = false;
        if (HasManagedHandle()) {
            Monitor.Enter(GetManagedHandle());
            entered = true;
        }
        return entered;
    }

    /// <summary>
    /// Unlocks only when a handle exists. The result says whether Monitor.Exit ran.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitHandleLock() {
        bool exited = false;
        if (HasManagedHandle()) {
            Monitor.Exit(GetManagedHandle());
            exited = true;
        }
        return exited;
    }

    /// <summary>
    /// Also raises LockDepth through EnsureManagedHandle. Each true result counts as one more level
    /// that must be released later.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureAndCheckManagedHandle() {
        EnsureManagedHandle();
        return HasManagedHandle();
    }

    /// <summary>
    /// Same steps as ExitLockDepth: lowers the depth and releases the handle when it reaches 0.
    /// </summary>
    [DebuggerStepThrough]
    internal static void DecrementDepthCounter() {
        LockDepth = LockDepth - 1;
        if (LockDepth == 0) {
            ReleaseManagedHandle();
        }
    }

    /// <summary>
    /// Sets up the module exit list. It allocates 128 bytes of unmanaged memory, stores the start
    /// in encoded form, sets the end equal to the start (empty), and sets the capacity to 32
    /// four-byte entries. Returns 1 on success, or 0 when no managed handle is available.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        int result = 0;
        if (EnsureAndCheckManagedHandle()) {
            // AllocHGlobal throws OutOfMemoryException on failure rather than returning zero, so
            // the encode step never receives a null buffer from here.
            IntPtr buffer = Marshal.AllocHGlobal(128);
            ModuleExitListBegin = (delegate*<void>*)_encode_pointer(buffer.ToPointer());
            ModuleExitListEnd = ModuleExitListBegin;
            ModuleExitListSize = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same set-up for the per-domain exit list. Unlike _initatexit_m, it returns 1 even when the
    /// handle check fails and nothing is allocated.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain() {
        if (EnsureAndCheckManagedHandle()) {
            IntPtr buffer = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(buffer.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    /// <summary>
    /// Copy-assignment form that ignores the source and returns the target unchanged, because the
    /// container base here has no state to copy.
    /// </summary>
    [SpecialName]
    internal static unsafe std._Container_base_aux* ContainerBaseCopy(std._Container_base_aux* container, std._Container_base_aux* other) {
        return container;
    }

    /// <summary>
    /// The message string object sits at byte offset 12 inside the error object. GetCString returns
    /// its characters.
    /// </summary>
    internal static unsafe sbyte* GetLogicErrorMessage(std.logic_error* error) {
        return GetCString((std.NativeValue*)((byte*)error + 12));
    }

    /// <summary>
    /// Same offset-12 layout as GetLogicErrorMessage.
    /// </summary>
    internal static unsafe sbyte* GetRuntimeErrorMessage(std.runtime_error* error) {
        return GetCString((std.NativeValue*)((byte*)error + 12));
    }

    /// <summary>
    /// Registers pf to run at module exit. A nonzero result from the registration is treated as
    /// failure and ends the process through abort.
    /// </summary>
    internal static unsafe void _AtModuleExit_m(delegate*<void> pf) {
        if ((_atexit_m_appdomain(pf) != 0)) {
            abort();
        }
    }

    /// <summary>
    /// Facet node layout: the next-node pointer at offset 0 and the facet pointer at offset 4, 8
    /// bytes in all.
    /// </summary>
    internal static unsafe std._Fac_node* ConstructFacNode(std._Fac_node* node, std._Fac_node* next, std.locale.facet* facet) {
        *(std._Fac_node**)node = next;
        *(std.locale.facet**)((byte*)node + 4) = facet;
        return node;
    }

    /// <summary>
    /// Empties the facet list under global lock kind 0. The lock and the locked flag are set inside
    /// a finally block, so the outer finally unlocks exactly when the lock was taken.
    /// </summary>
    internal static unsafe void _Fac_tidy_m() {
        bool locked = false;
        int lockKind = 0;
        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            RuntimeHelpers.PrepareConstrainedRegions();
            try {
            } finally {
                LockGlobal(lockKind);
                locked = true;
            }
            // Each pass unlinks the head first, by moving FacetList to its next pointer at offset
            // 0, and only then frees the old head. The list is never left pointing at freed
            // memory. With A then B, the first pass frees A and leaves B at the head.
            while (FacetList != null) {
                std._Fac_node* node = FacetList;
                FacetList = *(std._Fac_node**)FacetList;
                DeleteFacNode(node, 1u);
            }
        } finally {
            if (locked) {
                UnlockGlobal(lockKind);
            }
        }
    }

    /// <summary>
    /// Flag bit 0 chooses whether the memory is freed after the node is destroyed. _Fac_tidy_m
    /// passes 1, so each node is both destroyed and freed.
    /// </summary>
    internal static unsafe void* DeleteFacNode(std._Fac_node* node, uint flags) {
        DestroyFacNode(node);
        if ((flags & 1u) != 0u) {
            delete(node);
        }
        return node;
    }

    /// <summary>
    /// Pushes a facet onto the head of the list. When the list is empty, it first schedules
    /// _Fac_tidy_m for module exit. Because the tidy leaves the list empty, a registration after a
    /// tidy schedules it again.
    /// </summary>
    internal static unsafe void _Facet_Register_m(std.locale.facet* facet) {
        if (FacetList == null) {
            _AtModuleExit_m((delegate*<void>)(&_Fac_tidy_m));
        }
        // Eight bytes hold the two 4-byte pointers, next at 0 and facet at 4, the same layout that
        // ConstructFacNode writes.
        std._Fac_node* node = (std._Fac_node*)@new(8u);
        bool constructed = false;
        std._Fac_node* result;
        // If anything throws before constructed becomes true, the finally block frees the node, so
        // a half-built node is not leaked.
        try {
            if (node != null) {
                *(std._Fac_node**)node = FacetList;
                *(std.locale.facet**)((byte*)node + 4) = facet;
                result = node;
            } else {
                result = null;
            }
            constructed = true;
        } finally {
            if (!constructed) {
                delete(node);
            }
        }
        // The head changes only after the node has been filled, so the list is never seen with an
        // uninitialized head.
        FacetList = result;
    }

    /// <summary>
    /// Assignment form that leaves the target unchanged and returns it.
    /// </summary>
    [SpecialName]
    internal static unsafe std.NativeSlot* AssignSlot(std.NativeSlot* slot, std.NativeSlot* other) {
        return slot;
    }

    /// <summary>
    /// Handle of the module that defines ThisModule, which is where the method tokens resolved
    /// below live.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle() {
        return typeof(ModuleSupport.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The incoming value is a metadata method token, not an address. It is cast to int, resolved
    /// in this module to a RuntimeMethodHandle, and turned into that method's native entry point.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken) {
        ModuleHandle module = GetThisModuleHandle();
        RuntimeMethodHandle method = module.ResolveMethodHandle((int)methodToken);
        IntPtr address = method.GetFunctionPointer();
        return (delegate*<void*>)address.ToPointer();
    }

    /// <summary>
    /// Runs both destructors on the same subobject at byte offset 12 of the manager: the manager
    /// part first, then the browser interface part.
    /// </summary>
    internal static unsafe void DisposeBrowserBindings(BrowserManager* manager) {
        DestroyBrowserManager((BrowserManager*)((byte*)manager + 12));
        DestroyBrowserInterface((IBrowser*)((byte*)manager + 12));
    }

    /// <summary>
    /// Both paths return the stored instance; null comes back when none is set.
    /// </summary>
    internal static unsafe BrowserManager* GetBrowserManager() {
        if (BrowserManagerInstance == null) {
            return null;
        }
        return BrowserManagerInstance;
    }

    /// <summary>
    /// Shared pattern for the browser forwarders. Each native string is read as GetStringSize bytes
    /// from GetCString and decoded as UTF-8, so no terminating zero is needed and a zero size gives
    /// an empty string. The BrowserHandle sits 8 bytes before the manager, and its first slot holds
    /// the GCHandle to the managed browser.
    /// </summary>
    internal static unsafe void NativeNavigateWithPost(BrowserManager* manager, std.NativeValue* url, std.NativeValue* target, std.NativeValue* postData) {
        string urlText = new string(GetCString(url), 0, (int)GetStringSize(url), Encoding.UTF8);
        string targetText = new string(GetCString(target), 0, (int)GetStringSize(target), Encoding.UTF8);
        string postText = new string(GetCString(postData), 0, (int)GetStringSize(postData), Encoding.UTF8);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).navigateWithPost(urlText, targetText, postText);
    }

    /// <summary>
    /// Same conversion and handle lookup with two strings and no post data.
    /// </summary>
    internal static unsafe void NativeNavigate(BrowserManager* manager, std.NativeValue* url, std.NativeValue* target) {
        string urlText = new string(GetCString(url), 0, (int)GetStringSize(url), Encoding.UTF8);
        string targetText = new string(GetCString(target), 0, (int)GetStringSize(target), Encoding.UTF8);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).navigate(urlText, targetText);
    }

    /// <summary>
    /// Like NativeNavigateWithPost, with the view ID passed to the browser unchanged.
    /// </summary>
    internal static unsafe void NativeNavigateWithPostViewId(BrowserManager* manager, std.NativeValue* url, std.NativeValue* target, std.NativeValue* postData, int viewID) {
        string urlText = new string(GetCString(url), 0, (int)GetStringSize(url), Encoding.UTF8);
        string targetText = new string(GetCString(target), 0, (int)GetStringSize(target), Encoding.UTF8);
        string postText = new string(GetCString(postData), 0, (int)GetStringSize(postData), Encoding.UTF8);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).navigateWithPostViewID(urlText, targetText, postText, viewID);
    }

    /// <summary>
    /// Two strings plus the view ID, passed through unchanged.
    /// </summary>
    internal static unsafe void NativeNavigateViewId(BrowserManager* manager, std.NativeValue* url, std.NativeValue* target, int viewID) {
        string urlText = new string(GetCString(url), 0, (int)GetStringSize(url), Encoding.UTF8);
        string targetText = new string(GetCString(target), 0, (int)GetStringSize(target), Encoding.UTF8);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).navigateViewID(urlText, targetText, viewID);
    }

    /// <summary>
    /// One URL string is converted and handed to setHomePage.
    /// </summary>
    internal static unsafe void NativeSetHomePage(BrowserManager* manager, std.NativeValue* URL) {
        string url = new string(GetCString(URL), 0, (int)GetStringSize(URL), Encoding.UTF8);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).setHomePage(url);
    }

    /// <summary>
    /// Converts all eight native strings in parameter order and passes them in that order. Swapping
    /// two arguments here would swap the texts shown, with no error.
    /// </summary>
    internal static unsafe void NativeDisplayAbout(BrowserManager* manager, std.NativeValue* title, std.NativeValue* copyrightString, std.NativeValue* copyrightDescriptionString, std.NativeValue* toolbarName, std.NativeValue* homeUrl, std.NativeValue* homeUrlDisplayString, std.NativeValue* icon, std.NativeValue* version) {
        string titleText = new string(GetCString(title), 0, (int)GetStringSize(title), Encoding.UTF8);
        string copyrightText = new string(GetCString(copyrightString), 0, (int)GetStringSize(copyrightString), Encoding.UTF8);
        string copyrightDescriptionText = new string(GetCString(copyrightDescriptionString), 0, (int)GetStringSize(copyrightDescriptionString), Encoding.UTF8);
        string toolbarNameText = new string(GetCString(toolbarName), 0, (int)GetStringSize(toolbarName), Encoding.UTF8);
        string homeUrlText = new string(GetCString(homeUrl), 0, (int)GetStringSize(homeUrl), Encoding.UTF8);
        string homeUrlDisplayText = new string(GetCString(homeUrlDisplayString), 0, (int)GetStringSize(homeUrlDisplayString), Encoding.UTF8);
        string iconText = new string(GetCString(icon), 0, (int)GetStringSize(icon), Encoding.UTF8);
        string versionText = new string(GetCString(version), 0, (int)GetStringSize(version), Encoding.UTF8);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).displayAbout(titleText, copyrightText, copyrightDescriptionText, toolbarNameText, homeUrlText, homeUrlDisplayText, iconText, versionText);
    }

    /// <summary>
    /// No strings; it only looks up the browser through the handle 8 bytes before the manager.
    /// </summary>
    internal static unsafe void NativeLoadPreferences(BrowserManager* manager) {
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).LoadPreferences();
    }

    /// <summary>
    /// The native HTTP object is wrapped in a new CHttpWrapper before the call, so the managed side
    /// gets a managed object; isPost is passed as a one-byte bool.
    /// </summary>
    internal static unsafe void NativeHttpRequest(BrowserManager* manager, std.NativeValue* URL, ICHttp* http, [MarshalAs(UnmanagedType.U1)] bool isPost, std.NativeValue* @params) {
        string url = new string(GetCString(URL), 0, (int)GetStringSize(URL), Encoding.UTF8);
        string parameters = new string(GetCString(@params), 0, (int)GetStringSize(@params), Encoding.UTF8);
        ControllersWrapper.CHttpWrapper wrapper = new ControllersWrapper.CHttpWrapper(http);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).httpRequest(url, wrapper, isPost, parameters);
    }

    /// <summary>
    /// Returns the browser's current view ID straight to native code.
    /// </summary>
    internal static unsafe int NativeGetCurrentViewId(BrowserManager* manager) {
        return GetBrowser((BrowserHandle*)((byte*)manager - 8)).getCurrentViewId();
    }

    /// <summary>
    /// Forwards to the browser's lock. Native callers must balance it with NativeUnlock.
    /// </summary>
    internal static unsafe void NativeLock(BrowserManager* manager) {
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).@lock();
    }

    internal static unsafe void NativeUnlock(BrowserManager* manager) {
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).unlock();
    }

    /// <summary>
    /// The native listener is wrapped in a new CookieListenerWrapper for each call. The domain and
    /// name strings select what it listens to.
    /// </summary>
    internal static unsafe void NativeSetCookieListener(BrowserManager* manager, CookieListener* listener, std.NativeValue* domain, std.NativeValue* name) {
        string domainText = new string(GetCString(domain), 0, (int)GetStringSize(domain), Encoding.UTF8);
        string nameText = new string(GetCString(name), 0, (int)GetStringSize(name), Encoding.UTF8);
        ControllersWrapper.CookieListenerWrapper wrapper = new ControllersWrapper.CookieListenerWrapper(listener);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).setCookieListener(wrapper, domainText, nameText);
    }

    /// <summary>
    /// Unregisters by domain and name only. No wrapper is needed because no listener object is
    /// passed.
    /// </summary>
    internal static unsafe void NativeUnsetCookieListener(BrowserManager* manager, std.NativeValue* domain, std.NativeValue* name) {
        string domainText = new string(GetCString(domain), 0, (int)GetStringSize(domain), Encoding.UTF8);
        string nameText = new string(GetCString(name), 0, (int)GetStringSize(name), Encoding.UTF8);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).unsetCookieListener(domainText, nameText);
    }

    /// <summary>
    /// The browser's bool result goes back to native code as one byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NativeCopyRepository(BrowserManager* manager, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetBrowser((BrowserHandle*)((byte*)manager - 8)).copyRepository(text);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NativeRenameRepository(BrowserManager* manager, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetBrowser((BrowserHandle*)((byte*)manager - 8)).renameRepository(text);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NativeUninstall(BrowserManager* manager, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetBrowser((BrowserHandle*)((byte*)manager - 8)).uninstall(text);
    }

    /// <summary>
    /// Converts the domain and name and forwards both in that order.
    /// </summary>
    internal static unsafe void NativeDeleteCookie(BrowserManager* manager, std.NativeValue* domain, std.NativeValue* name) {
        string domainText = new string(GetCString(domain), 0, (int)GetStringSize(domain), Encoding.UTF8);
        string nameText = new string(GetCString(name), 0, (int)GetStringSize(name), Encoding.UTF8);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).deleteCookie(domainText, nameText);
    }

    /// <summary>
    /// Answers true for every manager; the argument is not read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool NativeIsAvailable(BrowserManager* manager) {
        return true;
    }

    /// <summary>
    /// Goes to the toolbar singleton rather than through the manager's handle. The manager argument
    /// is not used.
    /// </summary>
    internal static unsafe void NativeInitViews(BrowserManager* manager) {
        ToolbarControllerWrapper.CToolbarWrapper.instance().initViews();
    }

    internal static unsafe void NativeGlobalRefresh(BrowserManager* manager) {
        ToolbarControllerWrapper.CToolbarWrapper.instance().globalRefresh();
    }

    /// <summary>
    /// The native box string is handed to refreshBox without conversion.
    /// </summary>
    internal static unsafe void NativeRefreshBox(BrowserManager* manager, std.NativeValue* box) {
        ToolbarControllerWrapper.CToolbarWrapper.instance().refreshBox(box);
    }

    /// <summary>
    /// Converts the button identifier string and forwards it to the browser.
    /// </summary>
    internal static unsafe void NativeButtonFlash(BrowserManager* manager, std.NativeValue* button) {
        string text = new string(GetCString(button), 0, (int)GetStringSize(button), Encoding.UTF8);
        GetBrowser((BrowserHandle*)((byte*)manager - 8)).buttonFlash(text);
    }

    /// <summary>
    /// Allocates a normal GCHandle for the browser and stores it in the handle's first slot. This
    /// keeps the managed object alive until FreeBrowserHandle, even when only native code refers to
    /// it.
    /// </summary>
    internal static unsafe BrowserHandle* CreateBrowserHandle(BrowserHandle* handle, ManagedInterface.CSharpIBrowser browser) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(browser);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the GCHandle and nulls the slot. After this, GetBrowser on the same handle has nothing
    /// valid to read.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeBrowserHandle(BrowserHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    /// <summary>
    /// Casts the handle's target to CSharpIBrowser. The cast throws if the slot holds some other
    /// object.
    /// </summary>
    internal static unsafe ManagedInterface.CSharpIBrowser GetBrowser(BrowserHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (ManagedInterface.CSharpIBrowser)gcHandle.Target;
    }

    /// <summary>
    /// The sentry's status byte is at offset 4, and any nonzero value counts as active.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSentryActive(std.OutStream.sentry* sentry) {
        return *((byte*)sentry + 4) != 0;
    }

    /// <summary>
    /// Placement form: allocates nothing and returns _Where as given. The Place* helpers use it to
    /// write a value into storage they already own.
    /// </summary>
    internal static unsafe void* @new(uint size, void* _Where) {
        return _Where;
    }

    /// <summary>
    /// Placement delete that frees nothing, matching the placement new above.
    /// </summary>
    internal static unsafe void delete(void* pointer, void* where) {
    }

    /// <summary>
    /// The first slot of the aux object holds the container pointer; GetAuxContainer reads it back.
    /// </summary>
    internal static unsafe std._Aux_cont* ConstructAuxCont(std._Aux_cont* aux, std._Container_base_aux* _Pcont) {
        *(std._Container_base_aux**)aux = _Pcont;
        return aux;
    }

    internal static unsafe std._Container_base_aux* GetAuxContainer(std._Aux_cont* aux) {
        return *(std._Container_base_aux**)aux;
    }

    internal static unsafe std._Container_base_aux* ContainerBaseCopy(std._Container_base_aux* container) {
        return container;
    }

    internal static unsafe void DestroyContainerBase(std._Container_base_aux* container) {
    }

    /// <summary>
    /// A null first slot marks the iterator as attached to no container, which HasContainer tests.
    /// </summary>
    internal static unsafe std._Iterator_base_aux* InitIteratorBase(std._Iterator_base_aux* iterator) {
        *(void**)iterator = null;
        return iterator;
    }

    /// <summary>
    /// Copies the container's first pointer-sized value, not the container's address, into the
    /// iterator. SameContainer later compares these copied values.
    /// </summary>
    internal static unsafe void AdoptContainer(std._Iterator_base_aux* iterator, std._Container_base_aux* _Pcont) {
        *(void**)iterator = *(void**)_Pcont;
    }

    /// <summary>
    /// Two iterators count as belonging to the same container when their first slots hold equal
    /// values.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SameContainer(std._Iterator_base_aux* iterator, std._Iterator_base_aux* _Other) {
        return *(void**)iterator == *(void**)_Other;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasContainer(std._Iterator_base_aux* iterator) {
        return *(void**)iterator != null;
    }

    /// <summary>
    /// Runs the native destructor, then frees the memory only when flag bit 0 is set, the same rule
    /// as DeleteFacNode.
    /// </summary>
    internal static unsafe void* DestroyToolbarController(ToolbarController* controller, uint flags) {
        ToolbarController_Dtor(controller);
        if ((flags & 1u) != 0u) {
            delete(controller);
        }
        return controller;
    }

    /// <summary>
    /// Begin is the leftmost node, read from the head's left slot. In an empty map that slot holds
    /// the head itself, so begin equals end.
    /// </summary>
    internal static unsafe std.WidgetFactoryMap.iterator* BeginIterator(std.WidgetFactoryMap* map, std.WidgetFactoryMap.iterator* iterator) {
        ConstructIterator(iterator, *LeftmostSlot(map), map);
        return iterator;
    }

    /// <summary>
    /// End is the head node, stored at map byte offset 24.
    /// </summary>
    internal static unsafe std.WidgetFactoryMap.iterator* EndIterator(std.WidgetFactoryMap* map, std.WidgetFactoryMap.iterator* iterator) {
        ConstructIterator(iterator, *(std.TreeNodes._Node**)((byte*)map + 24), map);
        return iterator;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ConstIteratorNotEqual(std.WidgetFactoryMap.const_iterator* left, std.WidgetFactoryMap.const_iterator* _Right) {
        return !ConstIteratorEqual(left, _Right);
    }

    /// <summary>
    /// A mutable iterator and a const iterator share one layout, so the cast lets the checked const
    /// dereference do the work.
    /// </summary>
    internal static unsafe std.WidgetFactoryPair* DerefIterator(std.WidgetFactoryMap.iterator* iterator) {
        return ConstIteratorDeref((std.WidgetFactoryMap.const_iterator*)iterator);
    }

    internal static unsafe std.WidgetFactoryMap.iterator* IncrementIterator(std.WidgetFactoryMap.iterator* iterator) {
        ConstIteratorIncrement((std.WidgetFactoryMap.const_iterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// The comparer argument is not read. Ordering is a strict &lt; on the int keys, so equal keys
    /// are not less than each other.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IntLessThan(std.IntLess* comparer, int* _Left, int* _Right) {
        return *_Left < *_Right;
    }

    /// <summary>
    /// The pair starts at node byte offset 12, and the int key is the pair's first field.
    /// </summary>
    internal static unsafe int* GetNodeKey(std.TreeNodes._Node* _Pnode) {
        return GetPairKey(GetNodeValue(_Pnode));
    }

    /// <summary>
    /// Wraps LowerBoundNode's result, the first node whose key is not less than the given key, as
    /// an iterator over this map.
    /// </summary>
    internal static unsafe std.WidgetFactoryMap.iterator* LowerBound(std.WidgetFactoryMap* map, std.WidgetFactoryMap.iterator* iterator, int* _Keyval) {
        ConstructIterator(iterator, LowerBoundNode(map, _Keyval), map);
        return iterator;
    }

    internal static unsafe std.IteratorRange* EqualRange(std.WidgetFactoryMap* map, std.IteratorRange* range, int* _Keyval) {
        EqualRangeCore(map, range, _Keyval);
        return range;
    }

    /// <summary>
    /// The head's left slot holds the smallest node, or the head itself when the map is empty.
    /// </summary>
    internal static unsafe std.TreeNodes._Node** LeftmostSlot(std.WidgetFactoryMap* map) {
        return LeftSlot(*(std.TreeNodes._Node**)((byte*)map + 24));
    }

    internal static unsafe std.NativeBuffer* AssignNativeBuffer(std.NativeBuffer* buffer) {
        return buffer;
    }

    /// <summary>
    /// Checked dereference. It calls the invalid-parameter handler when the iterator has no
    /// container or points at the head (end). Otherwise it returns the pair stored 12 bytes into
    /// the node.
    /// </summary>
    internal static unsafe std.WidgetFactoryPair* ConstIteratorDeref(std.WidgetFactoryMap.const_iterator* iterator) {
        if (!HasContainer((std._Iterator_base_aux*)iterator)) {
            _invalid_parameter_noinfo();
        }
        // Iterators keep their current node pointer at byte offset 4, after the container slot at
        // 0.
        std.TreeNodes._Node* node = *(std.TreeNodes._Node**)((byte*)iterator + 4);
        if (node == *(std.TreeNodes._Node**)((byte*)GetIteratorContainer((std._Iterator_base_aux*)iterator) + 24)) {
            _invalid_parameter_noinfo();
        }
        return GetNodeValue(node);
    }

    internal static unsafe std.WidgetFactoryMap.const_iterator* ConstIteratorIncrement(std.WidgetFactoryMap.const_iterator* iterator) {
        ConstIteratorIncrementCore(iterator);
        return iterator;
    }

    /// <summary>
    /// Compares the node pointers at offset 4. First it calls the invalid-parameter handler when
    /// the left iterator has no container or the two belong to different containers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ConstIteratorEqual(std.WidgetFactoryMap.const_iterator* left, std.WidgetFactoryMap.const_iterator* _Right) {
        if (!HasContainer((std._Iterator_base_aux*)left) || !SameContainer((std._Iterator_base_aux*)left, (std._Iterator_base_aux*)_Right)) {
            _invalid_parameter_noinfo();
        }
        return *(std.TreeNodes._Node**)((byte*)left + 4) == *(std.TreeNodes._Node**)((byte*)_Right + 4);
    }

    internal static unsafe std.TreeNodes._Node* ConstIteratorNode(std.WidgetFactoryMap.const_iterator* iterator) {
        return *(std.TreeNodes._Node**)((byte*)iterator + 4);
    }

    internal static unsafe std.WidgetFactoryMap.iterator* ConstructIterator(std.WidgetFactoryMap.iterator* iterator, std.TreeNodes._Node* _Pnode, std.WidgetFactoryMap* _Plist) {
        ConstructConstIterator((std.WidgetFactoryMap.const_iterator*)iterator, _Pnode, _Plist);
        return iterator;
    }

    /// <summary>
    /// Pair layout: the int key at offset 0 and the factory binding pointer at offset 4.
    /// </summary>
    internal static unsafe std.WidgetFactoryPair* ConstructPair(std.WidgetFactoryPair* pair, int* _Val1, Bindings.WidgetFactoryBinding** _Val2) {
        *(int*)pair = *_Val1;
        *(Bindings.WidgetFactoryBinding**)((byte*)pair + 4) = *_Val2;
        return pair;
    }

    /// <summary>
    /// This and the following Destroy* methods each pass the object on to the next base-part
    /// destructor in the chain.
    /// </summary>
    internal static unsafe void DestroyMap(std.MapStorage* map) {
        DestroyTreeStorage((std.TreeStorage*)map);
    }

    internal static unsafe void DestroyTreeStorage(std.TreeStorage* tree) {
        DestroyTreeNodes((std.TreeNodes*)tree);
    }

    internal static unsafe void DestroyTreeNodes(std.TreeNodes* tree) {
        DestroyTreeAllocBase((std.TreeAllocBase*)tree);
    }

    internal static unsafe void DestroyTreeAllocBase(std.TreeAllocBase* tree) {
        DestroyTreeContainer((std.TreeContainer*)tree);
    }

    /// <summary>
    /// The count is ignored, since delete frees the whole block.
    /// </summary>
    internal static unsafe void DeallocateAuxCont(std.AuxAllocator* allocator, std._Aux_cont* _Ptr, uint count) {
        delete(_Ptr);
    }

    /// <summary>
    /// Byte 21 of a node is its nil flag. The head node is marked nil, and empty child slots point
    /// at the head, so every downward walk stops on a nonzero flag.
    /// </summary>
    internal static unsafe sbyte* GetNodeIsNil(std.TreeNodes._Node* _Pnode) {
        return (sbyte*)((byte*)_Pnode + 21);
    }

    /// <summary>
    /// Node layout used here: left child at 0, parent at 4, right child at 8, the key/binding pair
    /// at 12, color at 20, nil flag at 21.
    /// </summary>
    internal static unsafe std.TreeNodes._Node** LeftSlot(std.TreeNodes._Node* _Pnode) {
        return (std.TreeNodes._Node**)_Pnode;
    }

    internal static unsafe std.TreeNodes._Node** RightSlot(std.TreeNodes._Node* _Pnode) {
        return (std.TreeNodes._Node**)((byte*)_Pnode + 8);
    }

    internal static unsafe std.WidgetFactoryPair* GetNodeValue(std.TreeNodes._Node* _Pnode) {
        return (std.WidgetFactoryPair*)((byte*)_Pnode + 12);
    }

    /// <summary>
    /// The element count is stored as an int at map byte offset 28 and returned as uint.
    /// </summary>
    internal static unsafe uint GetMapSize(std.WidgetFactoryMap* map) {
        return (uint)*(int*)((byte*)map + 28);
    }

    /// <summary>
    /// Frees every real node starting from the root, then points root, leftmost and rightmost back
    /// at the head and sets the count to 0. The head itself stays allocated, so the map can still
    /// be used.
    /// </summary>
    internal static unsafe void ClearMap(std.WidgetFactoryMap* map) {
        std.TreeNodes._Node* head = *(std.TreeNodes._Node**)((byte*)map + 24);
        EraseSubtree(map, *RootSlot(map));
        *RootSlot(map) = head;
        *(int*)((byte*)map + 28) = 0;
        *LeftmostSlot(map) = head;
        *RightmostSlot(map) = head;
    }

    /// <summary>
    /// Creates the head node, marks it nil, and points root, leftmost and rightmost at it. An empty
    /// map is one head node linked to itself, with a count of 0.
    /// </summary>
    internal static unsafe void InitializeMap(std.WidgetFactoryMap* map) {
        *(std.TreeNodes._Node**)((byte*)map + 24) = BuyHeadNode(map);
        std.TreeNodes._Node* head = *(std.TreeNodes._Node**)((byte*)map + 24);
        *GetNodeIsNil(head) = 1;
        *RootSlot(map) = head;
        *LeftmostSlot(map) = head;
        *RightmostSlot(map) = head;
        *(int*)((byte*)map + 28) = 0;
    }

    /// <summary>
    /// Walks down from the root. When a node's key is less than the search key it goes right;
    /// otherwise it records that node and goes left. Starting from end, if no key is at least the
    /// search key the result is the head. With keys 10, 20, 30 and root 20: searching 25 goes right
    /// to 30, records it, and returns 30; searching 35 returns the head.
    /// </summary>
    internal static unsafe std.TreeNodes._Node* LowerBoundNode(std.WidgetFactoryMap* map, int* _Keyval) {
        std.TreeNodes._Node* node = *RootSlot(map);
        std.TreeNodes._Node* result = *(std.TreeNodes._Node**)((byte*)map + 24);
        while (*GetNodeIsNil(node) == 0) {
            if (IntLessThan((std.IntLess*)((byte*)map + 8), GetNodeKey(node), _Keyval)) {
                node = *RightSlot(node);
            } else {
                result = node;
                node = *LeftSlot(node);
            }
        }
        return result;
    }

    /// <summary>
    /// The head's right slot holds the largest node, or the head itself when the map is empty.
    /// </summary>
    internal static unsafe std.TreeNodes._Node** RightmostSlot(std.WidgetFactoryMap* map) {
        return RightSlot(*(std.TreeNodes._Node**)((byte*)map + 24));
    }

    internal static unsafe int* GetPairKey(std.WidgetFactoryPair* _Val) {
        return (int*)_Val;
    }

    [SpecialName]
    internal static unsafe std.NativeBuffer* AssignNativeBuffer(std.NativeBuffer* buffer, std.NativeBuffer* other) {
        return buffer;
    }

    /// <summary>
    /// Default iterator: no container in slot 0 and a null node at offset 4, so every checked
    /// operation on it reports an invalid parameter.
    /// </summary>
    internal static unsafe std.WidgetFactoryMap.const_iterator* ConstructConstIterator(std.WidgetFactoryMap.const_iterator* iterator) {
        InitConstIteratorBase((std.ConstIteratorBase*)iterator);
        *(std.TreeNodes._Node**)((byte*)iterator + 4) = null;
        return iterator;
    }

    /// <summary>
    /// Sets the node first. A null map goes to the invalid-parameter handler before the container
    /// slot is copied.
    /// </summary>
    internal static unsafe std.WidgetFactoryMap.const_iterator* ConstructConstIterator(std.WidgetFactoryMap.const_iterator* iterator, std.TreeNodes._Node* _Pnode, std.WidgetFactoryMap* _Plist) {
        InitConstIteratorBase((std.ConstIteratorBase*)iterator);
        *(std.TreeNodes._Node**)((byte*)iterator + 4) = _Pnode;
        if (_Plist == null) {
            _invalid_parameter_noinfo();
        }
        AdoptContainer((std._Iterator_base_aux*)iterator, (std._Container_base_aux*)_Plist);
        return iterator;
    }

    internal static unsafe std.WidgetFactoryMap.const_iterator* ConstIteratorDecrement(std.WidgetFactoryMap.const_iterator* iterator) {
        ConstIteratorDecrementCore(iterator);
        return iterator;
    }

    /// <summary>
    /// Moves to the in-order successor. Stepping from end is invalid. With a real right child it
    /// goes to that subtree's minimum. Otherwise it climbs while coming from a right child and
    /// stops at the first ancestor reached from a left child, or at the head. With root 20 and
    /// children 10 and 30: from 10 it reaches 20; from 30 it climbs to 20, whose parent is the
    /// head, and ends there.
    /// </summary>
    internal static unsafe void ConstIteratorIncrementCore(std.WidgetFactoryMap.const_iterator* iterator) {
        if (!HasContainer((std._Iterator_base_aux*)iterator)) {
            _invalid_parameter_noinfo();
        }
        std.TreeNodes._Node** current = (std.TreeNodes._Node**)((byte*)iterator + 4);
        if (*GetNodeIsNil(*current) != 0) {
            _invalid_parameter_noinfo();
        } else if (*GetNodeIsNil(*RightSlot(*current)) == 0) {
            *current = MinNode(*RightSlot(*current));
        } else {
            std.TreeNodes._Node* parent;
            while (true) {
                parent = *ParentSlot(*current);
                if (*GetNodeIsNil(parent) != 0 || *current != *RightSlot(parent)) {
                    break;
                }
                *current = parent;
            }
            *current = parent;
        }
    }

    /// <summary>
    /// Each base part of the iterator is initialized in turn, ending in InitIteratorBase, which
    /// clears the container slot.
    /// </summary>
    internal static unsafe std.ConstIteratorBase* InitConstIteratorBase(std.ConstIteratorBase* iterator) {
        InitRankedIteratorBase((std.RankedIteratorBase*)iterator);
        return iterator;
    }

    internal static unsafe std.RankedIteratorBase* InitRankedIteratorBase(std.RankedIteratorBase* iterator) {
        InitIteratorBase((std._Iterator_base_aux*)iterator);
        return iterator;
    }

    internal static unsafe sbyte* GetNodeColor(std.TreeNodes._Node* _Pnode) {
        return (sbyte*)((byte*)_Pnode + 20);
    }

    internal static unsafe std.TreeNodes._Node** ParentSlot(std.TreeNodes._Node* _Pnode) {
        return (std.TreeNodes._Node**)((byte*)_Pnode + 4);
    }

    /// <summary>
    /// The node allocator sits at map byte offset 20.
    /// </summary>
    internal static unsafe uint GetMapMaxSize(std.WidgetFactoryMap* map) {
        return GetNodeAllocatorMaxSize((std.NativeBuffer*)((byte*)map + 20));
    }

    /// <summary>
    /// Recurses into each right subtree and loops down the left side. Before freeing the current
    /// node it saves the left child, because that child cannot be read after delete. The walk stops
    /// at the nil head, which is not freed.
    /// </summary>
    internal static unsafe void EraseSubtree(std.WidgetFactoryMap* map, std.TreeNodes._Node* _Rootnode) {
        std.TreeNodes._Node* node = _Rootnode;
        while (*GetNodeIsNil(node) == 0) {
            EraseSubtree(map, *RightSlot(node));
            node = *LeftSlot(node);
            // _Rootnode still names the node being removed, while node already holds its left
            // child.
            DestroyNode((std.NodeAllocator*)((byte*)map + 12), _Rootnode);
            DeallocateNode((std.NodeAllocator*)((byte*)map + 12), _Rootnode, 1u);
            _Rootnode = node;
        }
    }

    /// <summary>
    /// Left rotation around _Wherenode: its right child, the pivot, takes its place, and _Wherenode
    /// becomes the pivot's left child. The pivot's old left subtree becomes _Wherenode's right
    /// subtree. The in-order order of keys does not change.
    /// </summary>
    internal static unsafe void RotateLeft(std.WidgetFactoryMap* map, std.TreeNodes._Node* _Wherenode) {
        std.TreeNodes._Node* pivot = *RightSlot(_Wherenode);
        *RightSlot(_Wherenode) = *LeftSlot(pivot);
        // The parent is updated only for a real child. The nil head's parent slot holds the root,
        // so writing to it would replace the root.
        if (*GetNodeIsNil(*LeftSlot(pivot)) == 0) {
            *ParentSlot(*LeftSlot(pivot)) = _Wherenode;
        }
        *ParentSlot(pivot) = *ParentSlot(_Wherenode);
        // When the rotated node was the root, the head's parent slot, which is the root slot, must
        // point at the pivot.
        if (_Wherenode == *RootSlot(map)) {
            *RootSlot(map) = pivot;
        } else if (_Wherenode == *LeftSlot(*ParentSlot(_Wherenode))) {
            *LeftSlot(*ParentSlot(_Wherenode)) = pivot;
        } else {
            *RightSlot(*ParentSlot(_Wherenode)) = pivot;
        }
        *LeftSlot(pivot) = _Wherenode;
        *ParentSlot(_Wherenode) = pivot;
    }

    /// <summary>
    /// Follows right links while they lead to real nodes, so the node passed in must itself be
    /// real.
    /// </summary>
    internal static unsafe std.TreeNodes._Node* MaxNode(std.TreeNodes._Node* _Pnode) {
        while (*GetNodeIsNil(*RightSlot(_Pnode)) == 0) {
            _Pnode = *RightSlot(_Pnode);
        }
        return _Pnode;
    }

    /// <summary>
    /// Follows left links while they lead to real nodes, mirroring MaxNode.
    /// </summary>
    internal static unsafe std.TreeNodes._Node* MinNode(std.TreeNodes._Node* _Pnode) {
        while (*GetNodeIsNil(*LeftSlot(_Pnode)) == 0) {
            _Pnode = *LeftSlot(_Pnode);
        }
        return _Pnode;
    }

    /// <summary>
    /// The root pointer lives in the head node's parent slot.
    /// </summary>
    internal static unsafe std.TreeNodes._Node** RootSlot(std.WidgetFactoryMap* map) {
        return ParentSlot(*(std.TreeNodes._Node**)((byte*)map + 24));
    }

    /// <summary>
    /// Mirror of RotateLeft: the left child becomes the pivot, and _Wherenode becomes its right
    /// child.
    /// </summary>
    internal static unsafe void RotateRight(std.WidgetFactoryMap* map, std.TreeNodes._Node* _Wherenode) {
        std.TreeNodes._Node* pivot = *LeftSlot(_Wherenode);
        *LeftSlot(_Wherenode) = *RightSlot(pivot);
        // The same protection of the head's parent slot as in RotateLeft.
        if (*GetNodeIsNil(*RightSlot(pivot)) == 0) {
            *ParentSlot(*RightSlot(pivot)) = _Wherenode;
        }
        *ParentSlot(pivot) = *ParentSlot(_Wherenode);
        if (_Wherenode == *RootSlot(map)) {
            *RootSlot(map) = pivot;
        } else if (_Wherenode == *RightSlot(*ParentSlot(_Wherenode))) {
            *RightSlot(*ParentSlot(_Wherenode)) = pivot;
        } else {
            *LeftSlot(*ParentSlot(_Wherenode)) = pivot;
        }
        *RightSlot(pivot) = _Wherenode;
        *ParentSlot(_Wherenode) = pivot;
    }

    internal static unsafe void DeallocateNode(std.NodeAllocator* allocator, std.TreeNodes._Node* _Ptr, uint count) {
        delete(_Ptr);
    }

    internal static unsafe void DestroyNode(std.NodeAllocator* allocator, std.TreeNodes._Node* _Ptr) {
        DestroyNodeValue(_Ptr);
    }

    internal static unsafe void DestroyNodePointer(std.NodePtrAllocator* allocator, std.TreeNodes._Node** _Ptr) {
        DestroyNodePointerValue(_Ptr);
    }

    /// <summary>
    /// Moves to the in-order predecessor. From end (the head) it steps to the head's right slot,
    /// the largest node; an empty map reports an invalid parameter there. With a real left child it
    /// goes to that subtree's maximum. Otherwise it climbs while coming from a left child and moves
    /// to the ancestor it is right of.
    /// </summary>
    internal static unsafe void ConstIteratorDecrementCore(std.WidgetFactoryMap.const_iterator* iterator) {
        if (!HasContainer((std._Iterator_base_aux*)iterator)) {
            _invalid_parameter_noinfo();
        }
        std.TreeNodes._Node** current = (std.TreeNodes._Node**)((byte*)iterator + 4);
        if (*GetNodeIsNil(*current) != 0) {
            *current = *RightSlot(*current);
            if (*GetNodeIsNil(*current) != 0) {
                _invalid_parameter_noinfo();
            }
        } else if (*GetNodeIsNil(*LeftSlot(*current)) == 0) {
            *current = MaxNode(*LeftSlot(*current));
        } else {
            std.TreeNodes._Node* parent;
            while (true) {
                parent = *ParentSlot(*current);
                if (*GetNodeIsNil(parent) != 0 || *current != *LeftSlot(parent)) {
                    break;
                }
                *current = parent;
            }
            if (*GetNodeIsNil(*current) != 0) {
                _invalid_parameter_noinfo();
            } else {
                *current = parent;
            }
        }
    }

    internal static unsafe std.WidgetFactoryMap.iterator* DecrementIterator(std.WidgetFactoryMap.iterator* iterator) {
        ConstIteratorDecrement((std.WidgetFactoryMap.const_iterator*)iterator);
        return iterator;
    }

    /// <summary>
    /// The allocator argument is not read. The constant is positive, so the comparison always
    /// returns it and never the fallback of 1.
    /// </summary>
    internal static unsafe uint GetNodeAllocatorMaxSize(std.NativeBuffer* allocator) {
        uint count = 536870911u;
        return 0u < count ? count : 1u;
    }

    /// <summary>
    /// Passes the count on with a null placement hint.
    /// </summary>
    internal static unsafe std.TreeNodes._Node* AllocateNodes(std.NodeAllocator* allocator, uint _Count) {
        return AllocateNodeArray(_Count, null);
    }

    internal static unsafe void ConstructNodePointer(std.NodePtrAllocator* allocator, std.TreeNodes._Node** _Ptr, std.TreeNodes._Node** _Val) {
        PlaceNodePointer(_Ptr, _Val);
    }

    internal static unsafe std._Aux_cont* AllocateAuxConts(std.AuxAllocator* allocator, uint _Count) {
        return AllocateAuxContArray(_Count, null);
    }

    /// <summary>
    /// Does nothing when both pointers name the same byte; otherwise swaps through a temporary.
    /// </summary>
    internal static unsafe void SwapChars(sbyte* _Left, sbyte* _Right) {
        if (_Left != _Right) {
            sbyte temp = *_Left;
            *_Left = *_Right;
            *_Right = temp;
        }
    }

    /// <summary>
    /// Converting constructor for an allocator with no state: nothing is copied, and the target is
    /// returned.
    /// </summary>
    internal static unsafe std.NodePtrAllocator* ConstructNodePtrAllocator(std.NodePtrAllocator* allocator, std.NativeBuffer* other) {
        return allocator;
    }

    internal static unsafe void DestroyNodeValue(std.TreeNodes._Node* _Ptr) {
    }

    internal static unsafe void DestroyNodePointerValue(std.TreeNodes._Node** _Ptr) {
    }

    internal static unsafe std.NodeAllocator* ConstructNodeAllocator(std.NodeAllocator* allocator, std.NativeBuffer* other) {
        return allocator;
    }

    /// <summary>
    /// Placement new returns _Ptr itself, so the copy goes into the caller's storage. The null test
    /// only skips the write when _Ptr is null.
    /// </summary>
    internal static unsafe void PlaceNodePointer(std.TreeNodes._Node** _Ptr, std.TreeNodes._Node** _Val) {
        std.TreeNodes._Node** slot = (std.TreeNodes._Node**)@new(4u, _Ptr);
        if (slot != null) {
            *slot = *_Val;
        }
    }

    internal static unsafe std.AuxAllocator* ConstructAuxAllocator(std.AuxAllocator* allocator, std.NativeBuffer* other) {
        return allocator;
    }

    /// <summary>
    /// Returns the tag as given; the iterator argument only selects this overload.
    /// </summary>
    internal static unsafe std.bidirectional_iterator_tag* GetIteratorCategory(std.bidirectional_iterator_tag* tag, std.WidgetFactoryMap.iterator* iterator) {
        return tag;
    }

    /// <summary>
    /// Has an empty body, so the Dispose* methods below can call it in their teardown order.
    /// </summary>
    internal static unsafe void ReleaseButtonInterface(IButton* button) {
    }

    /// <summary>
    /// Tears down the binding part at offset 20 first, then the button interface at 36, then the
    /// widget interface at 20.
    /// </summary>
    internal static unsafe void DisposeButtonBinding(Bindings.ButtonBinding* binding) {
        DestroyButtonBindingCore((Bindings.ButtonBinding*)((byte*)binding + 20));
        ReleaseButtonInterface((IButton*)((byte*)binding + 36));
        DestroyWidgetInterface((IWidget*)((byte*)binding + 20));
    }

    internal static unsafe void DisposeButton(IButton* button) {
        ReleaseButtonInterface((IButton*)((byte*)button + 8));
        DestroyWidgetInterface((IWidget*)((byte*)button + 8));
    }

    /// <summary>
    /// The ButtonHandle sits 16 bytes before the binding, and its first slot holds the GCHandle to
    /// the managed button. The string is decoded from UTF-8 as in the browser forwarders.
    /// </summary>
    internal static unsafe void ButtonSetCaption(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetButton((ButtonHandle*)((byte*)binding - 16)).setCaption(text);
    }

    internal static unsafe void ButtonSetHint(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetButton((ButtonHandle*)((byte*)binding - 16)).setHint(text);
    }

    /// <summary>
    /// The managed setter's bool result goes back to native code as one byte. The image, rollover
    /// and background setters below follow the same pattern.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ButtonSetImage(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetButton((ButtonHandle*)((byte*)binding - 16)).setImage(text);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ButtonSetRolloverImage(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetButton((ButtonHandle*)((byte*)binding - 16)).setRolloverImage(text);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ButtonSetBackgroundImage(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetButton((ButtonHandle*)((byte*)binding - 16)).setBackgroundImage(text);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ButtonSetRolloverBackgroundImage(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetButton((ButtonHandle*)((byte*)binding - 16)).setRolloverBackgroundImage(text);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ButtonSetIconBackgroundImage(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetButton((ButtonHandle*)((byte*)binding - 16)).setIconBackgroundImage(text);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ButtonSetIconRolloverBackgroundImage(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetButton((ButtonHandle*)((byte*)binding - 16)).setIconRolloverBackgroundImage(text);
    }

    /// <summary>
    /// Converts the chevron item text and forwards it.
    /// </summary>
    internal static unsafe void ButtonSetChevronItemCaption(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetButton((ButtonHandle*)((byte*)binding - 16)).setChevronItemCaption(text);
    }

    internal static unsafe void ButtonSetFontColor(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetButton((ButtonHandle*)((byte*)binding - 16)).setFontColor(text);
    }

    internal static unsafe void ButtonSetFontHoverColor(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetButton((ButtonHandle*)((byte*)binding - 16)).setFontHoverColor(text);
    }

    /// <summary>
    /// The weight arrives as a string and is passed to the managed button as decoded text, not
    /// parsed.
    /// </summary>
    internal static unsafe void ButtonSetFontWeight(Bindings.ButtonBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetButton((ButtonHandle*)((byte*)binding - 16)).setFontWeight(text);
    }

    /// <summary>
    /// Keeps the managed button alive with a normal GCHandle stored in the handle's first slot,
    /// until FreeButtonHandle.
    /// </summary>
    internal static unsafe ButtonHandle* CreateButtonHandle(ButtonHandle* handle, ManagedInterface.CSharpIButton button) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(button);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    /// <summary>
    /// Frees the GCHandle and nulls the slot.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeButtonHandle(ButtonHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    /// <summary>
    /// Casts the target to CSharpIButton; the cast throws if the slot holds some other object.
    /// </summary>
    internal static unsafe ManagedInterface.CSharpIButton GetButton(ButtonHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (ManagedInterface.CSharpIButton)gcHandle.Target;
    }

    internal static unsafe void ReleaseDropDownInterface(IDropDown* dropDown) {
    }

    /// <summary>
    /// Tears down the binding part at offset 24 first, then the interface parts at 52, 44, 40 and
    /// 24.
    /// </summary>
    internal static unsafe void DisposeDropDownBinding(Bindings.DropDownBinding* binding) {
        DestroyDropDownBindingCore((Bindings.DropDownBinding*)((byte*)binding + 24));
        ReleaseDropDownInterface((IDropDown*)((byte*)binding + 52));
        DestroyMenuInterface((IMenu*)((byte*)binding + 44));
        ReleaseButtonInterface((IButton*)((byte*)binding + 40));
        DestroyWidgetInterface((IWidget*)((byte*)binding + 24));
    }

    internal static unsafe void DisposeDropDown(IDropDown* dropDown) {
        ReleaseDropDownInterface((IDropDown*)((byte*)dropDown + 4));
        DestroyMenuInterface((IMenu*)((byte*)dropDown + 16));
        ReleaseButtonInterface((IButton*)((byte*)dropDown + 16));
        DestroyWidgetInterface((IWidget*)((byte*)dropDown + 4));
    }

    /// <summary>
    /// The DropDownHandle sits 16 bytes before the binding, the same distance the button forwarders
    /// use.
    /// </summary>
    internal static unsafe void DropDownSetCaption(Bindings.DropDownBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetDropDown((DropDownHandle*)((byte*)binding - 16)).setCaption(text);
    }

    /// <summary>
    /// The setImage result is returned to native code as one byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool DropDownSetImage(Bindings.DropDownBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        return GetDropDown((DropDownHandle*)((byte*)binding - 16)).setImage(text);
    }

    /// <summary>
    /// Normal GCHandle keeps the managed drop-down alive until FreeDropDownHandle.
    /// </summary>
    internal static unsafe DropDownHandle* CreateDropDownHandle(DropDownHandle* handle, ManagedInterface.CSharpIDropDown dropDown) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(dropDown);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeDropDownHandle(DropDownHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    internal static unsafe ManagedInterface.CSharpIDropDown GetDropDown(DropDownHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (ManagedInterface.CSharpIDropDown)gcHandle.Target;
    }

    internal static unsafe void ReleaseDropDownButtonInterface(IDropDownButton* dropDownButton) {
    }

    /// <summary>
    /// Tears down the binding part at offset 28 first, then the interface parts at 60, 56, 48, 44
    /// and 28, each at a lower offset than the last.
    /// </summary>
    internal static unsafe void DisposeDropDownButtonBinding(Bindings.DropDownButtonBinding* binding) {
        DestroyDropDownButtonBindingCore((Bindings.DropDownButtonBinding*)((byte*)binding + 28));
        ReleaseDropDownButtonInterface((IDropDownButton*)((byte*)binding + 60));
        ReleaseDropDownInterface((IDropDown*)((byte*)binding + 56));
        DestroyMenuInterface((IMenu*)((byte*)binding + 48));
        ReleaseButtonInterface((IButton*)((byte*)binding + 44));
        DestroyWidgetInterface((IWidget*)((byte*)binding + 28));
    }

    internal static unsafe void DisposeDropDownButton(IDropDownButton* dropDownButton) {
        ReleaseDropDownButtonInterface((IDropDownButton*)((byte*)dropDownButton + 4));
        ReleaseDropDownInterface((IDropDown*)((byte*)dropDownButton + 24));
        DestroyMenuInterface((IMenu*)((byte*)dropDownButton + 16));
        ReleaseButtonInterface((IButton*)((byte*)dropDownButton + 16));
        DestroyWidgetInterface((IWidget*)((byte*)dropDownButton + 4));
    }

    /// <summary>
    /// Normal GCHandle keeps the managed drop-down button alive until FreeDropDownButtonHandle.
    /// </summary>
    internal static unsafe DropDownButtonHandle* CreateDropDownButtonHandle(DropDownButtonHandle* handle, ManagedInterface.CSharpIDropDownButton dropDownButton) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(dropDownButton);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeDropDownButtonHandle(DropDownButtonHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    internal static unsafe void DisposeEditBox(IEditBox* editBox) {
        DestroyEditBoxInterface((IEditBox*)((byte*)editBox + 8));
        DestroyMenuInterface((IMenu*)((byte*)editBox + 12));
        DestroyWidgetInterface((IWidget*)((byte*)editBox + 8));
    }

    /// <summary>
    /// Tears down the binding part at offset 28 first, then the edit box interface at 52, the menu
    /// at 36 and the widget at 28.
    /// </summary>
    internal static unsafe void DisposeEditBoxBinding(Bindings.EditBoxBinding* binding) {
        DestroyEditBoxBindingCore((Bindings.EditBoxBinding*)((byte*)binding + 28));
        DestroyEditBoxInterface((IEditBox*)((byte*)binding + 52));
        DestroyMenuInterface((IMenu*)((byte*)binding + 36));
        DestroyWidgetInterface((IWidget*)((byte*)binding + 28));
    }

    /// <summary>
    /// The EditBoxHandle sits 24 bytes before the binding, farther back than the button's 16. Text
    /// is decoded from UTF-8.
    /// </summary>
    internal static unsafe void EditBoxSetText(Bindings.EditBoxBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setText(text);
    }

    /// <summary>
    /// Width values are passed through as uint, unchanged; the min and max width setters below do
    /// the same.
    /// </summary>
    internal static unsafe void EditBoxSetWidth(Bindings.EditBoxBinding* binding, uint value) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setWidth(value);
    }

    internal static unsafe void EditBoxSetMinWidth(Bindings.EditBoxBinding* binding, uint value) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setMinWidth(value);
    }

    internal static unsafe void EditBoxSetMaxWidth(Bindings.EditBoxBinding* binding, uint value) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setMaxWidth(value);
    }

    /// <summary>
    /// One-byte bool from native code, forwarded unchanged; the other bool setters here work the
    /// same way.
    /// </summary>
    internal static unsafe void EditBoxSetAutoCompletion(Bindings.EditBoxBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setAutoCompletion(value);
    }

    internal static unsafe void EditBoxSetAutoSearch(Bindings.EditBoxBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setAutoSearch(value);
    }

    /// <summary>
    /// The uint count of visible history items is passed through unchanged.
    /// </summary>
    internal static unsafe void EditBoxSetMaxVisibleHistoryItem(Bindings.EditBoxBinding* binding, uint value) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setMaxVisibleHistoryItem(value);
    }

    /// <summary>
    /// Adds one decoded text entry to the managed history.
    /// </summary>
    internal static unsafe void EditBoxAddToHistory(Bindings.EditBoxBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).addToHistory(text);
    }

    internal static unsafe void EditBoxClearHistory(Bindings.EditBoxBinding* binding) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).clearHistory();
    }

    internal static unsafe void EditBoxSetResizeSplitterVisible(Bindings.EditBoxBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setResizeSplitterVisible(value);
    }

    internal static unsafe void EditBoxSetSearchImage(Bindings.EditBoxBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setSearchImage(text);
    }

    /// <summary>
    /// No arguments. It only asks the managed edit box to rebuild its menu template.
    /// </summary>
    internal static unsafe void EditBoxRefreshMenuTemplate(Bindings.EditBoxBinding* binding) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).refreshMenuTemplate();
    }

    internal static unsafe void EditBoxEnableHistory(Bindings.EditBoxBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).enableHistory(value);
    }

    internal static unsafe void EditBoxSetPlaceholder(Bindings.EditBoxBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setPlaceholder(text);
    }

    internal static unsafe void EditBoxSetDropdownCaption(Bindings.EditBoxBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setDropdownCaption(text);
    }

    internal static unsafe void EditBoxSetDropdownHint(Bindings.EditBoxBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setDropdownHint(text);
    }

    internal static unsafe void EditBoxSetInputHint(Bindings.EditBoxBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setInputHint(text);
    }

    internal static unsafe void EditBoxSetButtonCaption(Bindings.EditBoxBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setButtonCaption(text);
    }

    internal static unsafe void EditBoxSetButtonHint(Bindings.EditBoxBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetEditBox((EditBoxHandle*)((byte*)binding - 24)).setButtonHint(text);
    }

    /// <summary>
    /// Normal GCHandle keeps the managed edit box alive until FreeEditBoxHandle.
    /// </summary>
    internal static unsafe EditBoxHandle* CreateEditBoxHandle(EditBoxHandle* handle, ManagedInterface.CSharpIEditBox editBox) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(editBox);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeEditBoxHandle(EditBoxHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    /// <summary>
    /// Casts the target to CSharpIEditBox.
    /// </summary>
    internal static unsafe ManagedInterface.CSharpIEditBox GetEditBox(EditBoxHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (ManagedInterface.CSharpIEditBox)gcHandle.Target;
    }

    /// <summary>
    /// Both steps act on the subobject at offset 12: the binding part first, then the menu
    /// interface.
    /// </summary>
    internal static unsafe void DisposeMenuBinding(Bindings.MenuBinding* binding) {
        DestroyMenuBindingCore((Bindings.MenuBinding*)((byte*)binding + 12));
        DestroyMenuInterface((IMenu*)((byte*)binding + 12));
    }

    /// <summary>
    /// Normal GCHandle keeps the managed menu alive until FreeMenuHandle.
    /// </summary>
    internal static unsafe MenuHandle* CreateMenuHandle(MenuHandle* handle, ManagedInterface.CSharpIMenu menu) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(menu);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeMenuHandle(MenuHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    internal static unsafe ManagedInterface.CSharpIMenu GetMenu(MenuHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (ManagedInterface.CSharpIMenu)gcHandle.Target;
    }

    internal static unsafe void DisposeMenuItem(IMenuItem* menuItem) {
        DestroyMenuItemInterface((IMenuItem*)((byte*)menuItem + 8));
        DestroyMenuInterface((IMenu*)((byte*)menuItem + 8));
    }

    /// <summary>
    /// Tears down the binding part at 16, then the menu item interface at 32 and the menu interface
    /// at 16.
    /// </summary>
    internal static unsafe void DisposeMenuItemBinding(Bindings.MenuItemBinding* binding) {
        DestroyMenuItemBindingCore((Bindings.MenuItemBinding*)((byte*)binding + 16));
        DestroyMenuItemInterface((IMenuItem*)((byte*)binding + 32));
        DestroyMenuInterface((IMenu*)((byte*)binding + 16));
    }

    /// <summary>
    /// The MenuItemHandle sits 16 bytes before the binding. Text is decoded from UTF-8 as above.
    /// </summary>
    internal static unsafe void MenuItemSetCaption(Bindings.MenuItemBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetMenuItem((MenuItemHandle*)((byte*)binding - 16)).setCaption(text);
    }

    internal static unsafe void MenuItemSetImage(Bindings.MenuItemBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetMenuItem((MenuItemHandle*)((byte*)binding - 16)).setImage(text);
    }

    internal static unsafe void MenuItemSetHint(Bindings.MenuItemBinding* binding, std.NativeValue* value) {
        string text = new string(GetCString(value), 0, (int)GetStringSize(value), Encoding.UTF8);
        GetMenuItem((MenuItemHandle*)((byte*)binding - 16)).setHint(text);
    }

    /// <summary>
    /// The separator, checked, enabled, radio-mark and visible setters each forward a one-byte bool
    /// unchanged.
    /// </summary>
    internal static unsafe void MenuItemSetSeparator(Bindings.MenuItemBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetMenuItem((MenuItemHandle*)((byte*)binding - 16)).setSeparator(value);
    }

    internal static unsafe void MenuItemSetChecked(Bindings.MenuItemBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetMenuItem((MenuItemHandle*)((byte*)binding - 16)).setChecked(value);
    }

    internal static unsafe void MenuItemSetEnabled(Bindings.MenuItemBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetMenuItem((MenuItemHandle*)((byte*)binding - 16)).setEnabled(value);
    }

    internal static unsafe void MenuItemSetRadioMark(Bindings.MenuItemBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetMenuItem((MenuItemHandle*)((byte*)binding - 16)).setRadioMark(value);
    }

    internal static unsafe void MenuItemSetVisible(Bindings.MenuItemBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetMenuItem((MenuItemHandle*)((byte*)binding - 16)).setVisible(value);
    }

    /// <summary>
    /// Normal GCHandle keeps the managed menu item alive until FreeMenuItemHandle.
    /// </summary>
    internal static unsafe MenuItemHandle* CreateMenuItemHandle(MenuItemHandle* handle, ManagedInterface.CSharpIMenuItem menuItem) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(menuItem);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeMenuItemHandle(MenuItemHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    internal static unsafe ManagedInterface.CSharpIMenuItem GetMenuItem(MenuItemHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (ManagedInterface.CSharpIMenuItem)gcHandle.Target;
    }

    /// <summary>
    /// Both steps act on the subobject at offset 8: the binding part first, then the timer
    /// interface.
    /// </summary>
    internal static unsafe void DisposeTimerBinding(Bindings.TimerBinding* binding) {
        DestroyTimerBindingCore((Bindings.TimerBinding*)((byte*)binding + 8));
        DestroyTimerInterface((ITimer*)((byte*)binding + 8));
    }

    /// <summary>
    /// Normal GCHandle keeps the managed timer alive until FreeTimerHandle.
    /// </summary>
    internal static unsafe TimerHandle* CreateTimerHandle(TimerHandle* handle, ManagedInterface.CSharpITimer timer) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(timer);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeTimerHandle(TimerHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    /// <summary>
    /// Both steps act on the subobject at offset 12: the binding part first, then the web popup
    /// interface.
    /// </summary>
    internal static unsafe void DisposeWebPopupBinding(Bindings.WebPopupBinding* binding) {
        DestroyWebPopupBindingCore((Bindings.WebPopupBinding*)((byte*)binding + 12));
        DestroyWebPopupInterface((IWebPopup*)((byte*)binding + 12));
    }

    /// <summary>
    /// The WebPopupHandle sits 8 bytes before the binding. Top and left are signed, so positions
    /// can be negative; width and height are unsigned.
    /// </summary>
    internal static unsafe void WebPopupSetGeometry(Bindings.WebPopupBinding* binding, int top, int left, uint width, uint height) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).setGeometry(top, left, width, height);
    }

    internal static unsafe void WebPopupAlignLeft(Bindings.WebPopupBinding* binding) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).alignLeft();
    }

    internal static unsafe void WebPopupAlignRight(Bindings.WebPopupBinding* binding) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).alignRight();
    }

    internal static unsafe void WebPopupAlignCenter(Bindings.WebPopupBinding* binding) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).alignCenter();
    }

    /// <summary>
    /// The target widget is named by a decoded string id.
    /// </summary>
    internal static unsafe void WebPopupAlignWidget(Bindings.WebPopupBinding* binding, std.NativeValue* id) {
        string text = new string(GetCString(id), 0, (int)GetStringSize(id), Encoding.UTF8);
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).alignWidget(text);
    }

    internal static unsafe void WebPopupSetResizable(Bindings.WebPopupBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).setResizable(value);
    }

    internal static unsafe void WebPopupSetShowScrollBars(Bindings.WebPopupBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).setShowScollBars(value);
    }

    internal static unsafe void WebPopupSetAutoClose(Bindings.WebPopupBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).setAutoClose(value);
    }

    internal static unsafe void WebPopupSetButtonPush(Bindings.WebPopupBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).setButtonPush(value);
    }

    internal static unsafe void WebPopupSetButtonFlash(Bindings.WebPopupBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).setButtonFlash(value);
    }

    /// <summary>
    /// Converts the URL and passes the focus flag as a one-byte bool.
    /// </summary>
    internal static unsafe void WebPopupShow(Bindings.WebPopupBinding* binding, std.NativeValue* url, [MarshalAs(UnmanagedType.U1)] bool grabFocus) {
        string urlText = new string(GetCString(url), 0, (int)GetStringSize(url), Encoding.UTF8);
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).show(urlText, grabFocus);
    }

    internal static unsafe void WebPopupShowWithPost(Bindings.WebPopupBinding* binding, std.NativeValue* url, std.NativeValue* postParams, [MarshalAs(UnmanagedType.U1)] bool grabFocus) {
        string urlText = new string(GetCString(url), 0, (int)GetStringSize(url), Encoding.UTF8);
        string postText = new string(GetCString(postParams), 0, (int)GetStringSize(postParams), Encoding.UTF8);
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).showWithPost(urlText, postText, grabFocus);
    }

    /// <summary>
    /// Like WebPopupShowWithPost, with the view ID passed through unchanged.
    /// </summary>
    internal static unsafe void WebPopupShowPreferences(Bindings.WebPopupBinding* binding, std.NativeValue* url, std.NativeValue* postParams, [MarshalAs(UnmanagedType.U1)] bool grabFocus, int viewID) {
        string urlText = new string(GetCString(url), 0, (int)GetStringSize(url), Encoding.UTF8);
        string postText = new string(GetCString(postParams), 0, (int)GetStringSize(postParams), Encoding.UTF8);
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).showPreferences(urlText, postText, grabFocus, viewID);
    }

    internal static unsafe void WebPopupHide(Bindings.WebPopupBinding* binding) {
        GetWebPopup((WebPopupHandle*)((byte*)binding - 8)).hide();
    }

    /// <summary>
    /// Normal GCHandle keeps the managed web popup alive until FreeWebPopupHandle.
    /// </summary>
    internal static unsafe WebPopupHandle* CreateWebPopupHandle(WebPopupHandle* handle, ManagedInterface.CSharpIWebPopup webPopup) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(webPopup);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeWebPopupHandle(WebPopupHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    internal static unsafe ManagedInterface.CSharpIWebPopup GetWebPopup(WebPopupHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (ManagedInterface.CSharpIWebPopup)gcHandle.Target;
    }

    /// <summary>
    /// Both steps act on the subobject at offset 16: the binding part first, then the widget
    /// interface.
    /// </summary>
    internal static unsafe void DisposeWidgetBinding(Bindings.WidgetBinding* binding) {
        DestroyWidgetBindingCore((Bindings.WidgetBinding*)((byte*)binding + 16));
        DestroyWidgetInterface((IWidget*)((byte*)binding + 16));
    }

    /// <summary>
    /// The WidgetHandle sits 12 bytes before the binding.
    /// </summary>
    internal static unsafe void WidgetSetEnabled(Bindings.WidgetBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetWidget((WidgetHandle*)((byte*)binding - 12)).setEnabled(value);
    }

    internal static unsafe void WidgetSetVisible(Bindings.WidgetBinding* binding, [MarshalAs(UnmanagedType.U1)] bool value) {
        GetWidget((WidgetHandle*)((byte*)binding - 12)).setVisible(value);
    }

    /// <summary>
    /// The position and size getters return the managed widget's int values to native code
    /// unchanged.
    /// </summary>
    internal static unsafe int GetWidgetTop(Bindings.WidgetBinding* binding) {
        return GetWidget((WidgetHandle*)((byte*)binding - 12)).getTop();
    }

    internal static unsafe int GetWidgetBottom(Bindings.WidgetBinding* binding) {
        return GetWidget((WidgetHandle*)((byte*)binding - 12)).getBottom();
    }

    internal static unsafe int GetWidgetLeft(Bindings.WidgetBinding* binding) {
        return GetWidget((WidgetHandle*)((byte*)binding - 12)).getLeft();
    }

    internal static unsafe int GetWidgetRight(Bindings.WidgetBinding* binding) {
        return GetWidget((WidgetHandle*)((byte*)binding - 12)).getRight();
    }

    internal static unsafe int GetWidgetHeight(Bindings.WidgetBinding* binding) {
        return GetWidget((WidgetHandle*)((byte*)binding - 12)).getHeight();
    }

    internal static unsafe int GetWidgetWidth(Bindings.WidgetBinding* binding) {
        return GetWidget((WidgetHandle*)((byte*)binding - 12)).getWidth();
    }

    /// <summary>
    /// Normal GCHandle keeps the managed widget alive until FreeWidgetHandle.
    /// </summary>
    internal static unsafe WidgetHandle* CreateWidgetHandle(WidgetHandle* handle, ManagedInterface.CSharpIWidget widget) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(widget);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeWidgetHandle(WidgetHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    internal static unsafe ManagedInterface.CSharpIWidget GetWidget(WidgetHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (ManagedInterface.CSharpIWidget)gcHandle.Target;
    }

    /// <summary>
    /// Both steps act on the subobject at offset 44: the binding part first, then the factory
    /// interface.
    /// </summary>
    internal static unsafe void DisposeWidgetFactoryBinding(Bindings.WidgetFactoryBinding* binding) {
        DestroyWidgetFactoryBindingCore((Bindings.WidgetFactoryBinding*)((byte*)binding + 44));
        DestroyWidgetFactoryInterface((IWidgetFactory*)((byte*)binding + 44));
    }

    /// <summary>
    /// The factory's widget list is at binding offset 12.
    /// </summary>
    internal static unsafe void ClearWidgetFactoryWidgets(Bindings.WidgetFactoryBinding* binding) {
        ClearWidgetList((std.WidgetList*)((byte*)binding + 12));
    }

    /// <summary>
    /// Unlike the other bindings, the factory handle sits 8 bytes after the binding start, not
    /// before it.
    /// </summary>
    internal static unsafe void WidgetFactoryInitView(Bindings.WidgetFactoryBinding* binding) {
        GetWidgetFactory((WidgetFactoryHandle*)((byte*)binding + 8)).initView();
    }

    internal static unsafe void WidgetFactoryGlobalRefresh(Bindings.WidgetFactoryBinding* binding) {
        GetWidgetFactory((WidgetFactoryHandle*)((byte*)binding + 8)).globalRefresh();
    }

    /// <summary>
    /// Returns null for every call; neither argument is read.
    /// </summary>
    internal static unsafe ICustomButtons* GetCustomButtons(Bindings.WidgetFactoryBinding* binding, CCustomButtons* buttons) {
        return null;
    }

    /// <summary>
    /// Normal GCHandle keeps the managed factory alive until FreeWidgetFactoryHandle.
    /// </summary>
    internal static unsafe WidgetFactoryHandle* CreateWidgetFactoryHandle(WidgetFactoryHandle* handle, ManagedInterface.CSharpIWidgetFactory factory) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(factory);
        *(void**)handle = pointer.ToPointer();
        return handle;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeWidgetFactoryHandle(WidgetFactoryHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        gcHandle.Free();
        *(void**)handle = null;
    }

    internal static unsafe ManagedInterface.CSharpIWidgetFactory GetWidgetFactory(WidgetFactoryHandle* handle) {
        GCHandle gcHandle = (GCHandle)new IntPtr(*(void**)handle);
        return (ManagedInterface.CSharpIWidgetFactory)gcHandle.Target;
    }

    /// <summary>
    /// First cuts the whole chain off the head: the head links to itself and the count at offset 24
    /// becomes 0. Then it walks the old chain from the saved first node, reading each next pointer
    /// before freeing the node. The ring ends when it returns to the head, so an empty list frees
    /// nothing.
    /// </summary>
    internal static unsafe void ClearWidgetList(std.WidgetList* list) {
        std.ListNodes._Node* head = *(std.ListNodes._Node**)((byte*)list + 20);
        std.ListNodes._Node* node = *NextSlot(head);
        *NextSlot(head) = head;
        *PrevSlot(head) = head;
        *(int*)((byte*)list + 24) = 0;
        while (node != head) {
            std.ListNodes._Node* next = *NextSlot(node);
            DestroyListNode((std.ListNodeAllocator*)((byte*)list + 8), node);
            DeallocateListNode((std.ListNodeAllocator*)((byte*)list + 8), node, 1u);
            node = next;
        }
    }

    /// <summary>
    /// Passes the list on to the next base-part destructor.
    /// </summary>
    internal static unsafe void DestroyWidgetListStorage(std.WidgetListStorage* list) {
        DestroyListValues((std.ListValues*)list);
    }

    internal static unsafe void DestroyListValues(std.ListValues* list) {
        DestroyListNodes((std.ListNodes*)list);
    }

    internal static unsafe void DestroyListNodes(std.ListNodes* list) {
        DestroyListContainer((std.ListContainer*)list);
    }

    /// <summary>
    /// List node layout: next at 0, previous at 4, value (a widget binding pointer) at 8.
    /// </summary>
    internal static unsafe std.ListNodes._Node** NextSlot(std.ListNodes._Node* _Pnode) {
        return (std.ListNodes._Node**)_Pnode;
    }

    internal static unsafe std.ListNodes._Node** PrevSlot(std.ListNodes._Node* _Pnode) {
        return (std.ListNodes._Node**)((byte*)_Pnode + 4);
    }

    /// <summary>
    /// The head node, stored at list offset 20, is the end position.
    /// </summary>
    internal static unsafe std.WidgetList.Iterator* ListEnd(std.WidgetList* list, std.WidgetList.Iterator* iterator) {
        ConstructListIterator(iterator, *(std.ListNodes._Node**)((byte*)list + 20), list);
        return iterator;
    }

    /// <summary>
    /// Empties the list, disposes the head's two link slots, frees the head, and nulls the head
    /// pointer. After this the list has no head, and ListEnd would build an iterator over null.
    /// </summary>
    internal static unsafe void TidyList(std.WidgetList* list) {
        ClearWidgetList(list);
        std.ListNodes._Node* head = *(std.ListNodes._Node**)((byte*)list + 20);
        DestroyListNodePointer((std.ListNodePtrAllocator*)((byte*)list + 12), NextSlot(head));
        DestroyListNodePointer((std.ListNodePtrAllocator*)((byte*)list + 12), PrevSlot(head));
        DeallocateListNode((std.ListNodeAllocator*)((byte*)list + 8), head, 1u);
        *(std.ListNodes._Node**)((byte*)list + 20) = null;
    }

    /// <summary>
    /// Returns the handle unchanged; there is no state to assign.
    /// </summary>
    internal static unsafe std.NativeHandle* AssignNativeHandle(std.NativeHandle* handle) {
        return handle;
    }

    [SpecialName]
    internal static unsafe std.NativeHandle* AssignNativeHandle(std.NativeHandle* handle, std.NativeHandle* other) {
        return handle;
    }

    /// <summary>
    /// The count is ignored, since delete frees the one node.
    /// </summary>
    internal static unsafe void DeallocateListNode(std.ListNodeAllocator* allocator, std.ListNodes._Node* _Ptr, uint count) {
        delete(_Ptr);
    }

    internal static unsafe void DestroyListNode(std.ListNodeAllocator* allocator, std.ListNodes._Node* _Ptr) {
        DestroyListNodeValue(_Ptr);
    }

    /// <summary>
    /// Passes the count on with a null placement hint.
    /// </summary>
    internal static unsafe std.ListNodes._Node* AllocateListNodes(std.ListNodeAllocator* allocator, uint _Count) {
        return AllocateListNodeArray(_Count, null);
    }

    internal static unsafe void ConstructListNodePointer(std.ListNodePtrAllocator* allocator, std.ListNodes._Node** _Ptr, std.ListNodes._Node** _Val) {
        PlaceListNodePointer(_Ptr, _Val);
    }

    internal static unsafe void DestroyListNodePointer(std.ListNodePtrAllocator* allocator, std.ListNodes._Node** _Ptr) {
        DestroyListNodePointerValue(_Ptr);
    }

    internal static unsafe std.WidgetList.Iterator* ConstructListIterator(std.WidgetList.Iterator* iterator, std.ListNodes._Node* _Pnode, std.WidgetList* _Plist) {
        ConstructListConstIterator((std.WidgetList.ConstIterator*)iterator, _Pnode, _Plist);
        return iterator;
    }

    /// <summary>
    /// The current node pointer is at offset 4 of a list iterator, after the container slot.
    /// </summary>
    internal static unsafe std.ListNodes._Node* ListConstIteratorNode(std.WidgetList.ConstIterator* iterator) {
        return *(std.ListNodes._Node**)((byte*)iterator + 4);
    }

    internal static unsafe Bindings.WidgetBinding** GetListNodeValue(std.ListNodes._Node* _Pnode) {
        return (Bindings.WidgetBinding**)((byte*)_Pnode + 8);
    }

    /// <summary>
    /// The allocator used for the limit is at list offset 16.
    /// </summary>
    internal static unsafe uint GetListMaxSize(std.WidgetList* list) {
        return GetHandleAllocatorMaxSize((std.NativeHandle*)((byte*)list + 16));
    }

    internal static unsafe void ConstructWidgetPointer(std.NativeHandle* allocator, Bindings.WidgetBinding** _Ptr, Bindings.WidgetBinding** _Val) {
        PlaceWidgetPointer(_Ptr, _Val);
    }

    /// <summary>
    /// Same checked construction as the tree iterator: node first, then the invalid-parameter
    /// handler on a null list, then the container slot copied.
    /// </summary>
    internal static unsafe std.WidgetList.ConstIterator* ConstructListConstIterator(std.WidgetList.ConstIterator* iterator, std.ListNodes._Node* _Pnode, std.WidgetList* _Plist) {
        InitListConstIteratorBase((std.ListConstIteratorBase*)iterator);
        *(std.ListNodes._Node**)((byte*)iterator + 4) = _Pnode;
        if (_Plist == null) {
            _invalid_parameter_noinfo();
        }
        AdoptContainer((std._Iterator_base_aux*)iterator, (std._Container_base_aux*)_Plist);
        return iterator;
    }

    internal static unsafe std.ListConstIteratorBase* InitListConstIteratorBase(std.ListConstIteratorBase* iterator) {
        InitListIteratorBase((std.ListIteratorBase*)iterator);
        return iterator;
    }

    internal static unsafe std.ListIteratorBase* InitListIteratorBase(std.ListIteratorBase* iterator) {
        InitIteratorBase((std._Iterator_base_aux*)iterator);
        return iterator;
    }

    /// <summary>
    /// The allocator argument is not read. The constant is positive, so the comparison returns it
    /// rather than the fallback of 1.
    /// </summary>
    internal static unsafe uint GetHandleAllocatorMaxSize(std.NativeHandle* allocator) {
        uint count = 1073741823u;
        return 0u < count ? count : 1u;
    }

    internal static unsafe void DestroyListNodeValue(std.ListNodes._Node* _Ptr) {
    }

    internal static unsafe std.ListNodePtrAllocator* ConstructListNodePtrAllocator(std.ListNodePtrAllocator* allocator, std.NativeHandle* other) {
        return allocator;
    }

    /// <summary>
    /// Placement new returns _Ptr, so the link value is written into the caller's slot. The null
    /// test only guards a null _Ptr.
    /// </summary>
    internal static unsafe void PlaceListNodePointer(std.ListNodes._Node** _Ptr, std.ListNodes._Node** _Val) {
        std.ListNodes._Node** slot = (std.ListNodes._Node**)@new(4u, _Ptr);
        if (slot != null) {
            *slot = *_Val;
        }
    }

    internal static unsafe void DestroyListNodePointerValue(std.ListNodes._Node** _Ptr) {
    }

    internal static unsafe std.ListNodeAllocator* ConstructListNodeAllocator(std.ListNodeAllocator* allocator, std.NativeHandle* other) {
        return allocator;
    }

    /// <summary>
    /// Same placement write as PlaceListNodePointer, for a widget binding pointer.
    /// </summary>
    internal static unsafe void PlaceWidgetPointer(Bindings.WidgetBinding** _Ptr, Bindings.WidgetBinding** _Val) {
        Bindings.WidgetBinding** slot = (Bindings.WidgetBinding**)@new(4u, _Ptr);
        if (slot != null) {
            *slot = *_Val;
        }
    }

    /// <summary>
    /// Converting constructor that copies nothing and returns the target.
    /// </summary>
    internal static unsafe std.AuxAllocator* ConstructAuxAllocatorFrom(std.AuxAllocator* allocator, std.NativeHandle* other) {
        return allocator;
    }
}
