/*
 * Runs client calls end to end against a local Server, which ServerFixture starts once for the
 * class. ServerFixture picks two free loopback ports: one for the REST endpoint that the static
 * NetWork.client is pointed at, and one for the message gate. The JobTests constructor logs in as
 * alice and stores the profile in User before each test, so calls that need the current user or
 * company can work. Parallel test runs are switched off for the assembly, because NetWork.client
 * and User are static and every test uses them.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RestSharp;
using JsonObject = SimpleJson.JsonObject;
using StandInServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace sellario.Tests
{
    public class ServerFixture : IDisposable
    {
        public readonly Server server;
        /// <summary>
        /// Field initializers run before the constructor body, so msgPort is already set when the
        /// Server is created.
        /// </summary>
        public readonly int msgPort = freePort();

        public ServerFixture()
        {
            int restPort = freePort();
            server = new Server(restPort, msgPort);
            NetWork.client = new RestClient("http://127.0.0.1:" + restPort + "/groups_encrypt");
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free port. Stop releases it so the Server can
        /// bind the same number.
        /// </summary>
        private static int freePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    public class JobTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture fixture;

        public JobTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            // Every test starts with alice logged in, so a test that changes User gets it reset by
            // the next test's constructor.
            User.setUser(login("alice", "alice123").Data);
        }

        private static RegisterUserInfo login(string account, string password)
        {
            return NetWork.newLogin(account, password);
        }

        /// <summary>
        /// Keeps only tasks alice owns and has not completed, then sorts them with TaskInfo's own
        /// comparison. A failing list call fails the test here.
        /// </summary>
        private static List<TaskInfo> myOpenTasks()
        {
            TaskInfoListContent list = NetWork.getTaskInfoList();
            Assert.True(NetWork.checkServerResult(list));
            list.Data.RemoveAll(task => !task.isMeOwner() || task.isMeComplete());
            list.Data.Sort();
            return list.Data;
        }

        [Fact]
        public void loginGivesTheProfileAndRefusesAWrongPassword()
        {
            RegisterUserInfo result = login("alice", "alice123");
            Assert.True(NetWork.checkServerResult(result));
            Assert.Equal("1001", result.Data.Id);
            Assert.Equal(result.Jwt, result.Data.Jwt);
            Assert.Equal("2001", result.Data.Com_info.Id);

            Assert.False(NetWork.checkServerResult(login("alice", "wrong")));
        }

        [Fact]
        public void quickCreatedTaskIsListedAndCompleted()
        {
            string content = "明天下午3点 交周报";
            bool isFindTime = false;
            DateTime time = Function.taskContentTimeFormat(content, ref isFindTime);
            // Appending ":00" to "HH:mm" gives, for example, "15:00:00", the same text the task
            // list returns as Start_date.
            string start = time.ToString("yyyy-MM-dd HH:mm") + ":00";
            CreateTaskResultContent created = NetWork.newCreateTsk(content, start, time.AddHours(1).ToString("yyyy-MM-dd HH:mm") + ":00");
            Assert.True(NetWork.checkServerResult(created));

            List<TaskInfo> tasks = myOpenTasks();
            TaskInfo listed = tasks.Find(task => task.Id == created.Data.Id);
            Assert.Equal(start, listed.Start_date);
            // The first open task after sorting is expected to be in the expire state, which
            // depends on the order TaskInfo's comparison gives.
            Assert.Equal(Define.JOB_STATE_EXPIRE, tasks[0].Statu);

            Assert.True(NetWork.checkServerResult(NetWork.completeTask(listed.Id)));
            // A completed task drops out, because myOpenTasks removes anything isMeComplete
            // reports.
            Assert.DoesNotContain(myOpenTasks(), task => task.Id == listed.Id);
            // An unknown task id gives a failing result, not an exception.
            Assert.False(NetWork.checkServerResult(NetWork.completeTask("no-such-task")));
        }

        [Fact]
        public void checkInAndOutOfWorking()
        {
            WorkingTaskContent checkIn = NetWork.checkInWork("3002", "整理需求");
            Assert.True(NetWork.checkServerResult(checkIn));
            Assert.Equal("3002", NetWork.getNowWorking().Data.Task_id);

            Assert.True(NetWork.checkServerResult(NetWork.checkOutWork(checkIn.Data.Id)));
            // After check-out the now-working reply carries null Data.
            Assert.Null(NetWork.getNowWorking().Data);
        }

        [Fact]
        public void versionCheckFindsTheServersNewerVersion()
        {
            VersionInfo version = NetWork.getVersionInfo();
            Assert.True(NetWork.checkServerResult(version));
            // Version codes are strings, so they are compared as integers.
            Assert.True(Convert.ToInt32(version.Version_code) > Convert.ToInt32(Define.VERSION_CODE));
        }

        [Fact]
        public void unreadFeedsAndInstalledTableAppsAreListed()
        {
            DynamicInfoContent feeds = NetWork.getNotReadFeedsAndFlows();
            Assert.True(NetWork.checkServerResult(feeds));
            Assert.Contains(feeds.Data.Feeds, item => item.Params.Identify_id == "task_3002");
            TableApp app = feeds.Data.Tableapps[0];
            Assert.Equal(1, app.getItemsCount());

            CusAppContentManger.loadCusAppData();
            // loadCusAppData fills its cache in the background. The loop polls up to 100 times at
            // 50 ms, about 5 seconds, before the assert.
            for (int i = 0; i < 100 && CusAppContentManger.getCusAppDataByModule(app.Module) == null; i++)
            {
                Thread.Sleep(50);
            }
            Assert.Equal("6101", CusAppContentManger.getCusAppDataByModule(app.Module).App_id);

            FeedItem dailyLog = feeds.Data.Feeds.Find(item => item.Params.Identify_id == "dailylog_8801");
            Assert.True(NetWork.checkServerResult(NetWork.setDailyLogReaded(dailyLog.Params.Identify_id, dailyLog.Feed_id, dailyLog.Module)));
            Assert.DoesNotContain(NetWork.getNotReadFeedsAndFlows().Data.Feeds, item => item.Feed_id == dailyLog.Feed_id);
        }

        [Fact]
        public void companySyncFillsThePersonCacheThatChatPopupsNameTheSenderFrom()
        {
            // The person cache must be empty before the sync, so the later lookup shows the sync
            // filled it.
            Assert.Null(User.Me().Com_info.getUserWithId("1002"));
            GetSyncInfoTask task = new GetSyncInfoTask();
            task.cancel();
            task.execute();
            // Waits up to about 5 seconds for the sync task to fill the person cache.
            for (int i = 0; i < 100 && User.Me().Com_info.getUserWithId("1002") == null; i++)
            {
                Thread.Sleep(50);
            }
            Assert.Equal("Bob Lee", User.Me().Com_info.getUserWithId("1002").Nickname);
            // The same sync also fills the group tree held by DataManager.Instance.
            Assert.Equal("g2002", DataManager.Instance.GroupTree.getGroupWithId("g2002").Group_id);
        }

        /// <summary>
        /// Connects in two hops. The gate client at msgPort sends queryEntry with the user id, and
        /// the reply names the host and port of the entry server. A second client there reuses
        /// onConnect, which sends enter with the user and company 2001. On code 200 it registers
        /// the onChat handler and signals. onConnect starts as null so the lambda can refer to
        /// itself for the second client.
        /// </summary>
        private PomeloClient enter(string userId, Action<JsonObject, string> onChat)
        {
            ManualResetEvent entered = new ManualResetEvent(false);
            Action<PomeloClient, EventArgs> none = (client, e) => { };
            Action<PomeloClient, SocketIOClient.ErrorEventArgs> noError = (client, e) => { };
            PomeloClient gate = null;
            PomeloClient entry = null;
            Action<PomeloClient, EventArgs> onConnect = null;
            onConnect = (client, e) =>
            {
                JsonObject jo = new JsonObject();
                jo["user_id"] = userId;
                // The same callback serves both clients, and comparing with gate tells the gate
                // hop from the entry hop.
                if (client == gate)
                {
                    client.request("gate.gateHandler.queryEntry", jo, result =>
                    {
                        entry = new PomeloClient("http://" + result["host"] + ":" + result["port"], onConnect, none, noError);
                        entry.init();
                        // The gate is only needed to find the entry server, so it is closed once
                        // the entry client is started.
                        gate.disconnect();
                    });
                    return;
                }
                jo["company_id"] = "2001";
                client.request("connector.entryHandler.enter", jo, result =>
                {
                    if (Convert.ToInt32(result["code"]) == 200)
                    {
                        client.On("onChat", onChat);
                        entered.Set();
                    }
                });
            };
            gate = new PomeloClient("127.0.0.1:" + fixture.msgPort, onConnect, none, noError);
            gate.init();
            // Fails the test if enter has not succeeded within 10 seconds.
            Assert.True(entered.WaitOne(10000));
            return entry;
        }

        [Fact]
        public void p2pChatFromOneUserArrivesAsAnOnChatPushAtTheOther()
        {
            string pushed = null;
            ManualResetEvent arrived = new ManualResetEvent(false);
            // Bob enters first, so his onChat handler is in place before alice sends.
            PomeloClient bob = enter("1002", (msg, text) =>
            {
                pushed = text;
                arrived.Set();
            });
            PomeloClient alice = enter("1001", (msg, text) => { });

            JsonObject jo = new JsonObject();
            jo["target"] = "1002";
            jo["type"] = "chat";
            jo["content"] = "明天的会改到下午";
            jo["from"] = "1001";
            JsonObject jp = new JsonObject();
            jp["msg_type"] = "text";
            jp["company_id"] = "2001";
            jo["params"] = jp;
            // The reply is ignored; the test waits for the push at bob instead.
            alice.request("chat.chatHandler.sendByP2P", jo, result => { });
            Assert.True(arrived.WaitOne(10000));

            object body;
            ((JsonObject)SimpleJson.SimpleJson.DeserializeObject(pushed)).TryGetValue("body", out body);
            ChatData chat = Function.JsonToObject<ChatData>(SimpleJson.SimpleJson.SerializeObject(body));
            Assert.Equal("明天的会改到下午", chat.Content);
            Assert.True(chat.isMsgFromUser("1001"));
            Assert.True(chat.isMsgFromCompany("2001"));
            alice.disconnect();
            bob.disconnect();
        }
    }
}
