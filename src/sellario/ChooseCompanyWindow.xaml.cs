/*
 * Lets the user pick one company from a list. The choice is stored on the current user and saved
 * locally. Then, depending on the two flags fixed at construction, server data is reloaded and the
 * home window is opened before this window closes.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace sellario
{
    public partial class ChooseCompanyWindow : BaseWindow
    {
        private bool isLogin;
        private bool isShowHome;

        /// <summary>
        /// No Show call is made here; the new window is passed straight to
        /// LocationWindow.LocationWindowCenter.
        /// </summary>
        public static void showChooseCompanyWindow(List<CompanyInfo> companys, bool isLogin, bool isShowHome)
        {
            ChooseCompanyWindow window = new ChooseCompanyWindow(companys, isLogin, isShowHome);
            LocationWindow.LocationWindowCenter(window);
        }

        public ChooseCompanyWindow(List<CompanyInfo> companys, bool isLogin, bool isShowHome)
        {
            InitializeComponent();
            this.isLogin = isLogin;
            this.isShowHome = isShowHome;
            companyListBox.ItemsSource = companys;
        }

        private void onCompanySelected(object sender, SelectionChangedEventArgs e)
        {
            CompanyInfo company = companyListBox.SelectedItem as CompanyInfo;
            // SelectionChanged also fires when the selection is cleared, which gives a null item;
            // that case is ignored, so the window stays open.
            if (company == null)
            {
                return;
            }
            User.Me().Com_info = company;
            User.updateLocal();
            if (isLogin)
            {
                DataManager.Instance.refreshDataFromServer(true);
            }
            if (isShowHome)
            {
                HomeWindow.startHomeWindow();
            }
            Close();
        }
    }
}
