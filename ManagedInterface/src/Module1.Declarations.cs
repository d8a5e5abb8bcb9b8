using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

// Native C++ types are reached only through pointers and byte offsets (32-bit layout), so they
// are declared without fields. A *Handle keeps the GCHandle of its managed object in its first
// pointer-sized slot.
namespace std
{
    public struct locale { public struct facet { } }
    public struct NativeValue { }
    public struct NativeRef { }
    public struct NativeSlot { }
    public struct NativeBuffer { }
    public struct NativeHandle { }
    public struct exception { }
    public struct logic_error { }
    public struct runtime_error { }
    public struct ios_base { }
    public struct OutStream { public struct sentry { } }
    public struct StreamState { }
    public struct StreamBuffer { }
    public struct StringStream { }
    public struct _Container_base_aux { }
    public struct _Iterator_base_aux { }
    public struct _Aux_cont { }
    public struct _Fac_node { }
    public struct AuxAllocator { }
    public struct ConstIteratorBase { }
    public struct RankedIteratorBase { }
    public struct IntLess { }
    public struct IteratorRange { }
    public struct bidirectional_iterator_tag { }
    public struct WidgetFactoryMap { public struct iterator { } public struct const_iterator { } }
    public struct WidgetFactoryPair { }
    public struct MapStorage { }
    public struct TreeStorage { }
    public struct TreeNodes { public struct _Node { } }
    public struct TreeAllocBase { }
    public struct TreeContainer { }
    public struct NodeAllocator { }
    public struct NodePtrAllocator { }
    public struct WidgetList { public struct Iterator { } public struct ConstIterator { } }
    public struct WidgetListStorage { }
    public struct ListValues { }
    public struct ListNodes { public struct _Node { } }
    public struct ListContainer { }
    public struct ListNodeAllocator { }
    public struct ListNodePtrAllocator { }
    public struct ListConstIteratorBase { }
    public struct ListIteratorBase { }
}

namespace ModuleSupport
{
    /// <summary>
    /// The first slot holds the GCHandle of the current stage message (see MessageHandle).
    /// </summary>
    internal unsafe struct LanguageSupport { public void* gc; }

    internal static class Progress { internal enum State { Uninitialized, Initializing, Initialized } }

    internal class ThisModule { }
}

namespace Bindings
{
    public struct ButtonBinding { }
    public struct DropDownBinding { }
    public struct DropDownButtonBinding { }
    public struct EditBoxBinding { }
    public struct MenuBinding { }
    public struct MenuItemBinding { }
    public struct TimerBinding { }
    public struct WebPopupBinding { }
    public struct WidgetBinding { }
    public struct WidgetFactoryBinding { }
}

public unsafe struct BrowserHandle { public void* gc; }
public unsafe struct ButtonHandle { public void* gc; }
public unsafe struct DropDownHandle { public void* gc; }
public unsafe struct DropDownButtonHandle { public void* gc; }
public unsafe struct EditBoxHandle { public void* gc; }
public unsafe struct MenuHandle { public void* gc; }
public unsafe struct MenuItemHandle { public void* gc; }
public unsafe struct TimerHandle { public void* gc; }
public unsafe struct WebPopupHandle { public void* gc; }
public unsafe struct WidgetHandle { public void* gc; }
public unsafe struct WidgetFactoryHandle { public void* gc; }
public unsafe struct MessageHandle { public void* gc; }

public struct BrowserManager { }
public struct ToolbarController { }
public struct IBrowser { }
public struct IWidget { }
public struct IButton { }
public struct IDropDown { }
public struct IDropDownButton { }
public struct IMenu { }
public struct IEditBox { }
public struct ITimer { }
public struct IWebPopup { }
public struct IWidgetFactory { }
public struct ICustomButtons { }
public struct CCustomButtons { }

public struct _EXCEPTION_POINTERS { }
public struct _s__ThrowInfo { }
public enum __enative_startup_state { __uninitialized, __initializing, __initialized }

internal partial class Module1
{
    /// <summary>
    /// Loader reasons: uint.MaxValue while none is recorded, 1 in process attach, 0 in detach.
    /// </summary>
    [FixedAddressValueType()]
    internal static uint __native_dllmain_reason = uint.MaxValue;

    [FixedAddressValueType()]
    internal static uint __native_vcclrit_reason = uint.MaxValue;

    [FixedAddressValueType()]
    internal static __enative_startup_state __native_startup_state;

    /// <summary>
    /// Head of the registered facet list, newest first.
    /// </summary>
    [FixedAddressValueType()]
    internal static unsafe std._Fac_node* FacetList;

