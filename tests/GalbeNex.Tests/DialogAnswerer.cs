using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

// The add-in's dialogs and the shared Globals allow one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GalbeNex.Tests
{
    /// <summary>
    /// Answers the add-in's modal dialogs as a person would, from its own thread: waits for an
    /// open dialog whose title or message contains the given text, types into its text boxes (in
    /// tab order) and presses the named button (a check box is toggled, a radio button chosen).
    /// Steps run in the order given. A dialog nobody answers is closed after Wait, so a test
    /// never hangs; Answered lists what was done, for the test to check.
    /// </summary>
    internal sealed class DialogAnswerer : IDisposable
    {
        public static TimeSpan Wait = TimeSpan.FromSeconds(15);

        private readonly Queue<string[]> _steps = new Queue<string[]>();
        private readonly Dictionary<Form, DateTime> _pressed = new Dictionary<Form, DateTime>();
        private readonly List<string> _answered = new List<string>();
        private readonly Thread _thread;
        private volatile bool _stop;

        public DialogAnswerer()
        {
            _thread = new Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        /// <summary>"dialog -> button" for each step done, "unanswered: dialog" for each closed.</summary>
        public IList<string> Answered
        {
            get { lock (_answered) return _answered.ToList(); }
        }

        public DialogAnswerer Press(string dialog, string button, params string[] typed)
        {
            lock (_steps) _steps.Enqueue(new[] { dialog, button }.Concat(typed).ToArray());
            return this;
        }

        public void Dispose()
        {
            _stop = true;
            _thread.Join();
        }

        /// <summary>The text a dialog shows: its title, and a message box's message.</summary>
        public static string TextOf(Form form)
        {
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return form.Text + "\n" + (message == null ? "" : message.GetValue(form));
        }

        private void Run()
        {
            DateTime since = DateTime.Now;
            while (!_stop)
            {
                Thread.Sleep(100);
                Form[] open;
                try
                {
                    open = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !f.IsDisposed).ToArray();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                string[] step;
                lock (_steps) step = _steps.Count > 0 ? _steps.Peek() : null;
                Form form = step == null ? null : open.FirstOrDefault(f => Waiting(f) && TextOf(f).Contains(step[0]));
                Action press = null;
                try
                {
                    press = form == null ? null : (Action)form.Invoke(new Func<Action>(() => Prepare(form, step)));
                }
                catch (Exception)
                {
                    // the dialog closed meanwhile
                }
                if (press != null)
                {
                    // Pressed asynchronously, as the press may open the next dialog.
                    form.BeginInvoke(press);
                    lock (_steps) _steps.Dequeue();
                    lock (_answered) _answered.Add(step[0] + " -> " + step[1]);
                    since = DateTime.Now;
                }
                else if (open.Any(Waiting) && DateTime.Now - since > Wait)
                {
                    foreach (Form left in open.Where(Waiting))
                    {
                        lock (_answered) _answered.Add("unanswered: " + TextOf(left));
                        _pressed[left] = DateTime.Now;
                        left.BeginInvoke(new Action(left.Close));
                    }
                    since = DateTime.Now;
                }
                else if (open.Length == 0)
                {
                    since = DateTime.Now;
                }
            }
        }

        /// <summary>Types into the dialog and returns the press of its button, or null.</summary>
        private Action Prepare(Form form, string[] step)
        {
            List<Control> controls = new List<Control>();
            Collect(form, controls);
            ButtonBase button = controls.OfType<ButtonBase>().FirstOrDefault(b => b.Enabled && b.Text.Replace("&", "") == step[1]);
            if (button == null)
            {
                return null;
            }
            TextBox[] boxes = controls.OfType<TextBox>().Where(t => t.Visible && t.Enabled).ToArray();
            for (int i = 2; i < step.Length && i - 2 < boxes.Length; i++)
            {
                boxes[i - 2].Text = step[i];
            }
            if (button is CheckBox)
            {
                return () => ((CheckBox)button).Checked = !((CheckBox)button).Checked;
            }
            if (button is RadioButton)
            {
                return () => ((RadioButton)button).Checked = true;
            }
            _pressed[form] = DateTime.Now;
            return ((Button)button).PerformClick;
        }

        /// <summary>A dialog is taken as closing for a second after a button on it was pressed.</summary>
        private bool Waiting(Form form)
        {
            DateTime pressed;
            return !_pressed.TryGetValue(form, out pressed) || DateTime.Now - pressed > TimeSpan.FromSeconds(1);
        }

        private static void Collect(Control parent, List<Control> controls)
        {
            foreach (Control c in parent.Controls.Cast<Control>().OrderBy(c => c.TabIndex))
            {
                controls.Add(c);
                Collect(c, controls);
            }
        }
    }
}
