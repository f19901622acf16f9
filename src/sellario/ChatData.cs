/*
 * Message model for chat data, plus the nested parameter and check-in setting types it carries.
 * ChatData answers three questions from its own values: whether a message belongs to a given
 * company, whether a given user sent it, and whether it goes over P2P. The company and sender
 * checks fall back from top-level values to the Params object, so an absent Params changes the
 * answers as traced below.
 */
using System;
using System.Collections.Generic;

namespace sellario
{
    public class ChatData
    {
        public string Rid { get; set; }
        public string Content { get; set; }
        public string From { get; set; }
        public string Target { get; set; }
        public string Route { get; set; }
        public string Mid { get; set; }
        public string IsSendByP2P { get; set; }
        public string Checktoken { get; set; }
        public string Time { get; set; }
        public Params Params { get; set; }
        /// <summary>
        /// SendPercent is the only integer on ChatData; every other scalar is a string or a bool.
        /// </summary>
        public int SendPercent { get; set; }
        public string Type { get; set; }
        public Boolean IsPlaying { get; set; }
        public Boolean IsReaded { get; set; }
        public string Avatar { get; set; }
        public string Nickname { get; set; }
        public string P2p_another_uid { get; set; }
        public string Vote_count { get; set; }
        public string User_id { get; set; }
        public string Task_id { get; set; }
        public string Created { get; set; }
        public string Modified { get; set; }
        

        /// <summary>
        /// Only a mismatch rejects. The id is read from From_company_id, else from Company_id, and
        /// the result is false only when Params exists, an id is found, and that id is neither
        /// company_id nor the literal "offical_contact". Example: From_company_id empty, Company_id
        /// "c2" and company_id "c1" give false; a null Params gives true.
        /// </summary>
        public bool isMsgFromCompany(string company_id)
        {
            string from_cid = this.Params != null ? this.Params.From_company_id : null;
            if (Function.isEmptyString(from_cid) && this.Params != null)
            {
                from_cid = this.Params.Company_id;
            }
            if (this.Params != null && !Function.isEmptyString(from_cid) && !from_cid.Equals(company_id) && !from_cid.Equals("offical_contact"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when From matches; otherwise true when Params.Msg_from_user matches. A null user_id
        /// never matches, because string Equals(null) returns false.
        /// </summary>
        public bool isMsgFromUser(string user_id)
        {
            if (this.From != null && this.From.Equals(user_id))
            {
                return true;
            }
            if (this.Params != null && this.Params.Msg_from_user != null && this.Params.Msg_from_user.Equals(user_id))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 是否通过P2P发送
        /// </summary>
        /// <returns></returns>
        public Boolean isSendChatByP2P()
        {
            // System-type messages whose sender is "system" never go over P2P, whatever
            // IsSendByP2P holds.
            if (Define.ChatTypeSystem.Equals(Type) && "system".Equals(this.From))
            {
                return false;
            }
            // Only the exact string "1" enables P2P; null or any other value gives false.
            if (IsSendByP2P!=null && IsSendByP2P.Equals("1"))
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// A flat bag of optional payload values, kept as strings or nested objects. ChatData reads
    /// Msg_from_user, From_company_id and Company_id from it.
    /// </summary>
    [Serializable]
    public class Params
    {
        public string Msg_type { get; set; }
        public string Face_type { get; set; }
        public string File_url { get; set; }
        public string Fake_file_path { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string Size { get; set; }
        public string Length { get; set; }
        public string Msg_from_user { get; set; }
        public string Msg_data { get; set; }
        public string Title { get; set; }
        public string File_id { get; set; }
        public List<string> Show_notice_uids { get; set; }
        public string Msg_ids { get; set; }
        public GroupInfo Msg_group_data { get; set; }
        public string User_id { get; set; }
        public string Start_time { get; set; }
        public string Content { get; set; }
        public string Timer { get; set; }
        public string Task_id { get; set; }
        public string Id { get; set; }
        public string Server_time { get; set; }
        public string Project_id { get; set; }
        public string Field { get; set; }
        public string Sub_type { get; set; }
        public string Statu { get; set; }
        public string Another_user_id { get; set; }
        public string Another_user_nickname { get; set; }
        public string Another_user_avatar { get; set; }
        public string Descr { get; set; }
        public string End_date { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Source_msg nests a whole ChatData, so one message can carry another message inside its
        /// parameters.
        /// </summary>
        public ChatData Source_msg { get; set; }
        public string Source_mid { get; set; }
        public string Task_content { get; set; }
        public string Group_id { get; set; }
        public List<GroupUser> Group_users { get; set; }
        public List<string> To_group_ids { get; set; }
        public List<string> User_ids { get; set; }
        public GroupInfo Group_info { get; set; }
        public string Company_id { get; set; }
        public string Payed_time { get; set; }
        public string Payed_level { get; set; }
        public string Dayis { get; set; }
        public string Custom_device_id { get; set; }
        public List<string> Notread_feeds { get; set; }
        public string From_company_id { get; set; }
        public string From_company_name { get; set; }
        public string Is_urgent { get; set; }
        public string Module { get; set; }
        public string Item_id { get; set; }
        public string Identify_id { get; set; }
        /// <summary>
        /// Atd_conf and Module_crm use the same types that CompanyInfo holds for its own settings.
        /// </summary>
        public CheckinSetting Atd_conf { get; set; }
        public CrmModule Module_crm { get; set; }
    }

    [Serializable]
    public class CheckinSetting
    {
        public string Switch_value { get; set; }
        public string Onduty_time { get; set; }
        public string Offduty_time { get; set; }
        public string Location_distance { get; set; }
        public List<String> Workdays { get; set; }

        public List<String> Atd_admin_uids { get; set; }

        /// <summary>
        /// These three lists are internal, unlike the public settings above, so code outside the
        /// assembly cannot read them.
        /// </summary>
        internal List<CheckinAddress> Company_address_list { get; set; }
        internal List<CheckinWifi> Wifi_list { get; set; }
        internal List<CheckinDuty> Duty_list { get; set; }
    }

    /// <summary>
    /// Coordinates are kept as strings, as is every value in these small settings types.
    /// </summary>
    [Serializable]
    public class CheckinAddress
    {
        public string Longitude { get; set; }
        public string Latitude { get; set; }
        public string Name { get; set; }
    }

    [Serializable]
    public class CheckinWifi
    {
        public string Ssid { get; set; }
        public string Bssid { get; set; }
    }

    [Serializable]
    public class CheckinDuty
    {
        public string Onduty_time { get; set; }
        public string Offduty_time { get; set; }
    }
}
