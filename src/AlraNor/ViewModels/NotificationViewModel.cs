using System.Windows.Forms;
using AlraNor.Common.Wpf.Mvvm;
using ReactiveUI;

namespace AlraNor.ViewModels
{
    /// <summary>
    /// Shows a MessageDialog: its title, text and one button per answer its button set offers.
    /// Answering runs the dialog's action for that answer and closes the popup.
    /// </summary>
    public class NotificationViewModel : PopupWindowViewModel, INotificationViewModel
    {
        private MessageDialog dialog;

        /// <summary>
        /// Title and Notification read the dialog directly, so they throw until Configure has run.
        /// </summary>
        public string Title => dialog.Title;

        public string Notification => dialog.Notification;

        public DialogResult[] Answers { get; private set; }

        public ReactiveCommand<DialogResult, System.Reactive.Unit> AnswerCommand { get; private set; }

        public override void Configure(object viewModelInfo)
        {
            // Any other type throws InvalidCastException. A null passes the cast and then fails on
            // GetButtons.
            dialog = (MessageDialog)viewModelInfo;
            Answers = GetAnswers(dialog.GetButtons());
            AnswerCommand = ReactiveCommand.Create<DialogResult>(Answer);
            OnInitialized();
        }

        /// <summary>
        /// The action runs before the popup closes. If it throws, OnClosed is never reached.
        /// </summary>
        public void Answer(DialogResult result)
        {
            dialog.Answer(result);
            OnClosed();
        }

        private static DialogResult[] GetAnswers(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                // OK, and any value not listed above, get a single OK answer.
                default:
                    return new[] { DialogResult.OK };
            }
        }
    }
}
