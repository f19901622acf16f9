/*
 * Settings panel for four hotkeys, each edited in a WinForms HotkeyControl hosted inside a WPF
 * WindowsFormsHost. The constructor reads each saved key string from Config and falls back to a
 * default when it is empty. It then builds the hosted editors and, if WebMainWindow exists, passes
 * each one through updateHotkey. updateHotkey registers the key with the main window, caches the
 * bool result in the matching label's Tag, and shows that label as a warning only while the
 * conflict checkbox is ticked. Editing any key saves it and passes all four through updateHotkey
 * again, and the restore button resets all four to their defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Drawing;

namespace sellario
{
    /// <summary>
    /// HotKeySetCtl.xaml 的交互逻辑
    /// </summary>
    public partial class HotKeySetCtl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The four hosted editors, assigned through createHotKeyCtl's ref parameter;
        /// hotKeyCtl_TextChanged compares its sender against these references to tell which key
        /// changed.
        /// </summary>
        public HotkeyControl msgHotKeyCtl;
        public HotkeyControl capScreenHotKeyCtl;
        public HotkeyControl mainWndHotKeyCtl;
        public HotkeyControl infoWndHotKeyCtl;

        public HotKeySetCtl()
        {
            InitializeComponent();

            // Only these two warning labels are hidden here; the main-window and info-window
            // labels keep their initial visibility until updateHotkey sets it, which happens only
            // when WebMainWindow is found.
            msgHotKeyLb.Visibility = System.Windows.Visibility.Hidden;
            capScreenHotKeyLb.Visibility = System.Windows.Visibility.Hidden;

            //获取消息识别热键冲突控制
            Function.getUserOperatePara(Define.hotKeyConflictKey, ref hotKeyConflictCkBox);

            //消息识别热键
            string msgHotKeyVal = Config.getConfigString(Define.msgHotKeyValKey);
            // An empty stored string is swapped for the default inside createHotKeyCtl before the
            // editor is built; the default is not written back to Config here.
            createHotKeyCtl(msgHotKeyVal, Define.defaultCapMsgHotKey, ref msgHotKeyCtl, msgHotKeyCtlContainer);

            //截图热键
            string capScreenHotKeyVal = Config.getConfigString(Define.capScreenHotKeyValKey);
            createHotKeyCtl(capScreenHotKeyVal, Define.defaultCapScreenHotKey, ref capScreenHotKeyCtl, capScreenHotKeyCtlContainer);

            //推送通主窗口热键 
            string mainWndHotKeyVal = Config.getConfigString(Define.mainWndHotKeyValKey);
            createHotKeyCtl(mainWndHotKeyVal, Define.defaultMainWndHotKey, ref mainWndHotKeyCtl, mainWndHotKeyCtlContainer);

            //通讯信息窗口热键 
            string infoWndHotKeyVal = Config.getConfigString(Define.infoWndHotKeyValKey);
            createHotKeyCtl(infoWndHotKeyVal, Define.defaultInfoWndHotKey, ref infoWndHotKeyCtl, infoWndHotKeyCtlContainer);

            //在生成控件之后再执行，否则出现的面板无法关联
            WebMainWindow webWnd = BaseWindow.getWindow<WebMainWindow>();
            // Without the main window this constructor sets no label Tag, and onHotKeyCkBoxCheck
            // redraws warnings only once all four Tags are non-null.
            if (webWnd != null)
            {
                // The main window's fields are passed by ref so addGlobalHotKey can write into
                // them directly.
                updateHotkey(msgHotKeyCtl, msgHotKeyLb, ref webWnd.capMsgHotKeyVal);
                updateHotkey(capScreenHotKeyCtl, capScreenHotKeyLb, ref webWnd.capScreenHotKeyVal);
                updateHotkey(mainWndHotKeyCtl, mianWndHotKeyLb, ref webWnd.mainWndHotKeyVal);
                updateHotkey(infoWndHotKeyCtl, infoWndHotKeyLb, ref webWnd.infoWndHotKeyVal);
            }
        }

        /// <summary>
        /// 创建一个热按钮
        /// </summary>
        /// <param name="hotKeyText">显示文本</param>
        /// <param name="defaultHotKeyText">默认值</param>
        private void createHotKeyCtl(string hotKeyText, string defaultHotKeyText, ref HotkeyControl hotKeyCtl,
            System.Windows.Forms.Integration.WindowsFormsHost hotKeyCtlContainer)
        {
            if (Function.isEmptyString(hotKeyText))
            {
                hotKeyText = defaultHotKeyText;//设置默认值
            }

            hotKeyCtl = HotkeyControl.createHotkey(hotKeyText);
            hotKeyCtl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            System.Windows.Forms.Panel pnl = new System.Windows.Forms.Panel();//加入这个控件是为了设置背景
            // The 152x24 editor sits at (4,4) in a 160x28 panel: 4+152 leaves a 4-pixel margin on
            // the right and 4+24 leaves none at the bottom, so the stretched background image
            // frames it on three sides.
            hotKeyCtl.Location = new System.Drawing.Point(4, 4);//设置相对于容器的一个坐标(主要用于顶部对齐使用)
            hotKeyCtl.Size = new System.Drawing.Size(152, 24);//设置大小
            pnl.Controls.Add(hotKeyCtl);
            pnl.Size = new System.Drawing.Size(160, 28);//设置大小
            pnl.BackgroundImage = System.Drawing.Image.FromStream(Function.getStreamFromResources("Resource/bg_textbox1.png"));
            pnl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;//设置背景占满
            // The panel, not the editor, becomes the host's only child, so hiding the host
            // container in onScrollChanged hides both.
            hotKeyCtlContainer.Child = pnl;
            // Every editor, whatever its role, is wired to the shared hotKeyCtl_TextChanged
            // handler.
            hotKeyCtl.TextChanged += hotKeyCtl_TextChanged;
        }

        //滚动的时候修正界面上显示的快捷键设置项
        public void onScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Hosted WinForms content is not clipped by a WPF ScrollViewer, so each editor's
            // container is shown only while its label's top edge lies strictly inside the
            // viewport. For example, with ActualHeight 300 a label at Y 120 keeps its editor
            // visible, while Y 0 or Y 300 hides it. Only the message and capture containers are
            // toggled here.
            ScrollViewer sv = sender as ScrollViewer;
            //获取快捷键项相对于父窗口的位置
            System.Windows.Point msgHotKeyCtlposition = msgHotKeyLb.TranslatePoint(new System.Windows.Point(0, 0), sv);
            bool msgHotKeyCtlInView = msgHotKeyCtlposition.Y > 0 && msgHotKeyCtlposition.Y < sv.ActualHeight;
            System.Windows.Point capScreenHotKeyCtlposition = capScreenHotKeyLb.TranslatePoint(new System.Windows.Point(0, 0), sv);
            bool capScreenHotKeyCtlInView = capScreenHotKeyCtlposition.Y > 0 && capScreenHotKeyCtlposition.Y < sv.ActualHeight;

            msgHotKeyCtlContainer.Visibility = msgHotKeyCtlInView ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            capScreenHotKeyCtlContainer.Visibility = capScreenHotKeyCtlInView ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 热键发生变化时发生
        /// </summary>
        private void msgHotKeyCtl_TextChanged(object sender, EventArgs e)
        {
            HotkeyControl hotKeyCtl = (HotkeyControl)sender;
            WebMainWindow webWnd = BaseWindow.getWindow<WebMainWindow>();
            string srcText = Config.getConfigString(Define.msgHotKeyValKey);

            //保存到配置文件
            Config.setConfigString(Define.msgHotKeyValKey, hotKeyCtl.Text);

            if (webWnd != null)
            {
                //表示冲突
                if (srcText == capScreenHotKeyCtl.Text)
                {
                    updateHotkey(hotKeyCtl, msgHotKeyLb, ref webWnd.capMsgHotKeyVal);
                    updateHotkey(capScreenHotKeyCtl, capScreenHotKeyLb, ref webWnd.capScreenHotKeyVal);
                }
                else//不冲突
                {
                    updateHotkey(hotKeyCtl, msgHotKeyLb, ref webWnd.capMsgHotKeyVal);
                }
            }
        }

        /// <summary>
        /// 热键发生变化时发生
        /// </summary>
        private void capScreenHotKeyCtl_TextChanged(object sender, EventArgs e)
        {
            HotkeyControl hotKeyCtl = (HotkeyControl)sender;
            WebMainWindow webWnd = BaseWindow.getWindow<WebMainWindow>();
            string srcText = Config.getConfigString(Define.capScreenHotKeyValKey);

            //保存到配置文件
            Config.setConfigString(Define.capScreenHotKeyValKey, hotKeyCtl.Text);

            if (webWnd != null)
            {
                //表示冲突
                if (srcText == msgHotKeyCtl.Text)
                {
                    updateHotkey(hotKeyCtl, capScreenHotKeyLb, ref webWnd.capScreenHotKeyVal);
                    updateHotkey(msgHotKeyCtl, msgHotKeyLb, ref webWnd.capMsgHotKeyVal);
                }
                else//不冲突
                {
                    updateHotkey(hotKeyCtl, capScreenHotKeyLb, ref webWnd.capScreenHotKeyVal);
                }
            }
        }

        /// <summary>
        /// 热键发生变化时发生
        /// </summary>
        private void hotKeyCtl_TextChanged(object sender, EventArgs e)
        {
            // The editor that changed is saved under its own config key and passed through
            // updateHotkey first; the other three follow, so every label's Tag and warning reflect
            // the new state. Saving happens only inside the main-window check, so with no
            // WebMainWindow the edit is not written to Config.
            HotkeyControl hotKeyCtl = (HotkeyControl)sender;
            WebMainWindow webWnd = BaseWindow.getWindow<WebMainWindow>();

            if (webWnd != null)
            {
                //消息识别
                if (hotKeyCtl == msgHotKeyCtl)
                {
                    Config.setConfigString(Define.msgHotKeyValKey, hotKeyCtl.Text);//保存到配置文件
                    updateHotkey(msgHotKeyCtl, msgHotKeyLb, ref webWnd.capMsgHotKeyVal);
                    updateHotkey(capScreenHotKeyCtl, capScreenHotKeyLb, ref webWnd.capScreenHotKeyVal);
                    updateHotkey(mainWndHotKeyCtl, mianWndHotKeyLb, ref webWnd.mainWndHotKeyVal);
                    updateHotkey(infoWndHotKeyCtl, infoWndHotKeyLb, ref webWnd.infoWndHotKeyVal);
                }
                else if (hotKeyCtl == capScreenHotKeyCtl)//截图热键
                {
                    Config.setConfigString(Define.capScreenHotKeyValKey, hotKeyCtl.Text);//保存到配置文件
                    updateHotkey(capScreenHotKeyCtl, capScreenHotKeyLb, ref webWnd.capScreenHotKeyVal);
                    updateHotkey(msgHotKeyCtl, msgHotKeyLb, ref webWnd.capMsgHotKeyVal);
                    updateHotkey(mainWndHotKeyCtl, mianWndHotKeyLb, ref webWnd.mainWndHotKeyVal);
                    updateHotkey(infoWndHotKeyCtl, infoWndHotKeyLb, ref webWnd.infoWndHotKeyVal);
                }
                else if (hotKeyCtl == mainWndHotKeyCtl)//推送通主窗口
                {
                    Config.setConfigString(Define.mainWndHotKeyValKey, hotKeyCtl.Text);//保存到配置文件
                    updateHotkey(mainWndHotKeyCtl, mianWndHotKeyLb, ref webWnd.mainWndHotKeyVal);
                    updateHotkey(msgHotKeyCtl, msgHotKeyLb, ref webWnd.capMsgHotKeyVal);
                    updateHotkey(capScreenHotKeyCtl, capScreenHotKeyLb, ref webWnd.capScreenHotKeyVal);
                    updateHotkey(infoWndHotKeyCtl, infoWndHotKeyLb, ref webWnd.infoWndHotKeyVal);
                }
                else if (hotKeyCtl == infoWndHotKeyCtl)//通讯信息窗口
                {
                    Config.setConfigString(Define.infoWndHotKeyValKey, hotKeyCtl.Text);//保存到配置文件
                    updateHotkey(infoWndHotKeyCtl, infoWndHotKeyLb, ref webWnd.infoWndHotKeyVal);
                    updateHotkey(msgHotKeyCtl, msgHotKeyLb, ref webWnd.capMsgHotKeyVal);
                    updateHotkey(capScreenHotKeyCtl, capScreenHotKeyLb, ref webWnd.capScreenHotKeyVal);
                    updateHotkey(mainWndHotKeyCtl, mianWndHotKeyLb, ref webWnd.mainWndHotKeyVal);
                }

            }
        }

        /// <summary>
        /// 开始更新快捷键热键设置项
        /// </summary>
        private void updateHotkey(HotkeyControl control, System.Windows.Controls.Label lbl, ref int hotKeyValue)
        {
            WebMainWindow webWnd = BaseWindow.getWindow<WebMainWindow>();
            // addGlobalHotKey receives the main window field by ref, along with the editor text,
            // its user32 modifier flags and its key code cast to int. The bool result is kept in
            // lbl.Tag so onHotKeyCkBoxCheck can redraw the warning later without registering
            // again.
            if (webWnd != null)
            {
                //将设置的快捷键加入全局快捷键队列
                bool suc = webWnd.addGlobalHotKey(ref hotKeyValue, control.Text, control.getUser32KeyModifier(), (int)control.Hotkey);

                //在热键标签中保存控件的创建信息
                lbl.Tag = suc;

                // A Hotkey of 0 means no key is set, so the warning stays hidden even if
                // registration failed. For example, a non-zero key with suc false gives Visible
                // with the box ticked and Hidden with it unticked.
                if (control.Hotkey != 0)
                {
                    //判断快捷键冲突控制是否启用,启用的话冲突冲突
                    if (hotKeyConflictCkBox.IsChecked.Value)
                        lbl.Visibility = suc ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible; //在这里判断文本框是否需要显示冲突说明
                    else//否则显示
                        lbl.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    lbl.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 判断控件是否相互冲突
        /// </summary>
        private bool isConflictWithOther()
        {
            bool isConflict = true;

            List<string> hotkeyTextLst = new List<string>();
            hotkeyTextLst.Add(msgHotKeyCtl.Text);
            hotkeyTextLst.Add(capScreenHotKeyCtl.Text);
            for (int i = 0; i < hotkeyTextLst.Count - 1; i++)
            {
                if (hotkeyTextLst[i] != hotkeyTextLst[i + 1])
                {
                    isConflict = false;
                    break;
                }
            }

            return isConflict;
        }

        /// <summary>
        /// Saves the box state as "True" or "False" in user config, then redraws the four warnings
        /// from the results cached in the label Tags without calling addGlobalHotKey.
        /// </summary>
        private void onHotKeyCkBoxCheck(object sender, RoutedEventArgs e)
        {
            CheckBox ckBox = (CheckBox)sender;
            Config.setUserConfigString(Define.hotKeyConflictKey, ckBox.IsChecked.Value.ToString());

            if (ckBox.IsChecked.Value)//要确保全部视图元素已经加载
            {
                // The label null checks cover calls made before the view is fully loaded; the Tag
                // checks skip the redraw until updateHotkey has run for all four labels.
                if (null != msgHotKeyLb && null != capScreenHotKeyLb && null != mianWndHotKeyLb && null != infoWndHotKeyLb)
                {
                    if (null != msgHotKeyLb.Tag && null != capScreenHotKeyLb.Tag && null != mianWndHotKeyLb.Tag && null != infoWndHotKeyLb.Tag)
                    {
                        msgHotKeyLb.Visibility = (bool)msgHotKeyLb.Tag ? Visibility.Hidden : Visibility.Visible;
                        capScreenHotKeyLb.Visibility = (bool)capScreenHotKeyLb.Tag ? Visibility.Hidden : Visibility.Visible;
                        mianWndHotKeyLb.Visibility = (bool)mianWndHotKeyLb.Tag ? Visibility.Hidden : Visibility.Visible;
                        infoWndHotKeyLb.Visibility = (bool)infoWndHotKeyLb.Tag ? Visibility.Hidden : Visibility.Visible;
                    }
                }
            }
            else
            {
                // Unticking hides the warnings but leaves their Tags, so ticking the box again
                // restores them from the same cached results.
                msgHotKeyLb.Visibility = System.Windows.Visibility.Hidden;
                capScreenHotKeyLb.Visibility = System.Windows.Visibility.Hidden;
                mianWndHotKeyLb.Visibility = System.Windows.Visibility.Hidden;
                infoWndHotKeyLb.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each editor is given its default text and then convertHotKeyStringToVal for the same
        /// string, before updateHotkey reads the control. This method itself does not write to
        /// Config.
        /// </summary>
        private void onRestoreDefaultValBtnClick(object sender, RoutedEventArgs e)
        {
            msgHotKeyCtl.Text = Define.defaultCapMsgHotKey;
            msgHotKeyCtl.convertHotKeyStringToVal(Define.defaultCapMsgHotKey);
            capScreenHotKeyCtl.Text = Define.defaultCapScreenHotKey;
            capScreenHotKeyCtl.convertHotKeyStringToVal(Define.defaultCapScreenHotKey);
            mainWndHotKeyCtl.Text = Define.defaultMainWndHotKey;
            mainWndHotKeyCtl.convertHotKeyStringToVal(Define.defaultMainWndHotKey);
            infoWndHotKeyCtl.Text = Define.defaultInfoWndHotKey;
            infoWndHotKeyCtl.convertHotKeyStringToVal(Define.defaultInfoWndHotKey);

            WebMainWindow webWnd = BaseWindow.getWindow<WebMainWindow>();
            if (webWnd != null)
            {
                updateHotkey(msgHotKeyCtl, msgHotKeyLb, ref webWnd.capMsgHotKeyVal);
                updateHotkey(capScreenHotKeyCtl, capScreenHotKeyLb, ref webWnd.capScreenHotKeyVal);
                updateHotkey(mainWndHotKeyCtl, mianWndHotKeyLb, ref webWnd.mainWndHotKeyVal);
                updateHotkey(infoWndHotKeyCtl, infoWndHotKeyLb, ref webWnd.infoWndHotKeyVal);
            }
        }
    }
}
