/*
 * Edits an appointment's body to add, refresh or remove the meeting block. The block starts at the
 * PATTERN_TO_COMPARE separator and holds a participant section under its header, followed by a
 * moderator section under its header. The Word-side helpers work on the editor document through
 * ranges and Find/Replace, releasing the COM objects they obtain. The PT methods do the same jobs
 * by string editing of AppointmentItem.Body. InsertRALSATIXContentPT builds the moderator tail
 * that both the create and refresh paths append, and RemoveParticipantICSHeader falls back to its
 * plain-text twin when the Word path cannot find or remove the header.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Exception = System.Exception;

namespace GalbeNex
{
    internal partial class UIHelper
    {
        /// <summary>
        /// Normalises marker lines in every story of the whole document the range belongs to, such
        /// as the main text and headers, not just in the range itself; the range is used only to
        /// reach its document. Five replace-all passes run on each story in a fixed order.
        /// </summary>
        private static void ContentFormatter(ref Microsoft.Office.Interop.Word.Range ralsatixRange)
        {

            string boldtag = "************************************************";
            string boldtag2 = "+************************************************";
            string emailContentPattern = PATTERN_TO_COMPARE;
            string emailContentPattern2 = "+" + PATTERN_TO_COMPARE;
            string temporaryText = Properties.Resources.no_internet_connection;
            string replacementText = System.Environment.NewLine + Properties.Resources.no_internet_connection + System.Environment.NewLine;

            try
            {
                foreach (Microsoft.Office.Interop.Word.Range storyRange in ralsatixRange.FormattedText.Document.StoryRanges)
                {
                    storyRange.Find.Wrap = Microsoft.Office.Interop.Word.WdFindWrap.wdFindContinue;
                    object replace = Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll;
                    // The forms with two leading "+" are replaced first. If the single "+" pass
                    // ran first, two pluses followed by the star line would match at the second
                    // plus and leave one "+" behind; in this order the whole prefix goes and the
                    // bare star line remains.
                    string originalTextPattern = "+" + boldtag2;
                    string originalEmailContent = "+" + emailContentPattern2;

                    //bold tag
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = originalTextPattern;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = boldtag;
                    // The eleventh argument is Replace, and wdReplaceAll replaces every match in
                    // the story. The other arguments are left missing, so the Find object's Text
                    // and Replacement.Text set just above are used.
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);

                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = originalEmailContent;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = emailContentPattern;
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);

                    //old ics content
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = boldtag2;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = boldtag;
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);

                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = emailContentPattern2;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = emailContentPattern;
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);

                    //generation failure
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = temporaryText;
                    storyRange.Find.Replacement.ClearFormatting();
                    // The no-connection message gets a line break before and after it, so it
                    // stands on its own line.
                    storyRange.Find.Replacement.Text = replacementText;
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);
                }
            }
            catch (Exception ex)
            {
                // A failure skips the remaining passes and stories, and the document keeps
                // whatever was already replaced.
                _logger.Error("Error in content formatter", ex);
            }

        }

        /// <summary>
        /// Gives the text a plain look whatever formatting it had: Calibri 11 pt in black, with
        /// bold, italic, all-caps and underline off. Word's interop takes 0 as off for the
        /// int-valued flags.
        /// </summary>
        private static void SetFont(ref Microsoft.Office.Interop.Word.Font f)
        {
            //font properties set
            f.Size = 11;
            f.Italic = 0;
            f.Bold = 0;
            f.Name = "Calibri";
            f.AllCaps = 0;
            f.ColorIndex = WdColorIndex.wdBlack;
            f.Underline = WdUnderline.wdUnderlineNone;
        }
        
        /// <summary>
        /// Puts the editor's cursor at the very start of the document by selecting an empty range
        /// at position 0. The ranges and the Bookmarks collection are released in the finally
        /// block, also after a failure; the document passed in is not released and stays with the
        /// caller.
        /// </summary>
        public static void GoToDocStart(ref Microsoft.Office.Interop.Word.Document doc)
        {
            //Now move the cursor to the start of the document
            Bookmarks UpBm = doc.Bookmarks;
            Bookmark toBM = null;
            Microsoft.Office.Interop.Word.Range toRange = null;

            try
            {
                object start = 0;
                object end = 0;

                // Start and end are both 0, so the range is empty and selecting it only moves the
                // insertion point.
                toRange = doc.Range(ref start, ref end);
                toRange.Select();
                toRange.Collapse(WdCollapseDirection.wdCollapseStart);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
            finally
            {
                //Release the toRange, toBM and UpBM  objects
                if (toRange != null)
                {
                    ComObjects.Release(toRange);
                    toRange = null;
                }
                if (toBM != null)
                {
                    ComObjects.Release(toBM);
                    toBM = null;
                }
                if (UpBm != null)
                {
                    ComObjects.Release(UpBm);
                    UpBm = null;
                }
            }
        }
        
        /// <summary>
        /// Deletes the participant header from the Word document together with the two characters
        /// after it. For example, a 20-character header found at index 100 gives the range from 100
        /// to 122. The index found in the range's text is used directly as a document position.
        /// </summary>
        public static void RemoveParticipantICSHeader(AppointmentItem apptItem, Microsoft.Office.Interop.Word.Document doc)
        {
            Microsoft.Office.Interop.Word.Range toRange = null;
            Microsoft.Office.Interop.Word.Range range = null;
            int ralsatixHeaderIndex = -1;

            try
            {
                toRange = doc.Content;
                // FormattedText gives a second range over the same content; both this range and
                // toRange are released at the end of the method.
                range = toRange.FormattedText;
                ralsatixHeaderIndex = range.Text.IndexOf(Properties.Resources.email_body_participant_header);
                
                if (ralsatixHeaderIndex != -1)
                {
                    _logger.Info("Participant ICS header index found.");
                    string participantHeader = Properties.Resources.email_body_participant_header;

                    object head_start = ralsatixHeaderIndex;
                    object head_end = ralsatixHeaderIndex + participantHeader.Length + 2;

                    // The content range is released before toRange is reused for the header range,
                    // so no reference to it is left behind.
                    ComObjects.Release(toRange);
                    toRange = doc.Range(ref head_start, ref head_end);
                    toRange.Delete(System.Type.Missing, System.Type.Missing);

                    // This reassignment uses the collapsed range left after Delete, and toRange is
                    // then replaced by doc.Content; each range is released before it is replaced.
                    toRange.Text = "";
                    ComObjects.Release(toRange);
                    toRange = doc.Content;
                }
                else
                {
                    // The header was not found in the Word text, so the plain-text body is tried
                    // as well.
                    RemoveParticipantICSHeaderPT(apptItem);
                }
            }
            catch (Exception ex)
            {
                // An error anywhere in the Word path, such as a failed Range or Delete call, falls
                // back to removing the header from the plain-text body.
                _logger.Error("Failed to remove participant ICS header. Trying as plain text.", ex);
                RemoveParticipantICSHeaderPT(apptItem);
            }

            // apptItem belongs to the caller, which releases it.
            if (toRange != null)
            {
                ComObjects.Release(toRange);
                toRange = null;
            }
            if (range != null)
            {
                ComObjects.Release(range);
                range = null;
            }
        }

        /// <summary>
        /// Adding participant ICS header back if it is not there.
        /// </summary>
        /// <param name="apptItem">Appointment with attachments</param>
        public static void AddParticipantICSHeaderPT(AppointmentItem apptItem)
        {
            int bodyIndexToInsert = -1;
            int ICSstartpos = -1;
            // No exception handling here: a failure reading the body or saving reaches the caller.
            // A body that already has the header returns before Save, so nothing is written.
            string body = apptItem.Body;
            bodyIndexToInsert = body.IndexOf(Properties.Resources.email_body_participant_header);
            if (bodyIndexToInsert != -1)
            {
                _logger.Info("Meeting body already contains participant ICS header.");
                return;
            }

            _logger.Info("Couldn't find participant ICS header. Adding it back.");
            string participantHeader = Properties.Resources.email_body_participant_header;
            ICSstartpos = body.IndexOf(PATTERN_TO_COMPARE);
            if (ICSstartpos != -1)
            {
                // The header goes on a line of its own right after the marker, ahead of the line
                // break that ends the marker's line. If the marker is absent, the body is saved
                // unchanged.
                bodyIndexToInsert = ICSstartpos + PATTERN_TO_COMPARE.Length;
                // For example, with the marker ending at index 50, a new line and the header go in
                // at 50, and the marker's original line break then follows the header.
                body = body.Insert(bodyIndexToInsert, Environment.NewLine + participantHeader);
            }

            apptItem.Body = body;
            apptItem.Save();
        }


        /// <summary>
        /// Removes participant ICS, if there
        /// </summary>
        /// <param name="apptItem"></param>
        public static void RemoveParticipantICSHeaderPT(AppointmentItem apptItem)
        {
            try
            {
                int ralsatixHeaderIndex = -1;
                string body = apptItem.Body;

                ralsatixHeaderIndex = body.IndexOf(Properties.Resources.email_body_participant_header);
                if (ralsatixHeaderIndex != -1)
                {
                    _logger.Info("Found email_body_participant_header in plain text body.");
                    string participantHeader = Properties.Resources.email_body_participant_header;
                    // Two characters after the header are removed along with it; in a body with
                    // \r\n line ends that is the header's line break. If fewer than two characters
                    // follow the header, Remove throws, the error is logged below, and the body
                    // stays unchanged and unsaved.
                    int ParticipantContentSize = participantHeader.Length + 2;

                    body = body.Remove(ralsatixHeaderIndex, ParticipantContentSize);
                    apptItem.Body = body;
                    // Save is reached only when the header was found; otherwise the appointment is
                    // left untouched.
                    apptItem.Save();
                }
                else
                {
                    _logger.Info("Couldn't find participant header.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in removing the participant ICS header as plain text.", ex);
            }
        }

        /// <summary>
        /// Inserts ICS moderator content at the bottom of current meeting response window
        /// </summary>
        private static void InsertRALSATIXModeratorContentPT(ref AppointmentItem appt, string modContent)
        {
            try
            {
                string body = appt.Body;
                int moderatorIndex = body.IndexOf(Properties.Resources.email_body_moderator_header);
                if (moderatorIndex != -1)
                {
                    _logger.Info("Found email_body_moderator_content_divider in body");
                    // This trims from the moderator header to the end of the body; the line below
                    // appends the new moderator block in its place.
                    appt.Body = appt.Body.Remove(moderatorIndex);
                }
                else { _logger.Info("Couldn't find moderator content"); }

                // The appended block is the moderator header, a new line, the content and a
                // closing new line. This method does not call Save.
                appt.Body += Properties.Resources.email_body_moderator_header + Environment.NewLine + modContent + Environment.NewLine;
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Failed to add RALSATIX moderator content to appointment - {0}. Exception : {1}", appt.Subject, ex);
            }
        }

        /// <summary>
        /// Find and update RALSATIX content in EMAIL BODY
        /// </summary>
        private static void RefreshRALSATIXContentPT(ref AppointmentItem appt, string moderatorContent, string participantContent)
        {
            try
            {
                String body = appt.Body;
                int ICSstartpos = body.IndexOf(PATTERN_TO_COMPARE);
                if (ICSstartpos != -1)
                {
                    _logger.Info("Tags found in range");
                    // The body is cut at the marker, also when it begins with it, and the new
                    // content is appended after what is left.
                    if (ICSstartpos >= 0)
                        appt.Body = appt.Body.Remove(ICSstartpos);
                }
                else
                {
                    // Without the separator the old body stays whole, and the new block is still
                    // appended after it.
                    _logger.Info("Could not find tags in range, leaving existing content alone");
                }

                // The rebuilt block is a new line, the separator, the participant header, the
                // participant text and a blank line, followed by the moderator part from
                // InsertRALSATIXContentPT. With participant text P and moderator text M, the
                // appended text is "\n", the separator, "\n", the participant header, "\n", P,
                // "\n\n", then "\n", the moderator header, "\n" and M.
                String emailcontent = "\n" + PATTERN_TO_COMPARE + "\n" + Properties.Resources.email_body_participant_header + "\n" + participantContent + "\n\n";
                body = InsertRALSATIXContentPT(emailcontent, moderatorContent);
                appt.Body += body;
                appt.Save();
            }
            catch (Exception ex)
            {
                _logger.Error("Error on search content", ex);
            }
        }

        /// <summary>
        /// Create RALSATIX content from participant and moderator content, insert at bottom
        /// of compose window
        /// </summary>
        private static void CreateRALSATIXContentPT(ref AppointmentItem appt, string moderatorContent, string participantContent)
        {
            string plainTextBody = "";
            try
            {
                string emailContent = "";
                // A participant text that already contains the participant header is taken as a
                // complete block and used unchanged; otherwise it is wrapped with the separator
                // and header the same way RefreshRALSATIXContentPT does. A null participant text
                // throws here, the error is logged, and nothing is appended.
                if (!participantContent.Contains(Properties.Resources.email_body_participant_header))
                {
                    emailContent = "\n" + PATTERN_TO_COMPARE + "\n" + Properties.Resources.email_body_participant_header + "\n" + participantContent + "\n\n";
                }
                else
                {
                    emailContent = participantContent;
                }

                plainTextBody += InsertRALSATIXContentPT(emailContent, moderatorContent);
                // Unlike the refresh path, nothing is cut first, so an existing block stays and a
                // second one is appended after it.
                appt.Body += plainTextBody;
                appt.Save();
            }
            catch (Exception ex)
            {
                _logger.Error("Error on creating RALSATIX content", ex);
            }
        }


        /// <summary>
        /// Append RALSATIX moderator content to plain text content
        /// </summary>
        /// <param name="content"></param>
        /// <param name="moderatorContent"></param>
        /// <returns></returns>
        private static string InsertRALSATIXContentPT(string content, string moderatorContent)
        {
            string plainTextBody = "";
            try
            {
                string ralsatixModeratorContent = Properties.Resources.email_body_moderator_header + "\n";
                ralsatixModeratorContent += moderatorContent;
                // Content C and moderator text M give C, "\n", the moderator header, "\n" and M.
                // String concatenation treats null content or moderator text as empty, so a null
                // yields a shorter string rather than an exception.
                plainTextBody = content + "\n" + ralsatixModeratorContent;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to insert in plain text body", ex);
            }
            // An empty string comes back only if building the text failed.
            return plainTextBody;
        }
    }
}
