/*
 * Describes the signed-in user's profile with its emails, phones, companies and linked third-party
 * accounts. Alongside it sit the registration response that carries the profile and a
 * version-check record. Whenever the profile is read, RegisterUserInfo passes its own Jwt on to
 * it, so callers get a profile that already carries the token.
 */
using System;
using System.Collections.Generic;


namespace sellario
{
    /// <summary>
    /// Each linked-account group repeats the same uid, nickname, token, secret and valid fields as
    /// strings; Registered is the only integer field.
    /// </summary>
    [Serializable]
    public class UserProfile : BaseContent
    {
        public String Id { get; set; }
        public String Jalmelix_id { get; set; }
        public String Nickname { get; set; }
        public String Token { get; set; }
        public String Last_login_date { get; set; }
        public int Registered { get; set; }
        public String Created { get; set; }
        public String Avatar { get; set; }
        public List<EmailCheck> Emails_check { get; set; }
        public List<String> Phones { get; set; }
        public CompanyInfo Com_info { get; set; }
        public List<CompanyInfo> Company { get; set; }
        public String Is_new_user { get; set; }
        public String Account { get; set; }
        public String Is_test_company { get; set; }
        public String Sina_nickname { get; set; }
        public String Sina_uid { get; set; }
        public String Sina_weibo_token { get; set; }
        public String Sina_weibo_secret { get; set; }
        public String Sina_weibo_valid { get; set; }
        public String Tencent_uid { get; set; }
        public String Tencent_nickname { get; set; }
        public String Tencent_weibo_token { get; set; }
        public String Tencent_weibo_secret { get; set; }
        public String Tencent_weibo_valid { get; set; }
        public String Qq_uid { get; set; }
        public String Qq_nickname { get; set; }
        public String Qq_token { get; set; }
        public String Qq_secret { get; set; }
        public String Qq_valid { get; set; }
        public String Baidu_uid { get; set; }
        public String Baidu_nickname { get; set; }
        public String Baidu_token { get; set; }
        public String Baidu_secret { get; set; }
        public String Baidu_valid { get; set; }
        public String Google_uid { get; set; }
        public String Google_nickname { get; set; }
        public String Google_token { get; set; }
        public String Google_secret { get; set; }
        public String Google_valid { get; set; }
        public String Weixin_uid { get; set; }
        public String Weixin_nickname { get; set; }
        public String Weixin_valid { get; set; }
        public String Weixin_token { get; set; }
        public String Weixin_secret { get; set; }
        public String Weixin_unionid { get; set; }
    }

   
    [Serializable]
    public class EmailCheck
    {
        public String Email { get; set; }
        public String Checked { get; set; }
  
    }

    public class RegisterUserInfo:BaseContent
    {
        /// <summary>
        /// Reachable only through Data, so the Jwt copy in the getter runs on every read.
        /// </summary>
        private UserProfile data;
        public UserProfile Data
        {
            set
            {
                data = value;
            }
            // Each read overwrites data.Jwt with this wrapper's Jwt when that is not empty. An
            // empty wrapper Jwt leaves whatever the profile already had, and a null data is
            // returned as null.
            get
            {
                if (data != null && !Function.isEmptyString(Jwt))
                {
                    data.Jwt = Jwt;
                }
                return data;
            }
                
        }
      
    }


    /// <summary>
    /// Version-check record; Force_update and Version_code are strings, so any flag test or version
    /// comparison is left to the caller.
    /// </summary>
    class VersionInfo : BaseContent
    {

        public String System { get; set; }
        public String Program { get; set; }
        public String Version { get; set; }
        public String Version_code { get; set; }
        public String Notice { get; set; }
        public String Force_update { get; set; }
    }
}
