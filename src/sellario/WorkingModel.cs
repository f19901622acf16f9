/*
 * Describes one time-tracking entry, with its start, end, planned end and linked task id all kept
 * as strings. A wrapper pairs a single entry with Server_time, a string time value delivered
 * together with that entry.
 */
using System;
using System.Threading;


namespace sellario
{
    public class WorkingTask : BaseContent
    {
        public String Id { get; set; }
        public String Content { get; set; }
        public String Timer { get; set; }
        public String Start_time { get; set; }
        public String Task_id { get; set; }
        public String Avatar { get; set; }
        public String Can_view { get; set; }
        public String Company_id { get; set; }
        public String Created { get; set; }
        public String Date { get; set; }
        public String End { get; set; }
        public String Modified{ get; set; }
        public String Is_sync{ get; set; }
        public String Nickname{ get; set; }
        public String Pre_end{ get; set; }
        public String Start{ get; set; }
        public String Type{ get; set; }
        public String User_id { get; set; }
       
       
    }

    public class WorkingTaskContent : BaseContent
    {
        public WorkingTask Data { get; set; }

        public String Server_time { get; set; }
    }
}
