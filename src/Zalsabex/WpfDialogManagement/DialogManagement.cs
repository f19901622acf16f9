using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Zalsabex.WpfDialogManagement.Contracts;
using Zalsabex.WpfDialogManagement.ViewModels;
using Button = System.Windows.Controls.Button;
using ContentControl = System.Windows.Controls.ContentControl;
using Orientation = System.Windows.Controls.Orientation;
using ProgressBar = System.Windows.Controls.ProgressBar;

namespace Zalsabex.WpfDialogManagement
{
    /// <summary>
    /// Used to control the behavior, how a button click affects the dialog visibility
    /// </summary>
    public enum DialogCloseBehavior
    {
        /// <summary>
        /// The dialog disappears automatically when one of the action buttons handled a click
        /// </summary>
        AutoCloseOnButtonClick,

        /// <summary>
        /// The Dialog has to be closed explicitely by a call to CloseDialog
        /// </summary>
        ExplicitClose
    }

    /// <summary>
    /// Used to specify which actions are supported by a dialog using the DialogManagement
    /// </summary>
    public enum DialogMode
    {
        /// <summary>
        /// No actions are supported by the dialog(probably closed automatically or by some generic actions like pressing Escape)
        /// </summary>
        None,

        /// <summary>
        /// Dialog can be closed with an ok action
        /// </summary>
        Ok,

        /// <summary>
        /// Dialog can be closed with a cancel action
        /// </summary>
        Cancel,

        /// <summary>
        /// Dialog can be closed with an ok or a cancel action
        /// </summary>
        OkCancel,

        /// <summary>
        /// Dialogs can be closed with a yes or a no action
        /// </summary>
        YesNo,

        /// <summary>
        /// Dialogs can be closed with a yes, no or a cancel action
        /// </summary>
        YesNoCancel
    }

    /// <summary>
    /// Describes the result given by the dialog which is based on the button clicked by the user
    /// </summary>
    public enum DialogResultState
    {
        /// <summary>
        /// The dialog was closed in a none standard way. Maybe the user pressed escape to close it
        /// or an exception accoured during the dialogs execution
        /// </summary>
        Undefined,

        /// <summary>
        /// The ok button was pressed by the user
        /// </summary>
        Ok,

        /// <summary>
        /// The cancel button was pressed by the user
        /// </summary>
        Cancel,

        /// <summary>
        /// The yes button was pressed by the user
        /// </summary>
        Yes,

        /// <summary>
        /// The no button was pressed by the user
        /// </summary>
        No
    }

    /// <summary>
    /// Abstract the IDialog implementation by providing a host for the dialog (Panel where the dialog is shown).
    /// </summary>
    internal interface IDialogHost
    {
        /// <summary>
        /// Shows a dialog control in the dialogs host
        /// </summary>
        void ShowDialog(DialogBaseControl dialog);

        /// <summary>
        /// Hides a dialog control from the dialogs host
        /// </summary>
        void HideDialog(DialogBaseControl dialog);

        FrameworkElement GetCurrentContent();
    }
}
