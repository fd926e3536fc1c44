/*
 * Declares the two COM interfaces of the Excel real-time data (RTD) protocol so managed code can
 * bind to them by GUID: IRtdServer is the side a data server implements and Excel calls, and
 * IRTDUpdateEvent is the callback Excel hands over. Excel starts the server with ServerStart, then
 * calls ConnectData and DisconnectData per topic; the server calls UpdateNotify on the callback,
 * and Excel follows with RefreshData to pull the new values.
 */
using Microsoft.Office.Interop.Excel;
using System;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The GUID is the COM interface ID, so it must match exactly; with a dual interface, the
    /// member order here also fixes the vtable layout and must not be rearranged.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("EC0E6191-DB51-11D3-8F3E-00C04F3651B8")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IRtdServer
    {

        /// <summary>
        /// The callback passed in should be kept, since it is the only way the server can later
        /// signal that updates are ready.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        int ServerStart(
            [System.Runtime.InteropServices.InAttribute()]
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            Microsoft.Office.Interop.Excel.IRTDUpdateEvent CallbackObject);

        /// <summary>
        /// Strings carries the arguments given for this topic; TopicID is the key later used by
        /// RefreshData and DisconnectData.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object ConnectData(
            [System.Runtime.InteropServices.InAttribute()]
            int TopicID,
            [System.Runtime.InteropServices.InAttribute()]
            ref System.Array Strings,
            [System.Runtime.InteropServices.InAttribute()]
            [System.Runtime.InteropServices.OutAttribute()]
            ref bool GetNewValues);

        /// <summary>
        /// TopicCount is written back through the ref parameter so the caller knows how many topics
        /// the returned array holds.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        System.Array RefreshData(
            [System.Runtime.InteropServices.InAttribute()]
            [System.Runtime.InteropServices.OutAttribute()]
            ref int TopicCount);

        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void DisconnectData(
            [System.Runtime.InteropServices.InAttribute()]
            int TopicID);

        [System.Runtime.InteropServices.DispIdAttribute(14)]
        int Heartbeat();

        [System.Runtime.InteropServices.DispIdAttribute(15)]
        void ServerTerminate();
    }

    /// <summary>
    /// Implemented by Excel, not by the server; the dispatch ID must match for late-bound calls.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("A43788C1-D91B-11D3-8F39-00C04F3651B8")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IRTDUpdateEvent
    {

        [System.Runtime.InteropServices.DispIdAttribute(10)]
        void UpdateNotify();
    }
}
