/*
 * Downloads a zip or rar update package into a download folder under the install path, unpacks it
 * and copies the extracted files over the install folder. StartDownLoad runs DownLoadHandle on a
 * new thread, which starts an asynchronous WebClient download and returns. WebClient's progress
 * and completion events are forwarded to the public callback fields. After a successful download,
 * a second thread unpacks the archive, copies each file, empties the download folder and then
 * calls Fn_FinishUpdate. The install path comes from the key install in AppData's config section.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using garnolor.Src;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace garnolor.Controllers
{
    internal class DownloadController
    {
        private string download;
        public int Size;
        public int DownLoadSize;
        private const string DOWNLOAD_PATH = "/download";

        private Thread thread;
        private AppData appData;
        private string filename;
        private string downPath;
        private string installPath;
        /// <summary>
        /// Relative paths of the files copied by the update, in copy order; entries are only ever
        /// appended.
        /// </summary>
        private List<string> downloadFiles = new List<string>();

        //回调句柄
        public DownloadCompletedEventCallback Fn_DownlaodCompleteEvent;
        public DownloadPrecentCallback Fn_DownloadPrecentCallback;
        /// <summary>
        /// Raised only after a successful download, unpack and copy. It is not raised when the
        /// download fails or is cancelled, or when unpacking returns null.
        /// </summary>
        public FinishUpdate Fn_FinishUpdate;

        public DownloadController(string url)
        {
            appData = AppData.GetInstance();
            this.download = url;
        }

        /// <summary>
        /// Returns at once, and the callbacks fire later on threads other than the caller's.
        /// </summary>
        public void StartDownLoad()
        {
            thread = new Thread(new ThreadStart(DownLoadHandle));
            thread.Start();
        }

        public void DownLoadHandle()
        {
            // For example, an install path of C:\App gives C:\App/download and a temporary file
            // C:\App/download/temp.zip. A missing install key yields /download.
            installPath = appData.Load("install");
            downPath = installPath + DOWNLOAD_PATH;
            WebClient webClient = new WebClient();
            webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressCallback);
            webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadCompletedCallback);

            string extension = Path.GetExtension(this.download);
            // The type check uses the extension of the URL text, before any folder is touched.
            // Anything other than .zip or .rar shows a message box and ends without a download.
            if (extension != ".zip" && extension != ".rar")
            {
                MessageBox.Show("文件类型不合法");
                return;
            }
            filename = downPath + "/temp" + extension;


            // The download folder is created or emptied so that extraction later sees only this
            // package.
            if (!Directory.Exists(downPath))
            {
                //目录不存在，创建
                Directory.CreateDirectory(downPath);
            }
            else
            {
                //目录存在 清理目录
                ClearDirectory(downPath);
            }


            Uri uri = new Uri(download);
            // Starts the transfer and returns, so this thread ends here; the completion event
            // carries the work on.
            webClient.DownloadFileAsync(uri, filename);

        }

        private void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {

            Console.WriteLine("当前进度{0},已接收：{1},总文件大小:{2}", e.ProgressPercentage, e.BytesReceived, e.TotalBytesToReceive);
            Fn_DownloadPrecentCallback?.Invoke(sender, e);
        }

        private void DownloadCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            // The completion callback also fires for failures and cancellations, because it runs
            // before the error check.
            Fn_DownlaodCompleteEvent?.Invoke(sender, e);
            //下载失败或被取消，不解压
            if (e.Error != null || e.Cancelled)
                return;
            Console.WriteLine("接受完成！");
            //解除对进程的占用
            Thread thread = new Thread(new ThreadStart(downFinishHandle));
            thread.Start();
        }

        private void downFinishHandle()
        {

            //解压文件到指定目录
            IEnumerable<string> files = DecompressFileCompatibly(filename, downPath);
            //解压失败，不报告完成
            if (files == null)
                return;


            // Each extracted path loses its download-folder prefix and is placed under the install
            // path. For example, C:\App/download\bin/a.dll becomes bin/a.dll and is copied to
            // C:\App\bin/a.dll.
            if (files != null && files.Count() != 0)
            {

                //将文件复制到目录
                foreach (string res in files)
                {
                    string org = res.Replace(downPath + Path.DirectorySeparatorChar, "");
                    string path = installPath + "\\" + org;

                    var info = new FileInfo(path);
                    // An existing target has its read-only flag cleared and is deleted, because
                    // File.Copy without overwrite fails on an existing file. A new target first
                    // gets its parent folders created.
                    if (File.Exists(path))
                    {
                        if (info.Attributes.ToString().IndexOf("ReadOnly") != -1)
                            info.Attributes = FileAttributes.Normal;
                        File.Delete(path);//当目录已经存在
                    }
                    else
                    {
                        if (!Directory.Exists(info.DirectoryName))
                        {
                            Directory.CreateDirectory(info.DirectoryName);
                        }
                    }
                    File.Copy(res, path);

                    //提交到储存中
                    downloadFiles.Add(org);
                }
                // Removes the downloaded archive after the copy.
                if (File.Exists(filename))
                {
                    var info = new FileInfo(filename);
                    if (info.Attributes.ToString().IndexOf("ReadOnly") != -1)
                        info.Attributes = FileAttributes.Normal;
                    File.Delete(filename);
                }
            }
            // Also runs for an empty archive; in that case it is what removes the temporary file.
            ClearDirectory(downPath);


            Fn_FinishUpdate?.Invoke();

        }

        /// <summary>
        /// Empties the folder without removing it, or creates it when absent. Read-only entries are
        /// reset before deletion, and the first failure silently stops the rest of the clearing.
        /// </summary>
        public void ClearDirectory(string path)
        {
            try
            {
                path = System.IO.Path.GetFullPath(path);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                else
                {
                    string[] dirs = Directory.GetFileSystemEntries(path);
                    foreach (string dirPth in dirs)
                    {
                        //判断是否存在文件
                        if (File.Exists(dirPth))
                        {
                            var info = new FileInfo(dirPth);
                            if (info.Attributes.ToString().IndexOf("ReadOnly") != -1)
                                info.Attributes = FileAttributes.Normal;
                            File.Delete(dirPth);
                        }
                        //判断是否存在文件夹
                        if (Directory.Exists(dirPth))
                        {
                            var info = new FileInfo(dirPth);
                            if (info.Attributes.ToString().IndexOf("ReadOnly") != -1)
                                info.Attributes = FileAttributes.Normal;
                            Directory.Delete(dirPth, true);
                        }

                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the full paths of the extracted files, or null on any failure.
        /// </summary>
        public static IEnumerable<string> DecompressFileCompatibly(string target, string outPath)
        {
            IArchive archive = null;
            try
            {
                //按文件内容识别zip或rar
                archive = ArchiveFactory.Open(target);
                //读取所有文件的
                var filenames = archive.Entries.Select(e => e.Key).ToList();
                // ExtractFullPath keeps the archive's subfolders under outPath.
                archive.WriteToDirectory(outPath, new ExtractionOptions { ExtractFullPath = true });
                var targetsPath = filenames.Where(f => File.Exists(Path.Combine(outPath, f))).Select(f => Path.Combine(outPath, f)).ToList();
                // Disposed and set to null here so that finally does not dispose it twice; finally
                // covers only the failure path.
                archive.Dispose();
                archive = null;


                return targetsPath;
            }
            catch (Exception ex)
            {
                Console.WriteLine("DecompressFileCompatibly:{0}", ex);
            }
            finally
            {
                archive?.Dispose();
            }
            return null;

        }
    }

    /// <summary>
    /// These signatures match the WebClient event handlers, so the events are forwarded unchanged.
    /// </summary>
    public delegate void DownloadCompletedEventCallback(object sender, AsyncCompletedEventArgs e);
    public delegate void DownloadPrecentCallback(object sender, DownloadProgressChangedEventArgs e);
    public delegate void FinishUpdate();

}
