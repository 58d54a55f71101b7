// Stand-in for Acr.UserDialogs: loadings are kept for the host to show; alerts and prompts go through the Forms page.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Clear, Gradient, None }

    public interface IProgressDialog : IDisposable
    {
        string Title { get; }
        bool IsShowing { get; }
        void Show();
        void Hide();
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        IDisposable Alert(string message, string title = null, string okText = null);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "");
    }

    public class OpenDialog : IDisposable
    {
        readonly TaskCompletionSource<PromptResult> done = new TaskCompletionSource<PromptResult>();

        internal OpenDialog(string title, string message, string okText, string cancelText, string placeholder, bool prompt)
        {
            Title = title;
            Message = message;
            OkText = okText;
            CancelText = cancelText;
            Placeholder = placeholder;
            IsPrompt = prompt;
        }

        public string Title { get; }
        public string Message { get; }
        public string OkText { get; }
        public string CancelText { get; }
        public string Placeholder { get; }
        public bool IsPrompt { get; }
        public Task<PromptResult> Result => done.Task;

        public void Answer(bool ok, string text = null)
        {
            lock (UserDialogs.open) UserDialogs.open.Remove(this);
            done.TrySetResult(new PromptResult(ok, ok ? text ?? "" : null));
        }

        /// <summary>
        /// This only settles the result as cancelled and removes the dialog from Open. An alert
        /// already shown through the Forms page stays on screen, while the library's returned
        /// disposable dismisses it.
        /// </summary>
        public void Dispose() => Answer(false);
    }

    public static class UserDialogs
    {
        internal static readonly List<ProgressDialog> loadings = new List<ProgressDialog>();
        internal static readonly List<OpenDialog> open = new List<OpenDialog>();

        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();
        public static object Activity { get; private set; }

        // Dialogs belong to the activity that showed them: a new activity starts with none.
        public static void Init(object activity)
        {
            Activity = activity;
            lock (loadings) loadings.Clear();
            lock (open) open.Clear();
        }

        public static string LoadingText { get { lock (loadings) return loadings.Count == 0 ? null : loadings[loadings.Count - 1].Title ?? ""; } }

        public static IList<OpenDialog> Open { get { lock (open) return open.ToArray(); } }

        internal static OpenDialog Show(OpenDialog d)
        {
            Console.Error.WriteLine($"[UserDialogs] {(d.IsPrompt ? "prompt" : "alert")} {d.Title}: {d.Message}");
            var page = Application.Current?.MainPage;
            if (page == null)
            {
                lock (open) open.Add(d);
                return d;
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (d.IsPrompt)
                {
                    var text = await page.DisplayPromptAsync(d.Title, d.Message, d.OkText, d.CancelText, d.Placeholder);
                    d.Answer(text != null, text);
                }
                else
                {
                    await page.DisplayAlert(d.Title, d.Message, d.OkText);
                    d.Answer(true);
                }
            });
            return d;
        }
    }

    class ProgressDialog : IProgressDialog
    {
        public ProgressDialog(string title) => Title = title;

        public string Title { get; }
        public bool IsShowing { get; private set; }

        public void Show()
        {
            lock (UserDialogs.loadings)
                if (!IsShowing) { UserDialogs.loadings.Add(this); IsShowing = true; }
        }

        public void Hide()
        {
            lock (UserDialogs.loadings) { UserDialogs.loadings.Remove(this); IsShowing = false; }
        }

        public void Dispose() => Hide();
    }

    class UserDialogsImpl : IUserDialogs
    {
        /// <summary>
        /// No spinner is drawn: a shown dialog only joins UserDialogs.loadings for LoadingText, and
        /// onCancel, cancelText and maskType are ignored, whereas the library displays a loading
        /// overlay with an optional cancel button.
        /// </summary>
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            var p = new ProgressDialog(title);
            if (show)
                p.Show();
            return p;
        }

        public IDisposable Alert(string message, string title = null, string okText = null) =>
            UserDialogs.Show(new OpenDialog(title, message, okText ?? "Ok", null, null, false));

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "") =>
            UserDialogs.Show(new OpenDialog(title, message, okText ?? "Ok", cancelText ?? "Cancel", placeholder, true)).Result;
    }
}
