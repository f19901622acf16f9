/*
 * Keeps one process-wide connection to the messaging service in static fields. startConncet opens
 * queryClient to the gate on port 3014. When that connects, onConnect asks the gate for an entry
 * server, opens client there and drops queryClient. When client connects, onConnect registers the
 * user and company and subscribes to onChat pushes. Disconnects, errors and a refused entry query
 * go through checkRetry, which restarts the whole chain until the retry budget runs out, and
 * results reach WebMainWindow through its dispatcher.
 */
using System;
using SocketIOClient;
using SimpleJson;

namespace sellario {

    /*
     *  连接与管理与服务器之间的SOCKET连接
     */
    class SocketToServer {
        static string Socket_Server = "msggate.example";

        /// <summary>
        /// Gate connection, which lives only until the entry server's address is known.
        /// </summary>
        static PomeloClient queryClient = null;

        /// <summary>
        /// Entry server connection that carries chat traffic once registration succeeds.
        /// </summary>
        private static PomeloClient client = null;

        /// <summary>
        /// Holds one of the Define.Socket states and is changed by the connect, stop, retry and
        /// error paths.
        /// </summary>
        public static string gNetState = null;

        public static int MAX_RETRY_COUNT = 5;

        /// <summary>
        /// Retries left; it is reset to MAX_RETRY_COUNT on a fresh start or a successful entry.
        /// </summary>
        public static int RetryCount = MAX_RETRY_COUNT;

        /// <summary>
        /// Pass true for a fresh attempt; the retry path passes false so the count keeps falling.
        /// Any earlier gate or entry client is torn down first, and nothing starts while no user is
        /// logged in.
        /// </summary>
        public static void startConncet(bool restRetryCount) {
            if (restRetryCount) {
                SocketToServer.RetryCount = SocketToServer.MAX_RETRY_COUNT;
            }
            if (SocketToServer.queryClient != null || SocketToServer.client != null) {
                SocketToServer.stopConnect();
            }
            if (User.isLogin()) {
                gNetState = Define.SocketStartConnect;
                SocketToServer.queryClient = new PomeloClient(Socket_Server + ":3014", SocketToServer.onConnect, SocketToServer.onDisConnect, SocketToServer.onError);
                SocketToServer.queryClient.init();
            }            
        }
        //强制断开服务器
        public static void stopConnect(){
            if(SocketToServer.queryClient != null) {
                SocketToServer.queryClient.disconnect();
                SocketToServer.queryClient = null;
            }
            if(SocketToServer.client != null) {
                SocketToServer.client.disconnect();
                SocketToServer.client = null;
            }
            gNetState = Define.SocketConnectNone;
        }

