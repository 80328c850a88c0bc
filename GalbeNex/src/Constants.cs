namespace GalbeNex
{
    /// <summary>
    /// Status codes the meeting composers return, as the service sends them.
    /// </summary>
    internal static class Constants
    {
        internal const int HTTP_SUCCESS_CODE = 200;
        internal const int HTTP_BAD_REQUEST_CODE = 400;
    }

    /// <summary>
    /// Named slots of Globals.eventData (see UIHelper.EnqueueEvents).
    /// </summary>
    internal static class HeartBeat
    {
        internal static class ReasonCode
        {
            internal const int event_name = 0;
            internal const int useMyMeetingId = 36;
        }
    }
}

namespace GalbeNex.Models
{
    /// <summary>
    /// Slots of Globals.eventData: the event name, and a flag EnqueueEvents does not send.
    /// </summary>
    internal enum EventData
    {
        EventName = 0,
        IsImmediate = 1
    }
}
