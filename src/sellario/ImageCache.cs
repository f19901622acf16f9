/*
 * Loads images into WPF Image controls by URL through one shared background thread, backed by a
 * memory cache for each owner. setImageWithUrl records the latest URL wanted for each Image, then
 * either applies a cached bitmap at once or pushes a request onto the front of a static queue and
 * wakes the downloader. The downloader takes the newest request and skips it if the Image has
 * since been given another URL. It then looks in every instance's memory cache, next in a disk
 * file named by the URL's MD5, and only then downloads. Results are frozen, applied on the Image's
 * dispatcher and cached in the requesting instance. The static map and the instance caches share
 * one lock, the queue has its own lock, and finalize removes an owner's entries from both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO;
using System.Net;
using System.Threading;

namespace sellario
{
    public class ImageCache
    {
        private class ImageQueueInfo
        {
            /// <summary>
            /// The owning cache: its memory cache receives the bitmap and its OnComplate event is
            /// raised.
            /// </summary>
            public ImageCache queue { get; set; }
            public Image image { get; set; }
            public string url { get; set; }

            /// <summary>
            /// This MD5 is the key for both the memory cache and the disk file name.
            /// </summary>
            public string md5()
            {
                return Function.md5(url);
            }
        }

        public delegate void ComplateDelegate(Image i, string u, BitmapImage b);
        /// <summary>
        /// Raised on the Image's dispatcher right after its Source has been set.
        /// </summary>
        public event ComplateDelegate OnComplate;

        static Thread downloadThread = null;
        /// <summary>
        /// Starts signalled, so the first wait passes at once. Each later Set wakes the downloader
        /// once it has drained the queue.
        /// </summary>
        static AutoResetEvent autoEvent = null;
        /// <summary>
        /// Works as a stack: requests are inserted at index 0 and the downloader also takes index
        /// 0, so the most recent request is served first.
        /// </summary>
        static List<ImageQueueInfo> stDownloadList = new List<ImageQueueInfo>();
        static List<ImageCache> stAllImageCache = new List<ImageCache>();
        /// <summary>
        /// Latest request for each Image control; a finished load is dropped when the URL stored
        /// here no longer matches. This map instance is also the lock for stAllImageCache and every
        /// cacheImageList.
        /// </summary>
        static Dictionary<Image, ImageQueueInfo> stImageView2UrlMap = new Dictionary<Image, ImageQueueInfo>();
        static ImageCache()
        {
            autoEvent = new AutoResetEvent(true);
            downloadThread = new Thread(DownloadImage);
            downloadThread.Name = "下载图片";
            // A background thread, so it does not keep the process alive at exit.
            downloadThread.IsBackground = true;
            downloadThread.Start();
        }

        private Dictionary<string, BitmapImage> cacheImageList = new Dictionary<string, BitmapImage>();

        public ImageCache()
        {
            // Registering here lets other instances find bitmaps that this one already holds.
            lock (stImageView2UrlMap)
            {
                stAllImageCache.Add(this);
            }
        }

        public static string getImageLocalPathWithMd5(string md5)
        {
            return Define.PIC_PATH + md5;
        }

        public static string getImageLocalPathWithUrl(string url)
        {
            string md5 = Function.md5(url);
            return getImageLocalPathWithMd5(md5);
        }

        /// <summary>
        /// True when the Image has no pending entry or its entry still has this URL. It is false
        /// only when a newer URL replaced it, e.g. the entry holds B while a load for A has just
        /// finished.
        /// </summary>
        private static bool isLastestImageUrl(Image img, string url)
        {
            bool ret = true;
            ImageQueueInfo info = null;

            lock (stImageView2UrlMap)
            {
                if (stImageView2UrlMap.TryGetValue(img, out info) && !info.url.Equals(url))
                {
                    ret = false;
                }
            }
            return ret;
        }

        private static void triggerImageDownloadEnd(ImageQueueInfo t, BitmapImage image)
        {
            // Checked again after loading, because the Image may have been given a new URL while
            // this bitmap was being fetched.
            if (isLastestImageUrl(t.image, t.url)) // 添加检查真正的Image的url是否改变的检查
            {
                // Source has to be set on the Image's own thread; the bitmap arriving from the
                // download thread can be used there once it is frozen.
                t.image.Dispatcher.BeginInvoke((Action<ImageQueueInfo, BitmapImage>)((ImageQueueInfo i, BitmapImage bmp) =>
                {
                    t.image.Source = bmp;
                    if (t.queue.OnComplate != null)
                    {
                        t.queue.OnComplate(i.image, i.url, bmp);
                    }
                }), t, image);
            }
        }

        private static void DownloadImage()
        {
            while (true)
            {
                try
                {
                    ImageQueueInfo info = null;
                    lock (stDownloadList)
                    {
                        if (stDownloadList.Count > 0)
                        {
                            info = stDownloadList[0];
                            stDownloadList.RemoveAt(0);
                        }
                    }
                    if (info != null)
                    {
                        // A request that was superseded while queued is skipped without any disk
                        // or network work.
                        if (isLastestImageUrl(info.image, info.url)) // 添加此检查可以防止 图片的特殊情况的出现。
                        {
                            // Looks first in the memory cache of this instance and then in all
                            // other instances.
                            BitmapImage image = info.queue.getCacheImage(info.url);
                            if (image != null)
                            {
                                triggerImageDownloadEnd(info, image);
                            }
                            else
                            {
                                try
                                {
                                    Uri uri = new Uri(info.url);
                                    String md5 = info.md5();
                                    // Only http, https and file URIs load. Any other scheme leaves
                                    // image null, so nothing is applied; a malformed URL throws in
                                    // the Uri constructor and is logged.
                                    if ("http".Equals(uri.Scheme, StringComparison.CurrentCultureIgnoreCase) || "https".Equals(uri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // A disk hit avoids the network. The file path is the
                                        // picture folder plus the URL's MD5.
                                        image = getCacheImageFromDisk(getImageLocalPathWithMd5(md5));
                                        if (image == null)
                                        {
                                            using (WebClient WebClientObj = new WebClient())
                                            using (MemoryStream ms = new MemoryStream(WebClientObj.DownloadData(uri)))
                                            {
                                                // The raw bytes are written to disk before decoding,
                                                // so a later lookup can read them back through
                                                // getCacheImageFromDisk.
                                                FileInfo file = Function.createFileIfNoExsit(getImageLocalPathWithMd5(md5));
                                                FileStream fs = file.OpenWrite();
                                                ms.WriteTo(fs);
                                                fs.Close();
                                                image = new BitmapImage();
                                                image.BeginInit();
                                                // OnLoad decodes the whole stream inside EndInit, so
                                                // the bitmap stays usable after the MemoryStream is
                                                // disposed at the end of the using block.
                                                image.CacheOption = BitmapCacheOption.OnLoad;
                                                image.StreamSource = ms;
                                                image.EndInit();
                                            }
                                        }
                                    }
                                    else if ("file".Equals(uri.Scheme, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        image = Function.getBmpFromLocal(info.url);
                                    }
                                    if (image != null)
                                    {
                                        if (image.CanFreeze)
                                        {
                                            // A frozen bitmap can be read from any thread, which
                                            // the dispatcher hand-off and sharing between
                                            // instances rely on.
                                            image.Freeze();
                                        }
                                        triggerImageDownloadEnd(info, image);
                                        // 添加到缓存图片中
                                        lock (stImageView2UrlMap)
                                        {
                                            // Cached in the requesting instance under the same MD5
                                            // key that getCacheImageInSelf looks up.
                                            info.queue.cacheImageList.Add(md5, image);
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e.Message); /* Image *not downloaded* */
                                }
                            }
                            lock (stImageView2UrlMap)
                            {
                                // The map entry is removed only if it is still this request. A
                                // newer URL set meanwhile keeps its entry, so its own load is not
                                // treated as stale.
                                if (isLastestImageUrl(info.image, info.url)) // 添加此检查可以防止 图片的特殊情况的出现。
                                {
                                    stImageView2UrlMap.Remove(info.image);
                                }
                            }
                        }
                    }
                    // Waits only when the queue is empty. AutoResetEvent keeps a Set that arrives
                    // while the thread is busy, so a request queued during a download still wakes
                    // it.
                    if (stDownloadList.Count <= 0)
                    {
                        try
                        {
                            autoEvent.WaitOne();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and the loop carries on, so one failure does not stop the
                    // downloader.
                    Console.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Looks in this instance first, then borrows from any other instance and keeps a reference
        /// here as well.
        /// </summary>
        public BitmapImage getCacheImage(String url)
        {
            lock (stImageView2UrlMap)
            {
                BitmapImage image = getCacheImageInSelf(url);
                if (image == null)
                {
                    string md5 = Function.md5(url);
                    image = getCacheImageExcludeSelf(url);
                    if (image != null)
                    {
                        cacheImageList.Add(md5, image);
                    }
                }
                return image;
            }
        }

        public static BitmapImage getCacheImageFromDisk(String diskPath)
        {
            return Function.getBmpFromLocal(diskPath);
        }

        public BitmapImage getCacheImageExcludeSelf(string url)
        {
            // getCacheImage calls this under the map lock, which also guards stAllImageCache
            // during this loop.
            foreach (ImageCache q in stAllImageCache)
            {
                if (q != this)
                {
                    BitmapImage image = q.getCacheImageInSelf(url);
                    if (image != null)
                    {
                        return image;
                    }
                }
            }
            return null;
        }

        public BitmapImage getCacheImageInSelf(string url)
        {
            string md5 = Function.md5(url);
            BitmapImage image = null;
            if (cacheImageList.TryGetValue(md5, out image))
            {
                return image;
            }
            return null;
        }

        public void setImageWithUrl(Image img, String url)
        {
            // A null or empty URL leaves both the Image and its pending entry unchanged.
            if (String.IsNullOrEmpty(url))
            {
                return;
            }
            ImageQueueInfo info = new ImageQueueInfo()
            {
                queue = this,
                url = url,
                image = img
            };
            lock (stImageView2UrlMap)
            {
                // Overwrites any earlier request for this Image, which makes that earlier load
                // stale.
                stImageView2UrlMap[img] = info;
            }
            BitmapImage image = getCacheImage(url);
            if (image == null)
            {
                lock (stDownloadList)
                {
                    // Inserted at the front so the newest request loads first; Set wakes the
                    // downloader if it is waiting.
                    stDownloadList.Insert(0, info);
                    autoEvent.Set();
                }
            }
            else
            {
                // On a cache hit the bitmap is applied through the dispatcher, the same way as a
                // downloaded one.
                triggerImageDownloadEnd(info, image);
            }
        }

        public void finalize()
        {
            // Unregisters this instance, empties its memory cache and drops its pending map
            // entries, all under the map lock; queued requests are then removed under the queue
            // lock.
            lock (stImageView2UrlMap)
            {
                stAllImageCache.Remove(this);
                cacheImageList.Clear();
                // Iterates over a copy because entries are removed from the map inside the loop.
                foreach (ImageQueueInfo info in new List<ImageQueueInfo>(stImageView2UrlMap.Values))
                {
                    if (info.queue == this)
                    {
                        stImageView2UrlMap.Remove(info.image);
                    }
                }
            }
            lock (stDownloadList)
            {
                // Walks backwards so that RemoveAt does not shift indices that are still to be
                // visited.
                for (int i = stDownloadList.Count - 1; i >= 0; i--)
                {
                    ImageQueueInfo info = stDownloadList[i];
                    if (info.queue == this)
                    {
                        stDownloadList.RemoveAt(i);
                    }
                }
            }
        }

        public static void stop()
        {
            if (downloadThread != null)
            {
                // After this, no thread serves the queue, and the static constructor that created
                // the thread does not run again.
                downloadThread.Abort();
                downloadThread = null;
            }
        }
    }
}
