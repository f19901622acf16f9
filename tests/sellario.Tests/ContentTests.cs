/*
 * Unit tests that fix the behaviour of the app's content models through their public methods. They
 * cover the status text and sort order of tasks, deep copy, whether the current user has completed
 * or owns a task, and where a chat message comes from. They also cover feed order, the counting of
 * unhandled table-app items, group lookup in a tree, and custom-app lookup by a module string.
 * Every test builds its objects inline. The completion test also rests on the current user set
 * through User.setUser, so that call has to come before its asserts.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace sellario.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// Only the status, the start date and the normal end date are set. Tests pass null to
        /// leave a date unset.
        /// </summary>
        private static TaskInfo task(string statu, string start, string end)
        {
            return new TaskInfo { Statu = statu, Start_date = start, End_date_normal = end };
        }

        [Fact]
        public void taskStatuTextFollowsStatuAndDates()
        {
            // Built from DateTime.Today, so the end always falls on the day the test runs. That is
            // what the time-only text expected below needs.
            string endToday = DateTime.Today.AddHours(18).AddMinutes(30).ToString("yyyy-MM-dd HH:mm:ss");
            // The expired status decides the text on its own: the same end time gives a different
            // text with the normal status two lines below.
            Assert.Equal("过期", task(Define.JOB_STATE_EXPIRE, null, endToday).taskStatuText());
            Assert.Equal("无期限", task(Define.JOB_STATE_NORMAL, null, null).taskStatuText());
            Assert.Equal("18:30\n到期", task(Define.JOB_STATE_NORMAL, null, endToday).taskStatuText());
            // With dates on a day other than today, the text is the start and end as MM-dd, one
            // per line.
            Assert.Equal("05-01\n05-02", task(Define.JOB_STATE_NORMAL, "2020-05-01 09:00:00", "2020-05-02 10:00:00").taskStatuText());
        }

        [Fact]
        public void tasksSortExpiredFirstAndUndatedLast()
        {
            TaskInfo undated = task(Define.JOB_STATE_NORMAL, null, null);
            TaskInfo later = task(Define.JOB_STATE_NORMAL, null, "2030-01-02 10:00:00");
            TaskInfo sooner = task(Define.JOB_STATE_NORMAL, "2030-01-01 09:00:00", "2030-01-03 10:00:00");
            TaskInfo expired = task(Define.JOB_STATE_EXPIRE, null, "2020-01-01 10:00:00");
            List<TaskInfo> list = new List<TaskInfo> { undated, later, sooner, expired };
            // The expected order puts sooner (start 2030-01-01, end 01-03) ahead of later (no
            // start, end 01-02). So the order is not expected to follow end dates alone. Expired
            // goes first and the task with no dates goes last.
            list.Sort();
            Assert.Equal(new[] { expired, sooner, later, undated }, list);
        }

        [Fact]
        public void deepCopyKeepsValuesThatAreNotCloneable()
        {
            TaskInfo info = task(Define.JOB_STATE_NORMAL, null, null);
            info.Owners = new List<GroupUser> { new GroupUser { User_id = "u2" } };
            TaskInfo copy = (TaskInfo)info.deepCopy();
            Assert.Equal(Define.JOB_STATE_NORMAL, copy.Statu);
            // Only values are checked, not whether the copy's owner list is a separate object.
            Assert.Equal("u2", copy.Owners[0].User_id);
        }

        [Fact]
        public void isMeCompleteForNonOwnerCompletedAndDoingOwner()
        {
            // Sets u1 as the current user that isMeComplete and isMeOwner compare against.
            User.setUser(new UserProfile { Id = "u1" });
            TaskInfo info = new TaskInfo { Owners = new List<GroupUser> { new GroupUser { User_id = "u2", Statu = Define.JOB_OWNER_STATE_DOING } } };
            // u1 is not among the owners, and the expected result counts that as complete.
            Assert.True(info.isMeComplete());
            Assert.False(info.isMeOwner());

            info.Owners.Add(new GroupUser { User_id = "u1", Statu = Define.JOB_OWNER_STATE_COMPLETE });
            Assert.True(info.isMeComplete());
            // Once u1's own owner status is doing, the result turns false.
            info.Owners[1].Statu = Define.JOB_OWNER_STATE_DOING;
            Assert.False(info.isMeComplete());
        }

        [Fact]
        public void chatDataTellsCompanyAndSender()
        {
            ChatData chat = new ChatData { From = "u1" };
            // With Params unset, any company id is accepted.
            Assert.True(chat.isMsgFromCompany("c1"));
            chat.Params = new Params { Company_id = "c2" };
            Assert.False(chat.isMsgFromCompany("c1"));
            // This From_company_id value makes the check pass although Company_id still differs
            // from c1.
            chat.Params.From_company_id = "offical_contact";
            Assert.True(chat.isMsgFromCompany("c1"));

            Assert.True(chat.isMsgFromUser("u1"));
            Assert.False(chat.isMsgFromUser("u2"));
            // Setting Msg_from_user to u2 makes u2 count as the sender while From stays u1.
            chat.Params.Msg_from_user = "u2";
            Assert.True(chat.isMsgFromUser("u2"));
        }

        [Fact]
        public void feedsSortNewestFirst()
        {
            FeedItem older = new FeedItem { Created_normal = "2024-03-01 08:00:00" };
            FeedItem newer = new FeedItem { Created_normal = "2024-03-02 08:00:00" };
            List<FeedItem> feeds = new List<FeedItem> { older, newer };
            // After sorting, the later Created_normal comes first, so feeds are ordered newest
            // first.
            feeds.Sort();
            Assert.Same(newer, feeds[0]);
        }

        [Fact]
        public void tableAppRowGoesWithItsLastItem()
        {
            DynamicInfos infos = new DynamicInfos();
            infos.addTableUnHandleItem("tableapp7", "i1");
            infos.addTableUnHandleItem("tableapp7", "i1");
            infos.addTableUnHandleItem("tableapp7", "i2");
            // i1 added twice is counted once, so the row holds two items.
            Assert.Equal(2, infos.getTableAppUnHandle("tableapp7").getItemsCount());

            infos.removeTableUnHandleItem("tableapp7", "i1");
            Assert.Equal(1, infos.getTableAppUnHandle("tableapp7").getItemsCount());
            infos.removeTableUnHandleItem("tableapp7", "i2");
            // Removing the last item drops the whole row, which leaves Tableapps empty.
            Assert.Null(infos.getTableAppUnHandle("tableapp7"));
            Assert.Empty(infos.Tableapps);
        }

        [Fact]
        public void getGroupWithIdSearchesDepthFirst()
        {
            GroupInfo deep = new GroupInfo { Group_id = "same" };
            GroupInfo root = new GroupInfo
            {
                Group_id = "root",
                Group_subs = new List<GroupInfo>
                {
                    new GroupInfo { Group_id = "b", Group_subs = new List<GroupInfo> { deep } },
                    new GroupInfo { Group_id = "same" }
                }
            };
            // The match nested under the first child b is returned, not root's second child with
            // the same id. So the search descends into b before it tries the next sibling.
            Assert.Same(deep, root.getGroupWithId("same"));
            Assert.Null(root.getGroupWithId("none"));
            Assert.Null(root.getGroupWithId(""));
        }

        [Fact]
        public void cusAppIsFoundByItsTableModule()
        {
            CusAppDataItem app = new CusAppDataItem { Type = Define.APP_TYPE_TABLE, Show_id = "7" };
            CusAppDataItem flow = new CusAppDataItem { Type = Define.APP_TYPE_IFLOW, Show_id = "8" };
            CusAppContent content = new CusAppContent { Data = new CusAppData { Table_app_list = new List<CusAppDataItem> { flow, app } } };
            Assert.Same(app, content.getCusAppWithModule("tableapp7"));
            // Show_id 8 belongs to an app of the flow type, so "tableapp8" does not find it. The
            // app type has to match as well as the id.
            Assert.Null(content.getCusAppWithModule("tableapp8"));
            Assert.Null(content.getCusAppWithModule(null));
        }
    }
}
