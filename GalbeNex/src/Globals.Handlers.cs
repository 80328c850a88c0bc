using System.Collections.Concurrent;
using GalbeNex.MeetingRequestHandler;
using GalbeNex.SecurePerimeter.Models;

namespace GalbeNex
{
    internal static partial class Globals
    {
        /// <summary>
        /// Set when the host creates the add-in.
        /// </summary>
        internal static ThisAddIn ThisAddIn;

        internal static MeetingRequestHandler.MeetingRequestHandler MeetingRequestHandler;

        /// <summary>
        /// A new handler on each read: it takes currentContextDelegatorId when it is made, and
        /// the callers set that id just before they read this.
        /// </summary>
        internal static DelegateRequestHandler DelegateRequestHandler
        {
            get { return new DelegateRequestHandler(); }
        }

        /// <summary>
        /// Usage events waiting to be posted by the analytics timer.
        /// </summary>
        internal static ConcurrentQueue<Analytics> eventsQueue = new ConcurrentQueue<Analytics>();
    }
}
