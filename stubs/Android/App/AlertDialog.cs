// Stand-in for android.app.Dialog and AlertDialog: a dialog over the activity. Shown dialogs are
// kept in Android.Host.Phone.Dialogs and reported (area "dialog"); the person's answer comes from
// the host (Phone.AnswerDialog / Phone.CancelDialog), which runs the button's handler on the main
// thread and closes the dialog.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Host;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public string Title { get; private set; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void SetCanceledOnTouchOutside(bool cancel)
        {
            if (cancel)
                Cancelable = true;
        }

        public virtual void Show()
        {
            if (IsShowing)
                return;
            // A window needs a live activity; Android refuses one for a destroyed activity.
            if (Context is Activity activity && activity.IsDestroyed)
            {
                Phone.Report("dialog", $"not shown, its activity is gone: {Describe()}");
                return;
            }
            IsShowing = true;
            lock (Phone.Dialogs)
            {
                Phone.Dialogs.Add(this);
            }
            Phone.Report("dialog", $"shown {Describe()}");
        }

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            lock (Phone.Dialogs)
            {
                Phone.Dialogs.Remove(this);
            }
            Phone.Report("dialog", $"closed \"{Title}\"");
        }

        public void Cancel()
        {
            Dismiss();
        }

        internal virtual string Describe() => $"\"{Title}\"";
    }

    public class AlertDialog : Dialog
    {
        private readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context) : base(context)
        {
        }

        public string Message { get; private set; }

        public void SetMessage(string message)
        {
            Message = message;
        }

        /// <summary>The positive button (BUTTON_POSITIVE), as the old setButton did.</summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Positive, text, handler);

        /// <summary>The negative button (BUTTON_NEGATIVE), as the old setButton2 did.</summary>
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(DialogButtonType.Negative, text, handler);

        public void SetButton(DialogButtonType whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            _buttons[whichButton] = (text, handler);
        }

        /// <summary>The buttons' texts, positive first.</summary>
        public IEnumerable<string> ButtonTexts
        {
            get
            {
                foreach (var which in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral })
                {
                    if (_buttons.TryGetValue(which, out var button))
                        yield return button.Text;
                }
            }
        }

        /// <summary>The person taps a button, by its text or "positive"/"negative"/"neutral"; true when there is one.</summary>
        internal bool Click(string button)
        {
            foreach (var pair in _buttons)
            {
                if (string.Equals(pair.Value.Text, button, StringComparison.OrdinalIgnoreCase) || string.Equals(pair.Key.ToString(), button, StringComparison.OrdinalIgnoreCase))
                {
                    Phone.Report("dialog", $"clicked \"{pair.Value.Text}\"");
                    pair.Value.Handler?.Invoke(this, new DialogClickEventArgs((int)pair.Key));
                    Dismiss();
                    return true;
                }
            }
            return false;
        }

        internal override string Describe() => $"\"{Title}\" \"{Message}\" [{string.Join(", ", ButtonTexts)}]";

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;

            public Builder(Context context)
            {
                _context = context;
            }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context);
                return dialog;
            }
        }
    }
}
