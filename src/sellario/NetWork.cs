/*
 * Wraps the workspace REST service in static calls that the desktop client makes for login, tasks,
 * work check-in and check-out, feeds, company data, version checks and error reports. Most
 * endpoint methods first check the session held by User, then build a RestRequest with form
 * parameters or a hand-built query string. They send it through httpPost or httpGet, which add the
 * shared headers. The reply then goes through handleEncodeResult, which unwraps an encoded payload
 * and renames "_id" keys, before it becomes the typed result. The static client and the User
 * session, read at call time, are the only shared state.
 */
using System;
using System.Linq;
using System.Text;
using RestSharp;
using SimpleJson;

namespace sellario
{
  class NetWork
  {
    /// <summary>
    /// Built once in the static constructor and used by every endpoint except sendErrorLog, which
    /// makes its own client.
    /// </summary>
    public static RestClient client;

    /// <summary>
    /// Read only by the static constructor, so assigning a new value after the class is first used
    /// does not redirect requests.
    /// </summary>
    public static String NET_HOME = "https://api.workspace.example/groups_encrypt";
    public static String LoginStep1Url = "/services/rest/users/loginStep1/json?";
    public static String NewLoginUrl = "/services/rest/users/newLogin/json?";

    /// <summary>
    /// The trailing "?" lets the GET builders append "user_id=..." directly after the path; POST
    /// callers pass values with AddParameter instead.
    /// </summary>
    public static String UserCompaniesUrl = "/services/rest/companyext/getUserCompanies/json?";
    public static String GetInfo4SyncUrl = "/services/rest/companyext/getInfo4Sync/json?";
    public static String NewCreateTaskUrl = "/services/rest/task/newCreate/json?";
    public static String PcWindowsVersionUrl = "/services/rest/versions/getUpdateInfo/json?";
    public static String GetTaskInfoUrl = "/services/rest/taskext/getHomeTasksByUserId/json?";
    public static String CompleteTaskUrl = "/services/rest/task/changeOwnerStatu/json?";
    public static String CheckInWorkUrl = "/services/rest/working/checkInWork/json?";
    /// <summary>
    /// Has no "?" because it is only used with POST, where the parameters travel through
    /// AddParameter.
    /// </summary>
    public static String CheckOutWorkUrl = "/services/rest/working/checkOutWork/json";
    public static String GetNotReadFeedsAndFlowsUrl = "/services/rest/feed/getNotReadFeedsAndFlows/json?";
    public static String GetHomeFeedsByModuleUrl = "/services/rest/feed/getHomeFeedsByModule/json?";
    public static String GetNowWorkingUrl = "/services/rest/working/getNowWorking/json";
    public static String GetAppsByUidUrl = "/services/rest/Smartapp/getAppsByUid/json";
    public static String SetDailyLogReadedUrl = "/services/rest/feed/readHomeFeeds/json?";

    public static String ErrorReporterUrl = "/services/rest/feedback/submitLog"; //直接发送错误日志

    static NetWork()
    {
      client = new RestClient(NET_HOME);
    }

    /// <summary>
    /// Returns User.Me().Id only when someone is logged in and their Jwt is empty; otherwise it
    /// returns "". So a JWT session sends an empty user_id, while addDefaultHeader still sends
    /// User.getJWT().
    /// </summary>
    private static String getCurrentUserId()
    {
      String userId = "";
      if (User.isLogin() && Function.isEmptyString(User.Me().Jwt))
      {
        userId = User.Me().Id;
      }
      return userId;
    }

    /// <summary>
    /// Uses the same gate as getCurrentUserId, so the token parameter is "" whenever a JWT is
    /// present or nobody is logged in.
    /// </summary>
    private static String getCurrentUserToken()
    {
      String token = "";
      if (User.isLogin() && Function.isEmptyString(User.Me().Jwt))
      {
        token = User.Me().Token;
      }
      return token;
    }

    /// <summary>
    /// Matching is exact and case-sensitive: "TRUE" or "OK" succeed, but "true", "ok", a null
    /// result or an empty Result give false.
    /// </summary>
    public static bool checkServerResult(BaseContent result)
    {
      bool success = false;
      if (result != null && !Function.isEmptyString(result.Result))
      {
        if (result.Result.Equals("TRUE") || result.Result.Equals("OK"))
        {
          success = true;
        }
      }

      return success;
    }

