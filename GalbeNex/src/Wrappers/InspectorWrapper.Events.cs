/*
 * Subscribes this wrapper's close and activate handlers to its Inspector and removes them again.
 * The cast to InspectorEvents_10_Event picks the events over the Inspector's methods of the same
 * names.
 */
using Microsoft.Office.Interop.Outlook;

namespace GalbeNex.Wrappers
{
    internal partial class InspectorWrapper
    {
        private void ConnectEvents()
        {
            ((InspectorEvents_10_Event)Inspector).Close += InspectorWrapper_Close;
            ((InspectorEvents_10_Event)Inspector).Activate += InspectorWrapper_Activate;
        }

        /// <summary>
        /// Removes the same two handlers that ConnectEvents adds, so the Inspector stops calling
        /// this wrapper.
        /// </summary>
        private void DisconnectEvents()
        {
            ((InspectorEvents_10_Event)Inspector).Close -= InspectorWrapper_Close;
            ((InspectorEvents_10_Event)Inspector).Activate -= InspectorWrapper_Activate;
        }
    }
}
