/*
 * Asks the update server whether a newer package exists. It posts the current version, language,
 * OS name, a Unix timestamp and an MD5 check value as a form, then maps the JSON reply onto
 * Response. TryGetPackage is the public entry point, and GetOS, getUnixTime and genSecret build
 * its fields. The call blocks until the server answers, and it returns null on any failure or when
 * the reply code is not 1.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace garnolor.Src
{
    //赋值请保证类型的一致
    public class Response
    {
        public string language;
        /// <summary>
        /// Holds the package path that UpdateCheckController appends to the configured base URL.
        /// </summary>
        public string update;
        public string setup;
        public string ctime;
        public int major;
        public int minor;
        public int revision;
    }
    class UpdateHelper
    {

        //密匙
        private const string secret = "YOUR_SECRET";
        /// <summary>
        /// Maps the reported major.minor version to a name. For example, 6.1 gives Windows 7, and
        /// 5.0 or any 5.x other than 5.1 and 5.2 gives Windows 2000. Versions that match no case,
        /// such as 6.4 or 4.0, keep Windows95.
        /// </summary>
        private static string GetOS()
        {
            //获取操作系统Name
            var system = Environment.OSVersion;
            var major = system.Version.Major;
            var minor = system.Version.Minor;


            var os_name = "Windows95";
            switch (major)
            {
                case 6:
                    //6
                    switch (minor)
                    {
                        case 3:
                            os_name = "Windows 8.1";
                            break;
                        case 2:
                            os_name = "Windows 8";
                            break;
                        case 1:
                            os_name = "Windows 7";
                            break;
                        case 0:
                            os_name = "Windows Vista";
                            break;
                    }
                    break;
                case 5:
                    switch (minor)
                    {
                        case 1:
                            os_name = "Windows XP";
                            break;
                        case 2:
                            os_name = "Windows XP 64-Bit Edition";
                            break;
                        default:
                            os_name = "Windows 2000";
                            break;
                    }
                    break;
                case 10:
                    //10
                    os_name = "Windows 10";
                    break;

            }
            return os_name;
        }
        //尝试获取下载包链接
        public static Response TryGetPackage(string URL_BASE, String uuid, string major, string minor, string revision, String language, int debug)
        {
            //目前阶段必须包含又key
            var key = "YOUR_APP_KEY";
            var timestamp = getUnixTime();
            // The check value is the MD5 of the timestamp string followed by the secret, and it is
            // sent together with that timestamp.
            var check = genSecret(timestamp + secret);

            var os = GetOS();

            // Normalised again here, so any caller sends only zh or en and only 0 or 1.
            language = language == "zh" ? "zh" : "en";

            //修复开关值的常见错误
            debug =(debug == 0 ? 0 : 1);
            //新建一个Http客户端
            try
            {
                // The SecurityProtocol assignment below is process-wide, so it also applies to
                // other connections the process makes.
                var clienthandler = new HttpClientHandler() { AllowAutoRedirect = true, UseCookies=true};
                //支持TLS1.1/1.2
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls |
                    System.Net.SecurityProtocolType.Tls11 |
                    System.Net.SecurityProtocolType.Tls12;

                clienthandler.ClientCertificateOptions = ClientCertificateOption.Automatic;
                //实例化自动关闭的客户端
                using (HttpClient httpClient = new HttpClient(clienthandler))
                {
                    // The endpoint name is appended as text, so URL_BASE must end with a
                    // separator. The timestamp is already a string, so the D format in the form
                    // leaves it unchanged.
                    var url = URL_BASE + "GetPCVision";

                    //构造http包头
                    var message = new FormUrlEncodedContent(new KeyValuePair<string, string>[]
                    {
                                new KeyValuePair<string, string>("uuid", uuid),
                                new KeyValuePair<string, string>("key", key),
                                new KeyValuePair<string, string>("major", major),
                                new KeyValuePair<string, string>("minor", minor),
                                new KeyValuePair<string, string>("revision", revision),
                                new KeyValuePair<string, string>("language", language),
                                new KeyValuePair<string, string>("timestamp", string.Format("{0:D}",timestamp)),
                                new KeyValuePair<string, string>("debug", string.Format("{0:D}",debug)),
                                new KeyValuePair<string, string>("os", os),
                                new KeyValuePair<string, string>("check", check)
                    });
                    //发送请求得到回应
                    var responsepackage = JsonConvert.DeserializeObject<ResponsePackage>(httpClient.PostAsync(new Uri(url), message).Result.Content.ReadAsStringAsync().Result);
                    // Result blocks this thread until the reply has been read. A network error,
                    // invalid JSON or a code-1 reply without data throws inside the try, and the
                    // catch returns null.
                    if (responsepackage != null && responsepackage.code == 1)
                    {
                        return responsepackage.data.data;
                    }

                }
            }
            catch (Exception)
            {
                return null;
            }


            return null;
        }





        /// <summary>
        /// Takes the UTF-8 bytes, hashes them with MD5, and removes the dashes from BitConverter's
        /// hex before lowercasing, so the result is always 32 lowercase hex characters.
        /// </summary>
        private static string genSecret(string key)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] data = Encoding.GetEncoding("UTF-8").GetBytes(key);
            System.Console.WriteLine(data);

            return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLower();
        }
        /// <summary>
        /// Ticks divided by TicksPerSecond counts seconds from DateTime's year-one origin, and
        /// subtracting the constant moves that count to the Unix epoch. The result is a decimal
        /// string of UTC seconds.
        /// </summary>
        private static string getUnixTime()
        {
            DateTime dt = System.DateTime.Now;
            dt = dt.ToUniversalTime();
            long timestamp = dt.Ticks / TimeSpan.TicksPerSecond - 62135596800;
            return timestamp.ToString();
        }

        /// <summary>
        /// Envelope of the reply: code 1 means success, and the version details sit two levels
        /// down, in data.data.
        /// </summary>
        public class ResponsePackage
        {
            public int code;
            public string msg;

            public Data data;
            public class Data
            {
                public int nums;
                public Response data;

            }
        }

    }
}
