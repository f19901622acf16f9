/*
 * Methods called from page script in the embedded Chromium browser. They forward to the socket
 * client, the user store and the data manager. Window work is posted to the WPF dispatcher, and
 * socket replies go back to the page by running a named script function with the result as JSON.
 */
using System;
using System.Windows;
using CefSharp.WinForms;
using SimpleJson;

namespace sellario
{
    public class NativeInterface
    {
        /// <summary>
        /// Set by capScreen before the capture starts. They are static so code outside this
        /// instance can read them afterwards.
        /// </summary>
        public static string capScreenRId = "";
        public static string capScreenRType = "";

        private ChromiumWebBrowser webBrowser;

        public NativeInterface(ChromiumWebBrowser webBrowser)
        {
            this.webBrowser = webBrowser;
        }

        private static void runOnUi(Action action)
        {
            // BeginInvoke queues the action and returns at once, so the calling thread does not
            // wait for the UI.
            Application.Current.Dispatcher.BeginInvoke(action);
        }

        public void capScreen(string rid, string rtype)
        {
            capScreenRId = rid;
            capScreenRType = rtype;
            runOnUi(() => BaseWindow.getWindow<WebMainWindow>().caputreScreen());
        }

        public void setUserInfo(string json)
        {
            // JsonToObject returns null for malformed json, and that null is passed on to
            // User.setUser.
            User.setUser(Function.JsonToObject<UserProfile>(json));
            User.updateLocal();
            DataManager.Instance.refreshDataFromServer(true);
        }

        public void logout()
        {
            // Stops the socket first, then clears cached data and the stored user.
            SocketToServer.stopConnect();
            DataManager.Instance.clearData();
            User.setUser(null);
            User.updateLocal();
        }

        public void doEnter(string route, string json)
        {
            SocketToServer.doEnter(route, (JsonObject)SimpleJson.SimpleJson.DeserializeObject(json),
                error => runOnUi(() => BaseWindow.getWindow<WebMainWindow>().onConnectEntered(error)));
        }

        public void sendSocketMsg(string route, string json, string callback)
        {
            SocketToServer.sendSocketMsg(route, (JsonObject)SimpleJson.SimpleJson.DeserializeObject(json),
                result => runOnUi(() => webBrowser.ExecuteScriptAsync(callback + "(" + SimpleJson.SimpleJson.SerializeObject(result) + ")")));
        }

        public void sendP2PChat(string toUserId, string content)
        {
            SocketToServer.sendP2PChat(toUserId, content);
        }

        public void openWebWindow(string url)
        {
            runOnUi(() => WebWindow.showWebWindow(url));
        }

        public void changeSkin(string skin)
        {
            runOnUi(() => BaseWindow.changeAppSkin(skin));
        }

        public void showLoginWindow()
        {
            runOnUi(() => MainWindow.showMainWindow());
        }
    }
}
