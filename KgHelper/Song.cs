/*
 * Models one uploaded work by its share id, scrapes the work's page for a download address and
 * details, and saves the file in a folder named after the singer. Songs are made by Parse,
 * FromFile or Singer. Download calls Getdata to fill DownUrl, Title, SingerName, Count and Time,
 * builds a "Singer - Title" file name with .mp4 or .m4a, and passes it to Program.Down. A failed
 * Download puts the instance into the static exList, and Retry runs Download again on every listed
 * song, which removes the ones that succeed. DownloadAsync runs Download on its own thread, which
 * is why exList is locked where Download changes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
namespace KgHelper
{
    [Serializable()]
    public class Song
    {
        /// <summary>
        /// Appending a Shareid gives the page Getdata reads and the link Download prints and logs.
        /// </summary>
        public const string url = "https://node.kg.qq.com/play?s=";//歌曲作品页面
        public const string cgi = "https://cgi.kg.qq.com/fcgi-bin/kg_ugc_getdetail?inCharset=GB2312&outCharset=utf-8&v=4&shareid=";//查询API


        /// <summary>
        /// Static and shared by every Song. It holds each instance whose Download failed, at most
        /// once, until a later Download of that same instance succeeds.
        /// </summary>
        public static List<Song> exList = new List<Song>();//无法解析致命错误的歌曲列表,防止二次解析

        private String shareid;
        private String title;
        private String singerName;
        /// <summary>
        /// The page text from the last Getdata; it stays null before that, so IsMV needs Getdata to
        /// have run.
        /// </summary>
        private String src;

        #region --------普通作品特征--------
        private int count;//播放总次数
        /// <summary>
        /// Single quotes in each value are doubled by Escape, so It's becomes It''s inside the
        /// quoted literal. The row ends with CRLF, so rows appended to a file stay one per line.
        /// </summary>
        public String SQL
        {
            get
            {
                return String.Format("insert into Wesing values('{0}','{1}','{2}')\r\n", Escape(Shareid), Escape(Title), Escape(SingerName));
            }
        }

        /// <summary>
        /// A null value stays null, which String.Format writes as an empty string, so a missing
        /// title becomes ''.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public string Shareid
        {
            get
            {
                return shareid;
            }

            set
            {
                shareid = value;
            }
        }

        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                title = value;
            }
        }

        public string SingerName
        {
            get
            {
                return singerName;
            }

            set
            {
                singerName = value;
            }
        }

        public string Src
        {
            get
            {
                return src;
            }

            set
            {
                src = value;
            }
        }

        public int Count
        {
            get
            {
                return count;
            }

            set
            {
                count = value;
            }
        }
        /// <summary>
        /// 检查该作品是否是MV
        /// </summary>
        public Boolean IsMV
        {
            get
            {
                // Decided only by whether the page text mentions .mp4 anywhere. Getdata uses it to
                // pick the video address, and Download uses it to pick the .mp4 extension.
                return Src.Contains(".mp4");
            }

        }

        /// <summary>
        /// 导出摘要,格式:ShareID:Singer:Title
        /// </summary>
        public String Export
        {
            get
            {
                // Parse reads this three-part shape back into the three-argument constructor.
                return String.Format("{0}:{1}:{2}", Shareid, SingerName, Title);
            }
        }

        #region ----仅供下载使用----
        string downUrl;//音频/视频下载地址
        /// <summary>
        /// Unix seconds, set by Getdata to the earliest ctime on the page; Download uses it to
        /// prefix duplicate file names.
        /// </summary>
        int time;//发布时间戳
        public string DownUrl
        {
            get
            {
                return downUrl;
            }
            set
            {
                downUrl = value;
            }
        }


        public int Time
        {
            get
            {
                return time;
            }

            set
            {
                time = value;
            }
        }
        #endregion

        #endregion

        public override string ToString()
        {
            return String.Format("{0} - {1}", SingerName, Title);
        }

        /// <summary>
        /// 只使用shareid构建作品对象
        /// </summary>
        /// <param name="shareid">歌曲唯一标识码</param>
        /// <param name="singerName">歌手姓名</param>
        public Song(String shareid, String singerName)
        {
            Shareid = shareid;
            SingerName = singerName;

        }

        /// <summary>
        /// 使用shareid和作品名构建对象
        /// </summary>
        /// <param name="shareid">歌曲唯一标识码</param>
        /// <param name="singerName">歌手姓名</param>
        /// <param name="title">歌曲作品名</param>
        public Song(String shareid, String singerName, String title)
        {
            Shareid = shareid;
            SingerName = singerName;
            Title = title;
        }

        /// <summary>
        /// 只使用shareid构建作品对象
        /// </summary>
        /// <param name="shareid">歌曲唯一标识码</param>
        public Song(String shareid)
        {
            Shareid = shareid;
        }
        public Song()
        { }



        /// <summary>
        ///  解析字符串,并构建一个歌曲对象
        /// </summary>
        /// <param name="s">ShareID或者完整歌曲URL,支持ShareID:Singer:Title格式</param>
        /// <returns></returns>
        public static Song Parse(String s)
        {
            //如果传入URL则过滤出Shareid
            if (s.Contains("play?s="))
            {
                // Takes exactly the 16 characters after play?s= (7 is the length of that marker).
                // Substring throws if fewer than 16 follow, and anything after them is dropped.
                return new Song(s.Substring(s.IndexOf("play?s=") + 7, 16));
            }

            // "id:Singer" uses the two-argument constructor and "id:Singer:Title" the
            // three-argument one; parts after the third are ignored.
            if (s.Contains(":"))//含有冒号
            {
                String[] inf = s.Split(':');

                if (inf.Length == 2)
                {
                    return new Song(inf[0].Trim(), inf[1].Trim());//trim() only for ：
                }
                else
                {
                    return new Song(inf[0].Trim(), inf[1].Trim(), inf[2].Trim());
                }
            }
            else
                return new Song(s);
        }

        /// <summary>
        /// 语法糖,从文件构建歌曲清单
        /// </summary>
        /// <param name="path">Shareid文本路径</param>
        /// <returns></returns>
        public static List<Song> FromFile(string path)
        {

            List<Song> result = new List<Song>();

            String[] kgResult = File.ReadAllLines(path, Encoding.Default);
            foreach (var item in kgResult)
            {
                // Lines containing '/' are skipped, so full play URLs in a file are skipped even
                // though Parse accepts them.
                if (item.Trim() == "" || item.Contains("/"))//jump comments and blank line
                {
                    continue;
                }
                // Parse only builds objects and makes no request, so reading a file here does no
                // network work.
                result.Add(Parse(item));
            }

            return result;
        }

        /// <summary>
        /// 获取该歌曲的参数
        /// </summary>
        /// <param name="throwex">是否显示异常信息</param>
        public virtual void Getdata(Boolean throwex = false)
        {
            try
            {
                // The page text is kept in Src for IsMV and for every lookup below.
                Src = Program.Get(url + Shareid, 600000);

                // Without playurl in the page, the address falls back to a query by shareid and
                // the method returns early. Title, Count, Time and SingerName are then left as
                // they were.
                if (!Src.Contains("playurl"))//MV下载链接请求方式不变v4
                {
                    DownUrl = "https://node.kg.qq.com/cgi/fcgi-bin/fcg_get_play_url?shareid=" + Shareid;
                    Console.WriteLine("获取歌曲信息失败,将直接解析下载地址");

                    return;
                }

                if (IsMV)
                {
                    // The value up to &fromtag is taken and every backslash is removed, turning
                    // escaped \/ sequences into /.
                    DownUrl = Program.GetMiddleText(Src, "playurl_video\":\"", "&fromtag").Replace(@"\", "");
                }
                else
                {
                    DownUrl = Program.GetMiddleText(Src, "playurl\":\"", "&fromtag").Replace(@"\", "");
                }

                Count = Program.TriParse(Program.GetMiddleText(Src, "play_num\":", ",\"playurl"), 0);//播放次数

                if (SingerName == null)//对于此属性非空,使得对不直接查询作品列表生成的作品可以保留歌手名
                {
                    SingerName = Program.GetMiddleText(Src, "shareNick\":\"", "\"};");
                }
                // A title set by Singer.GetAll is kept; only songs built without one take it from
                // the page's meta name tag.
                if (Title == null)
                {
                    Title = Program.GetMiddleText(Src, "<meta itemprop=\"name\" content=\"", "\" />");
                }

                // Each ctime value up to f_lat is collected, one per entry on the page.
                Int32[] time = Program.StringArrayToInt(Program.GetMiddleTextMultiple(Src, "ctime\":", ",\"f_lat"));//把时间戳截出转成int数组
                for (int i = 0; i < time.Length; i++)
                {
                    // Zeros are replaced by the maximum so they cannot become the minimum. For
                    // example, 0, 1200, 1100 becomes 1200, 1200, 1100, and Time ends up 1100.
                    if (time[i] == 0)
                    {
                        time[i] = Program.ArrayMax(time);//把多版本中未知的时间改为最大的时间
                    }
                }
                Time = Program.ArrayMin(time);//结果为最小时间


            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Program.WriteTxt(e.Message, true);

                // Download passes false, so errors here are only logged, and Download continues
                // with whatever fields were already set.
                if (throwex)
                {
                    throw;
                }

            }
        }

        /// <summary>
        /// 下载当前对象所指向的歌曲文件,文件名为 SingerName - Title
        /// </summary>
        public void Download()
        {
            try
            {
                Getdata(false);

                Console.Title = String.Format("{0} 正在下载中:{1}-{2}", DateTime.Now, SingerName, Title);
                Console.WriteLine("{0} 正在下载中:{1}-{2}\t{3}", DateTime.Now, SingerName, Title, Song.url + Shareid);

                Program.WriteTxt(String.Format("{0} 正在下载中:{1}-{2}\t{3}\n{4}\n", DateTime.Now, SingerName, Title, Song.url + Shareid, DownUrl), false);
                //文件保存路径的文件名
                String fileName = IsMV ? String.Format("{0} - {1}.mp4", SingerName, Title) : String.Format("{0} - {1}.m4a", SingerName, Title);
                // Cleaning happens after the extension is added, so singer names and titles with
                // invalid characters still give a usable name.
                fileName = Program.RemoveInvalidFile(fileName);//移除文件名中的非法字符

                //对歌手进行分类,目录已 歌手名 为基准,如果没有相对应的目录,自动生成
                string dir = SingerDirectory(SingerName);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                String fileFullPath = Path.Combine(dir, fileName);
                // An existing file makes the new name start with Time in yyyy-MM-dd HHmmss form,
                // so a second work with the same name sits beside the first.
                if (File.Exists(fileFullPath))//修复同名文件被覆盖的情况
                {
                    fileName = Program.StampToTime(Time).ToString("yyyy-MM-dd HHmmss") + fileName;
                    fileFullPath = Path.Combine(dir, fileName);
                }
                // Anything Program.Down throws reaches the catch below, which queues this song for
                // Retry.
                Program.Down(fileFullPath, DownUrl);//下载到用户运行目录

                // Song does not override Equals, so only this same instance is removed. The list is
                // shared by the threads of DownloadAsync, so it is locked.
                lock (exList)
                {
                    exList.Remove(this);//下载完成后移除想要重试的列表
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Program.WriteTxt(e.Message, true);
                
                //下载中断,把该歌曲加入重试列表,已在列表中(重试时再次失败)则不重复加入
                lock (exList)
                {
                    if (!exList.Contains(this))
                    {
                        exList.Add(this);
                    }
                }
            }
        }

        /// <summary>
        /// 由歌手名得到运行目录下的歌手目录
        /// </summary>
        private static string SingerDirectory(string singerName)
        {
            // Invalid file characters are removed from the name first; a null name makes the run
            // directory itself the target.
            string folderName = singerName == null ? null : Program.RemoveInvalidFile(singerName);
            string dir = Path.Combine(Environment.CurrentDirectory, folderName ?? "");
            string baseDir = Path.GetFullPath(Environment.CurrentDirectory).TrimEnd(Path.DirectorySeparatorChar);
            string fullDir = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar);
            // The full path must equal the run directory or lie under it, compared without case.
            // Any name that resolves elsewhere throws IOException, which Download's catch turns
            // into a retry entry.
            if (!fullDir.Equals(baseDir, StringComparison.OrdinalIgnoreCase)
                && !fullDir.StartsWith(baseDir + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException(String.Format("歌手目录不在运行目录内:{0}", singerName));
            }
            return dir;
        }

        /// <summary>
        /// 异步下载
        /// </summary>
        public void DownloadAsync()
        {
            // Returns at once; the thread's outcome shows only in exList and the log.
            Thread down = new Thread(new ThreadStart(Download));
            down.Start();
        }

        /// <summary>
        /// 尝试修复此前由于错误(时间戳为0,无法解析等),而无法下载的歌曲
        /// 自动加入,无法人工操作
        /// </summary>
        public static int Retry()
        {
            if (exList.Count == 0)//如果重试列表为空则跳过
            {
                return 0;
            }
            Console.WriteLine("正在重新下载出错的歌曲,共{0}首", exList.Count);
            Program.WriteTxt(String.Format("正在重新下载出错的歌曲,共{0}首", exList.Count), true);
            Song[] songs = new Song[exList.Count];
            for (int i = 0; i < exList.Count; i++)
            {
                songs[i] = exList[i];
            }
            //在foreach 里面删除列表会出错,所以使用临时变量
            foreach (var item in songs)
            {
                // Songs that succeed leave exList, and songs that fail again stay in it once each.
                item.Download();
            }
            // Returns how many songs still fail after this pass, or 0 from the early return when
            // nothing was queued.
            return exList.Count;
        }
    }


}
