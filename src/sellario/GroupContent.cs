/*
 * Holds group, group member, group file and task records, plus list and single-task wrappers that
 * share the BaseContent base. GroupInfo forms a tree through Group_subs, and getGroupWithId walks
 * it depth-first to find one group by id. TaskInfo answers ownership questions about the current
 * user through its Owners list and builds a short two-line status label from its dates. It also
 * implements IComparable, so a list of tasks sorts with expired tasks first and the rest ordered
 * by their nearest relevant time.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace sellario
{
    /// <summary>
    /// One file or message item in a group; every field, including Width and Height, is a string,
    /// so callers parse numbers themselves.
    /// </summary>
    public class GroupFileContent : BaseContent
    {
        public String Id { get; set; }
        public String User_id { get; set; }
        public String Nickname { get; set; }
        public String Avatar { get; set; }
        public String Type { get; set; }
        public String File_url { get; set; }
        public String Created { get; set; }
        public String Content { get; set; }
        public String Title { get; set; }
        public String From_group_id { get; set; }
        public String From_group_name { get; set; }
        public String P2p_another_uid { get; set; }
        public String Download_id { get; set; }
        public String Width { get; set; }
        public String Height { get; set; }
        public String File_name { get; set; }
       
    }
    /// <summary>
    /// A group whose Group_subs may hold further groups, making a tree rooted at this instance.
    /// </summary>
    [Serializable]
    public class GroupInfo : BaseContent
    {
        public String Group_name { get; set; }
        public String Creator { get; set; }
        public String Creator_nickname { get; set; }
        public String Group_pic { get; set; }
        public String Created { get; set; }
        public String Group_id { get; set; }
        public String Creator_date { get; set; }
        public String Msg_count { get; set; }
        public String Complete_count { get; set; }
        public List<GroupUser> Group_users { get; set; }
        public List<ChatVote> Vote_list { get; set; }
        public List<GroupInfo> Group_subs { get; set; }
        public String Last_msg_time { get; set; }
        public String Group_special { get; set; }
        public String Is_temp { get; set; }
        
        public GroupUser P2puser;

        /// <summary>
        /// Checks this group first, then each sub-group in list order, recursing depth-first, and
        /// returns the first group whose Group_id equals group_id. For a root A with subs B
        /// (holding D) and C, a search for D visits A, B and D, then stops without reaching C.
        /// Returns null when the id is empty or nothing matches.
        /// </summary>
        public GroupInfo getGroupWithId(String group_id)
        {
            if (Function.isEmptyString(group_id))
            {
                return null;
            }
            if (Group_id.Equals(group_id))
            {
                return this;
            }
            if (Group_subs != null)
            {
                for (int i = 0; i < Group_subs.Count; i++)
                {
                    GroupInfo result = Group_subs[i].getGroupWithId(group_id);
                    // A non-null result from a sub-tree ends the loop at once, so later siblings
                    // are never searched.
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }
         
    }
    public class ChatVote
    {
        public String Mid { get; set; }
    }
    public class GroupUser : BaseContent
    {
        public String User_id { get; set; }
        public String Nickname { get; set; }
        public String Avatar { get; set; }
        public String User_role { get; set; }
        public String Registered { get; set; }
        public String Group_id { get; set; }
        public String Created { get; set; }
        public String Statu { get; set; }
        public String Duration { get; set; }
        public String Progress { get; set; }
        public List<String> Notice_set { get; set; }
        public String Who_add { get; set; }
        public String Jalmelix_id { get; set; }
        public String Email { get; set; }
        public String Phoneno { get; set; }
    }
    /// <summary>
    /// A task with a task-wide Statu that drives both the label and the sort order, plus owners
    /// that each carry a personal Statu. Start_date and End_date_normal must be parseable by
    /// DateTime.Parse whenever they are not empty.
    /// </summary>
    [Serializable]
    public class TaskInfo : BaseContent,IComparable
    {
        public String Id { get; set; }
        public String Avatar { get; set; }
        public String Content { get; set; }
        public String Created { get; set; }
        public String Start_date { get; set; }
        public String End_date_normal { get; set; }
        public String End_date { get; set; }
        public String Level { get; set; }
        public String Modified { get; set; }
        public String Nickname { get; set; }
        public String Statu { get; set; }
        public String User_id { get; set; }
        public String From_group_id { get; set; }
        public String Is_read { get; set; }
        public String Is_cycle { get; set; }
        public String Visible { get; set; }
        public List<String> Resource { get; set; }
        public List<GroupUser> Owners { get; set; }
        public String Complete_date { get; set; }
        private List<String> Followers { get; set; }
        private List<String> Subtasks_order { get; set; }
        private List<GroupFileContent> Files { get; set; }
        private List<TaskInfo> Subtasks { get; set; }
        private String Project_id { get; set; }
        private String Project_title { get; set; }

        /// <summary>
        /// True exactly when the current user's Id is found among Owners by getOwnerById.
        /// </summary>
        public bool isMeOwner()
        {
            GroupUser me = getOwnerById(User.Me().Id);
            return me == null ? false : true;
        }

        /// <summary>
        /// Scans Owners in order and returns the first member whose User_id equals uid by ordinal
        /// string equality, so later duplicates are ignored. A null Owners list yields null.
        /// </summary>
        public GroupUser getOwnerById(String uid)
        {
            GroupUser result = null;
            if(Owners == null)
            {
                return result;
            }
            foreach(GroupUser user in Owners)
            {
                if(user.User_id == uid)
                {
                    result = user;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// True when the current user has nothing left to do on this task: they are not an owner
        /// (also the case when Owners is null), or their own Statu equals the complete state. False
        /// when they are an owner whose Statu is null or any other value.
        /// </summary>
        public bool isMeComplete()
        {
            GroupUser owner = getOwnerById(User.Me().Id);
            if (owner == null)//不是执行人
            {
                return true;
            }
            else if (owner.Statu != null && owner.Statu.Equals(Define.JOB_OWNER_STATE_COMPLETE))//完成了
            {
                return true;
            }
            return false;
        }

        private String Can_view { get; set; }
        /// <summary>
        /// The expired state gives the expired word. The normal state gives the no-deadline word,
        /// or a time part, a newline and a due or start word. Any other Statu leaves the empty
        /// string. Each time shows as HH:mm when it falls today and as MM-dd otherwise, so an end
        /// of 18:30 today renders as 18:30, a newline and the due word.
        /// </summary>
        public String taskStatuText()
        {
            String statu = "";
            if (Statu.Equals(Define.JOB_STATE_EXPIRE))
            {
                statu = "过期";
            }
            else if (Statu.Equals(Define.JOB_STATE_NORMAL))
            {
                if (Function.isEmptyString(Start_date) && Function.isEmptyString(End_date_normal))
                {
                    statu = "无期限";
                }
                else
                {
                    if (Function.isEmptyString(Start_date) == true)
                    {
                        DateTime endTime = DateTime.Parse(End_date_normal);
                        if (endTime.Date == DateTime.Now.Date)
                        {
                            statu = DateTime.Parse(End_date_normal).ToString("HH:mm") + "\n" + "到期";
                        }
                        else
                        {
                            statu = DateTime.Parse(End_date_normal).ToString("MM-dd") + "\n" + "到期";
                        }

                    }
                    else if (Function.isEmptyString(End_date_normal))
                    {
                        DateTime startTime = DateTime.Parse(Start_date);
                        if (startTime.Date == DateTime.Now.Date)
                        {
                            statu = DateTime.Parse(Start_date).ToString("HH:mm") + "\n" + "开始";
                        }
                        else
                        {
                            statu = DateTime.Parse(Start_date).ToString("MM-dd") + "\n" + "开始";
                        }
                    }
                    else
                    {
                        // With both dates set, the label is the start part over the end part, with
                        // no trailing word.
                        String timeLife1 = "";
                        DateTime startTime = DateTime.Parse(Start_date);
                        if (startTime.Date == DateTime.Now.Date)
                        {
                            timeLife1 = DateTime.Parse(Start_date).ToString("HH:mm");
                        }
                        else
                        {
                            timeLife1 = DateTime.Parse(Start_date).ToString("MM-dd");
                        }
                        String timeLife2 = "";
                        DateTime endTime = DateTime.Parse(End_date_normal);
                        if (endTime.Date == DateTime.Now.Date)
                        {
                            timeLife2 = DateTime.Parse(End_date_normal).ToString("HH:mm");
                        }
                        else
                        {
                            timeLife2 = DateTime.Parse(End_date_normal).ToString("MM-dd");
                        }
                        statu = timeLife1 + "\n" +  timeLife2;
                    }
                }
            }
            return statu;
        }

        /// <summary>
        /// Returns DateTime ticks to sort by. When only one date is set, that date is used. When
        /// both are set, the start is used before the task starts and the end afterwards. With no
        /// dates it returns long.MaxValue, so undated tasks sink below every dated one.
        /// </summary>
        private long getSortValueKey()
        {
            if (Function.isEmptyString(Start_date) == true && Function.isEmptyString(End_date_normal) == true )
            {
                return long.MaxValue;
            }
            else if (Function.isEmptyString(Start_date))
            {
                DateTime endTime = DateTime.Parse(End_date_normal);
                return endTime.Ticks;
            }
            else if (Function.isEmptyString(End_date_normal))
            {
                DateTime startTime = DateTime.Parse(Start_date);
                return startTime.Ticks;
            }
            else
            {
                if (Function.calculateTimeSpan(Start_date, DateTime.Now.ToString()) > 0)//未开始
                {
                    // Returning the start here ranks a task that has not begun by when it begins
                    // rather than by its later deadline.
                    DateTime startTime = DateTime.Parse(Start_date);
                    return startTime.Ticks;
                }
                else
                {
                    
                    DateTime endTime = DateTime.Parse(End_date_normal);
                    return endTime.Ticks;
                }
            }
        }

        /// <summary>
        /// Puts expired tasks before all others and orders each group by ascending getSortValueKey.
        /// An expired task against a normal one returns -1, and two normal tasks keyed 100 and 200
        /// ticks also return -1 for the first. Both tasks need a non-null Statu, and obj must be a
        /// TaskInfo.
        /// </summary>
        public int CompareTo(object obj)
        {
            TaskInfo other = obj as TaskInfo;
            if (Statu.Equals(Define.JOB_STATE_EXPIRE) && other.Statu.Equals(Define.JOB_STATE_EXPIRE))
            {


                long expiredKey = getSortValueKey();
                long otherExpiredKey = other.getSortValueKey();
                if (expiredKey == otherExpiredKey)
                {
                    return 0;
                }
                else if (expiredKey <= otherExpiredKey)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            else if (Statu.Equals(Define.JOB_STATE_EXPIRE))
            {
                return -1;
            }
            else if (other.Statu.Equals(Define.JOB_STATE_EXPIRE))
            {
                return 1;
            }
            long key = getSortValueKey();
            long otherKey = other.getSortValueKey();
            if (key == otherKey)
            {
                return 0;
            }
            else if (key <= otherKey)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
    }
    /// <summary>
    /// Wrapper whose Data list List&lt;T&gt;.Sort can order through TaskInfo.CompareTo.
    /// </summary>
    public class TaskInfoListContent : BaseContent
    {
        public List<TaskInfo> Data { get; set; }
    }
    public class CreateTaskResultContent : BaseContent
    {
        public TaskInfo Data { get; set; }
    }
}
