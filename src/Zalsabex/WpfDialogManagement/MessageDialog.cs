/*
 * Holds the texts and the Ok and Cancel actions of one message dialog. On Show it builds a
 * DialogBaseControl over the shared host, using the mode fixed at construction.
 */
using System;
using System.Windows.Threading;
using Zalsabex.WpfDialogManagement.Contracts;

namespace Zalsabex.WpfDialogManagement
{
    internal class MessageDialog : IMessageDialog
    {
        private readonly IDialogHost dialogHost;
        private readonly Dispatcher dispatcher;
        private readonly DialogMode mode;

        public MessageDialog(IDialogHost dialogHost, Dispatcher dispatcher, DialogMode mode, string message)
        {
            this.dialogHost = dialogHost;
            this.dispatcher = dispatcher;
            this.mode = mode;
            Message = message;
        }

        public string Caption { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; }

        public string CancelText { get; set; }

        public Action Ok { get; set; }

        public Action Cancel { get; set; }

        public void Show()
        {
            // Dispatcher.Invoke blocks the caller until the control has been built and handed to
            // the host. WPF controls must be created on the dispatcher's own thread, so this is
            // what lets Show be called from a worker thread.
            dispatcher.Invoke(() => dialogHost.ShowDialog(new DialogBaseControl(dialogHost, this, mode)));
        }
    }
}
