/*
 * Declares the module's detection events as a dispatch-only COM source interface whose three
 * methods each take one BSTR. It also declares one delegate per event with the matching signature,
 * and the add_/remove_ interface through which .NET code subscribes to those events.
 */
using System.Runtime.InteropServices;

namespace Refetched
{
    /// <summary>
    /// Source interface of the module's detection events; ISysDetectCallSite_SinkHelper receives
    /// them and the EventProvider connects to it by this GUID.
    /// </summary>
    [ComImport]
    [Guid("58E9EBD7-4269-40A1-B894-B0B731C7814B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface ISysDetectCallSite
    {
        /// <summary>
        /// Calls arrive through IDispatch by these IDs, so each DispId must match the one the
        /// module raises.
        /// </summary>
        [DispId(1)]
        void OnWindowsUpdate([In, MarshalAs(UnmanagedType.BStr)] string a);

        [DispId(2)]
        void OnInstallation([In, MarshalAs(UnmanagedType.BStr)] string a);

        [DispId(3)]
        void OnFileChanged([In, MarshalAs(UnmanagedType.BStr)] string a);
    }

    /// <summary>
    /// Each delegate mirrors its event method's signature, so a handler gets the same string.
    /// </summary>
    public delegate void ISysDetectCallSite_OnWindowsUpdateEventHandler([In, MarshalAs(UnmanagedType.BStr)] string a);

    public delegate void ISysDetectCallSite_OnInstallationEventHandler([In, MarshalAs(UnmanagedType.BStr)] string a);

    public delegate void ISysDetectCallSite_OnFileChangedEventHandler([In, MarshalAs(UnmanagedType.BStr)] string a);

    /// <summary>
    /// The events of ISysDetectCallSite as add_/remove_ pairs; ISysDetectCallSite_EventProvider
    /// implements them over the connection point.
    /// </summary>
    [ComEventInterface(typeof(ISysDetectCallSite), typeof(ISysDetectCallSite_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface ISysDetectCallSite_Event
    {
        /// <summary>
        /// Each add_ pairs with a remove_ of the same delegate type, and passing that delegate back
        /// unsubscribes it.
        /// </summary>
        void add_OnWindowsUpdate(ISysDetectCallSite_OnWindowsUpdateEventHandler handler);

        void remove_OnWindowsUpdate(ISysDetectCallSite_OnWindowsUpdateEventHandler handler);

        void add_OnInstallation(ISysDetectCallSite_OnInstallationEventHandler handler);

        void remove_OnInstallation(ISysDetectCallSite_OnInstallationEventHandler handler);

        void add_OnFileChanged(ISysDetectCallSite_OnFileChangedEventHandler handler);

        void remove_OnFileChanged(ISysDetectCallSite_OnFileChangedEventHandler handler);
    }
}
