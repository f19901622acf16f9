/*
 * Builds message dialogs over a WPF content control. The constructor wraps the parent in a
 * DialogLayeringHelper that serves as the shared dialog host. Each dialog it creates gets that
 * host and the given dispatcher, so it can be shown from any thread.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using Zalsabex.WpfDialogManagement.Contracts;

namespace Zalsabex.WpfDialogManagement
{
    public class DialogManager
    {
        private readonly IDialogHost dialogHost;
        private readonly Dispatcher dispatcher;

        public DialogManager(ContentControl parent, Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            dialogHost = new DialogLayeringHelper(parent);
        }

        public IMessageDialog CreateMessageDialog(string message, DialogMode mode)
        {
            return new MessageDialog(dialogHost, dispatcher, mode, message);
        }
    }
}

namespace Zalsabex.WpfDialogManagement.ViewModels
{
}
