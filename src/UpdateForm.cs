/*
 * Shows the progress of downloading an update from the URL given to the constructor, then starts
 * the installed program. The constructor builds the controls, loads localized texts and hooks
 * three DownloadController events before starting a worker thread. That thread runs the download,
 * starts a second thread that measures speed, and polls shared fields every 500 ms. Controller
 * callbacks write BytesReceived, Precent and TotalBytesToReceive and set updateChange, and the
 * polling loop copies them to the labels. complete stops both loops; it is set by FinishUpdate or
 * by a failed or cancelled download.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using garnolor.Controllers;
using garnolor.Src;
using garnolor.Lib;
using System.Threading;
using System.Reflection;
using System.Diagnostics;

namespace garnolor
{
    public partial class UpdateForm : Form
    {
        /// <summary>
        /// Cursor position inside the form at the last left mouse-down; MouseMove moves the form by
        /// the offset from this point, so the borderless form can be dragged.
        /// </summary>
        private int oldX;
        private int oldY;
        private string downloadUrl;
        private DownloadController downloadController;
        /// <summary>
        /// Key suffixes appended to "UpdateForm.buttonClose." to look up the localized button text
        /// for the waiting, downloaded and finished stages.
        /// </summary>
        private string stringWaitDownload = "WaitDownLoad";
        private string stringWaitUpdate = "WaitUpdate";
        private string stringFinish = "Finish";
        /// <summary>
        /// Read in a loop by both background threads; once true, neither thread refreshes the
        /// labels again.
        /// </summary>
        private Boolean complete=false;
        private Thread thread;
        private Thread threadUpSpeed;

        /// <summary>
        /// Written by the download callbacks and read by the polling and speed threads;
        /// updateChange marks that new values arrived since the last poll.
        /// </summary>
        private long BytesReceived;
        private long TotalBytesToReceive;
        private int Precent;
        private bool updateChange;
        private LanguageEngine lan;
        
        /// <summary>
        /// 初始化
        /// </summary>
        public UpdateForm(String url)
        {
            // 获取单例实例
            lan = LanguageEngine.GetInstance();
            // 关闭跨线程调用检查
            Control.CheckForIllegalCrossThreadCalls = false;

            // Stored before InitParam runs, because InitParam passes it to the DownloadController.
            this.downloadUrl = url;
            // 初始化上下文
            this.InitializeComponent();
            // 加载UI
            InitUI();
            // 装入动态参数
            InitParam();
        }

        private void InitUI()
        {
            
        }

        /// <summary>
        /// 初始化IO动态参数
        /// </summary>
        private void InitParam(){
            // 初始化阶段
            String language = garnolor.Src.AppData.GetInstance().GetConfig("config", "language");
            // With no language in the config, Chinese texts are used.
            if (null == language) {
                language = "zh";
            }
            lan.ChangeLanguage(language);

            // 初始化下载器
            this.downloadController = new DownloadController(downloadUrl);
            // All three handlers are attached before the thread at the end of this method starts
            // the download.
            this.downloadController.Fn_DownlaodCompleteEvent += new DownloadCompletedEventCallback(DownloadCompletedEventCallback);
            this.downloadController.Fn_DownloadPrecentCallback += new DownloadPrecentCallback(DownloadPrecentCallback);
            this.downloadController.Fn_FinishUpdate += new FinishUpdate(FinishUpdate);

            // 初始化UI的默认值
            this.labelRecieve.Text = lan.GetString(this.Name+"."+this.labelRecieve.Name) + "0KB";
            this.labelUpSpeed.Text = lan.GetString(this.Name + "." + this.labelUpSpeed.Name) + "0KB";
            this.labelTotal.Text = lan.GetString(this.Name + "." + this.labelTotal.Name) + "0KB";
            // Both buttons show the same text, looked up with a key such as
            // "UpdateForm.buttonClose.WaitDownLoad".
            this.roundButton1.EXText = this.buttonClose.Text = lan.GetString(this.Name + "."+ this.buttonClose.Name+"."+ this.stringWaitDownload);
            this.labelAutoUpdateTitle.Text = lan.GetString(this.Name + "." + this.labelAutoUpdateTitle.Name);

            // 启动更新线程
            this.thread = new Thread(new ThreadStart(UIUpdateThreadHandler));//将线程与方法绑定
            this.thread.Start();
        }

        /// <summary>
        /// Once per second, computes speed on the UI thread as the current BytesReceived minus the
        /// value kept from the previous tick. Example: 2,097,152 then 3,145,728 gives 1,048,576,
        /// shown as "1MB/s". While the kept value is still 0, as on the first tick, the label is
        /// left unchanged.
        /// </summary>
        private void UpdatelabelUpSpeed()
        {
            long speed = 0;
            while (!complete){
                Thread.Sleep(1000);
                this.labelRecieve.BeginInvoke(new EventHandler(delegate
                {
                    if (speed > 0){ 
                        this.labelUpSpeed.Text = lan.GetString(this.Name + "." + this.labelUpSpeed.Name) + this.GetStringBytes(BytesReceived-speed) + "/s";
                    }
                    speed = BytesReceived;
                }));

               
            }
        }

        /// <summary>
        /// Runs on its own thread. The speed thread is started only after DownLoadHandle returns,
        /// and then this loop polls until complete is set.
        /// </summary>
        private void UIUpdateThreadHandler()
        {
            downloadController.DownLoadHandle();

            this.threadUpSpeed = new Thread(new ThreadStart(UpdatelabelUpSpeed));
            this.threadUpSpeed.Start();

            while (false == complete)
            {
                // Cleared before the sleep, so any progress events that arrive during the 500 ms
                // cause at most one refresh.
                updateChange = false;
                Thread.Sleep(500);
                if (updateChange)
                {
                    // Each label is updated through BeginInvoke when called off the UI thread,
                    // otherwise directly.
                    if (this.labelRecieve.InvokeRequired)
                    {
                        this.labelRecieve.BeginInvoke(new EventHandler(delegate
                        {
                            labelRecieve.Text = lan.GetString(this.Name + "." + labelRecieve.Name) + GetStringBytes(BytesReceived);
                        }));
                    }
                    else
                    {
                        labelRecieve.Text = lan.GetString(this.Name + "."+ labelRecieve.Name) + GetStringBytes(BytesReceived);
                    }

                    if (this.labelTotal.InvokeRequired)
                    {
                        this.labelTotal.BeginInvoke(new EventHandler(delegate
                        {
                            labelTotal.Text = lan.GetString(this.Name + "."+ labelTotal.Name) + GetStringBytes(TotalBytesToReceive);
                        }));
                    }
                    else
                    {
                        labelTotal.Text = lan.GetString(this.Name + "."+ labelTotal.Name) + GetStringBytes(TotalBytesToReceive);
                    }

                    if (this.labelPercent.InvokeRequired)
                    {
                        this.labelPercent.BeginInvoke(new EventHandler(delegate
                        {
                            labelPercent.Text = Precent.ToString() + "%";
                        }));
                    }
                    else
                    {
                        labelPercent.Text = Precent.ToString() + "%";
                    }


                    if (this.progressBar.InvokeRequired)
                    {
                        this.progressBar.BeginInvoke(new EventHandler(delegate
                        {
                            // Precent comes from the download progress, so it lies within the
                            // bar's default range of 0 to 100.
                            progressBar.Value = Precent;

                        }));
                    }
                    else
                    {
                        progressBar.Value = Precent;
                    }
                }
            }
        }

        private void panel_header_MouseDown(object sender, MouseEventArgs e)
        {
            //如果左键按下不放  
            if (e.Button == MouseButtons.Left)
            {
                //移动窗口的起始位置
                oldX = e.Location.X;
                oldY = e.Location.Y;
            }

            // Writes each mouse-down position to the console, left button or not.
            System.Console.WriteLine("x:" + e.Location.X.ToString() + "\t" + "y:" + e.Location.Y.ToString());
        }

        private void panel_header_MouseMove(object sender, MouseEventArgs e)
        {
            // e.Location is relative to the form. Pressing at (50,10) and moving to (53,12) shifts
            // the form 3 right and 2 down, so the cursor is back over (50,10).
            if (e.Button == MouseButtons.Left)
            {
                //计算窗口需要重新定位到的位置
                this.Left += (e.Location.X - oldX);
                this.Top += (e.Location.Y - oldY);
            }           

        }

        /// <summary>
        /// Only stores the values and sets the flag; the polling thread does the UI work.
        /// </summary>
        private void DownloadPrecentCallback(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            BytesReceived = e.BytesReceived;
            Precent = e.ProgressPercentage;
            TotalBytesToReceive = e.TotalBytesToReceive;
            updateChange = true;
        }

        /// <summary>
        /// A successful download sets the bar to 100% and the button text to WaitUpdate, but the
        /// buttons stay disabled until FinishUpdate.
        /// </summary>
        private void DownloadCompletedEventCallback(object sender, AsyncCompletedEventArgs e)
        {
            // A failed or cancelled download is not shown as done: the bar and the button keep
            // their state, and complete ends the polling and speed loops.
            if (e.Error != null || e.Cancelled)
            {
                this.complete = true;
                return;
            }
            // Sets the received count equal to the total, so the next poll shows a full bar and
            // matching byte counts.
            BytesReceived = TotalBytesToReceive;
            Precent = 100;
            updateChange = true;
            if (this.buttonClose.InvokeRequired)
            {
                this.buttonClose.BeginInvoke(new EventHandler(delegate
                {
                    this.roundButton1.EXText = 
                    this.buttonClose.Text = lan.GetString(this.Name + "." + buttonClose.Name + "." + stringWaitUpdate);
                }));
            }
            else
            {

                this.roundButton1.EXText =
                this.buttonClose.Text = lan.GetString(this.Name + "." + buttonClose.Name + "." + stringWaitUpdate);
            }
            
        }


        /// <summary>
        /// Sets complete first to stop both loops, then shows the Finish text and enables both
        /// buttons, which then run buttonClose_Click.
        /// </summary>
        private void FinishUpdate()
        {
            this.complete = true;
            if (this.buttonClose.InvokeRequired)
            {
                this.buttonClose.BeginInvoke(new EventHandler(delegate
                {
                    this.roundButton1.EXText = 
                    this.buttonClose.Text = lan.GetString(this.Name + "." + buttonClose.Name + "." + stringFinish);
                    this.roundButton1.Enabled = this.buttonClose.Enabled = true;
                }));
            }else{
                this.roundButton1.EXText = 
                this.buttonClose.Text = lan.GetString(this.Name + "." + buttonClose.Name + "." + stringFinish);
                this.roundButton1.Enabled = this.buttonClose.Enabled = true;
            }

        }

        /// <summary>
        /// Truncates with shifts rather than rounding: 1,572,864 bytes is 1,572,864 &gt;&gt; 20 =
        /// 1, shown as "1MB". Values under 1024, including negative ones, are shown as plain bytes.
        /// </summary>
        private String GetStringBytes(long bytes)
        {
            
            if (bytes < 1024)
            {
                return bytes.ToString() + "Byte";
            }
            else if (bytes < 1024 * 1024)
            {
                return (bytes >> 10).ToString() + "KB";
            }
            else if (bytes < 1024 * 1024 * 1024)
            {
                return (bytes >> 20).ToString() + "MB";
            }
            else
            {
                return (bytes >> 30).ToString() + "GB";
            }

        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            // 尝试启动已安装的程序
            try
            {
                ProcessStartInfo startinfo = new ProcessStartInfo();
                // The program path is the stored "install" directory joined with the application
                // name; this program's ProductName is passed as the argument.
                startinfo.FileName = AppData.GetInstance().Load("install")+"\\"+BaseStorage.GetInstance().GetApplicationName();
                startinfo.Arguments = System.Windows.Forms.Application.ProductName;
                startinfo.WindowStyle = ProcessWindowStyle.Normal;
                Process.Start(startinfo);
                Application.Exit();    
                // Ends the process even though the two worker threads, which are foreground
                // threads, may still be running.
                System.Environment.Exit(0);
            }
            catch (Exception ex){
                // On failure the error is logged and the form stays open.
                Program.log(MethodBase.GetCurrentMethod().DeclaringType.FullName + ".buttonClose_Click_Error", ex.Message);
            }
        }

        /// <summary>
        /// Swaps the close icon to its hover image; MouseLeave swaps it back.
        /// </summary>
        private void labelClose_MouseEnter(object sender, EventArgs e)
        {
            labelClose.Image = garnolor.Properties.Resources.icon_exit_black_hover;
        }

        private void labelClose_MouseLeave(object sender, EventArgs e)
        {
            labelClose.Image = garnolor.Properties.Resources.icon_exit_black_nor;
        }
    }
}
