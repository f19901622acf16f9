/*
 * Boots the application. The constructor configures and initializes CefSharp before any window
 * exists. Startup then creates and centers the main browser window and, unless configuration turns
 * it off, asks the server for version information on a background worker. The completion handler
 * compares version codes and shows either a forced or an optional upgrade dialog on the main
 * window. Exit tears down the tray icon, the image cache and the browser subprocesses before
 * ending the process, and unhandled exceptions are reported to the server with their stack trace.
 */
using CefSharp;
using System;
using System.ComponentModel;
using System.Windows;

namespace sellario
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private WebMainWindow win;
        public App()
        {
            try
            {
                // Registered before anything else, so exceptions that escape later code on any
                // thread are reported by OnUnhandledException.
                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

                CefSettings settings = new CefSettings();
                // Passes the switch to Chromium so hosted pages can open media streams.
                settings.CefCommandLineArgs.Add("enable-media-stream", "enable-media-stream");

                // A missing or empty setting means auto-login is on. Otherwise the stored text
                // must parse as a Boolean, or Convert.ToBoolean throws and the catch below skips
                // Cef initialization.
                bool auotLogin = false;
                string auotLoginValue = Config.getConfigString(Define.auotLoginKey);
                if (Function.isEmptyString(auotLoginValue))
                {
                    auotLogin = true;
                }
                else
                {
                    auotLogin = Convert.ToBoolean(auotLoginValue);
                }

                if (auotLogin)
                {
                    // A cache path is set only when auto-login is on, so the browser profile can
                    // persist between runs.
                    settings.CachePath = Define.CACHE_PATH;
                }
                settings.LogSeverity = LogSeverity.Warning;
                settings.LogFile = Define.APP_PATH + "\\Debug.log";
                // Must run once, before any browser control is created. Any exception in this
                // block only shows a message box, and start-up continues.
                Cef.Initialize(settings);
            }catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Hooked here so the teardown in onExit runs on every shutdown, including shutdowns
            // through exitApp.
            Application.Current.Exit += onExit;
            win = new WebMainWindow();

            LocationWindow.LocationWindowCenter(win);
            Function.setTsbStartUpInit();

            // Uses the same rule as auto-login: an empty setting turns the version check on.
            bool auotUpVersion = false;
            string auotUpVersionValue = Config.getConfigString(Define.auotUpVersionKey);
            if (Function.isEmptyString(auotUpVersionValue))
            {
                auotUpVersion = true;
            }
            else
            {
                auotUpVersion = Convert.ToBoolean(auotUpVersionValue);
            }

            if (auotUpVersion)
            {
                // The version request runs off the UI thread. RunWorkerCompleted returns to the UI
                // thread, where the dialog can be built.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += work_getVersionInfo;
                worker.RunWorkerCompleted += complete_getVersionInfo;
                worker.RunWorkerAsync();
            }
        }

        private void work_getVersionInfo(Object sender, DoWorkEventArgs e)
        {
            e.Result = NetWork.getVersionInfo();
        }

        private void complete_getVersionInfo(Object sender, RunWorkerCompletedEventArgs e)
        {
            VersionInfo result = (VersionInfo)e.Result;
            // checkServerResult decides whether the server reply is usable before any of its
            // fields are read.
            if (NetWork.checkServerResult(result))
            {
                int versionCode = Convert.ToInt32(result.Version_code);
                // Both codes are compared as integers. For example, a server code of 12 against a
                // local 11 shows the dialog, while 11 or lower does nothing.
                if (versionCode > Convert.ToInt32(Define.VERSION_CODE))
                {
                    String message = String.Format("检测到新版本{0}, 请下载更新。", result.Version);
                    Zalsabex.WpfDialogManagement.DialogManager manager = new Zalsabex.WpfDialogManagement.DialogManager(win, win.Dispatcher);

                    
                    // With Force_update "1", both buttons lead out of the application: Ok opens
                    // the download page and exits, and Cancel just exits.
                    if (result.Force_update == "1")
                    {
                        Zalsabex.WpfDialogManagement.Contracts.IMessageDialog dialog = manager.CreateMessageDialog(message, Zalsabex.WpfDialogManagement.DialogMode.OkCancel);
                        dialog.Caption = "推事本提示";
                        dialog.Message = message;
                        if (!String.IsNullOrWhiteSpace(result.Notice))
                        {
                            String n = result.Notice;
                            // The server marks line breaks in Notice with "||", so "a||b" becomes
                            // two lines. A non-blank notice replaces the default message.
                            n = n.Replace("||", "\n");
                            dialog.Message = n;
                        }
                        dialog.OkText = "立即升级";
                        dialog.CancelText = "退出";
                        dialog.Ok = () =>
                        {
                            System.Diagnostics.Process.Start(Define.DOWNLOAD_WIN_URL);
                            exitApp();
                        };
                        dialog.Cancel = () =>
                        {
                            exitApp();
                        };

                        dialog.Show();
                    }
                    else
                    {
                        // Optional update: Ok opens the download page and leaves the app running,
                        // and Cancel has no action set.
                        Zalsabex.WpfDialogManagement.Contracts.IMessageDialog dialog = manager.CreateMessageDialog(message, Zalsabex.WpfDialogManagement.DialogMode.OkCancel);
                        dialog.Caption = "推事本提示";
                        dialog.Message = message;
                        if (!String.IsNullOrWhiteSpace(result.Notice))
                        {
                            String n = result.Notice;
                            n = n.Replace("||", "\n");
                            dialog.Message = n;
                        }
                        dialog.OkText = "立即升级";
                        dialog.CancelText = "取消";
                        dialog.Ok = () =>
                        {
                            System.Diagnostics.Process.Start(Define.DOWNLOAD_WIN_URL);
                        };
                        dialog.Show();
                    }
                }
            }
        }

        public static void exitApp()
        {
            // Shutdown raises Exit, which runs onExit.
            Application.Current.Shutdown();
        }

        public void onExit(object sender, ExitEventArgs e)
        {
            // before quit, try to free notify icon, set to invisible
            try
            {
                NotifyIcon.freeNotifyIcon();
                ImageCache.stop();

                // close the CefSharp sub process to exit thread normally
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("CefSharp.BrowserSubprocess");
                foreach (System.Diagnostics.Process p in processes)
                {
                    WindowAppBar.TerminateProcess(p.Handle, 1);
                }
                WindowAppBar.TerminateProcess(System.Diagnostics.Process.GetCurrentProcess().Handle, 1);

                Environment.Exit(0);
            }
            catch
            {

            }
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only Exception objects are reported, and only their stack trace is sent. The
            // platform tag is "PC_" plus the version name, so a version name of "1.2" gives
            // "PC_1.2".
            System.Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                string platform = "PC_" + Define.VERSION_NAME;
                NetWork.sendErrorLog(platform, ex.StackTrace);
            }
        }
    }
}
