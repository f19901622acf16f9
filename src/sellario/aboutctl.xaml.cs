/*
 * Shows the current version in an about panel and, when the user asks for a check, compares it
 * with version information fetched from the server. The fetch runs on a BackgroundWorker in
 * work_getVersionInfo, away from the UI thread. complete_getVersionInfo then runs on the UI
 * thread, validates the reply with NetWork.checkServerResult and either offers an upgrade dialog
 * or reports that the app is current. Nothing is shown when the check fails.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Zalsabex.WpfDialogManagement;
using Zalsabex.WpfDialogManagement.Contracts;

namespace sellario
{
    /// <summary>
    /// AboutCtl.xaml 的交互逻辑
    /// </summary>
    public partial class AboutCtl : UserControl
    {
        public AboutCtl()
        {
            InitializeComponent();
            versionLb.Content = String.Format("推事本V{0}", Define.VERSION_NAME);
        }

        private void onCheckNewVersion(Object sender, RoutedEventArgs e)
        {
            // A new worker per click, so repeated clicks can run several checks at once.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(work_getVersionInfo);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(complete_getVersionInfo);
            worker.RunWorkerAsync();
        }

        private void work_getVersionInfo(object sender, DoWorkEventArgs e)
        {
            e.Result = NetWork.getVersionInfo();
        }

        private void complete_getVersionInfo(object sender, RunWorkerCompletedEventArgs e)
        {
            VersionInfo versionInfo = (VersionInfo)e.Result;
            if (NetWork.checkServerResult(versionInfo))
            {
                // Version codes are compared as integers. Example: server "12" against local "11"
                // offers the update, while equal codes report that the app is up to date.
                int sv_code = Convert.ToInt32(versionInfo.Version_code);
                int cur_code = Convert.ToInt32(Define.VERSION_CODE);
                if (sv_code > cur_code)
                {
                    String text = String.Format("检测到新版本{0}, 请下载更新。", versionInfo.Version);
                    DialogManager dialogManager = new DialogManager(this, this.Dispatcher);
                    // Force_update "1" only changes the cancel label to exit and sets an empty
                    // Cancel handler. Neither branch enforces the update.
                    if (versionInfo.Force_update == "1")
                    {
                        IMessageDialog dialog = dialogManager.CreateMessageDialog(text, DialogMode.OkCancel);
                        dialog.Caption = "推事本提示";
                        dialog.Message = text;
                        if (!String.IsNullOrWhiteSpace(versionInfo.Notice))
                        {
                            String str = versionInfo.Notice;
                            // The notice replaces the default message, with "||" acting as a line
                            // separator. Example: "a||b" becomes two lines, "a" and "b".
                            str = str.Replace("||", "\n");
                            dialog.Message = str;
                        }
                        dialog.OkText = "立即升级";
                        dialog.CancelText = "退出";
                        dialog.Ok = () =>
                            {
                                System.Diagnostics.Process.Start(Define.DOWNLOAD_WIN_URL);
                            };
                        dialog.Cancel = () =>
                            {
                            };
                        dialog.Show();
                    }
                    else
                    {
                        // Optional update, with the same message handling as above and a plain
                        // cancel label. No Cancel handler is set.
                        IMessageDialog dialog = dialogManager.CreateMessageDialog(text, DialogMode.OkCancel);
                        dialog.Caption = "推事本提示";
                        dialog.Message = text;
                        if (!String.IsNullOrWhiteSpace(versionInfo.Notice))
                        {
                            String str = versionInfo.Notice;
                            str = str.Replace("||", "\n");
                            dialog.Message = str;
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
                else
                {
                    MessageBox.Show("当前已是最新版本。", "提示", MessageBoxButton.OK);
                }
            }
        }
    }
}