    [FixedAddressValueType()]
    internal static unsafe BrowserManager* BrowserManagerInstance;

    [FixedAddressValueType()]
    internal static bool DllMainInitialized;

    [FixedAddressValueType()]
    internal static bool VcclritInitialized;

    [FixedAddressValueType()]
    internal static bool NativeInitComplete;

    [FixedAddressValueType()]
    internal static bool NativeCrtInitialized;

    /// <summary>
    /// Number of domains that loaded the module.
    /// </summary>
    [FixedAddressValueType()]
    internal static int ActiveDomainCount;

    /// <summary>
    /// The module exit list, kept like the per-domain one: begin and end encoded, size in entries.
    /// </summary>
    [FixedAddressValueType()]
    internal static unsafe delegate*<void>* ModuleExitListBegin;

    [FixedAddressValueType()]
    internal static unsafe delegate*<void>* ModuleExitListEnd;

    [FixedAddressValueType()]
    internal static uint ModuleExitListSize;

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyFacNode (std._Fac_node* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyBrowserManager (BrowserManager* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyBrowserInterface (IBrowser* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyWidgetInterface (IWidget* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyMenuInterface (IMenu* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyEditBoxInterface (IEditBox* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyMenuItemInterface (IMenuItem* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyTimerInterface (ITimer* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyWebPopupInterface (IWebPopup* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyWidgetFactoryInterface (IWidgetFactory* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void EqualRangeCore (std.WidgetFactoryMap* p0, std.IteratorRange* p1, int* p2);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std._Container_base_aux* GetIteratorContainer (std._Iterator_base_aux* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyTreeContainer (std.TreeContainer* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyListContainer (std.ListContainer* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.TreeNodes._Node* BuyHeadNode (std.WidgetFactoryMap* p0);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.TreeNodes._Node* AllocateNodeArray (uint p0, std.TreeNodes._Node* p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std._Aux_cont* AllocateAuxContArray (uint p0, std._Aux_cont* p1);

    [DllImport("BE60C5422B6C25CA_0000000000000011_000000000008.E353D47A3FBB43108D78791E62A3F62D", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.ListNodes._Node* AllocateListNodeArray (uint p0, std.ListNodes._Node* p1);

    /// <summary>
    /// A DllMain reason is recorded: the module was loaded through the native loader.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldInitForDllMain() {
        return IsDllMainReasonSet();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldInitForVcclrit() {
        return IsVcclritReasonSet();
    }

    /// <summary>
    /// Start-up order: default domain, module exit list, domain exit list, unload registration.
    /// OnDomainUnload acts only once the whole sequence has run.
    /// </summary>
    internal static unsafe void InitializeAll(ModuleSupport.LanguageSupport* support) {
        InitializeDefaultDomainStep(support);
        if (_initatexit_m() != 0) {
            DllMainInitialized = true;
        }
        _initatexit_app_domain();
        InitializeUninitializer(support);
        ExitHookRegistered = 1;
        NativeInitComplete = true;
    }

    internal static unsafe void InitializeDefaultDomain() {
        // Nothing native is left to start here, so the default domain is only entered through the
        // callback that does nothing.
        if (NeedsNativeInitialization()) {
            KeepAliveCallback(null);
        }
    }

    internal static unsafe void CleanupNativeState() {
        if (DllMainInitialized || NativeCrtInitialized || VcclritInitialized) {
            RunExitCleanup(null);
        }
    }

    [DebuggerStepThrough]
    internal static object GetManagedHandle() {
        // The lock object, or null when the slot is empty.
        ValueType value = GetManagedHandleValue();
        return value == null ? null : ((GCHandle)value).Target;
    }

    [DebuggerStepThrough]
    internal static unsafe void StoreManagedHandle(object value) {
        IntPtr pointer = (IntPtr)GCHandle.Alloc(value);
        ManagedHandleSlot = pointer.ToPointer();
    }

    [DebuggerStepThrough]
    internal static unsafe void ReleaseManagedHandle() {
        if (ManagedHandleSlot != null) {
            GCHandle gcHandle = (GCHandle)new IntPtr(ManagedHandleSlot);
            gcHandle.Free();
            ManagedHandleSlot = null;
        }
    }

    /// <summary>
    /// Appends pf to the per-domain exit list, which grows by 32 entries when full. Returns 0, or -1
    /// when no lock object exists (the list was never set up).
    /// </summary>
    internal static unsafe int _atexit_m_appdomain(delegate*<void> pf) {
        if (!TryEnterHandleLock()) {
            return -1;
        }
        try {
            delegate*<void>* begin = (delegate*<void>*)_decode_pointer(__onexitbegin_app_domain);
            delegate*<void>* end = (delegate*<void>*)_decode_pointer(__onexitend_app_domain);
            uint count = (uint)(end - begin);
            if (count >= __exit_list_size_app_domain) {
                __exit_list_size_app_domain = count + 32u;
                begin = (delegate*<void>*)Marshal.ReAllocHGlobal(new IntPtr(begin), new IntPtr(__exit_list_size_app_domain * sizeof(delegate*<void>))).ToPointer();
                end = begin + count;
                __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(begin);
            }
            *end = pf;
            __onexitend_app_domain = (delegate*<void>*)_encode_pointer(end + 1);
        } finally {
            TryExitHandleLock();
        }
        return 0;
    }

    internal static unsafe void _app_exit_callback() {
        // The size is cleared first, so a second call finds no list.
        if (__exit_list_size_app_domain != 0u) {
            __exit_list_size_app_domain = 0u;
            RunExitList(__onexitbegin_app_domain, __onexitend_app_domain);
            __onexitbegin_app_domain = null;
            __onexitend_app_domain = null;
            DecrementDepthCounter();
        }
    }

    internal static unsafe void _exit_callback() {
        if (ModuleExitListSize != 0u) {
            ModuleExitListSize = 0u;
            RunExitList(ModuleExitListBegin, ModuleExitListEnd);
            ModuleExitListBegin = null;
            ModuleExitListEnd = null;
            ExitLockDepth();
        }
    }

    /// <summary>
    /// Calls the entries newest first, then frees the list, also when an entry throws.
    /// </summary>
    internal static unsafe void RunExitList(delegate*<void>* encodedBegin, delegate*<void>* encodedEnd) {
        delegate*<void>* begin = (delegate*<void>*)_decode_pointer(encodedBegin);
        delegate*<void>* end = (delegate*<void>*)_decode_pointer(encodedEnd);
        try {
            while (end > begin) {
                end--;
                (*end)();
            }
        } finally {
            Marshal.FreeHGlobal(new IntPtr(begin));
        }
    }

    /// <summary>
    /// Each core frees the GCHandle of its managed object at the offset its binding's calls use.
    /// No call fixes the drop-down button, menu and timer offsets; they follow the drop-down, menu
    /// item and web popup bindings.
    /// </summary>
    internal static unsafe void DestroyButtonBindingCore(Bindings.ButtonBinding* binding) {
        FreeButtonHandle((ButtonHandle*)((byte*)binding - 16));
    }

    internal static unsafe void DestroyDropDownBindingCore(Bindings.DropDownBinding* binding) {
        FreeDropDownHandle((DropDownHandle*)((byte*)binding - 16));
    }

    internal static unsafe void DestroyDropDownButtonBindingCore(Bindings.DropDownButtonBinding* binding) {
        FreeDropDownButtonHandle((DropDownButtonHandle*)((byte*)binding - 16));
    }

    internal static unsafe void DestroyEditBoxBindingCore(Bindings.EditBoxBinding* binding) {
        FreeEditBoxHandle((EditBoxHandle*)((byte*)binding - 24));
    }

    internal static unsafe void DestroyMenuBindingCore(Bindings.MenuBinding* binding) {
        FreeMenuHandle((MenuHandle*)((byte*)binding - 16));
    }

    internal static unsafe void DestroyMenuItemBindingCore(Bindings.MenuItemBinding* binding) {
        FreeMenuItemHandle((MenuItemHandle*)((byte*)binding - 16));
    }

    internal static unsafe void DestroyTimerBindingCore(Bindings.TimerBinding* binding) {
        FreeTimerHandle((TimerHandle*)((byte*)binding - 8));
    }

    internal static unsafe void DestroyWebPopupBindingCore(Bindings.WebPopupBinding* binding) {
        FreeWebPopupHandle((WebPopupHandle*)((byte*)binding - 8));
    }

    internal static unsafe void DestroyWidgetBindingCore(Bindings.WidgetBinding* binding) {
        FreeWidgetHandle((WidgetHandle*)((byte*)binding - 12));
    }

    internal static unsafe void DestroyWidgetFactoryBindingCore(Bindings.WidgetFactoryBinding* binding) {
        FreeWidgetFactoryHandle((WidgetFactoryHandle*)((byte*)binding + 8));
    }
}
