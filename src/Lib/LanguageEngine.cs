/*
 * Loads language.dat, which uses the same quoted-section format as config.dat, into one string
 * table per section, and serves lookups from the selected table. The singleton's constructor
 * refreshes the per-user copy under ApplicationData from the program folder, parses it, and then
 * selects the zh section. ChangeLanguage swaps the table only for a known section name. A section
 * named lan is read as the list of supported languages. Lookups ignore the case of the id and
 * return undefine when the id or the table is missing.
 */
using garnolor.Src;
using System;
using System.Collections.Generic;
using System.IO;

namespace garnolor.Lib
{
    class LanguageEngine
    {
        private static object _lock_ = new object();
        private static LanguageEngine languageEngine = null;
        /// <summary>
        /// The table used by GetString, GetKeys and GetValues. It is null when the file has no zh
        /// section and no later ChangeLanguage call has found a table.
        /// </summary>
        private language currentLanguage;
        //语言包储存结构

        private static string filename = "language.dat";
        private BaseStorage baseStorage;

        /// <summary>
        /// Maps every section name, including lan, to its table.
        /// </summary>
        private Dictionary<string, language> dictionaries = new Dictionary<string, language>();


        /// <summary>
        /// Reported by GetLanguageName. It stays zh until ChangeLanguage succeeds, even if no zh
        /// section was loaded.
        /// </summary>
        private string languageName = "zh";
        /// <summary>
        /// The path must be fixed before loadText runs, because loadText opens the static filename
        /// that TryLoadFilePath rewrites.
        /// </summary>
        private LanguageEngine()
        {
            baseStorage = BaseStorage.GetInstance();
            TryLoadFilePath();
            loadText();
            // A missing zh section leaves currentLanguage null, so GetString returns undefine
            // until ChangeLanguage finds a table.
            dictionaries.TryGetValue("zh", out currentLanguage);

        }

        /// <summary>
        /// Double-checked creation: the inner test stops two racing first callers from both
        /// building the engine.
        /// </summary>
        public static LanguageEngine GetInstance()
        {
            if (languageEngine == null)
            {
                lock (_lock_)
                {
                    if (languageEngine == null)
                    {
                        languageEngine = new LanguageEngine();
                    }
                }
            }

            return languageEngine;
        }

        //尝试将配置文件向用户配置的路径移动
        private void TryLoadFilePath()
        {
            //得到用户配置的储存目录
            string fileDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\"
                + baseStorage.GetApplicationName();

            // filename is static, so this rewrite from the bare name to the full path happens
            // once, through the single instance.
            string fileName = fileDir + "\\" + filename;
            //源文件在程序所在目录，与工作目录无关
            string source = Path.Combine(Path.GetDirectoryName(typeof(LanguageEngine).Assembly.Location), filename);

            // Unlike AppData, creating the folder and copying the file are not wrapped here, so a
            // failure propagates out of the constructor and out of GetInstance.
            if (!Directory.Exists(fileDir))
            {
                Directory.CreateDirectory(fileDir);
                File.Copy(source, fileName);
            }

            else//判断源码库是否为最新
            {
                try
                {
                    // Uses the same refresh rule as AppData: a missing user copy or a newer
                    // shipped file is recopied, and errors are only logged.
                    if (File.GetLastWriteTime(fileName) < File.GetLastWriteTime(source))
                    {
                        File.Delete(fileName);
                        File.Copy(source, fileName);
                    }
                }
                catch (Exception e)
                {
                    //我们无权对目录操作，说明调用进程的为计算机管理进程
                    Console.WriteLine("writeLine:{0}", e);
                }

            }


            //指定Config文件的新路径
            filename = fileName;
        }

        //切换语言
        public void ChangeLanguage(string name)
        {
            language lan;
            // Unknown names leave both the table and languageName unchanged. For example,
            // switching to en when the file has no en section keeps the current table.
            dictionaries.TryGetValue(name, out lan);
            if (lan != null)
            {
                this.languageName = name;
                currentLanguage = lan;
            }
            return;
        }

        //得到语言标准名称
        public string GetLanguageName()
        {
            return languageName;

        }

        /// <summary>
        /// Keys come back lowercased, because AddBind stores them that way.
        /// </summary>
        public List<string> GetKeys()
        {
            if (currentLanguage != null)
            {
                return currentLanguage.GetKeys();
            }
            return new List<string>();
        }

        /// <summary>
        /// For an unchanged table, the i-th value pairs with the i-th key from GetKeys, because
        /// both walk the same dictionary.
        /// </summary>
        public List<string> GetValues()
        {
            if (currentLanguage != null)
            {
                return currentLanguage.GetValues();
            }
            return new List<string>();
        }

        //拿到支持语言的名称
        public List<string> GetLanguageKeys()
        {
            language lan = null;
            // The lan section lists the supported languages as its keys, with their labels as
            // values. A file without it is reported, and both lists come back empty.
            dictionaries.TryGetValue("lan", out lan);
            if (lan == null)
            {
                Console.WriteLine("语言文档存在错误!");
                return new List<string>();


            }
            return lan.GetKeys();
        }

