/*
 * Login window. The account and password are read from the form and sent to the server on a
 * background worker while a loading indicator shows. On success the user is stored locally, the
 * company chooser opens and this window closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace sellario
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
        public static void showMainWindow()
        {
            MainWindow window = new MainWindow();
            LocationWindow.LocationWindowCenter(window);
        }

        public MainWindow()
        {
            InitializeComponent();
            NotifyIcon.initShow();
        }

        private void on_login(object sender, RoutedEventArgs e)
        {
            // Converts the SecurePassword to a plain string through an unmanaged BSTR so it can be
            // placed in the request parameters.
            IntPtr unmanagedString = System.Runtime.InteropServices.Marshal.SecureStringToBSTR(password_edit.SecurePassword);
            String strPassword = System.Runtime.InteropServices.Marshal.PtrToStringBSTR(unmanagedString);
            SimpleJson.JsonObject param = new SimpleJson.JsonObject();
            param["password"] = strPassword;
            param["account"] = account_edit.Text;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += work_login;
            worker.RunWorkerCompleted += complete_login;
            // The parameters travel as the worker argument, so work_login reads them off the UI
            // thread.
            worker.RunWorkerAsync(param);
            wait_loading.Visibility = Visibility.Visible;
        }
        private void work_login(Object sender, DoWorkEventArgs e)
        {
            SimpleJson.JsonObject param = (SimpleJson.JsonObject)e.Argument;
            e.Result = NetWork.newLogin((String)param["account"], (String)param["password"]);
        }
        private void complete_login(Object sender, RunWorkerCompletedEventArgs e)
        {
            // The indicator is hidden whatever the outcome. On failure the window stays open for
            // another attempt.
            wait_loading.Visibility = Visibility.Collapsed;
            RegisterUserInfo result = (RegisterUserInfo)e.Result;
            if (NetWork.checkServerResult(result))
            {
                User.setUser(result.Data);
                User.updateLocal();
                ChooseCompanyWindow.showChooseCompanyWindow(result.Data.Company, true, true);
                Close();
            }
        }
    }
}
