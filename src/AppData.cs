/*
 * Keeps a per-user copy of config.dat in the ApplicationData folder and exposes it as named
 * sections of string key/value pairs. The single instance is built on the first GetInstance call.
 * Building it fixes the file path from BaseStorage's application name, refreshes the copy from the
 * program folder when that one is newer, and then parses the file into Dicts. UpdateConfig
 * re-reads the file, applies one binding and rewrites the whole file, so every write passes
 * through LoadConfig and then UpdataFile. GetConfig reads only the in-memory Dicts, and Storage
 * and Load are shortcuts bound to the section named config.
 */
using System;
using System.IO;
using System.Collections.Generic;
namespace garnolor.Src
{
    class AppData
    {
        /// <summary>
        /// Guards only the first construction in GetInstance; later parsing and writing run without
        /// any lock.
        /// </summary>
        private static readonly Object _lock = new object();
        private BaseStorage baseStorage;
        private static AppData appData = null;
        //配置路径
        private string filename = "config.dat";
        /// <summary>
        /// Maps a section name to its bindings as last parsed from disk. UpdateConfig reloads it
        /// from the file before every change, and GetConfig reads it directly.
        /// </summary>
        public Dictionary<string, AppConfig> Dicts = new Dictionary<string, AppConfig>();
        /// <summary>
        /// TryLoadFilePath must run before LoadConfig, because it replaces the bare file name with
        /// the full per-user path that LoadConfig opens. BaseStorage.UpdateApplicationName should
        /// already have been called; otherwise the null name concatenates as empty and the file
        /// goes straight into the ApplicationData folder.
        /// </summary>
        private AppData()
        {
            baseStorage = BaseStorage.GetInstance();
            TryLoadFilePath();
            LoadConfig();
        }

        /// <summary>
        /// Double-checked creation: the outer test skips the lock once the instance exists, and the
        /// inner test stops two racing first callers from both constructing it.
        /// </summary>
        public static AppData GetInstance()
        {
            if (appData == null)
            {
                lock (_lock)
                {
                    if (appData == null)
                    {
                        appData = new AppData();
                    }
                }
            }
            return appData;
        }

