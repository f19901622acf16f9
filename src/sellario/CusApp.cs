/*
 * Models custom app entries that arrive in two lists, and looks them up. getModule turns an item's
 * Type and Show_id into a module key. CusAppContent matches keys or App_id against Table_app_list
 * only; Iflow_list is never searched here.
 */
using System;
using System.Collections.Generic;

namespace sellario
{
    public class CusAppDataItem : BaseContent
    {
        public string Name { get; set; }
        public string Icon_url { get; set; }
        public string Id { get; set; }
        public string Type { get; set; }
        public string App_id { get; set; }
        public string Show_id { get; set; }
        public string Is_shortcut { get; set; }
        public List<String> Manager_ids { get; set; }
        public List<String> Operator_ids { get; set; }
        public List<String> Operator_group_ids { get; set; }
        public string Describe { get; set; }
        public string Authority_type { get; set; }

        /// <summary>
        /// The key is a fixed prefix plus Show_id. A table-type item with Show_id "12" gives
        /// "tableapp12", an iflow-type item gives "iflow12", and any other type gives an empty
        /// string.
        /// </summary>
        public string getModule()
        {
            if (this.Type.Equals(Define.APP_TYPE_TABLE))
            {
                return "tableapp"+this.Show_id;
            }else if (this.Type.Equals(Define.APP_TYPE_IFLOW))
            {
                return "iflow"+this.Show_id;
            }
            return "";
        }
    }
    public class CusAppData : BaseContent
    {
        public List<CusAppDataItem> Table_app_list { get; set; }
        public List<CusAppDataItem> Iflow_list { get; set; }
    }
    public class CusAppContent : BaseContent
    {
        public CusAppData Data { get; set; }

        /// <summary>
        /// Returns the first item in Table_app_list whose module key equals module. Returns null
        /// when no item matches, when the list is missing, or when Function.isEmptyString accepts
        /// module.
        /// </summary>
        public CusAppDataItem getCusAppWithModule(string module)
        {
            if (Data.Table_app_list == null || Function.isEmptyString(module))
            {
                return null;
            }
            foreach(CusAppDataItem item in Data.Table_app_list)
            {
                if (module==item.getModule())
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Same linear scan as above, comparing App_id by string equality; the first match wins.
        /// </summary>
        public CusAppDataItem getCusAppWithId(string appId)
        {
            if (Data.Table_app_list == null || Function.isEmptyString(appId))
            {
                return null;
            }
            foreach (CusAppDataItem item in Data.Table_app_list)
            {
                if (appId == item.App_id)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