        public List<string> GetLanguageValues()
        {
            language lan = null;
            dictionaries.TryGetValue("lan", out lan);
            if (lan == null)
            {
                Console.WriteLine("语言文档存在错误!");
                return new List<string>();


            }
            return lan.GetValues();
        }
        /// <summary>
        /// Returns undefine both when no table is selected and when the id is absent from the
        /// current table.
        /// </summary>
        public string GetString(string id)
        {
            if (currentLanguage == null)
            {
                return "undefine";
            }
            return currentLanguage.GetString(id);
        }

        private class language
        {

            Dictionary<string, string> dicts = new Dictionary<string, string>();

            public string GetString(string id)
            {
                string value = "undefine";
                // Ids are lowercased on both store and lookup, which makes them case-insensitive;
                // for example, binding Title to X and then asking for TITLE gives X. A null id
                // gives undefine instead of throwing.
                if (id != null && dicts.ContainsKey(id.ToLower()))
                {
                    dicts.TryGetValue(id.ToLower(), out value);
                }

                return value;
            }

            public List<string> GetKeys()
            {
                List<string> keys = new List<string>();
                foreach (var item in dicts)
                {
                    keys.Add(item.Key);
                }

                return keys;
            }

            public List<string> GetValues()
            {
                List<string> keys = new List<string>();
                foreach (var item in dicts)
                {
                    keys.Add(item.Value);
                }

                return keys;
            }

            public void AddBind(string id, string name)
            {
                // Indexer assignment overwrites, so a repeated id keeps its last value.
                dicts[id.ToLower()] = name;
            }
        }
        private void loadText()
        {
            // Prints the executable path to the console; nothing else uses it.
            Console.WriteLine(System.Windows.Forms.Application.ExecutablePath);
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    language lan = null;
                    String line;
                    // Same two-state parser as AppData.LoadConfig: state 0 expects a header line
                    // ending in an opening brace, and state 1 collects quoted pairs until a line
                    // with only a closing brace.
                    int flag = 0;
                    string mainkey = null;//第一层的父级键值
                    while ((line = sr.ReadLine()) != null)
                    {
                        char[] chars = line.ToCharArray();

                        int start = 0;

                        if (line.Length == 0)
                            continue;

                        switch (flag)
                        {
                            case 0:
                                //跳过‘“’
                                string label = GetLabel(chars, 0, out start);
                                // A line outside a section that does not start with a quoted label
                                // is reported, and parsing stays in state 0.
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


                                // A table is created only for a header whose line ends right after
                                // the brace, apart from trailing blanks.
                                lan = new language();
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


                                if (start < chars.Length)
                                {
                                    //检查是否是结束符，是否完成
                                    if (chars[start] == '}')
                                    {
                                        start++;
                                        //跳过后面的空字串或tab
                                        for (; start < chars.Length; start++)
                                        {
                                            if (chars[start] != '\t' && chars[start] != ' ')
                                                break;
                                        }

                                        if (start == chars.Length) {
                                            // A table is stored only on a clean closing line. A
                                            // repeated section name replaces the earlier table,
                                            // and a section left open at the end of the file is
                                            // dropped.
                                            dictionaries[mainkey] = lan;
                                            flag = 0;
                                        }
                                    }
                                    else
                                    {
                                        // Parsing starts from column 0 because GetLabel skips the
                                        // leading blanks itself; a line with text after the value
                                        // is skipped.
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

                                        string value = GetLabel(chars, start, out start);
                                        if (value == null)
                                            continue;


                                        //跳过后面的空字串或tab
                                        for (; start < chars.Length; start++)
                                        {
                                            if (chars[start] != '\t' && chars[start] != ' ')
                                                break;
                                        }

                                        if (start == chars.Length)
                                        {
                                            lan.AddBind(key, value);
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
                // On a read error, the sections stored so far stay in dictionaries and the rest
                // are lost.
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);
            }

        }
        private string GetLabel(char[] str, int start, out int end)
        {
            // Fixed buffer: a label of 500 or more characters fills it, ends the loop early and
            // returns null below, so the line is skipped.
            char[] name = new char[500];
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

            if (str[end++] != '\"')
                return null;

            //解析检测结束 预存借点名称字符串'\"'开头
            for (; end < str.Length && j < name.Length && str[end] != '\"'; j++)
            {
                // Only a backslash before a quote is an escape. Any other backslash, including a
                // doubled one, is copied as is, so two backslashes stay two characters here,
                // unlike in AppData.
                if (str[end] == '\\' && end + 1 < str.Length && str[end + 1] == '\"')
                {
                    name[j] = str[end + 1];
                    end += 2;
                }
                else
                    name[j] = str[end++];
            }


            if (end >= str.Length || j >= name.Length)
                return null;



            //预存借点名称字符串'\"'尾部
            if (str[end++] != '\"')
                return null;

            return new string(name, 0, j);
        }
    }

}
