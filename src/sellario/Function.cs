/*
 * Static helpers used across the client: JSON and MD5 utilities, boolean settings read from
 * Config, the autostart entry in the registry, file creation, time parsing for task text, skin
 * colours, DPI conversion, and image and visual-tree lookups. The settings helpers feed
 * setTsbStartUpInit, which reads the saved start-up flag and applies it to the Run key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace sellario
{
    class Function
    {
        private const string startUpRunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        private const string startUpValueName = "sellario";

        public static bool isEmptyString(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Any deserialization error returns null instead of throwing, so callers must check the
        /// result for null.
        /// </summary>
        public static T JsonToObject<T>(string json) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 32 lowercase hex characters. DiscuzAuth depends on this exact length when it
        /// slices with Substring(0, 16), Substring(16, 16) and Substring(32 - saltLength).
        /// </summary>
        public static string md5(string str)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(str));
                StringBuilder builder = new StringBuilder();
                foreach (byte b in data)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        #region 设置项
        public static void getUserOperatePara(string key, ref bool value)
        {
            value = toBool(Config.getUserConfigString(key), key);
        }

        public static void getUserOperatePara(string key, ref CheckBox checkBox)
        {
            checkBox.IsChecked = toBool(Config.getUserConfigString(key), key);
        }

        public static void getOperatePara(string key, ref CheckBox checkBox)
        {
            checkBox.IsChecked = toBool(Config.getConfigString(key), key);
        }

        /// <summary>
        /// An empty stored value falls back to Define.settingKeyDefaultValuwDic. If there is no
        /// default, or the text is not "true" or "false" (case-insensitive), the result is false.
        /// </summary>
        private static bool toBool(string value, string key)
        {
            if (isEmptyString(value))
            {
                Define.settingKeyDefaultValuwDic.TryGetValue(key, out value);
            }
            bool result = false;
            bool.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// Works on the current user's Run key; CreateSubKey opens the key or creates it if absent.
        /// The executable path is quoted so spaces in it survive. On removal, passing false means a
        /// value that is already missing is not an error.
        /// </summary>
        public static void setTsbStartUp(bool isStartUp)
        {
            using (RegistryKey runKey = Registry.CurrentUser.CreateSubKey(startUpRunKey))
            {
                if (isStartUp)
                {
                    runKey.SetValue(startUpValueName, "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
                }
                else
                {
                    runKey.DeleteValue(startUpValueName, false);
                }
            }
        }

        /// <summary>
        /// Registry exceptions are caught and only written to the console, so a failure here does
        /// not reach the caller.
        /// </summary>
        public static void setTsbStartUpInit()
        {
            bool isStartUp = false;
            getUserOperatePara(Define.startUpKey, ref isStartUp);
            try
            {
                setTsbStartUp(isStartUp);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Creates any missing parent directory and an empty file. The Refresh call makes the
        /// returned FileInfo report the new file instead of its cached "missing" state.
        /// </summary>
        public static FileInfo createFileIfNoExsit(string path)
        {
            FileInfo file = new FileInfo(path);
            if (!file.Directory.Exists)
            {
                file.Directory.Create();
            }
            if (!file.Exists)
            {
                file.Create().Close();
                file.Refresh();
            }
            return file;
        }

        #region 时间
        public static string timeFormat(string created)
        {
            DateTime time = DateTime.Parse(created);
            // A timestamp from today shows as hour and minute; any other day shows as month and
            // day. DateTime.Parse throws on text it cannot read.
            return time.Date == DateTime.Now.Date ? time.ToString("HH:mm") : time.ToString("MM-dd");
        }

        public static double calculateTimeSpan(string time1, string time2)
        {
            // Positive when time1 is later than time2; for example, 10:00:30 minus 10:00:00 gives
            // 30.
            return (DateTime.Parse(time1) - DateTime.Parse(time2)).TotalSeconds;
        }

        /// <summary>
        /// 从任务内容中识别时间，如“明天下午3点半”、“下周二”、“5月20号10点”、“两小时后”。
        /// </summary>
        public static DateTime taskContentTimeFormat(string content, ref bool isFindTime)
        {
            // Works in three stages. A relative "after N units" match returns at once. Otherwise a
            // day is chosen from a near-day word, a weekday or a month-day, defaulting to today.
            // Finally, a time of day replaces the current clock time if one is found. isFindTime
            // reports whether any stage matched.
            DateTime now = DateTime.Now;
            isFindTime = false;

            Match match = Regex.Match(content, Define.afterSomeTimeReg);
            if (match.Success)
            {
                isFindTime = true;
                // Multiplies the amount by the minutes per unit from Define.timeBaseDic; if a unit
                // maps to 60, an amount of 2 adds 120 minutes. An unknown unit makes the
                // dictionary indexer throw.
                return now.AddMinutes(parseNum(match.Groups[1].Value) * Define.timeBaseDic[match.Groups[2].Value]);
            }

            DateTime day = now.Date;
            match = Regex.Match(content, Define.nearDayReg);
            if (match.Success)
            {
                isFindTime = true;
                day = day.AddDays(Define.nearDayDic[match.Groups[1].Value]);
            }
            else if ((match = Regex.Match(content, Define.weekReg)).Success)
            {
                isFindTime = true;
                // Renumbers DayOfWeek so Monday is 1 and Sunday is 7: Sunday gives (0+6)%7+1 = 7,
                // and Monday gives (1+6)%7+1 = 1.
                int today = ((int)now.DayOfWeek + 6) % 7 + 1;
                int weekDay = 0;
                if (!int.TryParse(match.Groups[3].Value, out weekDay))
                {
                    Define.weekDic.TryGetValue(match.Groups[3].Value, out weekDay);
                }
                // Gives the offset within the current week, plus seven when the first group
                // matched. On Thursday (4), a target of Tuesday (2) gives -2 without that group
                // and +5 with it. A weekday found in neither digits nor weekDic counts as 0.
                day = day.AddDays(weekDay - today + (match.Groups[1].Success ? 7 : 0));
            }
            else if ((match = Regex.Match(content, Define.monthDayReg)).Success)
            {
                int month = parseNum(match.Groups[1].Value);
                int monthDay = parseNum(match.Groups[3].Value);
                // An impossible date leaves the day as today and does not set isFindTime. The
                // check uses the current year, so February 29 only passes in leap years.
                if (month >= 1 && month <= 12 && monthDay >= 1 && monthDay <= DateTime.DaysInMonth(now.Year, month))
                {
                    isFindTime = true;
                    day = new DateTime(now.Year, month, monthDay);
                }
            }

            TimeSpan timeOfDay = now.TimeOfDay;
            match = Regex.Match(content, Define.hourMiniteReg);
            if (match.Success)
            {
                isFindTime = true;
                int hour = parseNum(match.Groups[2].Value);
                int minute = 0;
                // Group 5 sets 30 minutes. Otherwise group 7 supplies the minutes after its
                // trailing '分' is removed.
                if (match.Groups[5].Success)
                {
                    minute = 30;
                }
                else if (match.Groups[7].Success)
                {
                    minute = parseNum(match.Groups[7].Value.TrimEnd('分'));
                }
                string amPm = "";
                // Adds 12 only when group 1 maps to "PM" and the hour is below 12: PM with 3 gives
                // 15, and PM with 12 stays 12. No other marker changes the hour.
                if (match.Groups[1].Success && Define.amPmDic.TryGetValue(match.Groups[1].Value, out amPm) && amPm == "PM" && hour < 12)
                {
                    hour += 12;
                }
                timeOfDay = new TimeSpan(hour, minute, 0);
            }

            // When only a day was found, the current clock time is kept on that day.
            return day.Add(timeOfDay);
        }

        /// <summary>
        /// Digits parse directly. Any other string is looked up whole in Define.chNumDic, giving 0
        /// when absent.
        /// </summary>
        private static int parseNum(string str)
        {
            int num = 0;
            if (!int.TryParse(str, out num))
            {
                Define.chNumDic.TryGetValue(str, out num);
            }
            return num;
        }
        #endregion

        /// <summary>
        /// Returns the accent colour and sets the lighter background through the ref argument. Any
        /// unknown or null skin name gets the default pair.
        /// </summary>
        public static string converterColorNameToRgbStr(string skin, ref string background)
        {
            switch (skin)
            {
                case "green":
                    background = "#EAF6EA";
                    return "#3AA856";
                case "orange":
                    background = "#FDF1E6";
                    return "#F08519";
                case "red":
                    background = "#FCEBEB";
                    return "#E04848";
                case "purple":
                    background = "#F1ECF8";
                    return "#7E57C2";
                default:
                    background = "#EAF3FC";
                    return "#2D8CF0";
            }
        }

        /// <summary>
        /// Divides device pixels by DPI/96 to get WPF units. At 144 DPI the scale is 1.5, so a
        /// rectangle 300 pixels wide becomes 200 units.
        /// </summary>
        public static Rect convert2DpiRectangle(System.Drawing.Rectangle rectangle)
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                double scaleX = graphics.DpiX / 96.0;
                double scaleY = graphics.DpiY / 96.0;
                return new Rect(rectangle.X / scaleX, rectangle.Y / scaleY, rectangle.Width / scaleX, rectangle.Height / scaleY);
            }
        }

        #region 图片和资源
        public static BitmapImage getBmpFromResources(string path)
        {
            return new BitmapImage(new Uri("pack://application:,,,/" + path));
        }

        public static Stream getStreamFromResources(string path)
        {
            return Application.GetResourceStream(new Uri("pack://application:,,,/" + path)).Stream;
        }

        public static BitmapImage getBmpFromLocal(string path)
        {
            Uri uri;
            // Accepts either a plain path or a file URI, turning the URI into a local path. A file
            // that does not exist gives null.
            if (Uri.TryCreate(path, UriKind.Absolute, out uri) && uri.IsFile)
            {
                path = uri.LocalPath;
            }
            if (!File.Exists(path))
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            using (FileStream stream = File.OpenRead(path))
            {
                image.BeginInit();
                // OnLoad decodes the whole image before the using block disposes the stream, so
                // the file is not held open afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            return image;
        }

        public static string BitmapSourceToBase64(BitmapSource bitmap)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Searches depth-first: a child's whole subtree is searched before its next sibling, and
        /// the first element with a matching name is returned. Returns null when nothing matches.
        /// </summary>
        public static T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                T element = child as T;
                if (element != null && element.Name == name)
                {
                    return element;
                }
                element = GetChildObject<T>(child, name);
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }
        #endregion
    }
}
