using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Answers the modal dialogs a handler opens, in order: a Windows Forms timer finds the open
    /// form each answer is for and acts on it.
    /// </summary>
    static class Modal
    {
        public static void Answer(params Func<Form, bool>[] answers)
        {
            var queue = new Queue<Func<Form, bool>>(answers);
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (queue.Count > 0 && form.Visible && queue.Peek()(form))
                    {
                        queue.Dequeue();
                        break;
                    }
                }
                if (queue.Count == 0)
                    timer.Dispose();
            };
            timer.Start();
        }

        public static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        /// <summary>Clicks the button with this text on a form of type T.</summary>
        public static Func<Form, bool> Click<T>(string button) where T : Form
        {
            return form => form is T && Press(form, button);
        }

        /// <summary>Clicks a button of Mono's message box.</summary>
        public static Func<Form, bool> MessageBox(string button)
        {
            return form => form.GetType().Name == "MessageBoxForm" && Press(form, button);
        }

        /// <summary>Gives a file name to Mono's open or save dialog and confirms it.</summary>
        public static Func<Form, bool> FileDialog(string path)
        {
            return form =>
            {
                if (form.GetType().Name != "DialogForm")
                    return false;
                All(form).OfType<ComboBox>().First(x => x.GetType() == typeof(ComboBox) && x.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                return Press(form, "Save") || Press(form, "Open");
            };
        }

        /// <summary>Closes a form of type T, noting that it was open.</summary>
        public static Func<Form, bool> Close<T>(List<Form> seen) where T : Form
        {
            return form =>
            {
                if (!(form is T))
                    return false;
                seen.Add(form);
                form.Close();
                return true;
            };
        }

        private static bool Press(Form form, string text)
        {
            Button button = All(form).OfType<Button>().FirstOrDefault(x => x.Text == text);
            button?.PerformClick();
            return button != null;
        }
    }
}