        //判断是否连接服务器
        public static bool isConnect(){
            if(SocketToServer.client != null && SocketToServer.client.isConnect()){
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does the same teardown as stopConnect but leaves gNetState untouched.
        /// </summary>
        public static void disconnect() {
            if(SocketToServer.queryClient != null) {
                SocketToServer.queryClient.disconnect();
                SocketToServer.queryClient = null;
            }
            if(SocketToServer.client != null) {
                SocketToServer.client.disconnect();
                SocketToServer.client = null;
            }
        }

        //已经连接服务器回调
        public static void onConnect(PomeloClient c, System.EventArgs e) {

            // A logout before the connection finished abandons both connections.
            if(!User.isLogin()) {
                disconnect();
                return;
            }
            
            // Both connections share this callback, so the sender is compared with both fields to
            // tell the gate connection from the entry connection.
            if (SocketToServer.queryClient == c) {
                JsonObject jo = new JsonObject();
                jo["user_id"] = User.Me().Id;
                SocketToServer.queryClient.request("gate.gateHandler.queryEntry", jo, result => {
                    int code = Convert.ToInt32(result["code"]);
                    // Any other code draws on the retry budget, like a disconnect.
                    if (code == 200) {
                        string host = (string)result["host"];
                        int port = Convert.ToInt32(result["port"]);

                        String url = "http://" + host + ":" + port;
                        SocketToServer.client = new PomeloClient(url, SocketToServer.onConnect, SocketToServer.onDisConnect, SocketToServer.onError);
                        SocketToServer.client.init();

                        SocketToServer.queryClient.disconnect();
                        SocketToServer.queryClient = null;
                    } else {
                        checkRetry();
                    }
                });
            } else if (SocketToServer.client == c) {
                // Users without a company register with an empty company_id.
                string company_id = "";
                if (User.isLoginCompany()) {
                    company_id = User.Me().Com_info.Id;
                }
                JsonObject jo = new JsonObject();
                jo["user_id"] = User.Me().Id;
                jo["company_id"] = company_id; 
                jo["device"] = "windows";
                jo["os"] = "windows";
                SocketToServer.client.request("connector.entryHandler.enter", jo, result => {
                    int code = Convert.ToInt32(result["code"]);
                    // Only a successful entry resets the retries and subscribes to pushed chats.
                    if (code == 200) {
                        gNetState = Define.SocketConnectOK;
                        SocketToServer.RetryCount = SocketToServer.MAX_RETRY_COUNT;
                        SocketToServer.client.On("onChat", (data, jsonString) => {
                            SocketToServer.recvChat(jsonString);
                        });
                    }
                    var win = BaseWindow.getWindow<WebMainWindow>();
                    if (win != null) {
                        win.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate () {
                            // The window is told in both outcomes; the flag is true when entry
                            // failed.
                            win.onConnectEntered(code != 200);
                        });
                    }
                });
                
            }
            
        }

        //新聊天入口
        public static void doEnter(string route, JsonObject jsonObject,Action<bool> action) {
            // The callback receives true on failure and false on code 200. When not connected, the
            // request is skipped and the callback never runs.
            if (SocketToServer.isConnect()) {
                SocketToServer.client.request(route, jsonObject, result => {
                    int code = Convert.ToInt32(result["code"]);
                    if (code == 200) {
                        action(false);
                    } else {
                        action(true);
                    }
                });                   
            }
        }

        private static void checkRetry() {
            // With MAX_RETRY_COUNT at 5, the first five failures each restart from the gate. The
            // sixth consecutive failure marks the state failed and tells the window.
            if (SocketToServer.RetryCount > 0) {
                SocketToServer.RetryCount--;
                SocketToServer.startConncet(false);
            }else {
                gNetState = Define.SocketConnectFail;
                var win = BaseWindow.getWindow<WebMainWindow>();
                if (win != null) {
                    win.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate () {
                        win.onConnectFail();
                    });
                }
            }
        }

        //断开时回调
        public static void onDisConnect(PomeloClient c, System.EventArgs e) {
            // Disconnects and errors draw on the same retry budget.
            gNetState = Define.SocketConnectFail;
            checkRetry();
            Console.WriteLine("onDisConnect");
        }

        //连接错误回调
        public static void onError(PomeloClient c, ErrorEventArgs error) {
            gNetState = Define.SocketConnectFail;
            checkRetry();
            Console.WriteLine("onError");
        }

        /// <summary>
        /// Sends through client without checking isConnect, so the entry connection and the user's
        /// company info must already exist.
        /// </summary>
        public static void sendP2PChat(string to_user_id, string content) {
            JsonObject jo = new JsonObject();
            jo["target"] = to_user_id;
            jo["type"] = "chat";
            jo["content"] = content;
            jo["from"] = User.Me().Id;

            JsonObject jp = new JsonObject();
            jp["msg_type"] = "text";
            jp["company_id"] = User.Me().Com_info.Id;

            jo["params"] = jp;

            SocketToServer.client.request("chat.chatHandler.sendByP2P", jo, result => {
                Convert.ToInt32(result["code"]);
            });
        }

        public static void recvChat(string json) {

            // BeginInvoke queues the raw JSON text for onRecvChat on the window's dispatcher and
            // returns without waiting. With no main window, the message is dropped.
            var win = BaseWindow.getWindow<WebMainWindow>();
            if (win != null) {
                win.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Threading.ThreadStart)delegate () {
                    win.onRecvChat(json);
                });
            }
        }

        public static void sendSocketMsg(string route, JsonObject jsonObject, Action<JsonObject> action) {
            // Requests made while disconnected are dropped, and action is never called.
            if (SocketToServer.isConnect()) {
                SocketToServer.client.request(route, jsonObject, action);
            }
        }

    }
}
