using System;
using System.Reflection;
using GalbeNex.Carmel;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace GalbeNex
{
    /// <summary>
    /// The invitation block in the appointment body (through the Word editor, else the plain
    /// body, as the ...PT twins do) and the add-in's properties on the appointment.
    /// </summary>
    internal partial class UIHelper
    {
        private static readonly string CARMEL_LINK = "ralsatix://meeting/";

        /// <summary>
        /// The names of the properties the add-in keeps on a meeting's appointment.
        /// </summary>
        private static readonly string[] MEETING_PROPERTIES =
        {
            Properties.Resources.identifier_RALSATIX_Mid, Properties.Resources.identifier_pm_tag,
            Properties.Resources.identifier_RALSATIX_AdvncMtngOpt, Properties.Resources.identifier_meeting_version,
            Properties.Resources.identifier_RALSATIX_moderator_content, Properties.Resources.identifier_RALSATIX_participant_content
        };

        public static void AddUserProperty(ref Outlook.AppointmentItem apptItem, string name, string value)
        {
            Outlook.UserProperties userProperties = apptItem.UserProperties;
            Outlook.UserProperty property = userProperties.Find(name);
            if (property == null)
            {
                property = userProperties.Add(name, Outlook.OlUserPropertyType.olText, false);
            }
            property.Value = value;
            ComObjects.Release(property);
            ComObjects.Release(userProperties);
        }

        public static void UpdateMeetingItemAdvancedSettings(ref Outlook.AppointmentItem apptItem, string advancedSettings)
        {
            AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_AdvncMtngOpt, advancedSettings);
        }

        /// <summary>
        /// A yes/no property of the appointment; false when it is not there.
        /// </summary>
        public static bool GetApptItemPropertyValue(Outlook.AppointmentItem apptItem, string name)
        {
            Outlook.UserProperty property = apptItem.UserProperties.Find(name);
            return property != null && Convert.ToBoolean(property.Value);
        }

        /// <summary>
        /// Keeps the appointment's properties out of its print-out: each one's Printable, which
        /// the interop types do not declare, is set through late binding.
        /// </summary>
        public static void SuppressUserPropertyPrinting(Outlook.AppointmentItem apptItem)
        {
            Outlook.UserProperties userProperties = apptItem.UserProperties;
            foreach (Outlook.UserProperty property in userProperties)
            {
                property.GetType().InvokeMember("Printable", BindingFlags.SetProperty, null, property, new object[] { false });
                ComObjects.Release(property);
            }
            ComObjects.Release(userProperties);
        }

        /// <summary>
        /// Drops the marks a send leaves on the appointment.
        /// </summary>
        public static void ClearItemSent(Outlook.AppointmentItem apptItem)
        {
            DeleteUserProperties(apptItem, Properties.Resources.identifier_RALSATIX_updated, Properties.Resources.identifier_ralsatix_globalID);
        }

        /// <summary>
        /// Drops the meeting's properties from the appointment.
        /// </summary>
        public static void ClearUserProperties(Outlook.AppointmentItem apptItem)
        {
            DeleteUserProperties(apptItem, MEETING_PROPERTIES);
        }

        private static void DeleteUserProperties(Outlook.AppointmentItem apptItem, params string[] names)
        {
            Outlook.UserProperties userProperties = apptItem.UserProperties;
            foreach (string name in names)
            {
                Outlook.UserProperty property = userProperties.Find(name);
                if (property != null)
                {
                    property.Delete();
                    ComObjects.Release(property);
                }
            }
            ComObjects.Release(userProperties);
        }

        /// <summary>
        /// Cuts the plain-text body at the separator line that begins the invitation block.
        /// </summary>
        public static void ClearRALSATIXContentPT(Outlook.AppointmentItem apptItem)
        {
            try
            {
                int index = apptItem.Body.IndexOf(PATTERN_TO_COMPARE);
                if (index != -1)
                {
                    apptItem.Body = apptItem.Body.Remove(index);
                }
                else
                {
                    _logger.Info("Could not find pattern to compare. Leaving entire plain text content alone");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to clear RALSATIX content from plain text body", ex);
            }
        }

        /// <summary>
        /// The Word document of the appointment's editor, or null when it edits plain text.
        /// </summary>
        private static Word.Document WordEditorOf(Outlook.AppointmentItem apptItem)
        {
            try
            {
                Outlook.Inspector inspector = apptItem.GetInspector;
                if (inspector != null && inspector.IsWordMail())
                {
                    return inspector.WordEditor as Word.Document;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Cannot find word editor.", ex);
            }
            return null;
        }

        /// <summary>
        /// Appends the separator, the participant text under its header (a text that already has
        /// the header is taken as it is) and the moderator text under its header, then saves.
        /// </summary>
        public static void CreateRALSATIXContent(ref Outlook.AppointmentItem appt, string moderatorContent, string participantContent)
        {
            Word.Document doc = WordEditorOf(appt);
            if (doc == null)
            {
                CreateRALSATIXContentPT(ref appt, moderatorContent, participantContent);
                return;
            }
            try
            {
                string emailContent = participantContent.Contains(Properties.Resources.email_body_participant_header)
                    ? participantContent
                    : "\n" + PATTERN_TO_COMPARE + "\n" + Properties.Resources.email_body_participant_header + "\n" + participantContent + "\n\n";
                AppendToDocument(doc, InsertRALSATIXContentPT(emailContent, moderatorContent));
                appt.Save();
            }
            catch (Exception ex)
            {
                _logger.Error("Error on creating RALSATIX content in word document. Trying as plain text.", ex);
                CreateRALSATIXContentPT(ref appt, moderatorContent, participantContent);
            }
        }

        /// <summary>
        /// Replaces the invitation block with the given texts.
        /// </summary>
        public static void RefreshRALSATIXContent(ref Outlook.AppointmentItem appt, string moderatorContent, string participantContent)
        {
            Word.Document doc = WordEditorOf(appt);
            if (doc == null)
            {
                RefreshRALSATIXContentPT(ref appt, moderatorContent, participantContent);
                return;
            }
            ClearRALSATIXContent(doc);
            AddRALSATIXContent(doc, PATTERN_TO_COMPARE + "\n" + Properties.Resources.email_body_participant_header + "\n" + participantContent + "\n\n", moderatorContent);
            appt.Save();
        }

        /// <summary>
        /// Puts older forms of the separator lines (with a leading "+") back to the current ones,
        /// so the block can be found.
        /// </summary>
        public static void SearchReplaceTag(Word.Document doc)
        {
            Word.Range content = doc.Content;
            ContentFormatter(ref content);
        }

        /// <summary>
        /// Deletes the document from the separator line to its end; without the line it stays.
        /// </summary>
        public static void ClearRALSATIXContent(Word.Document doc)
        {
            try
            {
                Word.Range content = doc.Content;
                int index = content.Text.IndexOf(PATTERN_TO_COMPARE);
                if (index != -1)
                {
                    object start = index;
                    object end = content.End;
                    doc.Range(ref start, ref end).Text = "";
                }
                else
                {
                    _logger.Info("Could not find tags in range, leaving existing content alone");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to clear RALSATIX content from word document", ex);
            }
        }

        /// <summary>
        /// Appends the (preformatted) participant block and the moderator block to the document.
        /// </summary>
        public static void AddRALSATIXContent(Word.Document doc, string content, string moderatorContent)
        {
            try
            {
                AppendToDocument(doc, InsertRALSATIXContentPT(content, moderatorContent));
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to insert in word document", ex);
            }
        }

        private static void AppendToDocument(Word.Document doc, string text)
        {
            Word.Range range = doc.Content;
            range.Collapse(Word.WdCollapseDirection.wdCollapseEnd);
            range.Text = text;
            Word.Font font = range.Font;
            SetFont(ref font);
            ContentFormatter(ref range);
        }

        /// <summary>
        /// Puts the participant header back under the separator line when a send took it out.
        /// Word twin of AddParticipantICSHeaderPT.
        /// </summary>
        public static void AddParticipantICSHeader(Outlook.AppointmentItem apptItem, ref Word.Document doc)
        {
            try
            {
                string text = doc.Content.Text;
                int index = text.IndexOf(PATTERN_TO_COMPARE);
                if (text.IndexOf(Properties.Resources.email_body_participant_header) != -1 || index == -1)
                {
                    _logger.Info("Meeting body already contains participant ICS header, or no block.");
                    return;
                }
                int lineStart = index + PATTERN_TO_COMPARE.Length;
                int lineEnd = lineStart;
                while (lineEnd < text.Length && (text[lineEnd] == '\r' || text[lineEnd] == '\n') && lineEnd - lineStart < 2)
                {
                    lineEnd++;
                }
                object at = lineEnd;
                doc.Range(ref at, ref at).Text = Properties.Resources.email_body_participant_header + text.Substring(lineStart, lineEnd - lineStart);
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to add participant ICS header. Trying as plain text.", ex);
                AddParticipantICSHeaderPT(apptItem);
            }
        }

        /// <summary>
        /// Appends the moderator block after the participant block, or the whole block when the
        /// document has none.
        /// </summary>
        public static void AddBackRALSATIXModeratorContent(Outlook.AppointmentItem apptItem, ref Word.Document doc, string moderatorContent, string content)
        {
            try
            {
                if (doc.Content.Text.IndexOf(PATTERN_TO_COMPARE) != -1)
                {
                    AppendToDocument(doc, Properties.Resources.email_body_moderator_header + "\n" + moderatorContent);
                }
                else
                {
                    AppendToDocument(doc, InsertRALSATIXContentPT(content, moderatorContent));
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to add RALSATIX moderator content to word document. Trying as plain text.", ex);
                InsertRALSATIXModeratorContentPT(ref apptItem, moderatorContent);
            }
        }

        /// <summary>
        /// Points the meeting's join addresses in the body at the desktop app.
        /// </summary>
        public static void ReplaceHyperLinksToCarmel(Outlook.AppointmentItem apptItem)
        {
            long meetingId;
            string moderatorPasscode, participantPasscode;
            Word.Document doc = WordEditorOf(apptItem);
            if (doc != null && GetJoinDetails(apptItem, out meetingId, out moderatorPasscode, out participantPasscode))
            {
                ReplaceLinks(doc, JoinAddress(meetingId, moderatorPasscode), CarmelAddress(meetingId, moderatorPasscode, participantPasscode), false);
                ReplaceLinks(doc, JoinAddress(meetingId, participantPasscode), CarmelAddress(meetingId, null, participantPasscode), false);
            }
        }

        /// <summary>
        /// Points the desktop app's addresses in the body back at the browser before the body goes
        /// to the attendees (so each becomes the participants' address).
        /// </summary>
        public static void ReplaceHyperLinksToBrowser(Outlook.AppointmentItem apptItem)
        {
            long meetingId;
            string moderatorPasscode, participantPasscode;
            Word.Document doc = WordEditorOf(apptItem);
            if (doc != null && doc.Content.Text.Contains(CARMEL_LINK) && GetJoinDetails(apptItem, out meetingId, out moderatorPasscode, out participantPasscode))
            {
                ReplaceLinks(doc, CARMEL_LINK, JoinAddress(meetingId, participantPasscode), true);
            }
        }

        private static string CarmelAddress(long meetingId, string moderatorPasscode, string participantPasscode)
        {
            LaunchContext context = new LaunchContext
            {
                meeting_id = meetingId.ToString(),
                participant_passcode = participantPasscode,
                role_passcode = moderatorPasscode,
            };
            return CARMEL_LINK + CarmelLauncher.GetLaunchContext(context) + "?ctxver=" + context.ctxver;
        }

        /// <summary>
        /// Replaces each address in the document: the given text, or (toBlank) each address that
        /// begins with it, up to the next blank.
        /// </summary>
        private static void ReplaceLinks(Word.Document doc, string address, string replacement, bool toBlank)
        {
            try
            {
                int from = 0;
                string text;
                while ((from = (text = doc.Content.Text).IndexOf(address, from)) != -1)
                {
                    int end = from + address.Length;
                    while (toBlank && end < text.Length && !char.IsWhiteSpace(text[end]))
                    {
                        end++;
                    }
                    object start = from;
                    object stop = end;
                    doc.Range(ref start, ref stop).Text = replacement;
                    from += replacement.Length;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to replace the meeting's links.", ex);
            }
        }
    }
}