    /// <summary>
    /// Null passes through. Every quoted "_id", including one inside a string value, becomes "id",
    /// for example {"_id":"7"} to {"id":"7"}.
    /// </summary>
    public static String replaceInvalidJson(String json)
    {
      if (json == null)
      {
        return null;
      }
      return json.Replace("\"_id\"", "\"id\"");
    }

    /// <summary>
    /// Runs on every httpGet and httpPost call, so company id and JWT come from User at send time;
    /// the device id header is always sent empty.
    /// </summary>
    private static void addDefaultHeader(RestRequest request)
    {
      request.AddHeader(Define.CUSTOM_DEVICE_ID, "");
      request.AddHeader(Define.CUSTOM_VERSION, Define.API_VERSION_CODE);
      request.AddHeader(Define.CUSTOM_OS, "window");
      request.AddHeader(Define.CUSTOM_COMPANY_ID, User.GetCurCompanyId());
      request.AddHeader(Define.X_JSON_WEB_TOKEN, User.getJWT());
    }

    /// <summary>
    /// The url is a path plus query string, resolved against NET_HOME by the shared client. An
    /// empty decoded body returns null instead of a deserialized object.
    /// </summary>
    public static T httpGet<T>(String url) where T : class
    {
      RestRequest request = new RestRequest(url, Method.GET);
      addDefaultHeader(request);
      IRestResponse response = client.Execute(request);

      String result = response.Content;
      result = handleEncodeResult(result);
      if (Function.isEmptyString(result))
      {
        return null;
      }

      return Function.JsonToObject<T>(result);
    }

    /// <summary>
    /// Mutates the caller's request by adding the default headers, so a request object should not
    /// be passed in twice.
    /// </summary>
    public static T httpPost<T>(RestRequest request) where T : class
    {
      addDefaultHeader(request);
      request.RequestFormat = DataFormat.Json;
      IRestResponse response = client.Execute(request);

      //处理返回数据
      String result = response.Content;
      result = handleEncodeResult(result);
      if (Function.isEmptyString(result))
      {
        return null;
      }

      return Function.JsonToObject<T>(result);
    }

    /// <summary>
    /// Unlike httpPost, it adds no default headers, so the target server receives no device,
    /// version, company or JWT headers.
    /// </summary>
    public static T httpPostWithClient<T>(RestRequest request, RestClient httpClient) where T : class
    {
      request.RequestFormat = DataFormat.Json;
      IRestResponse response = httpClient.Execute(request);
      String result = response.Content;
      result = handleEncodeResult(result);
      if (Function.isEmptyString(result))
      {
        return null;
      }

      return Function.JsonToObject<T>(result);
    }

    /// <summary>
    /// Parses the body as BaseContent; if Encode_str is non-empty, the decoded text replaces the
    /// whole body. Then "_id" keys become "id". For example, {"encode_str":"..."} decodes to
    /// {"_id":"3","result":"OK"} and is returned as {"id":"3","result":"OK"}. A plain body skips
    /// decoding and only gets the key rename.
    /// </summary>
    public static String handleEncodeResult(String result)
    {
      BaseContent base_content = Function.JsonToObject<BaseContent>(result);
      if (base_content != null && !Function.isEmptyString(base_content.Encode_str))
      {
        result = DiscuzAuth.DiscuzAuthcodeDecode(base_content.Encode_str, "YOUR_AUTHCODE_KEY");
        base_content = Function.JsonToObject<BaseContent>(result);
      }

      if (!Function.isEmptyString(result))
      {
        result = result.Replace("\"_id\"", "\"id\"");
      }

      return result;
    }

    /************************************************用户模块 START**********************************************/
    public static RegisterUserInfo newLogin(String account, String password)
    {
      // Only the MD5 of the password with a fixed suffix appended is sent; the plain password
      // never leaves the client.
      String encode_password = Function.md5(password + "#35Groups");
      RestRequest request = new RestRequest(NewLoginUrl, Method.POST);
      request.AddParameter("loginname", account);
      request.AddParameter("pass", encode_password);

      return httpPost<RegisterUserInfo>(request);
    }
    /************************************************用户模块 END**********************************************/

