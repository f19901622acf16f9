/*
 * Draws one list row for a task, a feed entry or a custom-app entry: setData stores the item and
 * shows the matching grid. A click builds a JavaScript call for the embedded web window and runs
 * it, then asks the page for task hints two seconds later. Ticking a task and pressing the start
 * button each send a request on a BackgroundWorker and handle the reply on the UI thread.
 * QuickTaskWindow.workingTask is shared by all rows: check-in sets it, check-out clears it, and
 * hovering reads it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Timers;
using Newtonsoft.Json;

namespace sellario
{
    public partial class InfoItem : ListBoxItem
    {
        /// <summary>
        /// The owner list box is used to forward numeric event codes and to reach its image cache.
        /// The start button stays hidden until the row is hovered.
        /// </summary>
        public InfoItem(InfoListBox box)
        {
            InitializeComponent();

            mListBox = box;

            startBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Swaps the status label for the start button. A task row shows "停止" on red only when its
        /// Id equals the shared working task's Task_id, and "开始" on green otherwise. That label
        /// later decides whether the worker checks in or checks out.
        /// </summary>
        public void onMouseEnter(object sender, MouseEventArgs e)
        {
            startBtn.Visibility = Visibility.Visible;

            taskStatulb.Visibility = Visibility.Hidden;

            if (mItemData == null)
                return;

            if (mItemData.GetType() == typeof(TaskInfo))
            {
                BrushConverter brushConvert = new BrushConverter();

                TaskInfo taskInfo = (TaskInfo)mItemData;

                if (QuickTaskWindow.workingTask != null && taskInfo.Id == QuickTaskWindow.workingTask.Task_id)
                {
                    startBtn.Background = (Brush)brushConvert.ConvertFromString("#FF0000");
                    startBtn.Content = "停止";
                }
                else
                {
                    startBtn.Background = (Brush)brushConvert.ConvertFromString("#6FBF55");
                    startBtn.Content = "开始";
                }
            }
        }

        public void onMouseLeave(object sender, MouseEventArgs e)
        {
            startBtn.Visibility = Visibility.Hidden;

            taskStatulb.Visibility = Visibility.Visible;
            
        }

        /// <summary>
        /// Rows with no data ignore clicks. The owner list box is required because the feed branch
        /// reports ShowFeedDetail_EventCode through it.
        /// </summary>
        public void onMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (mItemData == null)
                return;

            if (mListBox != null)
            {
                work_showTaskDetail();
            }
        }

        /// <summary>
        /// Builds one script for the row's data kind. If the script stays empty, the web window is
        /// still shown and activated, but no script or timer runs. If no WebMainWindow is found,
        /// nothing happens.
        /// </summary>
        private void work_showTaskDetail()
        {
            WebMainWindow webMainWindow = BaseWindow.getWindow<WebMainWindow>();

            string js = "";

            if (mItemData.GetType() == typeof(TaskInfo))
            {
                TaskInfo taskInfo = (TaskInfo)mItemData;

                js = "showTaskDetail2(" + toJsString(taskInfo.Id) + ")";
            }
            else if (mItemData.GetType() == typeof(FeedItem))
            {
                mListBox.onItemEvent(Define.ShowFeedDetail_EventCode, mItemData);

                FeedItem feedItem = (FeedItem)mItemData;
                string s = feedItem.Params.Identify_id;
                // Identify_id is split on '_'. For example, "15" and "task_15" both give
                // showTaskDetail2("15"), while "abc_9" gives TSBPC.gotoDetail("9","abc"). A third
                // 'comment' argument is added when Msg_type contains "_comment" or equals "pic" or
                // "voice". Any parts after the second are ignored.
                string[] sArrary = s.Split('_');

                if (sArrary.Length == 1)
                {
                    js = "showTaskDetail2(" + toJsString(sArrary[0]) + ")";
                }
                else if (sArrary.Length >= 2)
                {
                    if (sArrary[0].StartsWith("task"))
                    {
                        js = "showTaskDetail2(" + toJsString(sArrary[1]) + ")";
                    }
                    else
                    {
                        string msgType = feedItem.Params.Msg_type;
                        if (msgType.Contains("_comment") || msgType == "pic" || msgType == "voice")
                        {
                            js = "TSBPC.gotoDetail(" + toJsString(sArrary[1]) + "," + toJsString(sArrary[0]) + ",'comment')";
                        }
                        else
                        {
                            js = "TSBPC.gotoDetail(" + toJsString(sArrary[1]) + "," + toJsString(sArrary[0]) + ")";
                        }
                    }
                }

                // Daily-log entries are also marked as read on the server, on a worker thread, so
                // the click does not wait for that call.
                if (feedItem.Type.Equals(Define.ChatTypeDailylog))
                {
                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += new DoWorkEventHandler(work_setDailyLogReaded);
                    bg.RunWorkerAsync();
                }
            }
            else if (mItemData.GetType() == typeof(TableApp))
            {
                TableApp app = (TableApp)mItemData;
                // A script is built only when the app has at least one entry. It opens the list
                // for the first entry's App_id and the app's Module.
                if (app.getItemsCount() > 0)
                {
                    js = "TSBPC.gotoList(" + toJsString(app.Items[0].App_id) + "," + toJsString(app.Module) + ")";
                }
            }
            
            if (webMainWindow != null)
            {
                webMainWindow.showAndActivate();

                if (!Function.isEmptyString(js))
                {
                    webMainWindow.ExcuteScriptAsync(js);

                    // This one-shot timer (AutoReset is false) calls timeOut once, two seconds
                    // after the script is sent. System.Timers.Timer raises Elapsed on a
                    // thread-pool thread.
                    System.Timers.Timer aTimer = new System.Timers.Timer(2000);
                    // Hook up the Elapsed event for the timer. 
                    aTimer.Elapsed += new ElapsedEventHandler(timeOut);
                    aTimer.AutoReset = false;
                    aTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Converts any value to its string form and then to a JSON string literal, which escapes
        /// quotes and backslashes. For example, an Id of 42 becomes "42" including the quotes, and
        /// null becomes "".
        /// </summary>
        private static string toJsString(object value)
        {
            return JsonConvert.ToString(Convert.ToString(value));
        }

        /// <summary>
        /// Sends the feed's Identify_id, Feed_id and Module. No completion handler reads the
        /// result.
        /// </summary>
        private void work_setDailyLogReaded(object sender, DoWorkEventArgs e)
        {
            FeedItem feedItem = (FeedItem)mItemData;
            e.Result = NetWork.setDailyLogReaded(feedItem.Params.Identify_id, feedItem.Feed_id, feedItem.Module);
        }

        /// <summary>
        /// Looks up the web window again and does nothing when none is found.
        /// </summary>
        public void timeOut(object source, ElapsedEventArgs e)
        {
            WebMainWindow webMainWindow = BaseWindow.getWindow<WebMainWindow>();
            if (webMainWindow != null)
            {
                webMainWindow.ExcuteScriptAsync("getTaskHints()");
            }
        }

        /// <summary>
        /// Acts only on task rows, because mTaskInfo is set only for TaskInfo data. TaskComplete_EventCode is sent
        /// before the request starts.
        /// </summary>
        public void onCkBoxChecked(object sender, RoutedEventArgs e)
        {
            if (mListBox != null && mTaskInfo != null)
            {
                mListBox.onItemEvent(Define.TaskComplete_EventCode, mTaskInfo);

                BackgroundWorker bg = new BackgroundWorker();
                bg.DoWork += new DoWorkEventHandler(work_completeTask);
                bg.RunWorkerCompleted += new RunWorkerCompletedEventHandler(complete_completeTask);
                bg.RunWorkerAsync();
            }
        }

        private void work_completeTask(object sender, DoWorkEventArgs e)
        {
            e.Result = NetWork.completeTask(mTaskInfo.Id);
        }

        /// <summary>
        /// Runs back on the UI thread. On success the page reloads today's tasks with
        /// loadTodayTask(). On failure the list box gets TaskCompleteFailed_EventCode with the same task. The checkbox
        /// itself is never reset here.
        /// </summary>
        private void complete_completeTask(object sender, RunWorkerCompletedEventArgs e)
        {
            BaseContent json = (BaseContent)e.Result;

            if (NetWork.checkServerResult(json))
            {
                WebMainWindow webMainWindow = BaseWindow.getWindow<WebMainWindow>();
                if (webMainWindow != null)
                {
                    webMainWindow.ExcuteScriptAsync("loadTodayTask()");
                }
            }
            else
            {
                mListBox.onItemEvent(Define.TaskCompleteFailed_EventCode, mTaskInfo);
            }
        }

        /// <summary>
        /// Passes the button label read at click time as the worker argument. The button stays
        /// hidden until the next hover.
        /// </summary>
        private void onTaskStartBtnClicked(object sender, RoutedEventArgs e)
        {
            if (mListBox != null && mItemData!= null && mItemData.GetType() == typeof(TaskInfo))
            {
                TaskInfo taskInfo = (TaskInfo)mItemData;

                mListBox.onItemEvent(Define.TaskStart_EventCode, taskInfo);

                startBtn.Visibility = Visibility.Hidden;

                BackgroundWorker bg = new BackgroundWorker();
                bg.DoWork += new DoWorkEventHandler(work_startTask);
                bg.RunWorkerCompleted += new RunWorkerCompletedEventHandler(complete_startTask);
                bg.RunWorkerAsync(startBtn.Content);
            }
        }

        /// <summary>
        /// The label "开始" checks in to this task and returns a WorkingTaskContent. Any other label
        /// checks out the shared working record by that record's own Id, not the task's. If there
        /// is no working task, e.Result stays null.
        /// </summary>
        private void work_startTask(object sender, DoWorkEventArgs e)
        {
            TaskInfo taskInfo = (TaskInfo)mItemData;

            if (e.Argument.ToString() == "开始")
            {
                e.Result = NetWork.checkInWork(taskInfo.Id, taskInfo.Content);
            }
            else
            {
                if (QuickTaskWindow.workingTask != null)
                {
                    e.Result = NetWork.checkOutWork(QuickTaskWindow.workingTask.Id);
                }
            }
        }

        /// <summary>
        /// Picks the reply type from the button's label at the time the reply arrives. A successful
        /// check-in stores the returned record as the shared working task, and a successful
        /// check-out clears it. This changes what the next hover shows on every row.
        /// </summary>
        private void complete_startTask(object sender, RunWorkerCompletedEventArgs e)
        {
            if ((string)startBtn.Content == "开始")
            {
                WorkingTaskContent json = (WorkingTaskContent)e.Result;
                if (NetWork.checkServerResult(json))
                {
                    if (mItemData.GetType() == typeof(TaskInfo))
                    {
                        QuickTaskWindow.workingTask = json.Data;
                    }
                }
            }
            else
            {
                BaseContent json = (BaseContent)e.Result;
                if (NetWork.checkServerResult(json))
                {
                    if (mItemData.GetType() == typeof(TaskInfo))
                    {
                        QuickTaskWindow.workingTask = null;
                    }
                }
            }
        }

        /// <summary>
        /// Shows exactly one of the three grids, chosen by the item's exact runtime type. A
        /// subclass of these types matches no branch and leaves the grids as they were, although
        /// mItemData is still replaced.
        /// </summary>
        public void setData(object data)
        {
            mItemData = data;

            if (data.GetType() == typeof(TaskInfo))
            {
                infoItemCtl.Visibility = Visibility.Visible;
                dynamicGrid.Visibility = Visibility.Collapsed;
                cusAppGrid.Visibility = Visibility.Collapsed;

                mTaskInfo = (TaskInfo)data;

                if (mTaskInfo == null)
                    return;

                // A task with empty content is shown as "图片". Its status text and colour are left
                // as they were.
                if (Function.isEmptyString(mTaskInfo.Content))
                {
                    taskInfolbBlock.Text = "图片";
                }
                else
                {
                    taskInfolbBlock.Text = mTaskInfo.Content;

                    taskStatulbBlock.Text = mTaskInfo.taskStatuText();

                    BrushConverter brushConvert = new BrushConverter();
                    // The status "过期" is drawn in red; every other status is drawn in black.
                    if (taskStatulbBlock.Text == "过期")
                    {
                        taskStatulb.Foreground = (Brush)brushConvert.ConvertFromString("Red");
                    }
                    else
                    {
                        taskStatulb.Foreground = (Brush)brushConvert.ConvertFromString("Black");
                    }
                }
            }
            else if (data.GetType() == typeof(FeedItem))
            {
                FeedItem feedItem = (FeedItem)data;

                if (feedItem == null)
                    return;

                infoItemCtl.Visibility = Visibility.Collapsed;
                dynamicGrid.Visibility = Visibility.Visible;
                cusAppGrid.Visibility = Visibility.Collapsed;

                dynamicInfolbBlock.Text = feedItem.Content;
                dynamicDateBlock.Text = feedItem.feedTimeText();
            }
            else if (data.GetType() == typeof(TableApp))
            {
                infoItemCtl.Visibility = Visibility.Collapsed;
                dynamicGrid.Visibility = Visibility.Collapsed;
                cusAppGrid.Visibility = Visibility.Visible;

                TableApp tableApp = (TableApp)data;

                if (tableApp == null)
                    return;

                // The name and icon come from the app definition looked up by Module. When none is
                // found, the row reads "已删除应用" with no count and no icon.
                CusAppDataItem appData = CusAppContentManger.getCusAppDataByModule(tableApp.Module);

                if (appData == null)
                {
                    cusAppName.Content = "已删除应用";
                    infoNum.Text = "";
                    return;
                }

                cusAppName.Content = appData.Name;
                infoNum.Text = tableApp.Items == null ? "" : tableApp.Items.Count.ToString();

                // The icon loads only when the list box is attached to a window that has an image
                // cache.
                if (mListBox.getImageCache() != null)
                    mListBox.getImageCache().setImageWithUrl(tableAppImage, appData.Icon_url);
            }
        }

        private InfoListBox mListBox = null;
        /// <summary>
        /// Set only for TaskInfo rows; the checkbox handlers depend on it.
        /// </summary>
        private TaskInfo mTaskInfo = null;
        /// <summary>
        /// Holds the item most recently passed to setData. The click, hover and start-button
        /// handlers and workers all read it.
        /// </summary>
        private object mItemData = null;
    }
}
