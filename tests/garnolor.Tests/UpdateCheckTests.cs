using System;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using garnolor.Controllers;
using garnolor.Src;
using Xunit;

namespace garnolor.Tests
{
    public class UpdateCheckTests
    {
        [Fact]
        public void CheckUpdateReturnsTheOfferedLinkOrNull()
        {
            TestEnvironment.Init();
            string reply = null;
            using (TestServer server = new TestServer(() => Encoding.UTF8.GetBytes(reply)))
            {
                AppData.GetInstance().Storage("baseurl", server.BaseUrl);
                UpdateCheckController controller = UpdateCheckController.GetInstance();

                reply = "{\"code\":1,\"msg\":\"\",\"data\":{\"nums\":1,\"data\":{\"update\":\"packages/App-1.2.0.zip\",\"major\":1,\"minor\":2,\"revision\":0}}}";
                Assert.Equal(server.BaseUrl + "packages/App-1.2.0.zip", controller.CheckUpdate());

                reply = "{\"code\":1,\"msg\":\"\",\"data\":{\"nums\":0,\"data\":{\"major\":1,\"minor\":0,\"revision\":0}}}";
                Assert.Null(controller.CheckUpdate());

                reply = "{\"code\":0,\"msg\":\"check failed\",\"data\":null}";
                Assert.Null(controller.CheckUpdate());

                string[] request = server.Requests[0].Split(new[] { ' ' }, 3);
                Assert.Equal("POST /api/GetPCVision", request[0] + " " + request[1]);
                NameValueCollection form = HttpUtility.ParseQueryString(request[2]);
                Assert.Equal("1", form["major"]);
                Assert.Equal("zh", form["language"]);
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(form["timestamp"] + "YOUR_SECRET"));
                    Assert.Equal(BitConverter.ToString(hash).Replace("-", "").ToLower(), form["check"]);
                }
            }
            Assert.Null(UpdateCheckController.GetInstance().CheckUpdate());
        }
    }
}
