using System;
using System.Windows.Forms;
using GalbeNex.SecurePerimeter.Models.OAuth;
using GalbeNex.Utils;
using log4net;

namespace GalbeNex
{
    /// <summary>
    /// The sign-in dialog: e-mail and password, checked by the meeting service through
    /// Globals.MeetingScheduler. Once signed in, the e-mail and password are kept encrypted in the
    /// settings, the login name in storage, the ribbon shows the account and CloseStatus is 200; a
    /// dialog closed without signing in leaves 405.
    /// </summary>
    internal class UserLoginForm : DialogForm
    {
        private static ILog _logger = LogManager.GetLogger(typeof(UserLoginForm));

        private readonly TextBox _email = new TextBox { Width = 260 };
        private readonly TextBox _password = new TextBox { Width = 260, UseSystemPasswordChar = true };

        /// <summary>
        /// It is 200 after a successful sign-in, and 405 after any other close. Read it once the
        /// dialog has returned.
        /// </summary>
        public int CloseStatus { get; set; }

        public UserLoginForm()
            : base(Properties.Resources.ribbon_btn_mail_sign_in_label)
        {
            // The e-mail is prefilled only when an encrypted one is stored; the password box
            // always starts empty.
            if (!string.IsNullOrEmpty(Globals.RALSATIXSettings.EmailId))
            {
                _email.Text = Globals.RALSATIXSettings.DecryptedEmail;
            }
            Button signIn = new Button { Text = Properties.Resources.ribbon_btn_mail_sign_in_label, AutoSize = true };
            signIn.Click += SignIn_Click;
            // In a modal dialog, a button with DialogResult Cancel closes the form without a click
            // handler, and OnFormClosing then sets 405.
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true };
            panel.Controls.AddRange(new Control[] { new Label { Text = "E-mail", AutoSize = true }, _email, new Label { Text = "Password", AutoSize = true }, _password, signIn, cancel });
            Controls.Add(panel);
            // Enter runs sign-in and Escape cancels.
            AcceptButton = signIn;
            CancelButton = cancel;
        }

        private void SignIn_Click(object sender, EventArgs e)
        {
            // The e-mail is trimmed both here and when it is stored, so the stored value matches
            // the one the token was requested with; the password is used exactly as typed.
            Globals.MeetingScheduler.SetUsernamePassword(_email.Text.Trim(), _password.Text);
            OAuthResponse token = Globals.MeetingScheduler.GetOAuthToken();
            if (token.StatusCode == 200)
            {
                _logger.Info("Signed in.");
                Globals.RALSATIXSettings.EmailId = Encryption.Encrypt(_email.Text.Trim(), Globals.ENCRYPTION_PASSWORD);
                Globals.RALSATIXSettings.Password = Encryption.Encrypt(_password.Text, Globals.ENCRYPTION_PASSWORD);
                Globals.RALSATIXSettings.SaveRALSATIXSettings();
                // The login name is fetched again for this account, and the ribbon shows it.
                UIHelper.AddToStorage("LOGIN_NAME", "", true);
                UIHelper.FetchUserLoginInfo();
                if (Globals.ThisAddIn != null)
                {
                    Globals.ThisAddIn.LoadSignIn();
                }
                // This must be set before Close, or OnFormClosing would overwrite it with 405.
                CloseStatus = 200;
                Close();
            }
            else if (token.StatusCode == 400 || token.StatusCode == 401)
            {
                _logger.InfoFormat("Sign-in refused. Status: {0}", token.StatusCode);
                UIHelper.Show(Properties.Resources.notify_invalid_creds, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                // Every other status gets the shared message for that code. After any failure the
                // form stays open for another try.
                MeetingRequestHandler.MeetingRequestHandler.ShowMessage(token.StatusCode);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (CloseStatus != 200)
            {
                CloseStatus = 405;
            }
            base.OnFormClosing(e);
        }
    }
}
