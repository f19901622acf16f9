/*
 * A canvas where clicks place note text boxes. A mouse down either ends the current edit by moving
 * focus to a hidden, borderless box at the top-left, or creates a new box at the click point in
 * the EditCanvasCfg colour and font. Boxes are kept in order so that undo removes the newest.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace LePaint
{
    public class TextLayer : Canvas
    {
        /// <summary>
        /// Boxes in creation order, and undo takes them from the end.
        /// </summary>
        List<TextBox> textBoxList = new List<TextBox>();
        TextBox tbForFocus = new TextBox();

        public TextLayer()
        {
            init();
        }

        private void init()
        {
            tbForFocus.BorderThickness = new Thickness(0,0,0,0);
            tbForFocus.Background = Brushes.Transparent;
            tbForFocus.SetValue(Canvas.LeftProperty, 0d);
            tbForFocus.SetValue(Canvas.TopProperty, 0d);
            this.Children.Add(tbForFocus);
        }

        public void TextLayer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click made while typing only leaves the box, so a second click is needed to place
            // a new one.
            if (this.hasTextBoxEditing() == true)
            {
                this.SetTextBoxFocusNoCursor();
            }
            else
            {

                this.addTextBox(e.GetPosition(this));
            }
        }

        public void addTextBox(Point topLeft)
        {
            TextBox tb = new TextBox();
            tb.BorderBrush = EditCanvasCfg.CurrentBrushColor;
            tb.TextWrapping = TextWrapping.Wrap;
            // Keeps the box inside the window: with a width of 800 and a click at X 300, the box
            // can grow to 500.
            tb.MaxWidth = EditCanvasWnd.Self.Width - topLeft.X;
            tb.MaxHeight = EditCanvasWnd.Self.Height - topLeft.Y;
            tb.Style = this.FindResource("DashedTextBoxStyle") as Style;
            // The template is applied first so that its inner box named tb can be looked up below.
            tb.ApplyTemplate();
            tb.SetValue(Canvas.LeftProperty, topLeft.X);
            tb.SetValue(Canvas.TopProperty, topLeft.Y);
            Children.Add(tb);
            textBoxList.Add(tb);
            TextBox t1 = sellario.Function.GetChildObject<TextBox>(tb, "tb");
            t1.FontSize = EditCanvasCfg.CurrentFont.Size;
            t1.Foreground = EditCanvasCfg.CurrentBrushColor;
            t1.Focus();
        }

        public void undo()
        {
            int count = textBoxList.Count;
            if (count > 0)
            {
                // The box is hidden but stays among Children. Once it leaves the list,
                // hasTextBoxEditing no longer checks it.
                textBoxList[count - 1].Visibility = Visibility.Hidden;
                textBoxList.RemoveAt(count - 1);
            }
        }

        public void SetTextBoxFocusNoCursor()
        {
            // A hidden element cannot take focus, so the box is shown just long enough to take it,
            // then hidden so that no caret appears.
            tbForFocus.Visibility = Visibility.Visible;
            tbForFocus.Focus();
            tbForFocus.Visibility = Visibility.Hidden;
        }

        public bool hasTextBoxEditing()
        {
            foreach (TextBox t in textBoxList)
            {
                TextBox t1 = sellario.Function.GetChildObject<TextBox>(t, "tb");
                if (t1.IsFocused)
                {
                    return true;
                }
            }
            return false;
        }

        public void textLayerMouseMove(object sender, MouseEventArgs e)
        { }
    }
}
