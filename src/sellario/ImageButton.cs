/*
 * Button whose Image setter replaces its content with an unstretched Image showing that source.
 * ImageToggleButton adds nothing to ToggleButton.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace sellario
{
    public class ImageButton : Button
    {
        private ImageSource image;

        public ImageSource Image
        {
            get { return image; }
            set
            {
                image = value;
                // Setting null stores null but leaves the previous image content on the button.
                if (value != null)
                {
                    Content = new System.Windows.Controls.Image { Source = value, Stretch = Stretch.None };
                }
            }
        }
    }

    public class ImageToggleButton : ToggleButton
    {
    }
}
