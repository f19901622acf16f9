/*
 * List box whose item containers are InfoItem rows. Each row is created with a reference back to
 * this list box and is filled through setData when WPF pairs it with an item. Rows reach the
 * owning window through onItemEvent and getImageCache. Until setWindow is called, onItemEvent does
 * nothing and getImageCache returns null.
 */
using System.Windows;
using System.Windows.Controls;

namespace sellario
{
    //消息类
    public class InfoListBox : ListBox
    {
        public void setWindow(BaseWindow win)
        {
            mWindow = win;
        }

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new InfoItem(this);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            InfoItem container = (InfoItem)element;//这里的element就是创建的容器 
            container.setData(item); //item是绑定的数据
        }

        public void onItemEvent(int eventCode, object data)
        {
            if (mWindow != null)
            {
                mWindow.onItemEvent(eventCode, data);
            }
        }

        public ImageCache getImageCache()
        {
            if (mWindow != null)
            {
                return mWindow.imageCache;
            }
            return null;
        }

        private BaseWindow mWindow = null;
    }
}
