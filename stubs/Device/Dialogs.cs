// Stand-in for the phone: the dialogs the platform draws over the app (Xamarin.Forms DisplayAlert and the
// Acr.UserDialogs loading messages and alerts), kept as screen lines; `ok` / `cancel` answer the oldest alert.
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    sealed class Dialog
    {
        public string Line;
        public bool IsLoading;
        public Action<bool> Answer;
    }

    sealed class Dialogs : IUserDialogs
    {
        readonly List<Dialog> open = new List<Dialog>();

        public Dialog[] Open
        {
            get { lock (open) return open.ToArray(); }
        }

        // A loading message under an alert waits for the alert's answer, so it doesn't count as work under way.
        public bool IsLoading => Open.Any(d => d.IsLoading) && !Open.Any(d => !d.IsLoading);

        // The oldest alert takes the answer: ok presses its accept button (its only button when it has one),
        // cancel its cancel button.
        public bool AnswerOldest(bool accept)
        {
            Dialog alert;
            lock (open)
                alert = open.FirstOrDefault(d => !d.IsLoading);
            if (alert == null)
                return false;
            Remove(alert);
            alert.Answer(accept);
            return true;
        }

        public void ShowAlert(AlertArguments arguments)
        {
            var buttons = arguments.Accept == null ? arguments.Cancel : arguments.Accept + " / " + arguments.Cancel;
            Add(new Dialog
            {
                Line = $"[alert] {Join(arguments.Title, arguments.Message)} [{buttons}]",
                Answer = accept => arguments.SetResult(arguments.Accept != null && accept)
            });
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var dialog = new Dialog { Line = "[loading] " + (title ?? ""), IsLoading = true };
            if (show)
                Add(dialog);
            return new Handle(() => Remove(dialog));
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            var dialog = new Dialog { Line = $"[alert] {Join(title, message)} [{okText ?? "OK"}]" };
            dialog.Answer = accept => { };
            Add(dialog);
            return new Handle(() => Remove(dialog));
        }

        void Add(Dialog dialog)
        {
            lock (open)
                open.Add(dialog);
        }

        void Remove(Dialog dialog)
        {
            lock (open)
                open.Remove(dialog);
        }

        static string Join(string title, string message) =>
            string.IsNullOrEmpty(title) ? message : string.IsNullOrEmpty(message) ? title : title + ": " + message;

        sealed class Handle : IProgressDialog
        {
            Action dispose;
            public Handle(Action dispose) { this.dispose = dispose; }
            public void Dispose()
            {
                dispose?.Invoke();
                dispose = null;
            }
        }
    }
}
