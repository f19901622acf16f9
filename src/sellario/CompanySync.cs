/*
 * Data shapes for a company sync response: the company record, the group tree, per-group message
 * batches and lists of changed items. Counts, times and versions stay strings, and nothing here
 * parses or merges them.
 */
using System;
using System.Collections.Generic;

namespace sellario
{
    public class CompanySyncInfo:BaseContent
    {
        public CompanyInfo Company_info { get; set; }
        public GroupInfo Groups_tree { get; set; }
        public List<GroupInfo> Groups_temp { get; set; }
        public String Groups_version { get; set; }
        public String Msg_last_time { get; set; }
        public List<String> Tasks_update { get; set; }
        public List<String> Flow_list { get; set; }
        public List<CompanySyncChatContent> Msgs { get; set; }
        public List<ExcelFeedItem> Tableitem_list { get; set; }
        
    }

    /// <summary>
    /// One entry per group in Msgs, bundling its counts, messages and votes. P2puser is a single
    /// GroupUser rather than a list.
    /// </summary>
    public class CompanySyncChatContent
    {
        public String Group_id { get; set; }
        public String Msg_count { get; set; }
        public String Last_msg_time { get; set; }
        public String Not_completed_count { get; set; }
        public GroupUser P2puser { get; set; }
        public List<ChatData> Msg_list { get; set; }
        public List<ChatVote> Vote_list { get; set; }
    }
    
    /// <summary>
    /// tableapp或者外链类型有变更的项
    /// </summary>
    public class ExcelFeedItem
    {
        public String Module { get; set; }
        public List<string> Ids { get; set; }
    }
}
