/*
 * Builds a white, rounded, centred box showing an IMessageDialog's caption and message above a
 * right-aligned row of buttons picked by DialogMode. Each button first asks the IDialogHost to
 * hide this box and then runs the dialog's matching action, if there is one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zalsabex.WpfDialogManagement.Contracts;

namespace Zalsabex.WpfDialogManagement
{
    public class DialogBaseControl : Border
    {
        private readonly IDialogHost dialogHost;

        internal DialogBaseControl(IDialogHost dialogHost, IMessageDialog dialog, DialogMode mode)
        {
            this.dialogHost = dialogHost;
            Background = Brushes.White;
            CornerRadius = new CornerRadius(4);
            Padding = new Thickness(20);
            MinWidth = 300;
            // The box stays between 300 and 480 units wide, and the message wraps within it.
            MaxWidth = 480;
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;

            StackPanel buttons = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 16, 0, 0)
            };
            // OkCancel passes both checks, adding OK and then Cancel; a mode other than the three
            // named gets no buttons.
            if (mode == DialogMode.Ok || mode == DialogMode.OkCancel)
            {
                buttons.Children.Add(createButton(dialog.OkText, dialog.Ok));
            }
            if (mode == DialogMode.Cancel || mode == DialogMode.OkCancel)
            {
                buttons.Children.Add(createButton(dialog.CancelText, dialog.Cancel));
            }

            StackPanel root = new StackPanel();
            root.Children.Add(new TextBlock
            {
                Text = dialog.Caption,
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 10)
            });
            root.Children.Add(new TextBlock { Text = dialog.Message, TextWrapping = TextWrapping.Wrap });
            root.Children.Add(buttons);
            Child = root;
        }

        private Button createButton(string text, Action action)
        {
            Button button = new Button
            {
                Content = text,
                MinWidth = 80,
                Margin = new Thickness(8, 0, 0, 0),
                Padding = new Thickness(8, 2, 8, 2)
            };
            button.Click += (sender, e) =>
            {
                // Hiding comes before the action, so the box is gone even if the action throws; a
                // null action only hides.
                dialogHost.HideDialog(this);
                if (action != null)
                {
                    action();
                }
            };
            return button;
        }
    }
}
