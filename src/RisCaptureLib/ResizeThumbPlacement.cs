/*
 * Names the eight resize-handle positions on a rectangle's corners and edge midpoints, plus None
 * for no handle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RisCaptureLib
{
    /// <summary>
    /// <para>描述位置的Flag</para>
    /// </summary>
    internal enum ResizeThumbPlacement
    {
        None, LeftTop, TopCenter, RightTop, RightCenter, RightBottom, BottomCenter, LeftBottom, LeftCenter
    }
}
