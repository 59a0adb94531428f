// Stand-in of the host program: answers each dialog an add-in shows the way a person would, printing what it says.
// Unless told how to answer a dialog, the person reads it and closes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace RevitHost
{
    public sealed class DialogCloser : IDisposable
    {
        private readonly Timer _timer = new Timer() { Interval = 100 };
        private readonly HashSet<Form> _seen = new HashSet<Form>();
        private readonly Func<Form, bool> _answer;

        /// <param name="answer">Answers a dialog and returns true, or returns false to have it closed.</param>
        public DialogCloser(Func<Form, bool> answer = null)
        {
            _answer = answer;
            _timer.Tick += (sender, e) => AnswerDialogs();
            _timer.Start();
        }

        /// <summary>
        /// Each dialog shown so far: "title: text".
        /// </summary>
        public List<string> Dialogs { get; } = new List<string>();

        /// <summary>
        /// What a dialog says: a message box's text, or the texts of the form's labels.
        /// </summary>
        public static string GetText(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field != null
                ? (string)field.GetValue(form)
                : string.Join(" ", form.Controls.OfType<Label>().Select(x => x.Text));
        }

        private void AnswerDialogs()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(x => _seen.Add(x)).ToList())
            {
                Dialogs.Add($"{form.Text}: {GetText(form)}");
                Console.WriteLine($"  Dialog \"{form.Text}\": {GetText(form)}");
                if (_answer == null || !_answer(form))
                {
                    form.Close();
                }
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
