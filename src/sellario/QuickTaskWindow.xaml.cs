/*
 * Shows a popup for quick task entry above a merged list of unread feeds, installed-app summaries
 * and the user's own unfinished tasks. The list data lives in static fields shared by every
 * instance of the window. A polling worker asks the server for fresh tasks and feeds every three
 * minutes. Their completion handlers filter the results and call updateDataList, which rebuilds
 * AllInfoList and raises isInfoListUpdated. The poll loop then rebinds the list view on the UI
 * thread. Entering text and pressing the button or Enter posts a new task through a single guarded
 * worker, and losing activation closes the window, which ends the poll loop.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.ComponentModel;

namespace sellario
{
    /// <summary>
    /// QuickTaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QuickTaskWindow : BaseWindow
    {
        #region 静态变量
        // 工作中任务
        public static WorkingTask workingTask = null;
        // 信息列表是否有更新
        public static bool isInfoListUpdated = false;
        // 信息列表数据
        public static List<object> allInfoList = new List<object>();
        /// <summary>
        /// Both this property and the field reach the same list, which is bound as infoListView's
        /// ItemsSource. After updateDataList it holds FeedItem, then TableApp, then TaskInfo
        /// objects, in that order.
        /// </summary>
        public static List<object> AllInfoList
        {
            get { return allInfoList; }
            set { allInfoList = value; }
        }

        // 任务列表数据
        public static List<TaskInfo> allTaskInfoList = new List<TaskInfo>();
        /// <summary>
        /// After a server fetch this holds only tasks the user owns and has not completed. Local
        /// create and delete events add to it and remove from it directly.
        /// </summary>
        public static List<TaskInfo> AllTaskInfoList
        {
            get { return allTaskInfoList; }
            set { allTaskInfoList = value; }
        }

        // 所有的动态数据
        public static Dictionary<string, FeedItem> allDynamicInfoList = new Dictionary<string, FeedItem>();
        /// <summary>
        /// Keyed by each feed's Params.Identify_id, so a read event can remove a feed by that id. A
        /// second feed with the same id in one response makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, FeedItem> AllDynamicInfoList
        {
            get { return allDynamicInfoList; }
            set { allDynamicInfoList = value; }
        }

        // 应用的汇总消息
        public static DynamicInfos tableAppDynInfo = null;
        #endregion

        #region 变量
        // 上次刷新的时间
        public static DateTime lastRefreshTime;

        /// <summary>
        /// Non-null only while a create request is running; startCreatTask uses this to refuse a
        /// second request until complete_createNewTask clears it.
        /// </summary>
        private BackgroundWorker mBgWorker;
        private BackgroundWorker mUpdateInfoListBgWorker;
        private BackgroundWorker mCheckWorkingTaskBgWorker;
        /// <summary>
        /// Set in OnClosed and checked by the poll loop on each 200 ms pass; it belongs to one
        /// instance, so it stops only this window's loop.
        /// </summary>
        bool isStopUpdateThread = false;
        #endregion

        // 通知系统窗口完成
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // init runs here, after the native window exists, rather than in the constructor.
            init();
        }

        /// <summary>
        /// Creates a new window on every call and hands it to LocationWindow.LocationWindowCenter;
        /// nothing here calls Show itself.
        /// </summary>
        public static void showQuickTaskWindow()
        {
            QuickTaskWindow wnd = new QuickTaskWindow();
            LocationWindow.LocationWindowCenter(wnd);
        }

        // 任务创建内容
        private string mTaskContent = "";
        /// <summary>
        /// These start and end strings take the form yyyy-MM-dd HH:mm:ss. quickCreateTask sets them
        /// and work_createNewTask reads them on the worker thread.
        /// </summary>
        private string mTaskStartDate = "";
        private string mEndStartDate = "";

        public QuickTaskWindow()
        {
            InitializeComponent();
            this.Topmost = true;

            try
            {
                // Restores the saved "Enter creates task" choice into the checkbox; any failure
                // while reading it leaves the option unchecked.
                Function.getUserOperatePara(Define.isEntrtCreatedKey, ref enterOptionSelect);
            }
            catch
            {
                enterOptionSelect.IsChecked = false;
            }
            // When Enter creates a task, AcceptsReturn is turned off so Return does not also
            // insert a newline.
            taskContentBox.AcceptsReturn = !enterOptionSelect.IsChecked.Value;

            //事件订阅
            this.taskContentBox.GotFocus += WateMarkTextBox_GotFocus;
            this.taskContentBox.LostFocus += WateMarkTextBox_LostFocus;
            this.taskContentBox.TextChanged += WateMarkTextBox_TextChanged;

            taskContentBox.Focus();
            infoListView.setWindow(this);
        }

        public void init()
        {
            // With no logged-in user the shared list is emptied and bound, and no workers are
            // started.
            if (!User.isLogin())
            {
                // 删除所有信息
                AllInfoList.Clear();
                infoListView.ItemsSource = null;
                infoListView.ItemsSource = AllInfoList;
                return;
            }

            // List<object> raises no change notifications, so the view is cleared and bound again
            // to pick up the list's current contents.
            infoListView.ItemsSource = null;
            infoListView.ItemsSource = AllInfoList;
            // This worker hosts the poll loop for the window's whole life.
            mUpdateInfoListBgWorker = new BackgroundWorker();
            mUpdateInfoListBgWorker.DoWork += new DoWorkEventHandler(work_checkForUpdateInfoList);
            mUpdateInfoListBgWorker.RunWorkerAsync();

            // 监测工作中任务
            mCheckWorkingTaskBgWorker = new BackgroundWorker();
            mCheckWorkingTaskBgWorker.DoWork += new DoWorkEventHandler(work_checkWorkingTask);
            mCheckWorkingTaskBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(complete_checkWorkingTask);
            mCheckWorkingTaskBgWorker.RunWorkerAsync();
        }

        // 主题色改变
        protected override void changeWindowSkin(string skin)
        {
            BrushConverter converter = new BrushConverter();
            string backgroundStr = "";
            // Returns the dark colour and fills backgroundStr through ref. The dark brush goes to
            // the buttons and the long split line, and backgroundStr goes to the short split line.
            string dark = Function.converterColorNameToRgbStr(skin, ref backgroundStr);
            Brush skinBrush = (Brush)converter.ConvertFromString(dark);
            openPcClientBtn.Background = skinBrush;

            btnSplitLine.Background = skinBrush;
            setPcClientBtn.Background = skinBrush;
            exitPcClientBtn.Background = skinBrush;
            btnSplitShortLine.Background = (Brush)converter.ConvertFromString(backgroundStr);
        }

        #region 更新任务列表和动态列表
        public void work_checkForUpdateInfoList(object sender, DoWorkEventArgs e)
        {
            while (!isStopUpdateThread)
            {
                // 3 分钟更新一次
                var diff = DateTime.Now - lastRefreshTime;
                // Ticks divided by TicksPerMinute truncates, so 2 min 59 s counts as 2 and does
                // not refresh. lastRefreshTime starts at DateTime.MinValue, so the first pass
                // refreshes at once.
                var elaspeMinute = diff.Ticks / TimeSpan.TicksPerMinute;
                if (elaspeMinute >= 3)
                {
                    // Queued to the UI thread so the workers it creates run their completion
                    // handlers there. lastRefreshTime is set right after, so the next refresh
                    // waits three minutes unless a failed fetch resets the time.
                    Dispatcher.BeginInvoke(new Action(requestForUpdateInfoList));
                    CusAppContentManger.loadCusAppData();
                    lastRefreshTime = DateTime.Now;
                }

                if (isInfoListUpdated)
                {
                    // The flag is cleared before the rebind is queued, so an update that lands
                    // after this point is caught on the next pass.
                    isInfoListUpdated = false;
                    // The rebind goes to whichever QuickTaskWindow getWindow returns; if there is
                    // none, the flag is still consumed.
                    var win = BaseWindow.getWindow<QuickTaskWindow>();
                    if (win != null)
                    {
                        win.Dispatcher.BeginInvoke(
                                DispatcherPriority.Normal,
                                 new ThreadStart(() =>
                                 {
                                     win.infoListView.ItemsSource = null;
                                     win.infoListView.ItemsSource = AllInfoList;
                                 }));
                    }
                }
                // The 200 ms pause sets both how fast list updates show and how soon a closed
                // window's loop ends.
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Starts two independent workers. Each completion calls updateDataList, so one refresh can
        /// rebuild the list twice, the first time with only one half fresh.
        /// </summary>
        public static void requestForUpdateInfoList()
        {
            // 请求任务信息
            BackgroundWorker bgworkerTask = new BackgroundWorker();
            bgworkerTask.DoWork += new DoWorkEventHandler(work_getTaskInfoes);
            bgworkerTask.RunWorkerCompleted += new RunWorkerCompletedEventHandler(complete_getTaskInfoes);
            bgworkerTask.RunWorkerAsync();

            // 请求动态信息
            BackgroundWorker bgworkerDyn = new BackgroundWorker();
            bgworkerDyn.DoWork += new DoWorkEventHandler(work_getDynamicInfoes);
            bgworkerDyn.RunWorkerCompleted += new RunWorkerCompletedEventHandler(complete_getDynamicInfoes);
            bgworkerDyn.RunWorkerAsync();
        }

        public static void work_getTaskInfoes(object sender, DoWorkEventArgs e)
        {
            e.Result = NetWork.getTaskInfoList();
        }

        public static void complete_getTaskInfoes(object sender, RunWorkerCompletedEventArgs e)
        {
            TaskInfoListContent result = (TaskInfoListContent)e.Result;
            // On failure the old tasks are kept and lastRefreshTime goes back to MinValue, so the
            // poll loop retries within about 200 ms.
            if (NetWork.checkServerResult(result))
            {
                allTaskInfoList.Clear();
                if (result.Data != null)
                {
                    // 只有自己的并且未完成任务可以显示
                    for (int i = result.Data.Count - 1; i >= 0; i--)
                    {
                        if (!result.Data[i].isMeOwner() || result.Data[i].isMeComplete())
                        {
                            result.Data.RemoveAt(i);
                        }
                    }

                    allTaskInfoList.AddRange(result.Data);
                    // Ordering comes from TaskInfo's default comparison.
                    allTaskInfoList.Sort();
                }

                updateDataList();
            }
            else
            {
                lastRefreshTime = DateTime.MinValue;
            }
        }

        public static void work_getDynamicInfoes(object sender, DoWorkEventArgs e)
        {
            e.Result = NetWork.getNotReadFeedsAndFlows();
        }

        public static void complete_getDynamicInfoes(object sender, RunWorkerCompletedEventArgs e)
        {
            DynamicInfoContent result = (DynamicInfoContent)e.Result;
            if (NetWork.checkServerResult(result))
            {
                allDynamicInfoList.Clear();
                // Feeds whose Type starts with "iflow" are left out of the dictionary.
                foreach (FeedItem feed in result.Data.Feeds)
                {
                    // 流程消息不显示
                    if (!feed.Type.StartsWith("iflow"))
                    {
                        allDynamicInfoList.Add(feed.Params.Identify_id, feed);
                    }
                }

                // Keeps the response for its Tableapps. Feeds is set to null because the feeds now
                // live in allDynamicInfoList.
                tableAppDynInfo = result.Data;
                tableAppDynInfo.Feeds = null;
                updateDataList();
            }
            else
            {
                lastRefreshTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// 获取正在工作的任务
        /// </summary>
        public static void work_checkWorkingTask(object sender, DoWorkEventArgs e)
        {
            e.Result = NetWork.getNowWorking();
        }

        public static void complete_checkWorkingTask(object sender, RunWorkerCompletedEventArgs e)
        {
            WorkingTaskContent result = (WorkingTaskContent)e.Result;
            if (NetWork.checkServerResult(result))
            {
                // On failure workingTask keeps its previous value.
                workingTask = result.Data;
            }
        }
        #endregion

        #region 信息列表omxl
        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover highlight: LightGray on enter and White on leave, then the item's own handler
            // runs.
            var curItem = sender as InfoItem;
            var brushConverter = new System.Windows.Media.BrushConverter();
            curItem.Background = (Brush)brushConverter.ConvertFromString("LightGray");
            curItem.onMouseEnter(sender, e);
        }

        private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
        {
            var curItem = sender as InfoItem;
            var brushConverter = new System.Windows.Media.BrushConverter();
            curItem.Background = (Brush)brushConverter.ConvertFromString("White");
            curItem.onMouseLeave(sender, e);
        }

        private void ListBoxItem_MouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            var curItem = sender as InfoItem;
            // The click is passed on to the item itself.
            curItem.onMouseLeftButtonUp(sender, e);
        }
        #endregion

        /// <summary>
        /// Items report their changes here. Each case updates the static data and then rebuilds and
        /// rebinds the list, and any other code is ignored.
        /// </summary>
        public override void onItemEvent(int eventCode, object data)
        {
            switch(eventCode)
            {
                case (int)EVENT_CODE.DELETE_TASK_TO_SERVER:
                    {
                        allTaskInfoList.Remove((TaskInfo)data);
                        // workingTask is cleared on any task deletion, whether or not the deleted
                        // task was the working one.
                        workingTask = null;
                        refreshListView();
                    }
                    break;
                case (int)EVENT_CODE.CREATE_TASK_TO_SERVER:
                    {
                        allTaskInfoList.Add((TaskInfo)data);
                        // Sorted after the add, whereas complete_createNewTask inserts at the
                        // front without sorting.
                        allTaskInfoList.Sort();
                        refreshListView();
                    }
                    break;
                case (int)EVENT_CODE.READ_DYNAMIC_INFO:
                    {
                        // Removes by Identify_id; an id that is not present leaves the dictionary
                        // unchanged.
                        allDynamicInfoList.Remove(((FeedItem)data).Params.Identify_id);
                        refreshListView();
                    }
                    break;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // After close, the poll loop sees isStopUpdateThread on its next check and exits,
            // within about 200 ms.
            base.OnClosed(e);
            // 停止更新
            isStopUpdateThread = true;
        }

        /**
         * 更新显示列表
         */
        public static void updateDataList()
        {
            // Rebuilds in place so bound views keep the same list instance. The order is sorted
            // feeds, then installed table apps, then tasks, and the final flag tells the poll loop
            // to rebind.
            AllInfoList.Clear();

            // Dictionary values have no defined order, so they are copied out and sorted with
            // FeedItem's default comparison.
            List<FeedItem> feedList = new List<FeedItem>(allDynamicInfoList.Values);
            feedList.Sort();
            AllInfoList.AddRange(feedList);

            if (tableAppDynInfo != null && tableAppDynInfo.Tableapps != null)
            {
                foreach (TableApp app in tableAppDynInfo.Tableapps)
                {
                    // 已经安装的应用需要显示
                    if(CusAppContentManger.getCusAppDataByModule(app.Module) != null)
                    {
                        AllInfoList.Add(app);
                    }
                }
            }

            AllInfoList.AddRange(allTaskInfoList);

            // 更新标志
            isInfoListUpdated = true;
        }

        private void refreshListView()
        {
            // This window rebinds at once, and the flag that updateDataList sets makes the poll
            // loop rebind once more.
            updateDataList();
            // 刷新数据
            infoListView.ItemsSource = null;
            infoListView.ItemsSource = allInfoList;
        }

        #region 推事编辑框和水印回调
        // 显示水印
        private void WateMarkTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The watermark shows only when the text is empty or whitespace. LostFocus and
            // TextChanged share this rule.
            if (!string.IsNullOrWhiteSpace(taskContentBox.Text))
            {
                if (waterTextLabel != null)
                    waterTextLabel.Visibility = Visibility.Hidden;
                return;
            }

            if (waterTextLabel != null)
                waterTextLabel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Focus alone does not hide the watermark; only typed text does.
        /// </summary>
        private void WateMarkTextBox_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        // 隐藏水印
        private void WateMarkTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(taskContentBox.Text))
            {
                if (waterTextLabel != null)
                    waterTextLabel.Visibility = Visibility.Hidden;
                return;
            }

            if (waterTextLabel != null)
                waterTextLabel.Visibility = Visibility.Visible;
        }
        #endregion

        #region 创建词条
        public void startCreatTask()
        {
            // Only one create request runs at a time; a second Enter or click during a request is
            // dropped, not queued.
            if (mBgWorker == null)
            {
                mBgWorker = new BackgroundWorker();
                mBgWorker.DoWork += new DoWorkEventHandler(work_createNewTask);
                mBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(complete_createNewTask);
                mBgWorker.RunWorkerAsync();
            }
        }

        private void work_createNewTask(object sender, DoWorkEventArgs e)
        {
            e.Result = NetWork.newCreateTsk(mTaskContent, mTaskStartDate, mEndStartDate);
        }

        // 新建任务完成
        private void complete_createNewTask(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared first so a new request can start whether this one succeeded or not.
            mBgWorker = null;

            CreateTaskResultContent result = (CreateTaskResultContent)e.Result;
            if (NetWork.checkServerResult(result))
            {
                WebMainWindow web = BaseWindow.getWindow<WebMainWindow>();
                if (web != null)
                {
                    // 刷新网页
                    web.ExcuteScriptAsync("loadTodayTask()");
                }
                // The new task goes to the front without sorting. Clearing the text afterwards
                // fires TextChanged, which shows the watermark again.
                allTaskInfoList.Insert(0, result.Data);
                refreshListView();
                this.taskContentBox.Text = "";
            }
            else
            {
                // On failure textBorder is made visible again; quickCreateTask hid it with Opacity
                // 0.
                textBorder.Opacity = 100;
            }
        }
        #endregion

        #region 快速新建任务
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            quickCreateTask();
        }

        private void quickCreateTask()
        {
            // 遮罩层隐藏
            textBorder.Opacity = 0;

            // Default slot is the next full hour for one hour. At 14:35 the start is 15:00:00 and
            // the end is 16:00:00. At 23:20 AddHours rolls the start to 00:00:00 the next day.
            mTaskStartDate = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH") + ":00:00";
            mEndStartDate = DateTime.Now.AddHours(2).ToString("yyyy-MM-dd HH") + ":00:00";

            mTaskContent = taskContentBox.Text;
            bool isFindTime = false;
            DateTime theTime = Function.taskContentTimeFormat(mTaskContent, ref isFindTime);
            // When taskContentTimeFormat reports a time through isFindTime, that minute becomes
            // the start, with the end one hour later: 09:30 gives 09:30:00 to 10:30:00.
            if (isFindTime)
            {
                mTaskStartDate = theTime.ToString("yyyy-MM-dd HH:mm") + ":00";
                mEndStartDate = theTime.AddHours(1).ToString("yyyy-MM-dd HH:mm") + ":00";
            }

            // Empty or whitespace text only shows textBorder and sends nothing; the dates computed
            // above go unused.
            if (string.IsNullOrEmpty(mTaskContent) || string.IsNullOrWhiteSpace(mTaskContent))
            {
                textBorder.Opacity = 100;
                return;
            }

            startCreatTask();
        }
        #endregion

        #region 响应回车建立词条
        private void taskContentBox_KeyDown(object sender, KeyEventArgs e)
        {
            // With the option checked, Return creates the task and is marked handled. Otherwise it
            // is left unhandled so the text box, which then accepts returns, can insert a newline.
            if (e.Key == Key.Return)
            {
                if (enterOptionSelect.IsChecked == true)
                {
                    quickCreateTask();
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
        }

        private void enterOptionSelect_Click(object sender, RoutedEventArgs e)
        {
            // 保存状态
            Config.setUserConfigString(Define.isEntrtCreatedKey, "" + enterOptionSelect.IsChecked.Value);

            // Keeps AcceptsReturn the inverse of the checkbox, the same rule the constructor
            // applies.
            if (enterOptionSelect.IsChecked == true)
            {
                taskContentBox.AcceptsReturn = false;
            }
            else
            {
                taskContentBox.AcceptsReturn = true;
            }
        }

        private void BaseWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Same Return handling as taskContentBox_KeyDown, at window level.
            if (e.Key == Key.Return)
            {
                if (enterOptionSelect.IsChecked == true)
                {
                    quickCreateTask();
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
        }
        #endregion

        #region 退出打开PC客户端
        private void exitPcClientBtn_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden before the prompt, and Cancel leaves it hidden.
            Hide();
            if (MessageBox.Show(this, "确定退出推事本？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                App.exitApp();
            }
        }

        private void openPcClientBtn_Click(object sender, RoutedEventArgs e)
        {
            var mainWnd = BaseWindow.getWindow<WebMainWindow>();
            if (mainWnd != null)
            {
                mainWnd.showAndActivate();
            }
            // The popup closes whether or not a main window was found.
            this.Close();
        }
        #endregion

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            try
            {
                // Losing activation, for example by clicking elsewhere, dismisses the popup.
                // Exceptions from Close are swallowed because Close throws if the window is
                // already closing.
                this.Close();
            }
            catch (Exception)
            {
            }
        }

        private void onSeettingClick(object sender, RoutedEventArgs e)
        {
            SettingWnd win = BaseWindow.getWindow<SettingWnd>();
            // An existing SettingWnd is left as it is; only when none exists is one created and
            // centred modally over this window.
            if (win == null)
            {
                win = new SettingWnd();
                LocationWindow.LocationModalWindowCenter(this, win);
            }
        }
    }
}
