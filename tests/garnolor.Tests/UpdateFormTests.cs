using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MacForm;
using Xunit;

namespace garnolor.Tests
{
    public class UpdateFormTests
    {
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        [Fact]
        public void WindowDownloadsInstallsAndKeepsOpenWhenTheProgramCannotStart()
        {
            TestEnvironment.Init();
            DownloadControllerTests.NewInstallFolder();
            byte[] package = DownloadControllerTests.Package();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // The answer waits until the window's polling loop runs: it refreshes the labels only
            // for callbacks that come while it sleeps.
            using (TestServer server = new TestServer(() => { Thread.Sleep(300); return package; }))
            using (UpdateForm form = new UpdateForm(server.BaseUrl + "packages/App-1.2.0.zip"))
            {
                form.Show();
                RoundButton button = Field<RoundButton>(form, "roundButton1");
                Stopwatch watch = Stopwatch.StartNew();
                while (!button.Enabled && watch.Elapsed < TimeSpan.FromSeconds(30))
                {
                    Application.DoEvents();
                }
                // The polling thread posts its last refresh before it ends; the speed thread
                // must end before the window is disposed.
                Assert.True(Field<Thread>(form, "thread").Join(TimeSpan.FromSeconds(5)));
                Assert.True(Field<Thread>(form, "threadUpSpeed").Join(TimeSpan.FromSeconds(5)));
                Application.DoEvents();

                Assert.Equal("完成", button.EXText);
                Assert.Equal("100%", Field<Label>(form, "labelPercent").Text);
                Assert.Equal(100, Field<ProgressBar>(form, "progressBar").Value);
                Assert.Equal("总计：" + package.Length + "Byte", Field<Label>(form, "labelTotal").Text);

                // The package holds no program of this name, so starting it fails and is logged.
                Console.SetOut(output);
                try
                {
                    Raise(button, "OnClick", EventArgs.Empty);
                }
                finally
                {
                    Console.SetOut(console);
                }
                Assert.Contains("garnolor.UpdateForm.buttonClose_Click_Error", output.ToString());
                Assert.True(form.Visible);

                // The borderless window follows a drag with the left button.
                int left = form.Left, top = form.Top;
                Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 30, 25, 0));
                Assert.Equal(left + 20, form.Left);
                Assert.Equal(top + 15, form.Top);

                // The close icon swaps its image on hover.
                Label close = Field<Label>(form, "labelClose");
                System.Drawing.Image normal = close.Image;
                Raise(close, "OnMouseEnter", EventArgs.Empty);
                Assert.NotSame(normal, close.Image);
                Assert.NotNull(close.Image);
            }
        }

        [Fact]
        public void FailedDownloadIsNotShownAsDone()
        {
            TestEnvironment.Init();
            DownloadControllerTests.NewInstallFolder();
            TestServer server = new TestServer(() => new byte[0]);
            server.Dispose();
            using (UpdateForm form = new UpdateForm(server.BaseUrl + "packages/App-1.2.0.zip"))
            {
                form.Show();
                // The failure ends the polling and speed loops.
                Assert.True(Field<Thread>(form, "thread").Join(TimeSpan.FromSeconds(30)));
                Assert.True(Field<Thread>(form, "threadUpSpeed").Join(TimeSpan.FromSeconds(5)));
                Application.DoEvents();

                RoundButton button = Field<RoundButton>(form, "roundButton1");
                Assert.Equal("等待下载", button.EXText);
                Assert.False(button.Enabled);
                Assert.NotEqual(100, Field<ProgressBar>(form, "progressBar").Value);
            }
        }
    }
}
