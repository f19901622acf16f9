/*
 * Notification settings page: the constructor loads seven checkboxes from user configuration
 * through Function.getUserOperatePara. Each click handler writes its box's state back under the
 * same Define key, as the bool's string form "True" or "False". The only derived UI state is
 * coverLabel, which is collapsed while the pop-up box is ticked and visible otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace sellario
{
    /// <summary>
    /// NotifySetCtl.xaml 的交互逻辑
    /// </summary>
    public partial class NotifySetCtl : System.Windows.Controls.UserControl
    {
        public NotifySetCtl()
        {
            InitializeComponent();

            //是否直接推送到工作台;
            Function.getUserOperatePara(Define.silenceKey,ref silenceCkBox);

            //设置是否在操作面板等特殊情况下不显示通知
            Function.getUserOperatePara(Define.msgNotNotifyKey, ref msgNotNotifyCkBox);

            //设置被覆盖后是否弹出公告（这个设置可能在配置文件中没有存储，所以必须为空）
            Function.getUserOperatePara(Define.msgPopUpKey, ref msgPopUpCkBox);
            // This line runs after the pop-up box is loaded, so the label starts in step with the
            // stored value; onMsgPopUpCkBoxClick repeats the same rule.
            coverLabel.Visibility = msgPopUpCkBox.IsChecked.Value ? Visibility.Collapsed : Visibility.Visible;//设置覆盖标签状态

            //设置自动记单
            Function.getUserOperatePara(Define.singleMsgKey, ref singleMsgCkBox);

            //设置显示工单
            Function.getUserOperatePara(Define.workBordMsgKey, ref workBordCkBox);

            //设置显示审批
            Function.getUserOperatePara(Define.applicatMsgKey, ref applicatCkBox);

            //设置显示排班
            Function.getUserOperatePara(Define.checkWorkMsgKey, ref checkWorkCkBox);
        }

        #region 消息处理设置

        /// <summary>
        /// IsChecked.Value requires a two-state box. WPF raises Click after the toggle, so the
        /// value read here is the state the user now sees.
        /// </summary>
        private void onSilenceCkBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将设置保存到配置
            Config.setUserConfigString(Define.silenceKey, ckBox.IsChecked.Value.ToString());
        }

        #endregion

        #region 头部消息弹出设置

        private void onMsgNotNotifyCkBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将设置保存到配置
            Config.setUserConfigString(Define.msgNotNotifyKey, ckBox.IsChecked.Value.ToString());
        }

        //设置被覆盖后是否悬空显示公告
        private void onMsgPopUpCkBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将设置保存到配置
            Config.setUserConfigString(Define.msgPopUpKey, ckBox.IsChecked.Value.ToString());

            // Collapsed rather than Hidden, so the label takes no layout space while pop-ups are
            // enabled.
            coverLabel.Visibility = ckBox.IsChecked.Value ? Visibility.Collapsed : Visibility.Visible;//设置覆盖标签状态
        }

        #endregion

        #region 消息识别配置中心

        private void onSingleMsgCkBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将设置保存到配置
            Config.setUserConfigString(Define.singleMsgKey, ckBox.IsChecked.Value.ToString());
        }

        private void onWorkBordCkBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将设置保存到配置
            Config.setUserConfigString(Define.workBordMsgKey, ckBox.IsChecked.Value.ToString());
        }

        private void onApplicatCkBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将设置保存到配置
            Config.setUserConfigString(Define.applicatMsgKey, ckBox.IsChecked.Value.ToString());
        }

        private void onCheckWorkCkBoxClick(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;

            //将设置保存到配置
            Config.setUserConfigString(Define.checkWorkMsgKey, ckBox.IsChecked.Value.ToString());
        }

        #endregion
    }
}
