/*
 * Startup and login settings page: the constructor loads four checkboxes and each click handler
 * saves its box as "True" or "False". The start-up and tray boxes use the user-level calls
 * getUserOperatePara and setUserConfigString. Auto-update and auto-login use getOperatePara and
 * setConfigString, so each pair must be read and saved through its own matching calls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace sellario
{
    /// <summary>
    /// loginSetCtl.xaml 的交互逻辑
    /// </summary>
    public partial class loginSetCtl : System.Windows.Controls.UserControl
    {
        public loginSetCtl()
        {
            InitializeComponent();

            //设置开机启动
            Function.getUserOperatePara(Define.startUpKey, ref startUpCkBox);

            //设置是否自动更新到最新版本
            Function.getOperatePara(Define.auotUpVersionKey,ref auotUpToNewVersionCkBox);

            //设置是否自动登录
            Function.getOperatePara(Define.auotLoginKey,ref auotLoginCkBox);

			//设置托盘双击后弹出窗体
            Function.getUserOperatePara(Define.notifyIconMouseEventKey, ref notifyIconMouseEventCkBox);
        }

        /// <summary>
        /// Function.setTsbStartUp applies the start-up choice before the flag is saved, so the
        /// saved value is written only after the change has been attempted.
        /// </summary>
        private void onStartUpClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //设置开机启动
            Function.setTsbStartUp(ckBox.IsChecked.Value);

            //将更新保存到配置
            Config.setUserConfigString(Define.startUpKey, ckBox.IsChecked.Value.ToString());
        }

        private void onAutoUpVersionClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将更新保存到配置
            Config.setConfigString(Define.auotUpVersionKey, ckBox.IsChecked.Value.ToString());
        }

        private void onAutoLoginClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将更新保存到配置
            Config.setConfigString(Define.auotLoginKey, ckBox.IsChecked.Value.ToString());
        }

        private void notifyIconMouseEventCkBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将更新保存到配置
            Config.setUserConfigString(Define.notifyIconMouseEventKey, ckBox.IsChecked.Value.ToString());
        }
    }
}
