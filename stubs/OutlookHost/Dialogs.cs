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
            int field = 0;
            foreach (Control c in All(form).Where(c => c.Visible))
            {
                if (c is CheckBox) lines.Add("  [" + (((CheckBox)c).Checked ? "x" : " ") + "] " + c.Text);
                else if (c is RadioButton) lines.Add("  (" + (((RadioButton)c).Checked ? "o" : " ") + ") " + c.Text);
                else if (c is Button) lines.Add("  button: " + c.Text.Replace("&", "") + (c.Enabled ? "" : " (disabled)"));
                else if (c is TextBox || c is ComboBox) lines.Add("  field " + ++field + ": " + (c is TextBox && ((TextBox)c).UseSystemPasswordChar ? new string('*', c.Text.Length) : c.Text));
                else if (c is Label) lines.Add("  " + c.Text);
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Types into the n-th field (text box or list), counted as Describe shows them.</summary>
        public static void Set(Form form, int n, string value)
        {
            All(form).Where(c => c.Visible && (c is TextBox || c is ComboBox)).ElementAt(n - 1).Text = value;
        }

        /// <summary>Presses the button, ticks or clears the box, or picks the option with this text; true for a button,
        /// whose handler runs after this returns, so that a message it shows can be answered.</summary>
        public static bool Click(Form form, string text)
        {
            ButtonBase control = All(form).OfType<ButtonBase>().First(b => b.Visible && b.Text.Replace("&", "") == text);
            if (control is CheckBox) ((CheckBox)control).Checked = !((CheckBox)control).Checked;
            else if (control is RadioButton) ((RadioButton)control).Checked = true;
            else form.BeginInvoke(new Action(((Button)control).PerformClick));
            return control is Button;
        }

        /// <summary>Closes the open dialogs, as a person leaving does.</summary>
        public static void CloseAll()
        {
            try
            {
                Form form = Open();
                if (form != null)
                {
                    Do(form, form.Close);
                }
            }
            catch (Exception)
            {
                // it closed meanwhile
            }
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
