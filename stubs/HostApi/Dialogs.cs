// Stand-in for the host's modeless dialogs. ShowModelessDialog shows the form (a real window) and
// runs its message loop until it closes.
// The stand-in host has no mouse or keyboard for the window: while the dialog is open, each input
// line stands in for them. "btnName" clicks that button; "name=value" types into a text box, picks
// a combo box item or ticks a check box (true/false); "CLOSE" (or the end of input) closes the
// form. Prompts raised by a click read the lines after it, as usual. After each line, the
// controls whose text or colour changed are shown as console lines.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using StandIn;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static void ShowModelessDialog(Form formToShow)
        {
            var shown = new Dictionary<Control, string>();
            var timer = new Timer { Interval = 1 };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                HostIO.Out.Write($"\n{formToShow.Text}> ");
                var line = HostIO.ReadLine();
                if (line == null || line.Trim().ToUpperInvariant() == "CLOSE")
                {
                    formToShow.Close();
                    return;
                }
                try
                {
                    Act(formToShow, line.Trim());
                }
                catch (System.Exception ex)
                {
                    HostIO.Out.Write("\n" + ex.Message);
                }
                Show(formToShow, shown, false);
                if (formToShow.Visible)
                    timer.Start();
            };
            formToShow.Shown += (sender, e) =>
            {
                Show(formToShow, shown, true);
                timer.Start();
            };
            System.Windows.Forms.Application.Run(formToShow);
            timer.Dispose();
        }

        private static void Act(Form form, string line)
        {
            var equals = line.IndexOf('=');
            var name = equals < 0 ? line : line.Substring(0, equals).Trim();
            var value = equals < 0 ? null : line.Substring(equals + 1).Trim();
            var control = name.Length == 0 ? null : form.Controls.Find(name, true).FirstOrDefault();
            if (control == null || !control.Enabled)
                HostIO.Out.Write(name.Length == 0 ? "" : $"\n{name}: no such control, or it is disabled.");
            else if (value == null)
                (control as Button)?.PerformClick();
            else if (control is ComboBox comboBox)
                comboBox.SelectedIndex = comboBox.Items.Cast<object>().Select(comboBox.GetItemText).ToList().IndexOf(value);
            else if (control is CheckBox checkBox)
                checkBox.Checked = value.ToLowerInvariant() == "true";
            else
                control.Text = value;
        }

        /// <summary>
        /// Shows "name: value" for each text box, combo box (with its items the first time), check
        /// box and label whose value changed; labels are left out the first time. A label's colour,
        /// where it is not its parent's, follows in brackets.
        /// </summary>
        private static void Show(Form form, Dictionary<Control, string> shown, bool first)
        {
            foreach (var control in All(form))
            {
                string value;
                if (control is CheckBox checkBox)
                    value = checkBox.Checked ? "true" : "false";
                else if (control is TextBox || control is ComboBox)
                    value = control.Text;
                else if (control is Label)
                    value = control.Text + (control.ForeColor != control.Parent.ForeColor ? $" [{control.ForeColor.Name}]" : "");
                else
                    continue;
                shown.TryGetValue(control, out var old);
                shown[control] = value;
                if (value != (old ?? "") && !(first && control is Label))
                    HostIO.Out.Write($"\n  {control.Name}: {value}" +
                        (first && control is ComboBox c ? " (" + string.Join(", ", c.Items.Cast<object>().Select(c.GetItemText)) + ")" : ""));
            }
        }

        private static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