    /************************************************任务模块 START**********************************************/
    public static CreateTaskResultContent newCreateTsk(String taskContent, String startDate, String endDate)
    {
      // Returns null without a network call when no company session exists, as the other
      // company-scoped methods below do.
      if (!User.isLoginCompany())
      {
        return null;
      }

      RestRequest request = new RestRequest(NewCreateTaskUrl, Method.POST);
      request.AddParameter("user_id", getCurrentUserId());
      request.AddParameter("token", getCurrentUserToken());
      request.AddParameter("content", taskContent);
      // The task is always assigned to the current user alone.
      request.AddParameter("owner_user_ids", User.Me().Id);
      request.AddParameter("end_date", endDate);
      request.AddParameter("company_id", User.Me().Com_info.Id);
      request.AddParameter("start_date", startDate);

      return httpPost<CreateTaskResultContent>(request);
    }

    public static BaseContent completeTask(String taskID)
    {
      if (!User.isLoginCompany())
      {
        return null;
      }

      RestRequest request = new RestRequest(CompleteTaskUrl, Method.POST);
      request.AddParameter("user_id", getCurrentUserId());
      request.AddParameter("token", getCurrentUserToken());
      request.AddParameter("task_id", taskID);
      // Uses the fixed completion status, so this method cannot reopen or otherwise change a task.
      request.AddParameter("statu", Define.JOB_OWNER_STATE_COMPLETE);
      request.AddParameter("descr", "");

      return httpPost<BaseContent>(request);
    }
    /************************************************任务模块 END**********************************************/


    /************************************************工作模块 START**********************************************/
    public static WorkingTaskContent checkInWork(String taskID, String content)
    {
      if (!User.isLoginCompany())
      {
        return null;
      }

      RestRequest request = new RestRequest(CheckInWorkUrl, Method.POST);
      request.AddParameter("user_id", getCurrentUserId());
      request.AddParameter("token", getCurrentUserToken());
      request.AddParameter("company_id", User.Me().Com_info.Id);
      request.AddParameter("content", content);
      // Each check-in sends the fixed values timer "60" and type "work"; only the task id and
      // content vary.
      request.AddParameter("timer", "60");
      request.AddParameter("type", "work");
      request.AddParameter("task_id", taskID);
      return httpPost<WorkingTaskContent>(request);
    }

    public static BaseContent checkOutWork(String workId)
    {
      if (!User.isLoginCompany())
      {
        return null;
      }

      RestRequest request = new RestRequest(CheckOutWorkUrl, Method.POST);
      request.AddParameter("user_id", getCurrentUserId());
      request.AddParameter("token", getCurrentUserToken());
      request.AddParameter("company_id", User.Me().Com_info.Id);
      request.AddParameter("work_id", workId);

      return httpPost<BaseContent>(request);
    }
    /************************************************工作模块 END**********************************************/

    /************************************************详细信息 START**********************************************/
    public static VersionInfo getVersionInfo()
    {
      // Bypasses httpPost, so it needs no login and sends no default headers. It only reports the
      // local Define.VERSION_CODE for the server to compare.
      RestRequest request = new RestRequest(PcWindowsVersionUrl, Method.POST);
      request.AddParameter("system", "pcWindows");
      request.AddParameter("program", "jalmelix");
      request.AddParameter("version_code", Define.VERSION_CODE);
      request.RequestFormat = DataFormat.Json;
      IRestResponse response = client.Execute(request);
      String result = response.Content;
      result = handleEncodeResult(result);
      if (Function.isEmptyString(result))
      {
        return null;
      }

      return Function.JsonToObject<VersionInfo>(result);
    }

    public static WorkingTaskContent getNowWorking()
    {
      if (!User.isLoginCompany())
      {
        return null;
      }

      RestRequest request = new RestRequest(GetNowWorkingUrl, Method.POST);
      request.AddParameter("user_id", getCurrentUserId());
      request.AddParameter("token", getCurrentUserToken());
      request.AddParameter("company_id", User.Me().Com_info.Id);

      return httpPost<WorkingTaskContent>(request);
    }

    public static CusAppContent getAppsByUid()
    {
      if (!User.isLoginCompany())
      {
        return null;
      }

      RestRequest request = new RestRequest(GetAppsByUidUrl, Method.POST);
      request.AddParameter("user_id", getCurrentUserId());
      request.AddParameter("token", getCurrentUserToken());
      request.AddParameter("company_id", User.Me().Com_info.Id);

      return httpPost<CusAppContent>(request);
    }

    public static DynamicInfoContent getNotReadFeedsAndFlows()
    {
      if (!User.isLoginCompany())
      {
        return null;
      }

      // Values are concatenated into the query string after the "?" already ending the path,
      // giving "...json?user_id=..&token=..&company_id=..".
      StringBuilder buffer = new StringBuilder(GetNotReadFeedsAndFlowsUrl);
      buffer.Append("user_id=" + getCurrentUserId());
      buffer.Append("&token=" + getCurrentUserToken());
      buffer.Append("&company_id=" + User.Me().Com_info.Id);

      return httpGet<DynamicInfoContent>(buffer.ToString());
    }

