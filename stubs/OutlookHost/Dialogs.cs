// Stand-in for the person at Outlook's screen: reads the add-in's open dialog and answers it (for typed commands).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace OutlookHost
{
    public static class Dialogs
    {
        /// <summary>The dialog in front, or null.</summary>
        public static Form Open()
        {
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
        }

        /// <summary>Runs the action on the dialog's thread, while its modal loop waits for the user.</summary>
        public static void Do(Form form, Action action)
        {
            form.Invoke(action);
        }

        /// <summary>Title, message and controls, one a line, as the person reads them.</summary>
        public static string Describe(Form form)
        {
            List<string> lines = new List<string> { "[dialog] " + form.Text };
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (message != null)
            {
                lines.Add("  " + message.GetValue(form));
            }
            foreach (Control c in All(form).Where(c => c.Visible))
            {
                if (c is Button) lines.Add("  button: " + c.Text + (c.Enabled ? "" : " (disabled)"));
                else if (c is CheckBox) lines.Add("  check " + c.Name + ": [" + (((CheckBox)c).Checked ? "x" : " ") + "] " + c.Text);
                else if (c is RadioButton) lines.Add("  radio " + c.Name + ": (" + (((RadioButton)c).Checked ? "o" : " ") + ") " + c.Text);
                else if (c is TextBox || c is ComboBox) lines.Add("  field " + c.Name + ": " + (c is TextBox && ((TextBox)c).PasswordChar != '\0' ? new string('*', c.Text.Length) : c.Text));
                else if (c is Label || c is LinkLabel) lines.Add("  " + c.Text);
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Types into a field, ticks a box or picks a radio button, by name.</summary>
        public static void Set(Form form, string name, string value)
        {
            Control c = All(form).First(x => x.Name == name);
            if (c is CheckBox) ((CheckBox)c).Checked = value == "on";
            else if (c is RadioButton) ((RadioButton)c).Checked = true;
            else c.Text = value;
        }

        /// <summary>Clicks the button with this text (the underlined letter's marker is ignored).</summary>
        public static void Click(Form form, string text)
        {
            All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                {
                    yield return d;
                }
            }
        }
    }
}
