/*
 * Defines an attached string property that, when set on an Image, loads that URL through the
 * ImageCache of the hosting BaseWindow. Each change passes the Image and the new URL to
 * setImageWithUrl, and an Image that is not yet inside a window is left alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace sellario
{
    public static class ImageDecoder 
    {
        public static string GetSource(Image image)
        {
            if (image == null)
                throw new ArgumentNullException("Image");
            return (string)image.GetValue(SourceProperty);
        }

        public static void SetSource(Image image, string value)
        {
            if (image == null)
                throw new ArgumentNullException("Image");
            image.SetValue(SourceProperty, value);
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.RegisterAttached("Source", typeof(string), typeof(ImageDecoder), new PropertyMetadata(OnSourceWithSourceChanged));

        public static void OnSourceWithSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            Image image = (Image)o;
            // GetWindow returns null while the Image is not yet in a window. The cast throws if
            // the hosting window is not a BaseWindow.
            BaseWindow window = (BaseWindow)System.Windows.Window.GetWindow(image);
            if (window != null)
            {
                window.imageCache.setImageWithUrl(image, (string)e.NewValue);
            }
        }
    }
}
