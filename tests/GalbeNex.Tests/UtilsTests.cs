/*
 * Checks two round trips in GalbeNex.Utils: Encrypt and Decrypt with a string key, and
 * JsonDataHelper serialization of a ScheduledMeeting with a recurrence pattern.
 */
using System;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.Utils;
using Xunit;

namespace GalbeNex.Tests
{
    public class UtilsTests
    {
        private const string Key = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        /// <summary>
        /// Same length as Key but different, so only the key differs between the two decryptions.
        /// </summary>
        private const string OtherKey = "ZYXWVUTSRQPONMLKJIHGFEDCBAzyxwvutsrqponmlkjihgfedcba9876543210";

        [Fact]
        public void EncryptedTextComesBackOnlyWithTheSameKey()
        {
            // The text includes a non-ASCII character, so the round trip covers more than ASCII.
            string stored = Encryption.Encrypt("s3cret pässword", Key);
            Assert.NotEqual("s3cret pässword", stored);
            Assert.Equal("s3cret pässword", Encryption.Decrypt(stored, Key));
            // ThrowsAny passes either when Decrypt throws with the wrong key or when it returns
            // other text, since the inner Assert.Equal then throws.
            Assert.ThrowsAny<Exception>(() =>
                Assert.Equal("s3cret pässword", Encryption.Decrypt(stored, OtherKey)));
        }

        [Fact]
        public void ScheduledMeetingWithRecurrenceReadsBackEqual()
        {
            var meeting = new ScheduledMeeting
            {
                Title = "Weekly sync",
                StartTime = 1700000000000,
                EndTime = 1700003600000,
                Timezone = "Europe/Berlin",
                MeetingId = 123456789,
            };
            // RecurrencePattern is used without being assigned, so a new ScheduledMeeting must
            // already hold one.
            meeting.RecurrencePattern.RecurrenceType = RecurrenceType.MONTHLY;
            meeting.RecurrencePattern.WeekOfMonth = WeekOfMonthType.LAST;
            meeting.RecurrencePattern.MonthOfYear = MonthOfYearType.DECEMBER;
            meeting.RecurrencePattern.Frequency = 2;

            string json = JsonDataHelper.Serialize(meeting);
            // The enum is written as its name, not its number.
            Assert.Contains("\"recurrenceType\":\"MONTHLY\"", json);
            var back = JsonDataHelper.Deserialize<ScheduledMeeting>(json);

            Assert.Equal(meeting.Title, back.Title);
            Assert.Equal(meeting.StartTime, back.StartTime);
            Assert.Equal(meeting.MeetingId, back.MeetingId);
            Assert.Equal(RecurrenceType.MONTHLY, back.RecurrencePattern.RecurrenceType);
            Assert.Equal(WeekOfMonthType.LAST, back.RecurrencePattern.WeekOfMonth);
            Assert.Equal(MonthOfYearType.DECEMBER, back.RecurrencePattern.MonthOfYear);
            Assert.Equal(2, back.RecurrencePattern.Frequency);
        }
    }
}
