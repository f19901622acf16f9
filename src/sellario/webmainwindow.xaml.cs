/*
 * Hosts the main web app in a CefSharp browser view, shows a splash image until that page finishes
 * loading, and passes native events into the page as script calls: chat messages, connection state
 * and screenshots. Four global hotkeys are read from Config, falling back to defaults. They are
 * registered with the Win32 API under atom ids, and MainWindowProc maps each WM_HOTKEY back to its
 * action by that id. The window also handles its own title-bar dragging, a manual maximize to the
 * monitor's working area, and size animations. Screenshot requests pass through
 * NativeInterface.capScreenRId and capScreenRType, which OnScreenCaputred uses once and then
 * clears.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Media.Animation;
using SimpleJson;
using System.Windows.Interop;
using RisCaptureLib;

namespace sellario
{
    /// <summary>
    /// WebMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WebMainWindow : BaseWindow
    {
        /// <summary>
        /// Tracks the maximize toggle; MaxOrRestore reads it rather than WindowState, which always
        /// stays Normal.
        /// </summary>
        private bool isMaxmized;
        private ScreenCaputre screenCaputre = new ScreenCaputre();
        private Size? lastSize;
        /// <summary>
        /// The four hotkey ids. Zero means not registered; any other value is an atom id that
        /// matches the wParam of WM_HOTKEY.
        /// </summary>
        public int capScreenHotKeyVal;
        public int capMsgHotKeyVal;
        public int mainWndHotKeyVal;
        public int infoWndHotKeyVal;
        
        public WebMainWindow()
        {
            InitializeComponent();
            cefWebView.loadUrl(Define.WEB_APP_URL);
            WindowIcon.ToolTip = Define.VERSION_NAME;
            TitleLabel.ToolTip = Define.VERSION_NAME;
            screenCaputre.ScreenCaputred += OnScreenCaputred;
            screenCaputre.ScreenCaputreCancelled += OnScreenCaputreCancelled;
        }
        /// <summary>
        /// Hides the browser behind the splash until onFrameLoadEnd sees the app URL. Hotkeys are
        /// registered here because the window handle they need exists by the time the window has
        /// loaded.
        /// </summary>
        private void WebMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            splashImgView.Visibility = Visibility.Visible;
            cefWebView.Visibility = Visibility.Hidden;
            cefWebView.webBrowser.FrameLoadEnd += onFrameLoadEnd;
            NotifyIcon.initShow();
            loadLastHotKeySet();
        }
        /// <summary>
        /// Registers one global hotkey. A nonzero hotKeyCode is unregistered first. The new atom id
        /// is written back through the ref parameter, or set to 0 when RegisterHotKey fails, so a
        /// later call will not unregister an id that was never registered.
        /// </summary>
        public bool addGlobalHotKey(ref int hotKeyCode, string hotKeyString,HotKey.KeyModifiers fsModifiers, int vk) 
        {
            if (hotKeyCode != 0) {
                realseGlobalHotKey(hotKeyCode);
            }
            HwndSource source;
            WindowInteropHelper wih = new WindowInteropHelper(this);
            source = HwndSource.FromHwnd(wih.Handle);
            // Removing before adding keeps MainWindowProc attached only once, because delegates
            // for the same method on the same instance compare equal.
            source.RemoveHook(new HwndSourceHook(MainWindowProc));
            source.AddHook(new HwndSourceHook(MainWindowProc));
            hotKeyCode = HotKey.GlobalAddAtom(hotKeyString);
            bool status = HotKey.RegisterHotKey(wih.Handle, hotKeyCode, fsModifiers, vk);
            if (!status) {
                hotKeyCode = 0;
            }
            return status;
        }
        /// <summary>
        /// Unregisters the id and detaches MainWindowProc. The next addGlobalHotKey attaches it
        /// again.
        /// </summary>
        public bool realseGlobalHotKey(int hotKeyCode) 
        {
            HwndSource source;
            WindowInteropHelper wih = new WindowInteropHelper(this);
            source = HwndSource.FromHwnd(wih.Handle);
            source.RemoveHook(new HwndSourceHook(MainWindowProc));
            return HotKey.UnregisterHotKey(wih.Handle, hotKeyCode);
        }
        /// <summary>
        /// Attaches MainWindowProc through the window's presentation source, and does nothing when
        /// that source is not an HwndSource.
        /// </summary>
        private void registWndProc()
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(new HwndSourceHook(MainWindowProc));
            }
        }
        
        /// <summary>
        /// CefSharp raises this event off the UI thread, so the visibility swap is posted to the
        /// Dispatcher. Only a frame whose URL equals the app URL exactly ends the splash.
        /// </summary>
        private void onFrameLoadEnd(object sender, CefSharp.FrameLoadEndEventArgs e)
        {
            if (e.Url != null && e.Url.Equals(Define.WEB_APP_URL))
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() => {
                    splashImgView.Visibility = Visibility.Hidden;
                    cefWebView.Visibility = Visibility.Visible;
                }));
            }
        }
        private void Window_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this);
            // Dragging starts only inside the title strip: the top 40 pixels, minus the rightmost
            // 180. At ActualWidth 1000, X must be below 820.
            if (e.LeftButton == MouseButtonState.Pressed && 
                p.X >= 0 && p.X < this.ActualWidth - 180 && p.Y >= 0 && p.Y < 40)
            {
                try
                {
                    DragMove();
                }
                catch (Exception err)
                {
                }
            }
        }

        double AniToWidth;
        double AniToHeight;
        /// <summary>
        /// Animates Width and Height together over half a second. The targets are stored so
        /// sb_Completed can keep them once the storyboard is removed.
        /// </summary>
        private void DoChangeWithAndHeight(double fromW, double toW, double fromH, double toH)
        {

            AniToWidth = toW;
            AniToHeight = toH;
            storyboard = new Storyboard();
            DoubleAnimation doubleAni1 = new DoubleAnimation();
            doubleAni1.From = fromW;
            doubleAni1.To = toW;
            doubleAni1.Duration = TimeSpan.FromSeconds(0.5);
            Storyboard.SetTarget(doubleAni1, this);
            Storyboard.SetTargetProperty(doubleAni1, new PropertyPath("(Width)"));
            storyboard.Children.Add(doubleAni1);


            DoubleAnimation doubleAni2 = new DoubleAnimation();
            doubleAni2.From = fromH;
            doubleAni2.To = toH;
            doubleAni2.Duration = TimeSpan.FromSeconds(0.5);
            Storyboard.SetTarget(doubleAni2, this);
            Storyboard.SetTargetProperty(doubleAni2, new PropertyPath("(Height)"));
            storyboard.Children.Add(doubleAni2);

            storyboard.Completed += sb_Completed;
            storyboard.Begin(this, true);
        }
        Storyboard storyboard;
        private void sb_Completed(object sender, EventArgs e)
        {
            storyboard.Remove(this);
            this.Width = AniToWidth;
            this.Height = AniToHeight;
        }
        public void onConnectEntered(bool error)
        {
            // Produces either enterBack(true) or enterBack(false) in the page.
            cefWebView.webBrowser.ExecuteScriptAsync("enterBack(" + (error ? "true" : "false") + ")");
        }
        public void onConnectFail()
        {
            cefWebView.webBrowser.ExecuteScriptAsync("viewUtil.showDisconnect()");
        }
        /// <summary>
        /// Unwraps a top-level "body" property, if there is one, and reserializes it, so the page
        /// and ChatData see the inner message. The cast requires the payload to be a JSON object.
        /// Notices are shown only for messages from the user's company, and self-sent messages pass
        /// only when isFilterSelfMsg returns false. The icon flashes only while the window is
        /// minimized or curWindow is null. handleMessage receives the JSON pasted in as a script
        /// literal, even when ChatData parsing returns null.
        /// </summary>
        public void onRecvChat(string json)
        {
            JsonObject jo = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(json);
            object o;
            if (jo.TryGetValue("body", out o))
            {
                json = SimpleJson.SimpleJson.SerializeObject(o);
            }

            ChatData chatData = Function.JsonToObject<ChatData>(json);
            
            if (chatData != null)
            {
                bool isOutOfSight = this.isMinimize || curWindow == null;
                if (User.Me().Com_info != null && chatData.isMsgFromCompany(User.Me().Com_info.Id)) 
                {
                    if (!(chatData.isMsgFromUser(User.Me().Id) && isFilterSelfMsg(chatData))) 
                    {
                        if (CueOnline.canShowCueOnline(chatData))
                        {
                            if (isOutOfSight)
                            {
                                NotifyIcon.flashIcon();
                            }
                            CueOnline.showCueOnline(chatData);
                        }
                    }
                }
            }
            cefWebView.webBrowser.ExecuteScriptAsync("handleMessage("+ json + ")");
        }
        /// <summary>
        /// Returns false, so the message is not suppressed, only when Custom_device_id is non-empty
        /// and the type is the working or apps chat type. Every other self-sent message is
        /// filtered.
        /// </summary>
        private bool isFilterSelfMsg(ChatData chatData) 
        {
            bool isFilter = true;
            if (!Function.isEmptyString(chatData.Params.Custom_device_id))
            {
                if (chatData.Type.Equals(Define.ChatTypeWorking) || chatData.Type.Equals(Define.ChatTypeApps))
                {
                    isFilter = false;
                }
            }
            return isFilter;
        }
        protected override void OnDeactivated(EventArgs e)
        {          
            base.OnDeactivated(e);
        }
        private void onReloadClick(object sender, RoutedEventArgs e)
        {
            cefWebView.webBrowser.Stop();
            cefWebView.webBrowser.Reload(true);
        }
        private void onMinimizeClick(object sender, RoutedEventArgs e)
        {
            toTaskBar();
        }
        private void onExitClick(object sender, RoutedEventArgs e)
        {
            // While logged in to a company, closing only minimizes. Otherwise the user confirms
            // before the whole app exits.
            if (User.isLoginCompany())
            {
                minimize();                
            }
            else {
                if (MessageBox.Show(this, "确定退出推事本？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK) {
                    App.exitApp();
                }
            }
        }
        private void onMaxmizeClick(object sender, RoutedEventArgs e)
        {
            isMaxmized = !isMaxmized;
            MaxOrRestore(this, isMaxmized);
            if (isMaxmized)
            {
                Maxmize.Image = Function.getBmpFromResources("Resource/btn_reduction.png");
            }
            else
            {
                Maxmize.Image = Function.getBmpFromResources("Resource/btn_maximize.png");

            }
        }
        /// <summary>
        /// Maximizing sets the window's size and position to the working area of the monitor it is
        /// on, converted to device-independent units. It does not use WindowState.Maximized, so the
        /// taskbar area stays uncovered. Restoring is left to LocationWindow.RestoreWindow.
        /// </summary>
        private void MaxOrRestore(System.Windows.Window window, bool full)
        {
            if (full)
            {
                window.WindowState = WindowState.Normal;
                window.WindowStyle = WindowStyle.None;
                window.ResizeMode = ResizeMode.NoResize;
                
                var hwnd = new WindowInteropHelper(window).Handle;
                var screen = System.Windows.Forms.Screen.FromHandle(hwnd);
                Rect workingArea = Function.convert2DpiRectangle(screen.WorkingArea);
                window.MaxWidth = workingArea.Width;
                window.MaxHeight = workingArea.Height;
                window.Left = workingArea.X;
                window.Top = workingArea.Y;
                window.Width = window.MaxWidth;
                window.Height = window.MaxHeight;
            }
            else
            {
                window.Topmost = false;
                window.WindowState = WindowState.Normal;
                LocationWindow.RestoreWindow(window);
            }
        }
        public void ExcuteScriptAsync(string js)
        {
            cefWebView.webBrowser.ExecuteScriptAsync(js);
        }
        private void onMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }
        private void onMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }
        /// <summary>
        /// Clears the pending upload target, so the next capture goes only to the clipboard.
        /// </summary>
        private void OnScreenCaputreCancelled(object sender, EventArgs e)
        {
            NativeInterface.capScreenRId = "";
            NativeInterface.capScreenRType = "";
            Console.WriteLine("--> OnScreenCaputreCancelled");
        }

        private void OnScreenCaputred(object sender, ScreenCaputredEventArgs e)
        {
            lastSize = new Size(e.Bmp.Width, e.Bmp.Height);
            BitmapSource bmp = e.Bmp;
            try {
                // Setting the clipboard can throw when another process holds it. The failure is
                // ignored so the upload below still runs.
                System.Windows.Clipboard.SetImage(bmp);
            } catch(Exception) {
            }
            
            // The image is sent to the page only when both a target id and a type are pending. It
            // goes as a base64 PNG data URL, and the target is then cleared so each request gets a
            // single image.
            if (!Function.isEmptyString(NativeInterface.capScreenRId) && !Function.isEmptyString(NativeInterface.capScreenRType)) {
                string js = "parseUploadImg4Client('data:image/png;base64," +
                    Function.BitmapSourceToBase64(e.Bmp) + "','" + NativeInterface.capScreenRId + "','" + NativeInterface.capScreenRType + "')";
                this.ExcuteScriptAsync(js);
                NativeInterface.capScreenRId = "";
                NativeInterface.capScreenRType = "";
            }
        }
        /// <summary>
        /// Repeats one pattern for each of the four hotkeys: read the saved string, use the default
        /// when it is empty, parse it, and register it. A failed registration leaves that id at 0.
        /// </summary>
        public void loadLastHotKeySet() 
        {
            string strHotKey = Config.getConfigString(Define.capScreenHotKeyValKey);
            if (Function.isEmptyString(strHotKey)) {
                strHotKey = Define.defaultCapScreenHotKey;
            }
            HotkeyControl hotKey = HotkeyControl.createHotkey(strHotKey);
            this.addGlobalHotKey(ref this.capScreenHotKeyVal, hotKey.Text, hotKey.getUser32KeyModifier(), (int)hotKey.Hotkey);

            strHotKey = Config.getConfigString(Define.msgHotKeyValKey);
            if (Function.isEmptyString(strHotKey)) {
                strHotKey = Define.defaultCapMsgHotKey;
            }
            hotKey = HotkeyControl.createHotkey(strHotKey);
            this.addGlobalHotKey(ref this.capMsgHotKeyVal, hotKey.Text, hotKey.getUser32KeyModifier(), (int)hotKey.Hotkey);

            strHotKey = Config.getConfigString(Define.mainWndHotKeyValKey);
            if (Function.isEmptyString(strHotKey)) {
                strHotKey = Define.defaultMainWndHotKey;
            }
            hotKey = HotkeyControl.createHotkey(strHotKey);
            this.addGlobalHotKey(ref this.mainWndHotKeyVal, hotKey.Text, hotKey.getUser32KeyModifier(), (int)hotKey.Hotkey);

            strHotKey = Config.getConfigString(Define.infoWndHotKeyValKey);
            if (Function.isEmptyString(strHotKey)) {
                strHotKey = Define.defaultInfoWndHotKey;
            }
            hotKey = HotkeyControl.createHotkey(strHotKey);
            this.addGlobalHotKey(ref this.infoWndHotKeyVal, hotKey.Text, hotKey.getUser32KeyModifier(), (int)hotKey.Hotkey);
        }
        public void requestForQkWndUpdateInfoList() {
            QuickTaskWindow.requestForUpdateInfoList();
            // Stamps the refresh time right after asking QuickTaskWindow for an update.
            QuickTaskWindow.lastRefreshTime = DateTime.Now;
        }
        /// <summary>
        /// Handles only WM_HOTKEY, and marks it handled even when no id matches. Every message
        /// returns zero.
        /// </summary>
        IntPtr MainWindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case Win32.WM_HOTKEY:
                    {
                        int cur_HotKeyVal = wParam.ToInt32();
                        if (cur_HotKeyVal == capScreenHotKeyVal) {
                            caputreScreen();
                        } else if (cur_HotKeyVal == capMsgHotKeyVal) {
                            // Blocks the UI thread for 300 ms before bringing the window forward
                            // and opening the message box in the page. It then stops the icon
                            // flashing and closes any open CueOnline popup.
                            Thread.Sleep(300);
                            showAndActivate();
                            ExcuteScriptAsync("showMessageBox(true,false,true)");
                            NotifyIcon.stopFlashIcon();
                            CueOnline cueOnlineWnd = BaseWindow.getWindow<CueOnline>();
                            if (cueOnlineWnd != null)
                            {
                                cueOnlineWnd.closeWithAni();
                            }
                        } else if (cur_HotKeyVal == mainWndHotKeyVal) {
                            showAndActivate();
                        } else if (cur_HotKeyVal == infoWndHotKeyVal) {
                            NotifyIcon.showQuickInfoWndGeneral();
                        }
                        handled = true;
                        break;
                    }
            }
            return IntPtr.Zero;
        }
        public void caputreScreen()
        {
            // A new capture starts only when no MaskWindow is open. The 300 ms pause comes before
            // StartCaputre, and any exception it throws is ignored.
            if (MaskWindow.Self == null) {
                Thread.Sleep(300);
                Console.WriteLine("caputreScreen: step.1 -> StartCaputre");
                try {
                    screenCaputre.StartCaputre(30, null);
                } catch {
                }
            }
        }
    }
}
