using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GalbeNex.Resources;
using GalbeNex.SecurePerimeter.Models;

namespace GalbeNex
{
    /// <summary>
    /// The meeting options dialog: the personal meeting ID choice and the options of a
    /// UserAdvanceMeetingSettings. Chat, recording and large meetings can be changed only where
    /// the account has them. On OK the answers are written into the settings passed in and into
    /// PersonalMeeting.
    /// </summary>
    internal class MeetingOptionsForm : DialogForm
    {
        private readonly FlowLayoutPanel _options = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true };
        private readonly List<Action> _apply = new List<Action>();

        public bool PersonalMeeting { get; private set; }

        public MeetingOptionsForm(string title, UserAdvanceMeetingSettings settings, bool personalMeeting, bool makeDefault)
            : base(title)
        {
            AddOption(InfoMsg.advmopt_ralsatix_meet_now, personalMeeting, true, v => PersonalMeeting = v);
            AddOption(InfoMsg.advmopt_ralsatix_moderator_less, settings.ModeratorLess, true, v => settings.ModeratorLess = v);
            AddOption(InfoMsg.advmopt_ralsatix_add_pcode, settings.AddAttendeePasscode, true, v => settings.AddAttendeePasscode = v);
            AddOption(InfoMsg.advmopt_ralsatix_publish_meeting, settings.PublishMeeting, true, v => settings.PublishMeeting = v);
            AddOption(InfoMsg.advmopt_ralsatix_video_best_fit, settings.VideoBestFit, true, v => settings.VideoBestFit = v);
            AddOption("Mute attendees on entry", settings.MuteOnEntry, true, v => settings.MuteOnEntry = v);
            AddOption("Disallow chat", settings.DisallowChat, settings.ChatAvailable, v => settings.DisallowChat = v);
            AddOption("Record the meeting", settings.MeetingRecording, settings.RecordingAvailable, v => settings.MeetingRecording = v);
            AddOption("Large meeting", settings.QuietMode, settings.LargeMeetingsEnabled, v => settings.QuietMode = v);

            _options.Controls.Add(new Label { Text = InfoMsg.advmopt_ralsatix_encrypt_meeting, AutoSize = true });
            ComboBox encryption = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
            encryption.Items.AddRange(Enum.GetNames(typeof(EncryptionType)));
            encryption.SelectedItem = settings.EncryptionType.ToString();
            _options.Controls.Add(encryption);
            _apply.Add(() => settings.EncryptionType = (EncryptionType)Enum.Parse(typeof(EncryptionType), (string)encryption.SelectedItem));

            if (makeDefault)
            {
                AddOption(InfoMsg.advmopt_ralsatix_mak_default, settings.MakeDefault, true, v => settings.MakeDefault = v);
            }

            AddContent(_options, true);
        }

        /// <summary>
        /// Adds a check box whose answer is handed to apply on OK.
        /// </summary>
        public void AddOption(string label, bool value, bool enabled, Action<bool> apply)
        {
            CheckBox box = new CheckBox { Text = label, Checked = value, Enabled = enabled, AutoSize = true };
            _options.Controls.Add(box);
            _apply.Add(() => apply(box.Checked));
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                _apply.ForEach(a => a());
            }
            base.OnFormClosing(e);
        }
    }
}
