/*
 * Pops up a small topmost notice for an incoming message and decides whether a message should pop
 * up at all. canShowCueOnline also updates shared QuickTaskWindow state (feed list, working task,
 * table items) as a side effect. showCueOnline dismisses any notice already open, then shows a new
 * one. That notice slides its Top from 0 down to 150 over half a second and waits three seconds on
 * a timer. It then slides back and closes itself. The notice fills its labels when loaded. A left
 * click brings the main window forward, runs a navigation script in it for the message, stops the
 * tray icon flashing and slides the notice away.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Timers;
using System.Windows.Threading;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace sellario
{
    /// <summary>
    /// CueOnline.xaml 的交互逻辑
    /// </summary>
    public partial class CueOnline : BaseWindow
    {
        private delegate void rollWindow();

        /// <summary>
        /// Win32 extended window style that keeps a window from being activated when clicked;
        /// GWL_EXSTYLE is the index for reading and writing the extended style.
        /// </summary>
        public const int WS_EX_NOACTIVATE = 0x08000000;
        public const int GWL_EXSTYLE = (-20);
        /// <summary>
        /// Top coordinate the notice slides down to and back up from.
        /// </summary>
        public const int CueShowLength = 150;

        /// <summary>
        /// Message shown by this notice; the click handler reads it again to build the navigation
        /// script.
        /// </summary>
        public ChatData mChatData;

        public static void showCueOnline(ChatData chatData)
        {
            // An existing notice is closed at once through close_Completed, without its slide-out,
            // so the new notice does not stack on top of it.
            CueOnline ownWindow = getWindow<CueOnline>();
            if (ownWindow != null)
            {
                ownWindow.close_Completed(null, EventArgs.Empty);
            }

            CueOnline cueOl = new CueOnline(chatData);
            cueOl.showWithAni();
        }

        /// <summary>
        /// Returns a per-type flag ANDed with the global pop-up setting read at the end; types not
        /// matched below leave the flag false. Example: a chat message with an empty Rid pops up
        /// only when both the single-message and pop-up settings are true.
        /// </summary>
        public static bool canShowCueOnline(ChatData chatData)
        {
            bool bRet = false;

            string type = chatData.Type;

            // With an empty Rid the singleMsg setting decides; otherwise the msgNotNotify setting
            // decides, inverted.
            if (type.Equals(Define.ChatTypeChat) || type.Equals(Define.ChatTypeComment))
            {
                if (Function.isEmptyString(chatData.Rid))
                {
                    bool singleMsg = false;
                    Function.getUserOperatePara(Define.singleMsgKey, ref singleMsg);

                    bRet = singleMsg;
                }
                else
                {
                    bool msgNotNotify = false;
                    Function.getUserOperatePara(Define.msgNotNotifyKey, ref msgNotNotify);

                    bRet = !msgNotNotify;
                }

            }
            else if (type.Equals(Define.ChatTypeFlow))
            {
                // Flow messages are added to the feed list whether or not they end up popping up.
                addChatDataToFeed(chatData);
              
                bool applyInstructed = false;
                Function.getUserOperatePara(Define.applicatMsgKey, ref applyInstructed);

                bRet = applyInstructed;
            }
            else if (type.Equals(Define.ChatTypeWorking))
            {
                bool workBordMsg = false;
                Function.getUserOperatePara(Define.workBordMsgKey, ref workBordMsg);

                // stop_all clears the working task whatever its sender. stop_work and start_work
                // act only when sent by the current user. start_work never sets bRet, so it never
                // pops up.
                if (chatData.Params.Msg_type.Equals("stop_all"))
                {
                    QuickTaskWindow.workingTask = null;

                    bRet = workBordMsg;
                }
                else if (chatData.Params.Msg_type.Equals("stop_work"))
                {
                    if (chatData.Params.Msg_from_user.Equals(User.Me().Id))
                    {
                        QuickTaskWindow.workingTask = null;

                        bRet = workBordMsg;
                    }
                }
                else if (chatData.Params.Msg_type.Equals("start_work"))
                {
                    if (chatData.Params.Msg_from_user.Equals(User.Me().Id))
                    {
                        QuickTaskWindow.workingTask = new WorkingTask();

                        QuickTaskWindow.workingTask.Start_time = chatData.Params.Start_time;
                        QuickTaskWindow.workingTask.Timer = chatData.Params.Timer;
                        QuickTaskWindow.workingTask.Task_id = chatData.Params.Task_id;
                        QuickTaskWindow.workingTask.Id = chatData.Params.Id;
                        QuickTaskWindow.workingTask.Content = chatData.Params.Content;
                    }
                }
            }
            else if (type.Equals(Define.ChatTypeTask))
            {
                bRet = true;

                // A completed owner-status message pops up without being added to the feed;
                // del_task neither pops up nor is added; every other task message is added and
                // pops up.
                if (chatData.Params.Msg_type.Equals("owner_statu") && chatData.Params.Statu.Equals(Define.JOB_OWNER_STATE_COMPLETE))
                {
                }
                else if (chatData.Params.Msg_type.Equals("del_task"))
                {
                    //删除任务可以不用再通知 - 产品2016.08.25
                    bRet = false;
                }
                else
                {
                    addChatDataToFeed(chatData);
                }
            }
            else if (type.Equals(Define.ChatTypeProject))
            {
                addChatDataToFeed(chatData);

                bRet = true;
            }
            else if (type.Equals(Define.ChatTypeApps))
            {
                // App messages only refresh app data or the table's unhandled items and never pop
                // up.
                if (chatData.Params.Msg_type.Equals("applist_update"))
                {
                    CusAppContentManger.loadCusAppData();
                }
                else if (chatData.Params.Msg_type.Equals("tableitem_signed"))
                {
                    if (QuickTaskWindow.tableAppDynInfo != null)
                    {
                        QuickTaskWindow.tableAppDynInfo.removeTableUnHandleItem(chatData.Params.Module, chatData.Params.Item_id);
                        QuickTaskWindow.updateDataList();
                    }
                }
                else if (chatData.Params.Msg_type.Equals("tableitem_need2sign"))
                {
                    if (QuickTaskWindow.tableAppDynInfo != null)
                    {
                        QuickTaskWindow.tableAppDynInfo.addTableUnHandleItem(chatData.Params.Module, chatData.Params.Item_id);
                        QuickTaskWindow.updateDataList();
                    }
                }

                bRet = false;
            }
            else if (type.Equals(Define.ChatTypeWorkRecord) || type.Equals(Define.ChatTypeDailylog) || type.Equals(Define.ChatTypeCustomer) ||
                     type.Equals(Define.ChatTypeSaleChance) || type.Equals(Define.ChatTypeSaleTarget) || type.Equals(Define.ChatTypeAnn) || type.Contains(Define.ChatTypeExcelApp))
            {
                // The Excel-app type is matched with Contains, so any type string holding that
                // marker falls into this branch.
                addChatDataToFeed(chatData);

                bRet = true;
            }

            // The global pop-up switch is read for every type, and with the non-short-circuit & it
            // always gates the result.
            bool show = false;
            Function.getUserOperatePara(Define.msgPopUpKey, ref show);
            return bRet & show;
        }

        /// <summary>
        /// Copies type, content and the message params into a new feed item, stamped with the
        /// current local time as a string. It stores the item in QuickTaskWindow.allDynamicInfoList
        /// under its Identify_id and then refreshes that window's list.
        /// </summary>
        private static void addChatDataToFeed(ChatData chatData)
        {
            FeedItem item = new FeedItem();
            item.Params = new FeedPara();

            item.Type = chatData.Type;
            item.Content = chatData.Content;
            item.Created_normal = System.DateTime.Now.ToString();
            item.Params.Msg_data = chatData.Params.Msg_data;
            item.Params.Msg_type = chatData.Params.Msg_type;
            item.Params.Identify_id = chatData.Params.Identify_id;

            QuickTaskWindow.allDynamicInfoList[item.Params.Identify_id] = item;

            QuickTaskWindow.updateDataList();
        }

        /// <summary>
        /// Escapes a value for use inside a quoted script string. Backslashes are doubled first so
        /// the backslashes added for quotes are not doubled again; a'b\c becomes a\'b\\c. A null
        /// value passes through, and string concatenation then turns it into an empty argument.
        /// </summary>
        private static string escapeScriptArg(string value)
        {
            if (value == null)
            {
                return value;
            }

            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"");
        }

        private CueOnline(ChatData chat)
        {
            InitializeComponent();

            mChatData = chat;

            this.Topmost = true;   // 窗口置顶
            // Starts at the top edge, 310 units left of LocationWindow.WindowWidth, so the
            // slide-in comes down from the top.
            this.Left = LocationWindow.WindowWidth - 310;
            this.Top = 0;

            // EnsureHandle creates the native window before Show, so the no-activate style is
            // already in place when the notice first appears; ORing with the old style keeps the
            // existing bits.
            IntPtr hwnd = new System.Windows.Interop.WindowInteropHelper(this).EnsureHandle();
            int oldStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, oldStyle | WS_EX_NOACTIVATE);
        }

        /// <summary>
        /// Shared by the show and close animations; each one replaces it, and its completion
        /// handler removes the current one from the window.
        /// </summary>
        Storyboard storyboard;

        public void showWithAni()
        {
            // With ShowActivated off, showing the notice does not take focus from whatever the
            // user is working in.
            this.ShowActivated = false;
            this.Show();

            storyboard = new Storyboard();
            storyboard.FillBehavior = FillBehavior.Stop;

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            // Slides Top from its current value (0 from the constructor) to CueShowLength over
            // half a second.
            doubleAnimation.From = this.Top;
            doubleAnimation.To = CueShowLength;
            doubleAnimation.Duration = TimeSpan.FromSeconds(0.5);

            Storyboard.SetTarget(doubleAnimation, this);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(System.Windows.Window.TopProperty));
            storyboard.Children.Add(doubleAnimation);

            storyboard.Completed += show_Completed;

            // Beginning as controllable is what allows the completion handler to call Remove on
            // this storyboard later.
            storyboard.Begin(this, true);
        }

        /// <summary>
        /// Slides Top back from CueShowLength to 0; its completion closes the window. Called by the
        /// timer, the close button and a click on the notice.
        /// </summary>
        public void closeWithAni()
        {
            storyboard = new Storyboard();
            storyboard.FillBehavior = FillBehavior.Stop;

            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = CueShowLength;
            doubleAnimation.To = 0;
            doubleAnimation.Duration = TimeSpan.FromSeconds(0.5);

            Storyboard.SetTarget(doubleAnimation, this);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(System.Windows.Window.TopProperty));
            storyboard.Children.Add(doubleAnimation);

            storyboard.Completed += close_Completed;

            storyboard.Begin(this, true);
        }

        private void show_Completed(object sender, EventArgs e)
        {
            storyboard.Remove(this);

            // The System.Timers timer raises Elapsed on a thread-pool thread, so closeWithAni is
            // marshalled to the UI thread through the Dispatcher. The timer is stopped in the same
            // callback so it fires once, three seconds after the slide-in ends.
            System.Timers.Timer t = new System.Timers.Timer(3 * 1000);   //实例化Timer类，设置间隔时间为；（单位：毫秒）  
            t.Elapsed += new System.Timers.ElapsedEventHandler(delegate
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
                {
                    closeWithAni();
                }));

                t.Stop();
            });   //到达时间的时候执行事件；  
            t.Start();   //启动定时器  
        }

        /// <summary>
        /// Also called directly by showCueOnline with a null sender to dismiss an older notice at
        /// once.
        /// </summary>
        void close_Completed(object sender, EventArgs e)
        {
            storyboard.Remove(this);
            this.Close();
        }

        private void WinClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            closeWithAni();
        }

        private void onWindowLoaded(object sender, RoutedEventArgs e)
        {
            this.updateViews();
        }

        private void updateViews()
        {
            if (mChatData != null)
            {
                // A null Type or Params is treated as an empty string so the comparisons below do
                // not throw.
                string type = mChatData.Type == null ? "" : mChatData.Type;
                string msg_type = mChatData.Params == null ? "" : mChatData.Params.Msg_type;
                if (type.Equals(Define.ChatTypeChat) || type.Equals(Define.ChatTypeComment))
                {
                    // File, picture and voice messages show a bracketed placeholder label instead
                    // of their content.
                    if (msg_type.Equals(Define.ChatMsgTypeFile))
                    {
                        this.messageLbl.Text = "[文件]";
                    }
                    else if (msg_type.Equals(Define.ChatMsgTypePic))
                    {
                        this.messageLbl.Text = "[图片]";
                    }
                    else if (msg_type.Equals(Define.ChatMsgTypeVoice))
                    {
                        this.messageLbl.Text = "[语音]";
                    }
                    else
                    {
                        this.messageLbl.Text = mChatData.Content;
                    }

                    // The sender is looked up by From in the current user's company info; if no
                    // user is found, the name and avatar stay as the XAML left them.
                    GroupUser from = User.Me().Com_info.getUserWithId(mChatData.From);

                    if (from != null)
                    {
                        this.nameLbl.Text = from.Nickname;

                        imageCache.setImageWithUrl(avatarImgView, from.Avatar);
                    }
                }
                else
                {
                    // Non-chat types get a fixed heading and bundled icon, and the avatar is
                    // swapped for the icon view. A type not listed here leaves both strings empty,
                    // so the heading is blank and the icon keeps its XAML source.
                    string type2Text = "";
                    string type2Icon = "";
                    if (type.Equals(Define.ChatTypeTask))
                    {
                        type2Text = "任务动态";
                        type2Icon = "Resource/apps/btn_mission@2x.png";
                    }
                    else if (type.Equals(Define.ChatTypeProject))
                    {
                        type2Text = "项目动态";
                        type2Icon = "Resource/apps/btn_program@2x.png";
                    }
                    else if (type.Equals(Define.ChatTypeWorkRecord))
                    {
                        type2Text = "工作记录动态";
                        type2Icon = "Resource/apps/btn_logging@2x.png";
                    }
                    else if (type.Equals(Define.ChatTypeDailylog))
                    {
                        type2Text = "日报动态";
                        type2Icon = "Resource/apps/btn_newspaper@2x.png";
                    }
                    else if (type.Equals(Define.ChatTypeCustomer))
                    {
                        type2Text = "客户动态";
                        type2Icon = "Resource/apps/btn_client@2x.png";
                    }
                    else if (type.Equals(Define.ChatTypeSaleChance))
                    {
                        type2Text = "销售机会动态";
                        type2Icon = "Resource/apps/btn_opportunity@2x.png";
                    }
                    else if (type.Equals(Define.ChatTypeWorking))
                    {
                        type2Text = "工作板动态";
                        type2Icon = "Resource/apps/btn_workboard@2x.png";
                    }
                    else if (type.Equals(Define.ChatTypeSaleTarget))
                    {
                        type2Text = "销售目标动态";
                        type2Icon = "Resource/apps/btn_target@2x.png";
                    }
                    else if (type.Equals(Define.ChatTypeAnn))
                    {
                        type2Text = "公告动态";
                        type2Icon = "Resource/apps/btn_notice@2x.png";
                    }
                    else if (type.Contains(Define.ChatTypeExcelApp))
                    {
                        // The module is the type with "_notice" removed. When the app is known,
                        // its name and remote icon are used and type2Icon is cleared so the
                        // bundled icon does not overwrite the remote one.
                        string module = type.Replace("_notice", "");
                        CusAppDataItem cusApp = CusAppContentManger.getCusAppDataByModule(module);
                        if (cusApp != null)
                        {
                            type2Text = cusApp.Name;
                            this.imageCache.setImageWithUrl(iconImgView, cusApp.Icon_url);

                            type2Icon = "";
                        }
                        else
                        {
                            type2Text = "自定义应用动态";
                            type2Icon = "Resource/apps/btn_notice@2x.png";
                        }
                    }
                    else if (type.Equals(Define.ChatTypeFlow))
                    {
                        type2Text = "申请动态";
                        type2Icon = "Resource/apps/btn_apply@2x.png";
                    }

                    this.nameLbl.Text = type2Text;
                    this.messageLbl.Text = mChatData.Content;

                    this.avatarImgView.Visibility = Visibility.Hidden;
                    this.iconImgView.Visibility = Visibility.Visible;

                    if (!Function.isEmptyString(type2Icon))
                    {
                        this.iconImgView.Source = Function.getBmpFromResources(type2Icon);
                    }
                }
            }
        }


        private void onWindowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The main window is brought forward first; without it the script below is skipped,
            // but the icon flash still stops and the notice still closes.
            WebMainWindow mainWindow = getWindow<WebMainWindow>();
            if (mainWindow != null)
            {
                mainWindow.showAndActivate();
            }

            string excuteString = "";
            string type = mChatData.Type;
            if (type.Equals(Define.ChatTypeChat) || type.Equals(Define.ChatTypeComment))
            {
                // Chat messages navigate by Rid, falling back to the sender id when Rid is empty.
                string entrance = mChatData.Rid;
                if (Function.isEmptyString(entrance))
                {
                    entrance = mChatData.From;
                }

                excuteString = "TSBPC.gotoMessage('" + escapeScriptArg(entrance) + "')";
            }
            else if (type.Equals(Define.ChatTypeTask))
            {
                excuteString = "showTaskDetail2(\"" + escapeScriptArg(mChatData.Task_id) + "\")";

            }
            else if (type.Equals(Define.ChatTypeWorking))
            {
                // do nothing for now
            }
            else
            {
                String msg_type = mChatData.Params.Msg_type;
                String identify_id = mChatData.Params.Identify_id;

                // Identify_id is split on '_'; "123_456" gives gotoDetail('456','123'). Ids with
                // fewer than two parts leave the script empty.
                String[] ss = identify_id.Split(new char[] { '_' });

                if (ss.Length >= 2)
                {
                    // Message types containing "_comment", and pic or voice, add a third 'comment'
                    // argument.
                    if (msg_type.Contains("_comment") || msg_type == "pic" || msg_type == "voice")
                    {
                        excuteString = "TSBPC.gotoDetail('" + escapeScriptArg(ss[1]) + "','" + escapeScriptArg(ss[0]) + "','comment')";
                    }
                    else
                    {
                        excuteString = "TSBPC.gotoDetail('" + escapeScriptArg(ss[1]) + "','" + escapeScriptArg(ss[0]) + "')";
                    }
                }
            }

            if (mainWindow != null && !Function.isEmptyString(excuteString))
            {
                mainWindow.ExcuteScriptAsync(excuteString);
            }

            NotifyIcon.stopFlashIcon();

            closeWithAni();
        }
    }
}
