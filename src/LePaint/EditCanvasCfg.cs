/*
 * Process-wide drawing defaults, read when new items are created: an opaque red brush, a thickness
 * of 2 and a 16-point font.
 */
using System.Windows.Media;
using System.Drawing;

namespace LePaint
{
    static class EditCanvasCfg
    {

        static public System.Windows.Media.Brush CurrentBrushColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
        static public double CurrentBrushThickness = 2;
        static public Font CurrentFont = new Font("", 16);

        /// <summary>
        /// Half the stroke plus 2; with thickness 2 this gives 3.
        /// </summary>
        static public double BorderMargin()
        {
            return CurrentBrushThickness / 2 + 2;
        }
    }
}
