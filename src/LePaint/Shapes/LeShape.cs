/*
 * Base of every drawing item: a WPF element that takes the editor's mouse calls. The mouse
 * methods do nothing here; subclasses override what they need.
 */
using System;
using System.Windows;
using System.Windows.Input;
using LePaint.Controller;

namespace LePaint.Shapes
{
    public class LeShape : FrameworkElement, IShape
    {
        public LeShape()
        {
        }

        public bool Selected { get; set; }

        public new virtual void MouseDown(Object sender, MouseButtonEventArgs e)
        {
        }

        public new virtual void MouseMove(Object sender, MouseEventArgs e)
        {
        }

        public new virtual void MouseUp(Object sender, MouseButtonEventArgs e)
        {
        }

        public virtual void DrawMouseDown(MouseButtonEventArgs e)
        {
        }

        public virtual void DrawMouseMove(MouseEventArgs e)
        {
        }
    }
}
