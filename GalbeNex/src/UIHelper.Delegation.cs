using System;
using System.Windows.Forms;
using GalbeNex.MeetingRequestHandler;
using GalbeNex.SecurePerimeter;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.Utils;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GalbeNex
{
    internal partial class UIHelper
    {
        /// <summary>
        /// A new REST client with the stored access token of the signed-in user, as
        /// Delegation.RestApi builds it.
        /// </summary>
        public SecurePerimeterRestApi RestApi(string apiServerUri)
        {
            return new Delegation().RestApi(apiServerUri);
        }

        /// <summary>
        /// New meeting in the delegator's calendar (the current calendar folder), created for the
        /// delegator, one hour from now, as the ribbon's default slot.
        /// </summary>
        public static void CreateNewDelegateMeetingItem(DelegateRequestHandler meetingRequestHandler)
        {
            DateTime start = DateTime.Now.AddHours(1);
            CreateNewDelegateMeetingItem(meetingRequestHandler, start, start.AddMinutes(30));
        }

        /// <summary>
        /// New meeting in the delegator's calendar for the selected time slot, created for the
        /// delegator. A slot of zero length or of a whole day keeps Outlook's default end.
        /// </summary>
        public static void CreateNewDelegateMeetingItem(DelegateRequestHandler meetingRequestHandler, DateTime start, DateTime end)
        {
            Outlook.AppointmentItem apptItem = NewAppointmentItem(true);
            if (apptItem != null)
            {
                apptItem.Start = start;
                if (end != start.AddHours(24) && end != start)
                {
                    apptItem.End = end;
                }
                AddDelegatorMeeting(apptItem, false, meetingRequestHandler);
            }
        }

        /// <summary>
        /// The meeting options dialog for a meeting scheduled on the delegator's behalf; on OK the
        /// options go to SaveDelegatorAdvancedSettings. The stored delegator options carry the
        /// same JSON names as the options the dialog edits.
        /// </summary>
        public static void ShowDelegateAdvancedSettingsDialog(Outlook.AppointmentItem apptItem, bool isMeetingRALSATIXTagged)
        {
            UserAdvanceMeetingSettings settings;
            using (MeetingOptionsForm form = MeetingOptionsFormFor(apptItem, false, out settings))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    SaveDelegatorAdvancedSettings(apptItem, form.PersonalMeeting, JsonDataHelper.Deserialize<DelegatorAdvancedOptions>(JsonDataHelper.Serialize(settings)));
                }
            }
        }
    }
}