        //尝试加载配置文件
        private void TryLoadFilePath()
        {
            //得到用户配置的储存目录
            string fileDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\"
                + baseStorage.GetApplicationName();
            // The target is the per-user copy, for example ApplicationData\<app name>\config.dat,
            // while the source sits beside the assembly.
            string fileName = fileDir + "\\" + filename;
            //源文件在程序所在目录，与工作目录无关
            string source = Path.Combine(Path.GetDirectoryName(typeof(AppData).Assembly.Location), filename);
            // A new folder gets a copy of the shipped file. Any failure here, such as a missing
            // source, is swallowed, so LoadConfig later finds no file and leaves Dicts empty.
            if (!Directory.Exists(fileDir))
            {
                try
                {
                    Directory.CreateDirectory(fileDir);
                    File.Copy(source, fileName);
                }
                catch
                {
                }

            }
            else
            {
                //判断源码库是否为最新
                try
                {
                    // A missing user copy reports the default 1601 timestamp, so it counts as
                    // older and is recopied; File.Delete does nothing for a missing file. A
                    // missing source also reports 1601, so nothing is copied. A newer shipped file
                    // replaces the user copy and discards values written by UpdateConfig.
                    if (File.GetLastWriteTime(fileName) < File.GetLastWriteTime(source))
                    {
                        File.Delete(fileName);
                        File.Copy(source, fileName);
                    }
                }
                catch (Exception)
                {
                    //我们无权对目录操作，说明调用进程的为计算机管理进程
                }
            }


            //指定Config文件的新路径
            filename = fileName;
        }
        //读取数据
        private void LoadConfig()
        {
            // Clearing first makes each load a full replacement, so sections removed from the file
            // also vanish from Dicts.
            Dicts.Clear();
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    AppConfig config = null;
                    String line;
                    // Parser state: 0 looks for a header line such as "config":{ and 1 collects
                    // "key":"value" lines until a line holding only a closing brace.
                    int flag = 0;
                    string mainkey = null;
                    while ((line = sr.ReadLine()) != null)
                    {
                        char[] chars = line.ToCharArray();

                        int start = 0;

                        // Empty lines are skipped in both states. A line of only spaces is not
                        // empty here: in state 0 it is reported as a bad header, and in state 1 it
                        // is ignored.
                        if (line.Length == 0)
                            continue;

                        switch (flag)
                        {
                            case 0:
                                //跳过‘“’
                                string label = GetLabel(chars, 0, out start);
                                // A line outside a section that does not start with a quoted label
                                // is reported and ignored, and parsing stays in state 0.
                                if (label == null)
                                {
                                    Console.WriteLine("不符合数据头的文法\n");
                                    break;
                                }

                                //跳过空格或tab
                                for (/*start已经指向应该数据类型，需要注意*/; start < chars.Length; start++)
                                {
                                    if (chars[start] != ' ' && chars[start] != '\t')
                                        break;
                                }
                                //结束
                                if (start >= chars.Length)
                                    continue;

                                //查找是否存在“：”，存在表示有更大的数据
                                if (chars[start++] != ':')
                                    continue;

                                //跳过空格或tab
                                for (; start < chars.Length; start++)
                                {
                                    if (chars[start] != ' ' && chars[start] != '\t')
                                        break;
                                }

                                if (start >= chars.Length)
                                    continue;
                                //查找是否存在“{”，存在表示有更大的数据
                                if (chars[start++] != '{')
                                    continue;


                                //跳过后面的空字串或tab
                                for (; start < chars.Length; start++)
                                {
                                    if (chars[start] != '\t' && chars[start] != ' ')
                                        break;
                                }
                                //如果还有其他字符则为错误的
                                if (start != chars.Length)
                                    continue;


                                // A section opens only when the line ends right after the brace,
                                // with trailing blanks allowed. For example, "config" : { opens
                                // one, but "config":{ "a":"b" does not, so a section cannot be
                                // written on one line.
                                config = new AppConfig();
                                mainkey = label;

                                flag++;

                                break;
                            case 1:

                                //跳过空格或tab
                                for (/*start已经指向键值，需要注意*/; start < chars.Length; start++)
                                {
                                    if (chars[start] != ' ' && chars[start] != '\t')
                                        break;
                                }

                                // Inside a section, a line of only blanks leaves start at the end
                                // of the line and is ignored.
                                if (start < chars.Length)
                                {
                                    //结束符
                                    if (chars[start] == '}')
                                    {

                                        start++;
                                        //跳过后面的空字串或tab
                                        for (;  start < chars.Length; start++)
                                        {
                                            if (chars[start] != '\t' && chars[start] != ' ')
                                                break;
                                        }

                                        // The section is stored only on a clean closing line; a
                                        // brace followed by other text keeps the section open. If
                                        // the file ends before a closing line, the pending section
                                        // is never stored. A repeated section name replaces the
                                        // earlier section as a whole.
                                        if (start == chars.Length) {
                                            Dicts[mainkey] = config;
                                            flag = 0;
                                        }
                                    }
                                    else
                                    {
                                        // GetLabel is called from column 0 rather than from start,
                                        // because it skips the same leading blanks itself.
                                        string key = GetLabel(chars, 0, out start);
                                        if (key == null)
                                            continue;

                                        //跳过空格或tab
                                        for (/*start已经指向应该数据类型，需要注意*/; start < chars.Length; start++)
                                        {
                                            if (chars[start] != ' ' && chars[start] != '\t')
                                                break;
                                        }

                                        if (start >= chars.Length)
                                            continue;

                                        //查找是否存在“：”，存在表示有更大的数据
                                        if (chars[start++] != ':')
                                            continue;

                                        //跳过空格或tab
                                        for (; start < chars.Length; start++)
                                        {
                                            if (chars[start] != ' ' && chars[start] != '\t')
                                                break;
                                        }

                                        if (start >= chars.Length)
                                            continue;

                                        // The value starts where the separator scan stopped, and
                                        // GetLabel moves start past the value's closing quote.
                                        string value = GetLabel(chars, start, out start);
                                        if (value == null)
                                            continue;


                                        //跳过后面的空字串或tab
                                        for (; start < chars.Length; start++)
                                        {
                                            if (chars[start] != '\t' && chars[start] != ' ')
                                                break;
                                        }

                                        // Any text after the value drops the whole line. A
                                        // repeated key in one section keeps its last value through
                                        // AddBind.
                                        if (start == chars.Length)
                                        {
                                            config.AddBind(key, value);
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A read error ends parsing. Sections stored before it stay in Dicts, and the rest
                // are lost.
                Console.WriteLine("LoadConfig:{0}", e);
                return;
            }
        }

        //得到下一个标签,跳过空白区
        private string GetLabel(char[] str, int start, out int end)
        {
            // Decoding never yields more characters than it consumes, so a buffer the length of
            // the line is enough.
            char[] name = new char[str.Length];
            end = start;
            int j = 0;

            //忽略空格和\t
            for (; end < str.Length; ++end)
            {
                if (str[end] != ' ' && str[end] != '\t')
                    break;
            }
            //尝试解析？开头
            if (end >= str.Length)
                return null;

            // After optional blanks the label must open with a double quote; otherwise the result
            // is null and the caller skips the line.
            if (str[end++] != '\"')
                return null;

            //解析检测结束 预存借点名称字符串'\"'开头
            for (; end < str.Length && j < name.Length && str[end] != '\"'; j++)
            {
                // A backslash escapes only a quote or another backslash, which mirrors what
                // UpdataFile writes. For example, the file text a\"b\\c decodes to a"b\c, while \n
                // stays as two characters.
                if (str[end] == '\\' && end + 1 < str.Length && (str[end + 1] == '\"' || str[end + 1] == '\\'))
                {
                    name[j] = str[end + 1];
                    end += 2;
                }
                else
                    name[j] = str[end++];
            }


            // If the line ends before a closing quote, the result is null and the line is
            // rejected. On success, end points just past the closing quote for the caller.
            if (end >= str.Length || j >= name.Length)
                return null;



            //预存借点名称字符串'\"'尾部
            if (str[end++] != '\"')
                return null;

            // An empty pair of quotes yields an empty string, not null.
            return new string(name, 0, j);
        }


        //更新配置文件
        public void UpdateConfig(string DeviceName, string ConfigString, string ConfigParam)
        {
            // Any null argument makes the call do nothing.
            if (DeviceName == null || ConfigString == null || ConfigParam == null)
            {
                return;
            }
            // Reloading first merges this change with what is on disk, so edits made to Dicts in
            // memory but not yet written are dropped here.
            LoadConfig();
            //查找是否已经存在
            AppConfig appConfig;
            // An unknown device name gets a new section; for a known one, the binding is added or
            // overwritten in the existing section.
            if (Dicts.ContainsKey(DeviceName) == false)
            {
                appConfig = new AppConfig();
                appConfig.AddBind(ConfigString, ConfigParam);
                Dicts.Add(DeviceName, appConfig);
            }
            else
            {
                Dicts.TryGetValue(DeviceName, out appConfig);
                appConfig.AddBind(ConfigString, ConfigParam);
            }
            // Every update rewrites the whole file from Dicts.
            UpdataFile();

        }

        //写入配置文件
        private void UpdataFile()
        {
            try
            {
                // The StreamWriter truncates the file. Each section becomes a header line, one
                // line per binding and a closing brace, which is the layout LoadConfig parses.
                using (StreamWriter fw = new StreamWriter(filename))
                {

                    foreach (KeyValuePair<string, AppConfig> d in Dicts)
                    {
                        // Section names and keys are written as they are; only values are escaped.
                        fw.WriteLine("\"" + d.Key + "\":{");
                        foreach (KeyValuePair<string, string> c in d.Value.Config)
                        {
                            // Backslashes are escaped before quotes. For the value a"b this gives
                            // a\"b; the reverse order would give a\\"b, which reads back as a\
                            // followed by a closing quote.
                            fw.WriteLine("\"{0}\":\"{1}\"", c.Key, c.Value.Replace("\\", "\\\\").Replace("\"", "\\\""));

                        }
                        fw.WriteLine("}");
                    }
                }

            }
            catch (IOException e)
            {
                Console.WriteLine("UpdateFile : {0}", e);
            }
            catch (Exception e)
            {
                Console.WriteLine("UpdateFile : {0}", e);
            }
        }

        
        /// <summary>
        /// Reads only the in-memory Dicts and returns null when the section or the key is absent. A
        /// null DeviceName makes Dictionary.TryGetValue throw.
        /// </summary>
        public string GetConfig(string DeviceName,string ConfigString)
        {
            string Param = null;

            //获取指定item的配置文件
            AppConfig config;
            Dicts.TryGetValue(DeviceName, out config);

            //获取item对应表项
            if (config != null)
            {
                config.Config.TryGetValue(ConfigString, out Param);
            }
            
            //返回可用的配置文件路径
            return Param;
        }

        /// <summary>
        /// Storage and Load pin the section name to config, which is the section
        /// UpdateCheckController reads.
        /// </summary>
        public void Storage(string key,string value)
        {
            UpdateConfig("config", key, value);
        }

        public string Load(string key)
        {
            return GetConfig("config",key);
        }
        //配置字典
        public class AppConfig
        {
            /// <summary>
            /// Maps each key to its value within one section.
            /// </summary>
            public Dictionary<string, string> Config = new Dictionary<string, string>();
            public AppConfig()
            {

            }

            /// <summary>
            /// Adds or overwrites, so the last binding for a key wins.
            /// </summary>
            public void AddBind(string key, string value)
            {
                string name;
                if (Config.TryGetValue(key, out name))
                {
                    Config[key] = value;
                    return;
                }
                Config.Add(key, value);
            }
        }
    }
}
