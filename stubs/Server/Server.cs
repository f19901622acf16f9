// Stand-in for the team task service's REST API (and, in Messages.cs, its message gate), serving in-memory data seeded from data.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    public partial class Server : IDisposable
    {
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        private static readonly HashSet<string> OpenRoutes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "users/newLogin", "versions/getUpdateInfo", "feedback/submitLog"
        };

        private readonly object sync = new object();
        private readonly HttpListener http = new HttpListener();
        private readonly Dictionary<string, Func<Call, JObject>> routes;
        private readonly JArray users, companies, tasks, apps, tableItems, feeds, versions;
        private readonly Dictionary<string, JObject> tokens = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> jwts = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> working = new Dictionary<string, JObject>();
        private int nextWorkId = 4001;

        private class Call
        {
            public Dictionary<string, string> Args = new Dictionary<string, string>();
            public string Jwt;
            public string CompanyHeader;
            public JObject User;

            public string this[string key]
            {
                get
                {
                    string value;
                    return Args.TryGetValue(key, out value) ? value : "";
                }
            }
        }

        public Server(int restPort, int msgPort)
        {
            JObject seed = Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            users = (JArray)seed["users"];
            companies = (JArray)seed["companies"];
            tasks = (JArray)seed["tasks"];
            apps = (JArray)seed["apps"];
            tableItems = (JArray)seed["table_items"];
            feeds = (JArray)seed["feeds"];
            versions = (JArray)seed["versions"];
            routes = new Dictionary<string, Func<Call, JObject>>(StringComparer.OrdinalIgnoreCase)
            {
                ["users/newLogin"] = Login,
                ["companyext/getInfo4Sync"] = Info4Sync,
                ["task/newCreate"] = CreateTask,
                ["taskext/getHomeTasksByUserId"] = HomeTasks,
                ["task/changeOwnerStatu"] = ChangeOwnerStatu,
                ["working/checkInWork"] = CheckIn,
                ["working/checkOutWork"] = CheckOut,
                ["working/getNowWorking"] = NowWorking,
                ["Smartapp/getAppsByUid"] = AppsByUid,
                ["feed/getNotReadFeedsAndFlows"] = UnreadFeeds,
                ["feed/readHomeFeeds"] = ReadFeed,
                ["versions/getUpdateInfo"] = UpdateInfo,
                ["feedback/submitLog"] = SubmitLog
            };
            http.Prefixes.Add((restPort == 443 ? "https" : "http") + "://*:" + restPort + "/");
            http.Start();
            new Thread(ServeRest) { IsBackground = true }.Start();
            StartMessages(msgPort);
        }

        public void Dispose()
        {
            http.Close();
            StopMessages();
        }

        public static void Main(string[] args)
        {
            int restPort = args.Length > 0 ? int.Parse(args[0]) : 443;
            int msgPort = args.Length > 1 ? int.Parse(args[1]) : 3014;
            using (new Server(restPort, msgPort))
            {
                Console.WriteLine("REST on port " + restPort + ", messages on port " + msgPort);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void ServeRest()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            int status = 200;
            JObject reply;
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                int at = path.IndexOf("/services/rest/", StringComparison.Ordinal);
                string route = at < 0 ? "" : path.Substring(at + "/services/rest/".Length).TrimEnd('/');
                if (route.EndsWith("/json", StringComparison.Ordinal))
                {
                    route = route.Substring(0, route.Length - "/json".Length);
                }
                Func<Call, JObject> handler;
                if (!routes.TryGetValue(route, out handler))
                {
                    status = 404;
                    reply = Fail("404");
                }
                else
                {
                    Call call = ReadCall(ctx.Request);
                    lock (sync)
                    {
                        call.User = FindCaller(call);
                        reply = call.User == null && !OpenRoutes.Contains(route) ? Fail("401") : handler(call);
                    }
                }
            }
            catch (Exception e)
            {
                status = 500;
                reply = Fail("500");
                Console.Error.WriteLine(e);
            }
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private static Call ReadCall(HttpListenerRequest request)
        {
            Call call = new Call();
            AddPairs(call.Args, request.Url.Query);
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    AddPairs(call.Args, reader.ReadToEnd());
                }
            }
            call.Jwt = request.Headers["X-JSON-WEB-TOKEN"] ?? "";
            call.CompanyHeader = request.Headers["CUSTOM-COMPANY-ID"] ?? "";
            return call;
        }

        private static void AddPairs(Dictionary<string, string> args, string text)
        {
            foreach (string pair in text.TrimStart('?').Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                args[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }

        private JObject FindCaller(Call call)
        {
            JObject user;
            if (call["user_id"] != "" && tokens.TryGetValue(call["token"], out user) && Str(user, "id") == call["user_id"])
            {
                return user;
            }
            return call.Jwt != "" && jwts.TryGetValue(call.Jwt, out user) ? user : null;
        }

        private JObject Login(Call call)
        {
            JObject user = users.Children<JObject>().FirstOrDefault(u => string.Equals(Str(u, "account"), call["loginname"], StringComparison.OrdinalIgnoreCase));
            if (user == null || !string.Equals(Str(user, "password"), call["pass"], StringComparison.OrdinalIgnoreCase))
            {
                return Fail("login");
            }
            string token = Guid.NewGuid().ToString("N");
            string jwt = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            tokens[token] = user;
            jwts[jwt] = user;
            user["last_login_date"] = Now();
            List<JObject> mine = CompaniesOf(user).Select(CompanyView).ToList();
            JObject profile = new JObject
            {
                ["id"] = user["id"],
                ["account"] = user["account"],
                ["nickname"] = user["nickname"],
                ["avatar"] = user["avatar"],
                ["created"] = user["created"],
                ["last_login_date"] = user["last_login_date"],
                ["registered"] = 1,
                ["is_new_user"] = "0",
                ["token"] = token,
                ["com_info"] = mine.FirstOrDefault(),
                ["company"] = new JArray(mine)
            };
            JObject reply = Ok(profile);
            reply["jwt"] = jwt;
            return reply;
        }

        private JObject Info4Sync(Call call)
        {
            JObject company = CompanyOf(call);
            if (company == null)
            {
                return Fail("company");
            }
            return new JObject
            {
                ["result"] = "TRUE",
                ["company_info"] = CompanyView(company),
                ["groups_tree"] = company["groups_tree"].DeepClone(),
                ["groups_temp"] = new JArray(),
                ["groups_version"] = Str(company, "groups_version"),
                ["msg_last_time"] = call["msg_latest_time"] != "" ? call["msg_latest_time"] : Now(),
                ["tasks_update"] = new JArray(),
                ["flow_list"] = new JArray(),
                ["msgs"] = new JArray(),
                ["tableitem_list"] = new JArray()
            };
        }

        private JObject CreateTask(Call call)
        {
            JObject company = CompanyOf(call);
            string content = call["content"].Trim();
            DateTime start, end;
            if (company == null || content == "" || !TryDate(call["start_date"], out start) || !TryDate(call["end_date"], out end))
            {
                return Fail("400");
            }
            JArray owners = new JArray();
            foreach (string id in call["owner_user_ids"].Split(',').Select(s => s.Trim()).Distinct())
            {
                JObject user = UserById(id);
                if (user != null && user["company_ids"].Any(c => (string)c == Str(company, "id")))
                {
                    owners.Add(Owner(user));
                }
            }
            if (owners.Count == 0)
            {
                owners.Add(Owner(call.User));
            }
            string now = Now();
            JObject task = new JObject
            {
                ["id"] = (tasks.Select(t => int.Parse(Str(t, "id"))).DefaultIfEmpty(3000).Max() + 1).ToString(),
                ["company_id"] = company["id"],
                ["user_id"] = call.User["id"],
                ["nickname"] = call.User["nickname"],
                ["avatar"] = call.User["avatar"],
                ["content"] = content,
                ["created"] = now,
                ["modified"] = now,
                ["start_date"] = call["start_date"],
                ["end_date"] = call["end_date"],
                ["end_date_normal"] = call["end_date"] == "" ? "" : end.ToString(TimeFormat),
                ["statu"] = "2-normal",
                ["level"] = "0",
                ["is_read"] = "1",
                ["is_cycle"] = "0",
                ["visible"] = "1",
                ["complete_date"] = "",
                ["resource"] = new JArray(),
                ["owners"] = owners
            };
            tasks.Add(task);
            return Ok(Shown(task));
        }

        private JObject HomeTasks(Call call)
        {
            JObject company = CompanyOf(call);
            if (company == null)
            {
                return Fail("company");
            }
            IEnumerable<JObject> mine = tasks.Children<JObject>()
                .Where(t => Str(t, "company_id") == Str(company, "id") && OwnerIn(t, Str(call.User, "id")) != null)
                .Reverse()
                .Select(Shown);
            return Ok(new JArray(Page(mine, call)));
        }

        private JObject ChangeOwnerStatu(Call call)
        {
            JObject task = tasks.Children<JObject>().FirstOrDefault(t => Str(t, "id") == call["task_id"]);
            JObject owner = task == null ? null : OwnerIn(task, Str(call.User, "id"));
            if (owner == null || call["statu"] == "")
            {
                return Fail("task");
            }
            owner["statu"] = call["statu"];
            task["modified"] = Now();
            bool allDone = task["owners"].All(o => Str(o, "statu") == "5-complete");
            if (allDone)
            {
                task["statu"] = "3-complete";
                task["complete_date"] = Now();
            }
            else if (Str(task, "statu") == "3-complete")
            {
                task["statu"] = "2-normal";
                task["complete_date"] = "";
            }
            return Ok(Shown(task));
        }

        private JObject CheckIn(Call call)
        {
            JObject company = CompanyOf(call);
            JObject task = tasks.Children<JObject>().FirstOrDefault(t => Str(t, "id") == call["task_id"]);
            if (company == null || (call["task_id"] != "" && task == null))
            {
                return Fail("400");
            }
            int timer;
            if (!int.TryParse(call["timer"], out timer))
            {
                timer = 60;
            }
            DateTime now = DateTime.Now;
            JObject work = new JObject
            {
                ["id"] = (nextWorkId++).ToString(),
                ["task_id"] = call["task_id"],
                ["content"] = call["content"] != "" || task == null ? call["content"] : Str(task, "content"),
                ["timer"] = timer.ToString(),
                ["type"] = call["type"] != "" ? call["type"] : "work",
                ["company_id"] = company["id"],
                ["user_id"] = call.User["id"],
                ["nickname"] = call.User["nickname"],
                ["avatar"] = call.User["avatar"],
                ["date"] = now.ToString("yyyy-MM-dd"),
                ["start_time"] = now.ToString(TimeFormat),
                ["start"] = Unix(now).ToString(),
                ["pre_end"] = Unix(now.AddMinutes(timer)).ToString(),
                ["end"] = "",
                ["created"] = now.ToString(TimeFormat),
                ["modified"] = now.ToString(TimeFormat),
                ["is_sync"] = "1",
                ["can_view"] = "1"
            };
            working[Str(call.User, "id")] = work;
            return WorkReply(work);
        }

        private JObject CheckOut(Call call)
        {
            JObject work;
            string userId = Str(call.User, "id");
            if (!working.TryGetValue(userId, out work) || Str(work, "id") != call["work_id"])
            {
                return Fail("work");
            }
            working.Remove(userId);
            work["end"] = Unix(DateTime.Now).ToString();
            work["modified"] = Now();
            return WorkReply(work);
        }

        private JObject NowWorking(Call call)
        {
            JObject work;
            working.TryGetValue(Str(call.User, "id"), out work);
            return WorkReply(work);
        }

        private JObject AppsByUid(Call call)
        {
            JObject company = CompanyOf(call);
            if (company == null)
            {
                return Fail("company");
            }
            List<JObject> mine = apps.Children<JObject>().Where(a => Str(a, "company_id") == Str(company, "id")).ToList();
            return Ok(new JObject
            {
                ["table_app_list"] = new JArray(mine.Where(a => Str(a, "type") == "3")),
                ["iflow_list"] = new JArray(mine.Where(a => Str(a, "type") == "6"))
            });
        }

        private JObject UnreadFeeds(Call call)
        {
            JObject company = CompanyOf(call);
            if (company == null)
            {
                return Fail("company");
            }
            string userId = Str(call.User, "id");
            JArray tableapps = new JArray();
            IEnumerable<IGrouping<string, JObject>> pending = tableItems.Children<JObject>()
                .Where(i => Str(i, "user_id") == userId && Str(i, "company_id") == Str(company, "id") && Str(i, "handled") != "1")
                .GroupBy(i => Str(i, "app_id"));
            foreach (IGrouping<string, JObject> items in pending)
            {
                JObject app = apps.Children<JObject>().FirstOrDefault(a => Str(a, "app_id") == items.Key && Str(a, "type") == "3");
                if (app != null)
                {
                    tableapps.Add(new JObject
                    {
                        ["module"] = "tableapp" + Str(app, "show_id"),
                        ["items"] = new JArray(items.Select(i => new JObject { ["id"] = i["id"], ["app_id"] = i["app_id"] }))
                    });
                }
            }
            return Ok(new JObject
            {
                ["feeds"] = new JArray(FeedsOf(userId, company).Where(f => Str(f, "is_read") != "1")),
                ["tableapps"] = tableapps
            });
        }

        private JObject ReadFeed(Call call)
        {
            JObject feed = feeds.Children<JObject>().FirstOrDefault(f => Str(f, "user_id") == Str(call.User, "id")
                && (call["feed_id"] != "" ? Str(f, "feed_id") == call["feed_id"]
                    : Str(f["params"], "identify_id") == call["identify_id"] && (call["module"] == "" || Str(f, "module") == call["module"])));
            if (feed == null)
            {
                return Fail("feed");
            }
            feed["is_read"] = "1";
            return Ok(feed);
        }

        private JObject UpdateInfo(Call call)
        {
            JObject version = versions.Children<JObject>().FirstOrDefault(v => (call["system"] == "" || Str(v, "system") == call["system"])
                && (call["program"] == "" || Str(v, "program") == call["program"]));
            if (version == null)
            {
                return Fail("version");
            }
            JObject reply = (JObject)version.DeepClone();
            reply["result"] = "TRUE";
            return reply;
        }

        private JObject SubmitLog(Call call)
        {
            Console.WriteLine("crash report " + call["name"] + ": " + call["data"].Split('\n')[0]);
            return Ok(null);
        }

        private IEnumerable<JObject> CompaniesOf(JObject user)
        {
            return companies.Children<JObject>().Where(c => user["company_ids"].Any(id => (string)id == Str(c, "id")));
        }

        private JObject CompanyOf(Call call)
        {
            string id = call["company_id"] != "" ? call["company_id"] : call.CompanyHeader;
            return CompaniesOf(call.User).FirstOrDefault(c => Str(c, "id") == id);
        }

        private static JObject CompanyView(JObject company)
        {
            JObject view = (JObject)company.DeepClone();
            view.Remove("groups_tree");
            view.Remove("groups_version");
            return view;
        }

        private JObject UserById(string id)
        {
            return users.Children<JObject>().FirstOrDefault(u => Str(u, "id") == id);
        }

        private static JObject Owner(JObject user)
        {
            return new JObject
            {
                ["user_id"] = user["id"],
                ["nickname"] = user["nickname"],
                ["avatar"] = user["avatar"],
                ["statu"] = "2-doing"
            };
        }

        private static JObject OwnerIn(JObject task, string userId)
        {
            return task["owners"].Children<JObject>().FirstOrDefault(o => Str(o, "user_id") == userId);
        }

        private static JObject Shown(JObject task)
        {
            JObject view = (JObject)task.DeepClone();
            DateTime end;
            if (Str(task, "statu") == "2-normal" && Str(task, "end_date_normal") != ""
                && TryDate(Str(task, "end_date_normal"), out end) && end < DateTime.Now)
            {
                view["statu"] = "1-expire";
            }
            return view;
        }

        private IEnumerable<JObject> FeedsOf(string userId, JObject company)
        {
            return feeds.Children<JObject>()
                .Where(f => Str(f, "user_id") == userId && Str(f, "company_id") == Str(company, "id"))
                .OrderByDescending(f => Str(f, "created_normal"), StringComparer.Ordinal);
        }

        private static IEnumerable<JObject> Page(IEnumerable<JObject> items, Call call)
        {
            int limit, page;
            if (!int.TryParse(call["limit"], out limit) || limit <= 0)
            {
                return items;
            }
            if (!int.TryParse(call["page"], out page) || page < 1)
            {
                page = 1;
            }
            return items.Skip((page - 1) * limit).Take(limit);
        }

        private static JObject WorkReply(JObject work)
        {
            return new JObject
            {
                ["result"] = "TRUE",
                ["data"] = work,
                ["server_time"] = Unix(DateTime.Now).ToString()
            };
        }

        private static JObject Ok(JToken data)
        {
            return new JObject { ["result"] = "TRUE", ["data"] = data };
        }

        private static JObject Fail(string code)
        {
            return new JObject { ["result"] = "FALSE", ["errorcode"] = code };
        }

        private static bool TryDate(string text, out DateTime value)
        {
            value = DateTime.MinValue;
            return text == "" || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
        }

        private static string Str(JToken token, string key)
        {
            return token == null ? "" : (string)token[key] ?? "";
        }

        private static string Now()
        {
            return DateTime.Now.ToString(TimeFormat);
        }

        private static long Unix(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private static JObject Parse(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JObject.Load(reader);
            }
        }
    }
}
