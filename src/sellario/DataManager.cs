/*
 * Holds the organization's group data in a lazily created singleton and refreshes it from the
 * server. When a company is logged in, a refresh starts a GetSyncInfoTask, whose completion stores
 * the group tree and the temporary groups and rebuilds the person cache. The server socket
 * connection is started whenever the user is logged in. Lookups check the temporary groups before
 * the tree.
 */
using System;
using System.Collections.Generic;
using SimpleJson;

namespace sellario
{
    class DataManager
    {
        public static DataManager Instance
        {
            get { return lazy.Value; }
        }

        private DataManager()
        {
        }

        public GroupInfo GroupTree { get; set; }
        public List<GroupInfo> TempGroups { get; set; }

        /// <summary>
        /// Linear search by exact id. It returns null when the list is unset or holds no match.
        /// </summary>
        public GroupInfo getTempGroupWithId(string group_id)
        {
            GroupInfo info = null;
            if (TempGroups != null)
            {
                foreach (GroupInfo g in TempGroups)
                {
                    if (g.Group_id.Equals(group_id))
                    {
                        info = g;
                        break;
                    }
                }
            }
            return info;
        }

        public GroupInfo getGroupOrTempGroupWithId(string group_id)
        {
            // A temporary group wins over a tree group with the same id.
            GroupInfo group = getTempGroupWithId(group_id);
            if (group == null && GroupTree !=null)
            {
                group = GroupTree.getGroupWithId(group_id);
            }
            return group;
        }

        GetSyncInfoTask getSyncInfoTask;
        /// <summary>
        /// The task field is never reset after a task completes. Without force, once a task exists
        /// later calls only restart the socket if the user is logged in; with force, the old task
        /// is cancelled and a fresh fetch starts.
        /// </summary>
        public void refreshDataFromServer(bool force)
        {
            if (force && getSyncInfoTask != null)
            {
                getSyncInfoTask.cancel();
                getSyncInfoTask = null;
            }
            if (User.isLoginCompany() && getSyncInfoTask == null)
            {
                getSyncInfoTask = new GetSyncInfoTask();
                getSyncInfoTask.execute();
                SocketToServer.startConncet(true);
            }
            else if (User.isLogin())
            {
                SocketToServer.startConncet(true);
            }
        }

        public void clearData()
        {
            
        }

        /// <summary>
        /// Lazy&lt;T&gt; builds the instance once, on first access to Instance, with thread-safe
        /// initialization by default.
        /// </summary>
        private static readonly Lazy<DataManager> lazy = new Lazy<DataManager>(() => new DataManager());
    }

    class GetSyncInfoTask : AsynTask
    {
        public GetSyncInfoTask()
        {
            // No pre-step is set. The fetch runs in the background, and the post-step updates the
            // singleton only when the server result passes checkServerResult.
            setDelegate(null, () => NetWork.GetInfo4Sync(User.GetCurCompanyId(), "", ""), result =>
            {
                CompanySyncInfo info = result as CompanySyncInfo;
                if (NetWork.checkServerResult(info))
                {
                    DataManager.Instance.GroupTree = info.Groups_tree;
                    DataManager.Instance.TempGroups = info.Groups_temp;
                    User.Me().Com_info.buildPersonCache(info.Groups_tree);
                }
            });
        }
    }
}
