/*
 * Feed and highlight bookkeeping for dynamic info responses. FeedItem orders feeds newest first by
 * parsed creation time. DynamicInfos keeps one TableApp per module, holding item ids without
 * duplicates. Adding creates the module entry on demand, and removing the last id drops the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace sellario
{
    public class FeedPara:BaseContent
    {
        public string Msg_type { get; set; }
        public string Identify_id { get; set; }
        public string Msg_data { get; set; }
    }
    public class FeedItem:BaseContent,IComparable
    {
        public string Feed_id { get; set; }
        public string Content { get; set; }
        public string Type { get; set; }
        public string Module { get; set; }
        public FeedPara Params { get; set; }
        public string Is_read { get; set; }   
        public string Created { get; set; }
        public string Created_normal { get; set; }

        public string feedTimeText()
        {
            return Function.timeFormat(this.Created_normal);
        }

        /// <summary>
        /// Sorting puts later Created_normal values first. When this item is earlier its ticks are
        /// smaller, so it returns 1 and goes after the other. obj must be a FeedItem and both
        /// values must parse, or the cast or the parse throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            FeedItem other = (FeedItem)obj;
            long ticks, otherTicks;
            DateTime dt = DateTime.Parse(this.Created_normal);
            ticks = dt.Ticks;
            dt = DateTime.Parse(other.Created_normal);
            otherTicks = dt.Ticks;
            if (ticks == otherTicks) return 0;
            else if (ticks <= otherTicks) return 1;
            return -1;
        }
    }
    public class TableAppItem
    {
        public String Id { get; set; }
        public String App_id { get; set; }
    }
    public class TableApp
    {
        public String Module { get; set; }
        public List<TableAppItem> Items { get; set; }
        /// <summary>
        /// 移除高亮记录
        /// </summary>
        /// <param name="item_id"></param>
        public void removeItem(String item_id)
        {
            // Only the first item with a matching Id is removed. The loop stops right after
            // RemoveAt, so the shifted indexes are never read.
            for (int i = 0; i < this.getItemsCount();i++)
            {
                if (item_id == this.Items[i].Id)
                {
                    this.Items.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// 添加一个高亮记录
        /// </summary>
        /// <param name="item_id"></param>
        public void addItem(String item_id)
        {
            // A new TableAppItem with only Id set is added, and only when no existing item has
            // that id, so repeated calls keep one entry per id.
            Boolean findIt = false;
            for (int i = 0; i < this.getItemsCount(); i++)
            {
                if (item_id == this.Items[i].Id)
                {
                    findIt = true;
                    break;
                }
            }
            if (!findIt)
            {
                // Items is null on a fresh TableApp, so the list is created on the first add.
                if (Items == null)
                {
                    Items = new List<TableAppItem>();
                }
                TableAppItem item = new TableAppItem();
                item.Id = item_id;
                this.Items.Add(item);
            }
        }

        /// <summary>
        /// Treats a missing list as empty, so the loops above need no null check.
        /// </summary>
        public int getItemsCount()
        {
            if (this.Items != null) return this.Items.Count;
            return 0;
        }

    }

    public class DynamicInfos
    {
        public List<FeedItem> Feeds { get; set; }
        public List<TableApp> Tableapps { get; set; }

        /// <summary>
        /// Returns the first TableApp whose Module equals module, or null when none matches or the
        /// list is absent.
        /// </summary>
        public TableApp getTableAppUnHandle(String module){
            TableApp temp = null;
            if (this.Tableapps != null)
            {
                foreach(TableApp item in this.Tableapps){
                    if (item.Module == module)
                    {
                        temp = item;
                        break;
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// Finds or creates the module entry first, then calls addItem, which ignores an id that is
        /// already present.
        /// </summary>
        public void addTableUnHandleItem(String module, String item_id)
        {
            TableApp app = this.getTableAppUnHandle(module);
            if (app == null)
            {
                app = new TableApp();
                app.Module = module;
                if (this.Tableapps == null)
                {
                    Tableapps = new List<TableApp>();
                }
                this.Tableapps.Add(app);
            }
            app.addItem(item_id);
        }

        public void removeTableUnHandleItem(String module, String item_id)
        {
            TableApp app = this.getTableAppUnHandle(module);
            if (app != null)
            {
                app.removeItem(item_id);
                // Once the last id is gone the module entry is removed, so getTableAppUnHandle
                // then returns null for that module.
                if (app.getItemsCount() == 0)
                {
                    this.Tableapps.Remove(app);
                }
            }
        }
    }

    public class DynamicInfoContent : BaseContent
    {
        /// <summary>
        /// Type-name metadata is switched off for Data when Json.NET reads or writes it.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public DynamicInfos Data { get; set; }
    }


}
