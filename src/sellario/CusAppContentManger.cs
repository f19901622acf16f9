/*
 * Fetches the current user's app list from the server in a background task and caches it in a
 * static field. Lookups by module return null until a result has passed NetWork.checkServerResult.
 */
namespace sellario
{
    class CusAppContentManger
    {
        private static CusAppContent cusAppContent = null;

        public static void loadCusAppData()
        {
            AsynTask task = new AsynTask(null, () => NetWork.getAppsByUid(), result =>
            {
                CusAppContent content = result as CusAppContent;
                if (NetWork.checkServerResult(content))
                {
                    cusAppContent = content;
                }
            });
            task.execute();
        }

        public static CusAppDataItem getCusAppDataByModule(string module)
        {
            // Reads the field once into a local, so the null check and the lookup use the same
            // object even if a load replaces it in between.
            CusAppContent content = cusAppContent;
            return content == null ? null : content.getCusAppWithModule(module);
        }
    }
}
