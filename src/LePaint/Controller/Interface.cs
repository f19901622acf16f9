using System;
using System.Windows.Input;

namespace LePaint.Controller
{
    public enum ShapeStyle
    {
        Sqaure = 0,
        Round = 1,
        Circle = 2,
        DashedRound = 3
    }

    /// <summary>
    /// ICanvas
    /// </summary>
    public interface ICanvas
    {
        /// <summary>
        /// 鼠标按下
        /// </summary>
        ///  <param name="sender"></param>
        ///  <param name="e"></param>
        void MouseDown(Object sender, MouseButtonEventArgs e);

        /// <summary>
        /// 鼠标移动
        /// </summary>
        ///  <param name="sender"></param>
        ///  <param name="e"></param>
        void MouseMove(Object sender, MouseEventArgs e);

        /// <summary>
        /// 鼠标松开
        /// </summary>
        ///  <param name="sender"></param>
        ///  <param name="e"></param>
        void MouseUp(Object sender, MouseButtonEventArgs e);

        /// <summary>
        ///     保存
        /// </summary>
        ///  <param name="fileName">The file name.</param>
        void Save(String fileName);

        /// <summary>
        /// 加载
        /// </summary>
        ///  <param name="fileName">The file name.</param>
        void Load(String fileName);
    }


    /// <summary>
    /// IShape
    /// </summary>
    public interface IShape
    {
        /// <summary>
        /// 鼠标按下
        /// </summary>
        ///  <param name="sender"></param>
        ///  <param name="e"></param>
        void MouseDown(Object sender, MouseButtonEventArgs e);

        /// <summary>
        /// 鼠标移动
        /// </summary>
        ///  <param name="sender"></param>
        ///  <param name="e"></param>
        void MouseMove(Object sender, MouseEventArgs e);

        /// <summary>
        /// 鼠标松开
        /// </summary>
        ///  <param name="sender"></param>
        ///  <param name="e"></param>
        void MouseUp(Object sender, MouseButtonEventArgs e);


        /// <summary>
        /// 处理绘图鼠标按下
        /// </summary>
        ///  <param name="e"></param>
        void DrawMouseDown(MouseButtonEventArgs e);


        /// <summary>
        /// 处理绘图鼠标移动
        /// </summary>
        ///  <param name="e"></param>
        void DrawMouseMove(MouseEventArgs e);
    }

    /// <summary>
    /// 图形类型
    /// </summary>
    public enum LeShapeType
    {
        /// <summary>
        /// 未知的类型
        /// </summary>
        NotKnown,

        /// <summary>
        /// 箭头
        /// </summary>
        Arrow,

        /// <summary>
        ///  多边形(自由曲线)
        /// </summary>
        PolyGon,

        /// <summary>
        ///  矩形
        /// </summary>
        Rect,

        /// <summary>
        ///  文本
        /// </summary>
        Text
    }

}
