/*
 * Turns the version settings in AppData's config section into one update query, and returns a
 * download URL or null when no update is offered or the request fails. It is a lazily created
 * singleton that reads AppData on each call. CheckUpdate also switches LanguageEngine to the
 * configured language as a side effect.
 */
using garnolor.Lib;
using garnolor.Src;
using System.Net.Http;
using System.Security.Cryptography;

namespace garnolor.Controllers
{
    internal class UpdateCheckController
    {
        private readonly AppData appData;
        private static readonly object lock_obj = new object();
        private static UpdateCheckController updateCheckController = null;
        private const string CONFIG = "config";
        private UpdateCheckController()
        {
            this.appData = AppData.GetInstance();
        }
        public static UpdateCheckController GetInstance()
        {
            if (updateCheckController == null)
            {
                lock (lock_obj)
                {
                    if (updateCheckController == null)
                    {
                        updateCheckController = new UpdateCheckController();
                    }
                }
            }
            return updateCheckController;
        }
        //执行一次更新检查 成功返回下载链接 否则返回null
        public string CheckUpdate()
        {

            string major = appData.GetConfig(CONFIG,"major");
            string minor = appData.GetConfig(CONFIG, "minor");
            string revision = appData.GetConfig(CONFIG, "revision");
            string uuid = appData.GetConfig(CONFIG, "uuid");
            string BaseUrl = appData.GetConfig(CONFIG, "baseurl");
            // Any language setting other than zh, including a missing one, becomes en.
            string language = appData.GetConfig(CONFIG, "language") == "zh" ? "zh" : "en";
            LanguageEngine.GetInstance().ChangeLanguage(language);
            var debug = appData.GetConfig(CONFIG, "debugmode");

            // A debugmode value of true sends 0, and any other value, including a missing one,
            // sends 1.
            int udebug = debug == "true" ? 0 : 1;
            var response = UpdateHelper.TryGetPackage(BaseUrl + "api/", uuid, major, minor, revision, language, udebug);

            if (response != null)
            {
                // The server's update value is appended to baseurl as plain text, so baseurl must
                // end with a separator, as the api/ suffix above also assumes.
                if (response.update != null)
                {
                    //这里只含有新版本标识
                    return BaseUrl + response.update;
                }
            }
            return null;
        }
    }
}
