/*
 * Company records and their nested settings types, all plain values behind property pairs.
 * CompanyInfo also keeps a person lookup keyed by User_id that is filled from a group tree.
 * buildPersonCache must run before getUserWithId can find anyone, and the add and remove methods
 * then adjust the lookup one user at a time. The lookup is marked NonSerialized, so binary
 * serialization of the record leaves it out.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace sellario
{
    [Serializable]
    public class CompanyInfo
    {
        private String creator_uid;
        private String company_name;
        private String company_alias;
        private String payed_level;
        private String payed_time;
        private String company_logo;
        /// <summary>
        /// Managers starts as an empty list, so reading it on a new record never gives null unless
        /// the setter is given null.
        /// </summary>
        private List<String> managers = new List<String>();
        private CrmModule module_crm;
        private CheckinSetting atd_config;
        private AgentInfoWrapper agent;
        private CompanyConfig ext_config;
        private String created;
        private String id;
        private String creator_nickname;
        private String show_id;
        private string is_member;
        private string is_apply;

        /// <summary>
        /// Maps User_id to GroupUser. It holds references to the same GroupUser objects that live
        /// in the group tree, not copies.
        /// </summary>
        [NonSerialized]
        private Dictionary<String, GroupUser> allPerson = new Dictionary<String, GroupUser>();
        /// <summary>
        /// The cache is cleared before the walk, so users missing from the new tree no longer
        /// resolve.
        /// </summary>
        public void buildPersonCache(GroupInfo groupRoot)
        {
            allPerson.Clear();
            _buildPersonCache(groupRoot);
        }

        /// <summary>
        /// Depth-first walk: a group's own users are added before its subgroups are visited. When a
        /// User_id appears in several groups, the first one met is kept and later ones are skipped.
        /// Example: user u1 in the root and in a subgroup resolves to the root's GroupUser object.
        /// </summary>
        private void _buildPersonCache(GroupInfo groupRoot)
        {
            // A null root or subgroup ends that branch, so a null tree leaves the cache empty.
            if (groupRoot == null)
            {
                return;
            }
            if (groupRoot.Group_users != null)
            {
                foreach (GroupUser user in groupRoot.Group_users)
                {
                    if (!allPerson.ContainsKey(user.User_id))
                    {
                        allPerson.Add(user.User_id, user);
                    }
                }
            }
            if (groupRoot.Group_subs != null)
            {
                foreach (GroupInfo subg in groupRoot.Group_subs)
                {
                    _buildPersonCache(subg);
                }
            }
        }

        /// <summary>
        /// Returns null for an id that is not cached; TryGetValue avoids the exception an indexer
        /// would throw.
        /// </summary>
        public GroupUser getUserWithId(string user_id)
        {
            GroupUser user = null;
            if (allPerson.TryGetValue(user_id, out user))
            {
                return user;
            }
            return null;
        }

        /// <summary>
        /// Removing an id that is not cached does nothing.
        /// </summary>
        public void removePersonFromCache(string user_id)
        {
            allPerson.Remove(user_id);
        }

        /// <summary>
        /// Unlike the tree walk, Dictionary.Add throws when the User_id is already cached, so an
        /// existing entry must be removed first. A null user is ignored.
        /// </summary>
        public void addPersonToCache(GroupUser user)
        {
            if (user != null)
            {
                allPerson.Add(user.User_id, user);
            }
        }

        public String Creator_uid
        {
            get { return creator_uid; }
            set { creator_uid = value; }
        }

        public String Company_name
        {
            get { return company_name; }
            set { company_name = value; }
        }

        public String Company_alias
        {
            get { return company_alias; }
            set { company_alias = value; }
        }

        public String Payed_level
        {
            get { return payed_level; }
            set { payed_level = value; }
        }

        public String Payed_time
        {
            get { return payed_time; }
            set { payed_time = value; }
        }

        public String Company_logo
        {
            get { return company_logo; }
            set { company_logo = value; }
        }

        public List<String> Managers
        {
            get { return managers; }
            set { managers = value; }
        }

        /// <summary>
        /// These settings properties are internal, so code outside the assembly sees only the
        /// public string values and Managers.
        /// </summary>
        internal CrmModule Module_crm
        {
            get { return module_crm; }
            set { module_crm = value; }
        }

        internal CheckinSetting Atd_config
        {
            get { return atd_config; }
            set { atd_config = value; }
        }

        internal AgentInfoWrapper Agent
        {
            get { return agent; }
            set { agent = value; }
        }

        internal CompanyConfig Ext_config
        {
            get { return ext_config; }
            set { ext_config = value; }
        }

        public String Created
        {
            get { return created; }
            set { created = value; }
        }

        public String Id
        {
            get { return id; }
            set { id = value; }
        }

        public String Creator_nickname
        {
            get { return creator_nickname; }
            set { creator_nickname = value; }
        }

        public String Show_id
        {
            get { return show_id; }
            set { show_id = value; }
        }

        public string Is_member
        {
            get { return is_member; }
            set { is_member = value; }
        }

        public string Is_apply
        {
            get { return is_apply; }
            set { is_apply = value; }
        }
    }

    /// <summary>
    /// Holds its values as raw strings; nothing here parses or checks them.
    /// </summary>
    [Serializable]
    public class CrmModule
    {
        private String group_id;
        private String payed_level;
        private String payed_time;
        private String init_date;

        public String Group_id
        {
            get { return group_id; }
            set { group_id = value; }
        }

        public String Payed_level
        {
            get { return payed_level; }
            set { payed_level = value; }
        }

        public String Payed_time
        {
            get { return payed_time; }
            set { payed_time = value; }
        }

        public String Init_date
        {
            get { return init_date; }
            set { init_date = value; }
        }
    }

    /// <summary>
    /// Adds one level of nesting around AgentInfo through its Data property. With no access
    /// modifier, the class is internal to the assembly.
    /// </summary>
    [Serializable]
    class AgentInfoWrapper
    {
        private AgentInfo data;

        internal AgentInfo Data
        {
            get { return data; }
            set { data = value; }
        }

    }

    /// <summary>
    /// Internal class with public properties, so its values are reachable only from inside the
    /// assembly.
    /// </summary>
    [Serializable]
    class AgentInfo
    {
        private String code;
        private String title;
        private String contact_name;
        private String phoneno;
        private String email;

        public String Code
        {
            get { return code; }
            set { code = value; }
        }

        public String Title
        {
            get { return title; }
            set { title = value; }
        }

        public String Contact_name
        {
            get { return contact_name; }
            set { contact_name = value; }
        }

        public String Phoneno
        {
            get { return phoneno; }
            set { phoneno = value; }
        }

        public String Email
        {
            get { return email; }
            set { email = value; }
        }
    }

    /// <summary>
    /// Keeps each option as a string; nothing here converts them to booleans or numbers.
    /// </summary>
    [Serializable]
    class CompanyConfig
    {
        private String can_invite;
        private String disable_trans;
        private String splash_img;
        private String about_url;
        private String tprogress_comment;
        private String disable_create_private_job;

        public String Can_invite
        {
            get { return can_invite; }
            set { can_invite = value; }
        }

        public String Disable_trans
        {
            get { return disable_trans; }
            set { disable_trans = value; }
        }

        public String Splash_img
        {
            get { return splash_img; }
            set { splash_img = value; }
        }

        public String About_url
        {
            get { return about_url; }
            set { about_url = value; }
        }

        public String Tprogress_comment
        {
            get { return tprogress_comment; }
            set { tprogress_comment = value; }
        }

        public String Disable_create_private_job
        {
            get { return disable_create_private_job; }
            set { disable_create_private_job = value; }
        }
    }
}
