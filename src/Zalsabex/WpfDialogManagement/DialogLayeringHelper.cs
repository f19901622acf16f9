/*
 * Shows each DialogBaseControl in its own popup centred on the parent, inside a half-transparent
 * dark layer sized to the parent, and keeps the dialog-to-popup map that HideDialog uses to close
 * the right popup.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Zalsabex.WpfDialogManagement
{
    /// <summary>
    /// Lays dialogs over the parent in a popup, which, being a window of its own, also covers
    /// hosted WinForms content such as the browser.
    /// </summary>
    internal class DialogLayeringHelper : IDialogHost
    {
        private readonly ContentControl parent;
        private readonly Dictionary<DialogBaseControl, Popup> popups = new Dictionary<DialogBaseControl, Popup>();

        public DialogLayeringHelper(ContentControl parent)
        {
            this.parent = parent;
        }

        public void ShowDialog(DialogBaseControl dialog)
        {
            // Sized once from the parent's current size; it does not follow later resizes.
            Grid layer = new Grid
            {
                Width = parent.ActualWidth,
                Height = parent.ActualHeight,
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0))
            };
            layer.Children.Add(dialog);
            // StaysOpen keeps the popup up when clicks or focus go elsewhere; HideDialog is what
            // closes it.
            Popup popup = new Popup
            {
                Child = layer,
                PlacementTarget = parent,
                Placement = PlacementMode.Center,
                AllowsTransparency = true,
                StaysOpen = true
            };
            popups[dialog] = popup;
            popup.IsOpen = true;
        }

        public void HideDialog(DialogBaseControl dialog)
        {
            Popup popup;
            // A dialog not in the map is ignored, so hiding twice does nothing.
            if (popups.TryGetValue(dialog, out popup))
            {
                popups.Remove(dialog);
                popup.IsOpen = false;
                popup.Child = null;
            }
        }

        public FrameworkElement GetCurrentContent()
        {
            // Null when the parent's content is not a FrameworkElement.
            return parent.Content as FrameworkElement;
        }
    }
}
