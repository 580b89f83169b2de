using System;
using System.Windows.Forms;

namespace AlraNor.ViewModels
{
    /// <summary>
    /// Content of a message popup: title, text, the buttons offered and the action run for each
    /// answer.
    /// </summary>
    public class MessageDialog
    {
        private MessageBoxButtons buttons;
        private Action okAction;
        private Action cancelAction;
        private Action yesAction;

        public string Title { get; set; }

        public string Notification { get; set; }

        public void SetButtons(MessageBoxButtons buttons) => this.buttons = buttons;

        public MessageBoxButtons GetButtons() => this.buttons;

        public void SetOkAction(Action action) => this.okAction = action;

        public void SetCancelAction(Action action) => this.cancelAction = action;

        public void SetYesAction(Action action) => this.yesAction = action;

        /// <summary>
        /// Runs the action set for the user's answer; an answer with no action (No, or none set)
        /// runs nothing.
        /// </summary>
        public void Answer(DialogResult result)
        {
            var action = result == DialogResult.OK ? this.okAction
                         : result == DialogResult.Cancel ? this.cancelAction
                         : result == DialogResult.Yes ? this.yesAction
                         : null;
            action?.Invoke();
        }
    }
}
