using System;

namespace Zalsabex.WpfDialogManagement.Contracts
{
    public interface IDialog
    {
        string Caption { get; set; }

        string OkText { get; set; }

        string CancelText { get; set; }

        Action Ok { get; set; }

        Action Cancel { get; set; }

        void Show();
    }

    /// <summary>
    /// Interface that describes a dialog, which is able to display plain messages
    /// using a DialogManager
    /// </summary>
    public interface IMessageDialog : IDialog
    {
        /// <summary>
        /// Gets/Sets the message that is displayed in the dialog
        /// </summary>
        string Message { get; set; }
    }

    /// <summary>
    /// Describes the interface of a dialog which is able to display
    /// progresses of long running operations to the user
    /// </summary>
    public interface IProgressDialog : IWaitDialog
    {
        /// <summary>
        /// Sets the progress of the underlying operation between 0-100 percent.
        /// (Value is not synchronized with the underlying dialogelement - only a value,
        /// that will be used later on)
        /// </summary>
        int Progress { get; set; }
    }

    /// <summary>
    /// Interface that describes a dialog, which is able to wait for a background operation to finish
    /// using a DialogManager
    /// </summary>
    public interface IWaitDialog : IMessageDialog
    {
        #region properties

        /// <summary>
        /// Gets/Sets a delegate function pointer to a worker function, that is executed
        /// by the IWaitDialog.Show implementation.
        /// </summary>
        /// <remarks>
        /// This allows you to display a dialog and start the execution of the workload at
        /// the time the dialog is already visible.
        /// </remarks>
        Action WorkerReady { get; set; }

        /// <summary>
        /// Gets/Sets a boolean flag that controls the closing behavior for a wait dialog
        /// when the WorkerReady callback finished its work.
        /// </summary>
        bool CloseWhenWorkerFinished { get; set; }

        /// <summary>
        /// A message that is shown by the dialog, before WorkerReady action is registered by the user.
        /// This message is used if you listen on the worker ready events/the progress completed events in your user interface.
        /// This message is ment to be an internal message for specific user interfaces like wp7
        /// </summary>
        string ReadyMessage { get; set; }

        #endregion properties

        #region methods

        /// <summary>
        /// Shows the waitdialog and raises WorkerReady.
        /// </summary>
        /// <param name="workerMethod">method to pass to WorkerReady before showing the dialog</param>
        void Show(Action workerMethod);

        /// <summary>
        /// Allows the WorkerReady callback to be run invoked on the UI-Thread to bypass
        /// any threading/UI problems when used in worker threads.
        /// </summary>
        /// <param name="uiWorker">a method to execute</param>
        /// <remarks>
        /// Must be called at the time the dialog is visible=the WorkerReady callback is executed
        /// </remarks>
        void InvokeUICall(Action uiWorker);

        #endregion methods
    }
}
