// Stands in for Android's dialog windows: the AlertDialog Forms shows for Page.DisplayAlert
// (sent through MessagingCenter "Xamarin.SendAlert") and the system prompts Android shows over the
// app (permission requests). Open dialogs are printed on the screen and answered by their buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BrasaBex.Droid.Platform
{
    public class OpenDialog
    {
        private readonly Action<string> answer;

        public OpenDialog(string kind, string title, string message, IList<string> buttons, Action<string> answer)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons;
            this.answer = answer;
        }

        /// <summary>
        /// "alert" for the app's alerts, "system" for Android's own prompts.
        /// </summary>
        public string Kind { get; }

        public string Title { get; }

        public string Message { get; }

        public IList<string> Buttons { get; }

        /// <summary>
        /// The button Android's back key answers with (the cancel or refusing button).
        /// </summary>
        public string BackButton { get; set; }

        internal void Answer(string button) => answer(button);

        public override string ToString()
        {
            var text = string.IsNullOrEmpty(Title) ? Message : string.IsNullOrEmpty(Message) ? Title : Title + ": " + Message;
            return Kind + ": " + text + " " + string.Join(" ", Buttons.Select(b => "[" + b + "]"));
        }
    }

    public class Dialogs
    {
        private readonly List<OpenDialog> open = new List<OpenDialog>();
        private readonly object gate = new object();

        public Dialogs()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => ShowAlert(arguments));
        }

        /// <summary>
        /// The dialogs of the running host; services the container builds reach it through here.
        /// </summary>
        public static Dialogs Current { get; set; }

        public OpenDialog Top
        {
            get
            {
                lock (gate)
                {
                    return open.LastOrDefault();
                }
            }
        }

        public void Detach() => MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);

        /// <summary>
        /// Shows a system prompt and completes with the button the user answers; the first button
        /// is the refusing one, which Android's back key answers.
        /// </summary>
        public Task<string> ShowSystemPrompt(string title, string message, params string[] buttons)
        {
            var answered = new TaskCompletionSource<string>();
            Add(new OpenDialog("system", title, message, buttons, button => answered.TrySetResult(button))
            {
                BackButton = buttons.First()
            });
            return answered.Task;
        }

        /// <summary>
        /// Answers the top dialog with the button whose text matches; false when none does.
        /// </summary>
        public bool Answer(string button)
        {
            var dialog = Top;
            var match = dialog?.Buttons.FirstOrDefault(b => string.Equals(b?.Trim(), button.Trim(), StringComparison.OrdinalIgnoreCase));
            if (match == null)
            {
                return false;
            }

            Close(dialog, match);
            return true;
        }

        /// <summary>
        /// Android's back key on a dialog: it is cancelled.
        /// </summary>
        public bool Cancel()
        {
            var dialog = Top;
            if (dialog == null)
            {
                return false;
            }

            Close(dialog, dialog.BackButton);
            return true;
        }

        private void ShowAlert(AlertArguments arguments)
        {
            var buttons = new List<string>();
            if (arguments.Cancel != null)
            {
                buttons.Add(arguments.Cancel);
            }

            if (arguments.Accept != null)
            {
                buttons.Add(arguments.Accept);
            }

            Add(new OpenDialog("alert", arguments.Title, arguments.Message, buttons,
                button => arguments.SetResult(button != null && button == arguments.Accept))
            {
                BackButton = arguments.Cancel
            });
        }

        private void Add(OpenDialog dialog)
        {
            lock (gate)
            {
                open.Add(dialog);
            }
        }

        private void Close(OpenDialog dialog, string button)
        {
            lock (gate)
            {
                open.Remove(dialog);
            }

            dialog.Answer(button);
        }
    }
}
