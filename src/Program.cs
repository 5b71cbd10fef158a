using System;
using System.Windows.Forms;
using garnolor.Controllers;
using garnolor.Src;

namespace garnolor
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：参数为已安装程序的文件名
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            BaseStorage.GetInstance().UpdateApplicationName(args.Length > 0 ? args[0] : Application.ProductName);
            string link = UpdateCheckController.GetInstance().CheckUpdate();
            if (link != null)
            {
                Application.Run(new UpdateForm(link));
            }
        }

        public static void log(string tag, string message)
        {
            Console.WriteLine("{0}: {1}", tag, message);
        }
    }
}
