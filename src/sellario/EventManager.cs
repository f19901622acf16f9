/*
 * Dispatches server replies and pushed events to registered handlers. Replies are matched by
 * numeric id in callBackMap, and pushed messages by their route string in eventMap, where one
 * route can hold many handlers. Dispose empties both maps, so later messages reach no one.
 */
using System;
using System.Collections.Generic;
using SimpleJson;


namespace sellario {
    /*
     * 事件管理中心
     * 因为有些异步消息无法立即获取结果所以可以通过将code放入队列
     * 当有返回结果时返回code相应队列做操作                 
     */
    public class EventManager : IDisposable  {

        private Dictionary<int, Action<JsonObject>> callBackMap;
        private Dictionary<string, List<Action<JsonObject, string>>> eventMap;

        public EventManager() {
            callBackMap = new Dictionary<int, Action<JsonObject>>();
            eventMap = new Dictionary<string, List<Action<JsonObject, string>>>();
        }

        /// <summary>
        /// Id 0 and null callbacks are ignored, and registering an id that is already present
        /// throws from Dictionary.Add.
        /// </summary>
        public void AddCallBack(int id, Action<JsonObject> callback) {
            if (id != 0 && callback != null) {
                callBackMap.Add(id, callback);
            }
        }

        /// <summary>
        /// The handler runs only when there is an id with a registered handler and a body. The body
        /// is turned back into text and parsed again, so the handler receives a JsonObject. The
        /// handler stays registered afterwards.
        /// </summary>
        public void InvokeCallBack(JsonObject msg) {
            if (msg != null) {
                Action<JsonObject> action = null;
                object id = null;
                object body = null;
                if (msg.TryGetValue("id", out id)) {
                    bool success = callBackMap.TryGetValue(Convert.ToInt32(id), out action);
                    if (success && msg.TryGetValue("body", out body)) {
                        action((JsonObject)SimpleJson.SimpleJson.DeserializeObject(body.ToString()));
                    }
                }
            }
        }

        public void AddOnEvent(string eventName, Action<JsonObject, string> callback) {
            List<Action<JsonObject, string>> actions = null;
            bool success = this.eventMap.TryGetValue(eventName, out actions);
            if (success) {
                actions.Add(callback);
            } else {
                actions = new List<Action<JsonObject, string>>();
                actions.Add(callback);
                this.eventMap.Add(eventName, actions);
            }
        }

        /// <summary>
        /// Messages without a route, or with no subscribers, are dropped. The count is taken before
        /// the loop, so handlers added during dispatch only run from the next message on.
        /// </summary>
        public void InvokeOnEvent(JsonObject msg, string jsonString) {
            List<Action<JsonObject, string>> actions = null;
            object route = null;
            bool isContainsRoute = msg.TryGetValue("route", out route);
            bool success = isContainsRoute && this.eventMap.TryGetValue(route.ToString(), out actions);
            if (success) {
                int actionsLength = actions.Count;
                for (int i = 0; i < actionsLength; i++) {
                    var action = actions[i];
                    action(msg, jsonString);
                }
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing) {
            callBackMap.Clear();
            eventMap.Clear();
        }

    }
}
