/*
 * Holds the application's shared constants and static configuration: event codes, folder paths
 * under the user's Personal folder, name strings, chat and message type strings, job state
 * strings, settings keys with their default values, and regex patterns with lookup tables for
 * reading Chinese date and time phrases. The static constructor assigns the string values, creates
 * the dictionaries, makes the base folder if it is absent, and only then fills the time tables and
 * the settings defaults. The path helpers build per-user and per-company folder strings from the
 * current user profile, or return an empty string when there is none.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace sellario
{
    /// <summary>
    /// Every member is static and set up in the static constructor, so the first access to any
    /// member of this class also touches the file system.
    /// </summary>
    class Define
    {
        /// <summary>
        /// Event codes are plain distinct integers from 1 to 7.
        /// </summary>
        public const int TaskComplete_EventCode = 1;
        public const int TaskStart_EventCode = 2;
        public const int TaskCompleteFailed_EventCode = 3;
        public const int TaskStartSuccedd_EventCode = 4;
        public const int TaskStartFailed_EventCode = 5;
        public const int ShowTaskDetail_EventCode = 6;
        public const int ShowFeedDetail_EventCode = 7;

        /// <summary>
        /// These are public static fields rather than readonly, so any code can reassign them after
        /// the static constructor has set them.
        /// </summary>
        public static string WEB_APP_URL;
        public static string DOWNLOAD_WIN_URL;
        /// <summary>
        /// APP_PATH is joined with a backslash, while the sub-paths below append forward-slash
        /// segments that end in '/'. This class creates only APP_PATH itself.
        /// </summary>
        public static string APP_PATH;
        public static string PIC_PATH;
        public static string FILE_PATH;
        public static string TEMP_PATH;
        public static string USER_PATH;
        public static string CACHE_PATH;
        /// <summary>
        /// These hold names, not values: for example X_JSON_WEB_TOKEN is set to the text
        /// "X-JSON-WEB-TOKEN".
        /// </summary>
        public static string CUSTOM_DEVICE_ID;
        public static string CUSTOM_VERSION;
        public static string CUSTOM_OS;
        public static string CUSTOM_COMPANY_ID;
        public static string X_JSON_WEB_TOKEN;
        public static string VERSION_NAME;
        public static string VERSION_CODE;
        public static string API_VERSION_CODE;

        public static string SocketConnectNone;
        public static string SocketStartConnect;
        public static string SocketConnectFail;
        public static string SocketConnectOK;

        public static string ChatTypeChat;
        public static string ChatTypeComment;
        public static string ChatTypeTask;
        public static string ChatTypeSystem;
        public static string ChatTypeWorkRecord;
        public static string ChatTypeDailylog;
        public static string ChatTypeCustomer;
        public static string ChatTypeSaleChance;
        public static string ChatTypeVoteup;
        public static string ChatTypeFlow;
        public static string ChatTypeAnn;
        public static string ChatTypeAi;
        public static string ChatTypeSaleTarget;
        public static string ChatTypeProject;
        public static string ChatTypeWorking;
        public static string ChatTypeApps;
        public static string ChatTypeExcelApp;

        public static string ChatMsgTypeText;
        public static string ChatMsgTypeVoice;
        public static string ChatMsgTypePic;
        public static string ChatMsgTypeFile;

        public static string InfoNumLimit;
        public static string Page;

        /// <summary>
        /// Job states and owner states are digit-prefixed strings, and both sets use the same
        /// "1-expire" value, so a bare string cannot tell which set it came from.
        /// </summary>
        public static string JOB_STATE_EXPIRE;
        public static string JOB_STATE_NORMAL;
        public static string JOB_STATE_COMPLETE;

        public static string JOB_OWNER_STATE_EXPIRE;
        public static string JOB_OWNER_STATE_DOING;
        public static string JOB_OWNER_STATE_ACCEPT;
        public static string JOB_OWNER_STATE_NOT_ACCEPT;
        public static string JOB_OWNER_STATE_COMPLETE;
        public static string JOB_OWNER_STATE_NOT_COMPLETE;
        public static string JOB_OWNER_STATE_REJECT;
        public static string JOB_OWNER_STATE_DELETE;

        public static string APP_TYPE_TABLE;
        public static string APP_TYPE_IFLOW;

        public static string isEntrtCreatedKey;
        public static string msgHotKeyValKey;
        public static string capScreenHotKeyValKey;
        public static string mainWndHotKeyValKey;
        public static string infoWndHotKeyValKey;
       
        public static string startUpKey;
        public static string auotUpVersionKey;
        public static string auotLoginKey;
        public static string notifyIconMouseEventKey;

        public static string silenceKey;
        public static string msgNotNotifyKey;
        public static string msgPopUpKey;
        public static string singleMsgKey;
        public static string workBordMsgKey;
        public static string applicatMsgKey;
        public static string checkWorkMsgKey;

        public static string hotKeyConflictKey;

        /// <summary>
        /// Maps settings key strings to default values stored as the text "true" or "false".
        /// mainWndHotKeyValKey and infoWndHotKeyValKey get no entry here.
        /// </summary>
        public static Dictionary<string, string> settingKeyDefaultValuwDic;
        public static string defaultCapMsgHotKey;
        public static string defaultCapScreenHotKey;
        public static string defaultMainWndHotKey;
        public static string defaultInfoWndHotKey;

        /// <summary>
        /// The patterns capture in groups. weekReg takes an optional 下, then 周, 星期 or 礼拜, then one
        /// day character. hourMiniteReg takes an optional period word, a one- or two-character
        /// hour, 点, then optionally 半 or a minute count with optional 分, then an optional 后 or 以后.
        /// afterSomeTimeReg's unit alternatives are exactly the keys of timeBaseDic.
        /// </summary>
        public static string nearDayReg;
        public static string weekReg;
        public static string monthDayReg;
        public static string amPmReg;
        public static string hourMiniteReg;
        public static string afterSomeTimeReg;
        public static Dictionary<string, int> nearDayDic;
        public static Dictionary<string, int> weekDic;
        public static Dictionary<string, int> chNumDic;
        public static Dictionary<string, string> amPmDic;
        public static Dictionary<string, int> timeBaseDic;

        /// <summary>
        /// Clearing first lets this method be called again to rebuild the defaults. Dictionary.Add
        /// throws on a duplicate key, so every settings key string must stay distinct.
        /// </summary>
        public static void initSettingKeyValuwDic()
        {
            settingKeyDefaultValuwDic.Clear();
            settingKeyDefaultValuwDic.Add(isEntrtCreatedKey, "true");
            settingKeyDefaultValuwDic.Add(msgHotKeyValKey, "true");
            settingKeyDefaultValuwDic.Add(capScreenHotKeyValKey, "true");
            settingKeyDefaultValuwDic.Add(startUpKey, "true");
            settingKeyDefaultValuwDic.Add(auotUpVersionKey, "true");
            settingKeyDefaultValuwDic.Add(auotLoginKey, "true");
            settingKeyDefaultValuwDic.Add(notifyIconMouseEventKey, "true");
            settingKeyDefaultValuwDic.Add(silenceKey, "false");
            settingKeyDefaultValuwDic.Add(msgNotNotifyKey, "false");
            settingKeyDefaultValuwDic.Add(msgPopUpKey, "true");
            settingKeyDefaultValuwDic.Add(singleMsgKey, "true");
            settingKeyDefaultValuwDic.Add(workBordMsgKey, "true");
            settingKeyDefaultValuwDic.Add(applicatMsgKey, "true");
            settingKeyDefaultValuwDic.Add(checkWorkMsgKey, "true");
            settingKeyDefaultValuwDic.Add(hotKeyConflictKey, "true");
        }

        /// <summary>
        /// Each table is cleared before it is filled, so a repeated call rebuilds the tables
        /// instead of throwing on duplicate Add calls.
        /// </summary>
        public static void initTaksTimeFormatDicts()
        {
            nearDayDic.Clear();
            nearDayDic.Add("今天", 0);
            nearDayDic.Add("明天", 1);
            nearDayDic.Add("后天", 2);
            nearDayDic.Add("大后天", 3);

            weekDic.Clear();
            // 七, 天 and 日 all map to 7, so the last day of the week counts as 7, not 0.
            weekDic.Add("一", 1);
            weekDic.Add("二", 2);
            weekDic.Add("三", 3);
            weekDic.Add("四", 4);
            weekDic.Add("五", 5);
            weekDic.Add("六", 6);
            weekDic.Add("七", 7);
            weekDic.Add("天", 7);
            weekDic.Add("日", 7);

            // Values are in minutes: 小时 is 60, 天 is 24*60 = 1440 and 周 is 1440*7 = 10080.
            timeBaseDic.Clear();
            timeBaseDic.Add("分钟", 1);
            timeBaseDic.Add("小时", 60);
            timeBaseDic.Add("天", 24 * 60);
            timeBaseDic.Add("周", 24 * 60 * 7);

            // Single digits 1 to 9, with 两 as a second form of 2. The loop below adds the tens.
            chNumDic.Clear();
            chNumDic.Add("一", 1);
            chNumDic.Add("二", 2);
            chNumDic.Add("两", 2);
            chNumDic.Add("三", 3);
            chNumDic.Add("四", 4);
            chNumDic.Add("五", 5);
            chNumDic.Add("六", 6);
            chNumDic.Add("七", 7);
            chNumDic.Add("八", 8);
            chNumDic.Add("九", 9);
            // i runs from 0 to 4. The prefix is empty for i = 0 and 二 to 五 for i = 1 to 4. Each
            // pass adds prefix+十 = i*10+10 and prefix+十一 to 十九 = i*10+11 to i*10+19. For example,
            // i = 0 gives "十" → 10 and "十九" → 19, and i = 2 gives "三十" → 30 and "三十五" → 35.
            // Together the passes cover 10 to 59 without duplicate keys.
            for (int i = 0; i < 5; i++)
            {
                string numStr = "";
                switch (i)
                {
                    case 1: numStr = "二"; break;
                    case 2: numStr = "三"; break;
                    case 3: numStr = "四"; break;
                    case 4: numStr = "五"; break;
                    default: numStr = ""; break;
                }
                chNumDic.Add(numStr + "十", (i * 10 + 10));
                chNumDic.Add(numStr + "十一", (i * 10 + 11));
                chNumDic.Add(numStr + "十二", (i * 10 + 12));
                chNumDic.Add(numStr + "十三", (i * 10 + 13));
                chNumDic.Add(numStr + "十四", (i * 10 + 14));
                chNumDic.Add(numStr + "十五", (i * 10 + 15));
                chNumDic.Add(numStr + "十六", (i * 10 + 16));
                chNumDic.Add(numStr + "十七", (i * 10 + 17));
                chNumDic.Add(numStr + "十八", (i * 10 + 18));
                chNumDic.Add(numStr + "十九", (i * 10 + 19));
            }
            // The loop stops at 59, so 60 is added on its own to complete the minute range.
            chNumDic.Add("六十", 60);

            // 中午 is counted as PM together with the evening words. The keys match the alternatives
            // in amPmReg.
            amPmDic.Clear();
            amPmDic.Add("早上", "AM");
            amPmDic.Add("上午", "AM");
            amPmDic.Add("中午", "PM");
            amPmDic.Add("下午", "PM");
            amPmDic.Add("晚上", "PM");
            amPmDic.Add("夜里", "PM");
        }

        /// <summary>
        /// The dictionaries must be constructed before initTaksTimeFormatDicts and
        /// initSettingKeyValuwDic run, because both methods begin with Clear on them. Calling Clear
        /// on an unassigned field would throw NullReferenceException.
        /// </summary>
        static Define()
        {
            WEB_APP_URL = "https://web.taskapp.example/?device=Windows";
            DOWNLOAD_WIN_URL = "https://app.taskapp.example/taskapp.exe";
            APP_PATH = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Jalmelix";
            PIC_PATH = APP_PATH + "/ImageDir/";
            FILE_PATH = APP_PATH + "/FileDir/";
            TEMP_PATH = APP_PATH + "/TempDir/";
            USER_PATH = APP_PATH + "/UserDir/";
            CACHE_PATH = APP_PATH + "/cache/";
            CUSTOM_DEVICE_ID = "CUSTOM-DEVICE-ID";
            CUSTOM_VERSION = "CUSTOM-VERSION";
            CUSTOM_OS = "CUSTOM-OS";
            CUSTOM_COMPANY_ID = "CUSTOM-COMPANY-ID";
            X_JSON_WEB_TOKEN = "X-JSON-WEB-TOKEN";
            VERSION_NAME = "1.2.3";
            VERSION_CODE = "10203";
            API_VERSION_CODE = "50500";

            SocketConnectNone = "SocketConnectNone";
            SocketStartConnect = "SocketStartConnect";
            SocketConnectFail = "SocketConnectFail";
            SocketConnectOK = "SocketConnectOK";

            ChatTypeChat = "chat";
            ChatTypeComment = "comment";
            ChatTypeTask = "task_notice";
            ChatTypeSystem = "system";
            ChatTypeWorkRecord = "workrecord_notice";
            ChatTypeDailylog = "dailylog_notice";
            ChatTypeCustomer = "customer_notice";
            ChatTypeSaleChance = "salechance_notice";
            ChatTypeVoteup = "vote_up";
            ChatTypeFlow = "flow_notice";
            ChatTypeAnn = "ann_notice";
            ChatTypeAi = "ai_notice";
            ChatTypeSaleTarget = "salestarget_notice";
            ChatTypeProject = "project_notice";
            ChatTypeWorking = "working_notice";
            ChatTypeApps = "apps_notice";
            ChatTypeExcelApp = "tableapp";

            ChatMsgTypeText = "text";
            ChatMsgTypeVoice = "voice";
            ChatMsgTypePic = "pic";
            ChatMsgTypeFile = "files";

            InfoNumLimit = "1000";
            Page = "1";

            JOB_STATE_EXPIRE = "1-expire";
            JOB_STATE_NORMAL = "2-normal";
            JOB_STATE_COMPLETE = "3-complete";

            JOB_OWNER_STATE_EXPIRE = "1-expire";
            JOB_OWNER_STATE_DOING = "2-doing";
            JOB_OWNER_STATE_ACCEPT = "3-accept";
            JOB_OWNER_STATE_NOT_ACCEPT = "4-not_accept";
            JOB_OWNER_STATE_COMPLETE = "5-complete";
            JOB_OWNER_STATE_NOT_COMPLETE = "6-not_complete";
            JOB_OWNER_STATE_REJECT = "7-reject";
            JOB_OWNER_STATE_DELETE = "8-delete";

            APP_TYPE_TABLE = "3";
            APP_TYPE_IFLOW = "6";

            isEntrtCreatedKey = "quickCreateTaskOption_enterOptionSelect";
            msgHotKeyValKey = "jalmelix_HotKeySetCtl_msgHotKey";
            capScreenHotKeyValKey = "jalmelix_HotKeySetCtl_capScreen";
            mainWndHotKeyValKey = "jalmelix_HotKeySetCtl_mainWnd";
            infoWndHotKeyValKey = "jalmelix_HotKeySetCtl_infoWnd";
            startUpKey = "jalmelix_loginSetCtl_startUp";
            auotUpVersionKey = "jalmelix_loginSetCtl_auotUpVersion";
            auotLoginKey = "jalmelix_loginSetCtl_auotLogin";
            notifyIconMouseEventKey = "jalmelix_loginSetCtl_notifyIconMouseEvent";
            silenceKey = "jalmelix_NotifySetCtl_silence";
            msgNotNotifyKey = "jalmelix_NotifySetCtl_msgNotNotify";
            msgPopUpKey = "jalmelix_NotifySetCtl_msgPopUp";
            singleMsgKey = "jalmelix_NotifySetCtl_singleMsg";
            workBordMsgKey = "jalmelix_NotifySetCtl_workBordMsg";
            applicatMsgKey = "jalmelix_NotifySetCtl_applicatMsgKey";
            checkWorkMsgKey = "jalmelix_NotifySetCtl_checkWorkMsg";
            hotKeyConflictKey = "jalmelix_HotKeySetCtl_hotKeyConflict";

            // Created here but filled only by initSettingKeyValuwDic at the end of the
            // constructor.
            settingKeyDefaultValuwDic = new Dictionary<string, string>();
            defaultCapMsgHotKey= "Ctrl + Alt + D";
            defaultCapScreenHotKey = "Ctrl + Alt + A";
            defaultMainWndHotKey = "Ctrl + Alt + T";
            defaultInfoWndHotKey = "Ctrl + Alt + N";

            nearDayReg = "(今天|明天|大后天|后天)";
            weekReg = "(下)?(周|星期|礼拜)([1-7|一二三四五六七天日])";
            monthDayReg = "([0-9|一二三四五六七八九十]{1,2})(月)([0-9|一二三四五六七八九十]{1,3})(日|号)?";
            amPmReg = "(早上|上午|中午|下午|晚上|夜里)";
            hourMiniteReg = "(早上|上午|中午|下午|晚上|夜里)?([0-9|一二三四五六七八九十两]{1,2})(点)((半)|(([0-9|一二三四五六七八九十两]{1,3}(分)?)))?(后|以后)?";
            afterSomeTimeReg = "([0-9|一二三四五六七八九十两]{1,2})(分钟|小时|天|周)(后|以后)";
            nearDayDic = new Dictionary<string, int>();
            weekDic = new Dictionary<string, int>();
            chNumDic = new Dictionary<string, int>();
            amPmDic = new Dictionary<string, string>();
            timeBaseDic = new Dictionary<string, int>();

            // CreateDirectory also creates any missing parent folders. An exception thrown here
            // surfaces as TypeInitializationException, and the Define type then stays unusable for
            // the rest of the process.
            if (!Directory.Exists(APP_PATH))
            {
                Directory.CreateDirectory(APP_PATH);
            }

            // Runs after all dictionaries and key strings are assigned. The settings defaults use
            // the key fields as dictionary keys, so those fields must already be set.
            initTaksTimeFormatDicts();
            initSettingKeyValuwDic();
        }

        /// <summary>
        /// Returns the shared base folder, which has no per-user part.
        /// </summary>
        public static string getAppPath()
        {
            return APP_PATH;
        }
        /// <summary>
        /// Builds the path from APP_PATH and the profile Id, not from USER_PATH. With Id 42 it
        /// returns APP_PATH + "\\42\\". It returns "" when User.Me() gives null, so callers must
        /// check for an empty result. The folder is not created here.
        /// </summary>
        public static string getUserPath()
        {
            UserProfile profile = User.Me();
            if (profile != null)
            {
                return APP_PATH+"\\" + profile.Id + "\\";
            }
            return "";
        }

        /// <summary>
        /// Both the profile and the current company id must be non-null. With Id 42 and company id
        /// 7 it returns APP_PATH + "\\42\\7\\". Otherwise it returns "". GetCurCompanyId is called
        /// twice, once to check it and once to build the path.
        /// </summary>
        public static string getUserCompanyPath()
        {
            UserProfile profile = User.Me();
            if (profile != null && User.GetCurCompanyId() != null)
            {
                return APP_PATH + "\\" + profile.Id + "\\" + User.GetCurCompanyId() + "\\";
            }
            return "";
        }
    }
}