    public static DynamicInfoContent getDynamicInfoContent()
    {
      if (!User.isLoginCompany())
      {
        return null;
      }

      StringBuilder buffer = new StringBuilder(GetHomeFeedsByModuleUrl);
      buffer.Append("user_id=" + getCurrentUserId());
      buffer.Append("&token=" + getCurrentUserToken());
      buffer.Append("&company_id=" + User.Me().Com_info.Id);
      // Always asks for the first page of up to 20 feeds from the task module; there is no paging
      // argument.
      buffer.Append("&module=task");
      buffer.Append("&limit=20");
      buffer.Append("&page=1");

      return httpGet<DynamicInfoContent>(buffer.ToString());
    }

    public static CompanyListContent getCompanyList()
    {
      // Needs only a login, not a chosen company, because the result is the list of companies to
      // choose from; no company_id is sent.
      if (!User.isLogin())
      {
        return null;
      }
      StringBuilder buffer = new StringBuilder(UserCompaniesUrl);
      buffer.Append("user_id=" + getCurrentUserId());
      buffer.Append("&token=" + getCurrentUserToken());

      return httpGet<CompanyListContent>(buffer.ToString());
    }

    public static TaskInfoListContent getTaskInfoList()
    {
      if (!User.isLoginCompany())
      {
        return null;
      }

      StringBuilder buffer = new StringBuilder(GetTaskInfoUrl);
      buffer.Append("user_id=" + getCurrentUserId());
      buffer.Append("&token=" + getCurrentUserToken());
      buffer.Append("&company_id=" + User.Me().Com_info.Id);
      // Page size and page number come from Define, so callers change paging through those values,
      // not through arguments.
      buffer.Append("&limit=" + Define.InfoNumLimit);
      buffer.Append("&page=" + Define.Page);
      // complete_only=0 is sent with every call.
      buffer.Append("&complete_only=0");

      return httpGet<TaskInfoListContent>(buffer.ToString());
    }

    public static CompanySyncInfo GetInfo4Sync(String company_id, String group_version, String msg_last_time)
    {
      // Has no login check; the caller supplies the company and the last known groups version and
      // message time, which the server gets as groups_version and msg_latest_time.
      RestRequest request = new RestRequest(GetInfo4SyncUrl, Method.POST);
      request.AddParameter("user_id", getCurrentUserId());
      request.AddParameter("token", getCurrentUserToken());
      request.AddParameter("company_id", company_id);
      request.AddParameter("groups_version", group_version);
      request.AddParameter("msg_latest_time", msg_last_time);
      request.AddParameter("system", "windows");
      request.AddParameter("version", Define.VERSION_NAME);

      return httpPost<CompanySyncInfo>(request);
    }

    public static BaseContent setDailyLogReaded(String identifyId, String feedId, String module)
    {
      if (!User.isLoginCompany())
      {
        return null;
      }

      // Marking feeds as read goes through a GET query like the other feed calls; module is passed
      // through from the caller.
      StringBuilder buffer = new StringBuilder(SetDailyLogReadedUrl);
      buffer.Append("user_id=" + getCurrentUserId());
      buffer.Append("&token=" + getCurrentUserToken());
      buffer.Append("&company_id=" + User.Me().Com_info.Id);
      buffer.Append("&identify_id=" + identifyId);
      buffer.Append("&feed_id=" + feedId);
      buffer.Append("&module=" + module);

      return httpGet<BaseContent>(buffer.ToString());
    }
    /************************************************详细信息 END**********************************************/

    /************************************************错误日志 START**********************************************/
    public static BaseContent sendErrorLog(String filename, String stacktrace)
    {
      RestRequest request = new RestRequest(ErrorReporterUrl, Method.POST);
      request.AddParameter("name", filename);
      request.AddParameter("data", stacktrace);
      request.AddParameter("system", "windows");
      // A new client per report, whose base address lacks the "_encrypt" suffix of NET_HOME. The
      // report therefore goes through httpPostWithClient without default headers or a login check.
      RestClient errorClient = new RestClient("https://api.workspace.example/groups");

      return httpPostWithClient<BaseContent>(request, errorClient);
    }

    /************************************************错误日志 END**********************************************/
  }
}
