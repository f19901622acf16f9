/*
 * Keeps the signed-in user's profile in shared static state: Me() loads it from the local user
 * file on first use, setUser replaces it and updateLocal writes it back; the login checks, company
 * id and JWT getter all read this one profile.
 */
namespace sellario
{
    class User
    {
        private const string userFileName = "\\user.dat";

        private static UserProfile me = null;
        private static bool isLocalRead = false;

        public static UserProfile Me()
        {
            // The flag allows only one file read, so if that read gives no profile, later calls
            // return null without retrying.
            if (me == null && !isLocalRead)
            {
                isLocalRead = true;
                me = AsynFileHelper.readObjectWithFileName(userFileName) as UserProfile;
            }
            return me;
        }

        public static void setUser(UserProfile profile)
        {
            isLocalRead = true;
            me = profile;
        }

        public static void updateLocal()
        {
            AsynFileHelper.saveObjectWithFileName(me, true, userFileName);
        }

        public static bool isLogin()
        {
            return Me() != null && !Function.isEmptyString(me.Id);
        }

        public static bool isLoginCompany()
        {
            return isLogin() && me.Com_info != null && !Function.isEmptyString(me.Com_info.Id);
        }

        public static string GetCurCompanyId()
        {
            return isLoginCompany() ? me.Com_info.Id : null;
        }

        public static string getJWT()
        {
            return Me() != null && me.Jwt != null ? me.Jwt : "";
        }
    }
}
