/*
 * Models one singer by uid and name, reads the singer's homepage reply through the cgi query URL,
 * and turns the works in it into Song objects. The fetching constructors store the reply in Src,
 * reject replies that carry the error marker or lack "ok", and set MaxTimeStamp through GetTime.
 * SongList starts empty. GetAll requests CGI pages start=1, 2, 3… (num=8 each) to fill SongList,
 * and DownloadAll downloads each entry. Monit is the polling path: it refreshes Src and compares
 * the newest time with MaxTimeStamp. On a newer work it hands over to DownloadNew, then appends a
 * SQL row to song.sql and calls Song.Retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
namespace KgHelper
{
    [Serializable()]
    public class Singer
    {
        /// <summary>
        /// Appending a uid gives a first-page query (start=1, num=8). The constructors and Monit
        /// fill Src from it, so GetTime and DownloadNew only see the works in that first reply.
        /// </summary>
        public const string cgi = "https://cgi.kg.qq.com/fcgi-bin/kg_ugc_get_homepage?jsonpCallback=callback_0&inCharset=GB2312&outCharset=utf-8&g_tk=5381&g_tk_openkey=5381&type=get_uinfo&start=1&num=8&touin=&share_uid=";
        public const string URL = "https://node.kg.qq.com/personal?uid=";
        //cgi为API地址,URL为该歌手的个人地址

        public static string[] CGI = new string[]
        {   "https://cgi.kg.qq.com/fcgi-bin/kg_ugc_get_homepage?jsonpCallback=callback_0&inCharset=GB2312&outCharset=utf-8&g_tk=5381&g_tk_openkey=5381&type=get_uinfo&start=",//翻页查询前段
            "&num=8&touin=&share_uid=" };//翻页查询后段

        private String uid;//唯一ShareID
        private String name;//名字
        /// <summary>
        /// Unix seconds, where 0 means no time was found. Monit compares each new reply against it,
        /// and DownloadNew overwrites it with the newest time in Src.
        /// </summary>
        private int maxTimeStamp;//最新作品发布时间戳
        public string Uid { get => uid; set => uid = value; }
        public string Name { get => name; set => name = value; }
        public int MaxTimeStamp { get => maxTimeStamp; set => maxTimeStamp = value; }

        /// <summary>
        /// 由Unix时间戳转换而来的标准时间
        /// </summary>
        public DateTime MaxTime
        {
            get
            {
                // Converted on every read, so it follows MaxTimeStamp after DownloadNew changes
                // it.
                return Program.StampToTime(MaxTimeStamp);
            }

        }



        /// <summary>
        /// Only the two fetching constructors create it. After the parameterless constructor it
        /// stays null until SongList is assigned, and Count and GetAll need it non-null.
        /// </summary>
        private List<Song> songList;//该歌手的所有作品

        public List<Song> SongList { get => songList; set => songList = value; }

        /// <summary>
        /// Replaced by each constructor, GetAll and Monit. GetTime and DownloadNew parse whatever
        /// reply was stored last, so Monit refreshes it before calling them.
        /// </summary>
        String src;//CGI返回的信息
        public string Src { get => src; set => src = value; }

        /// <summary>
        /// Holds the ugclist parts of every page joined together by GetAll; it is untouched if
        /// GetAll returns early.
        /// </summary>
        String srcPP;//第二次查询CGI返回的信息
        public string SrcPP { get => srcPP; set => srcPP = value; }

        /// <summary>
        /// 导出摘要,格式为UID:Name
        /// </summary>
        public String Export
        {
            get
            {
                // Same uid:name shape that Parse splits, so exported lines can be read back
                // through FromFile.
                return String.Format("{0}:{1}", Uid, Name);
            }
        }

        /// <summary>
        /// 作品数
        /// </summary>
        public int Count
        {
            get
            {
                return songList.Count;
            }

        }

        /// <summary>
        /// 由歌手Uid获取歌手基本信息
        /// </summary>
        /// <param name="uid">Uid</param>
        public Singer(String uid)
        {
            Console.Write("正在获取歌手信息:");
            Uid = uid;

            Src = Program.Get(cgi + Uid, 600000);
            // A reply is accepted only if it lacks the error marker and contains "ok". An empty
            // reply therefore also throws, with the reply text and uid in the message.
            if (Src.Contains("参数错误") || !Src.Contains("ok"))//检查网络连接
            {
                throw new Exception(String.Format("{0}\nuid:{1}\n请检查网络连接以及输入的uid是否正确", Src, Uid));
            }
            // Takes the text between the nickname key and the following sCityId key, so it relies
            // on that exact field order and spacing in the reply.
            Name = Program.GetMiddleText(Src, "\"nickname\": \"", "\", \"sCityId");//获取用户名
            Name = Program.RemoveInvalidFile(Name);//移除保存时非法的字符

            // Passing 0 means a reply with no readable times leaves MaxTimeStamp at 0.
            MaxTimeStamp = GetTime(0);
            Console.WriteLine("{0}\t最新作品发布时间:{1}", Name, Program.StampToTime(MaxTimeStamp));//打印歌手基本信息
            SongList = new List<Song>();
        }

        /// <summary>
        /// 从文本文件索引中构建歌手(uid:name)
        /// 优势:不必访问cgi查询歌手再构建,节省HTTP访问时间,减少访问CGI次数,防止IP被封
        /// 劣势:必须构建大量Singer对象再检索较快,而构建第一个Singer对象时必须等待1s
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="n"></param>
        public Singer(String uid, String n)
        {
            Console.Write("正在获取歌手信息:");
            Uid = uid;
            // The name comes from the caller instead of the reply; only the times are still read
            // from Src.
            Name = Program.RemoveInvalidFile(n);

            Src = Program.Get(cgi + Uid, 600000);
            if (Src.Contains("参数错误") || !Src.Contains("ok"))//检查网络连接
            {
                throw new Exception(String.Format("{0}\nuid:{1}\n请检查网络连接以及输入的uid是否正确", Src, Uid));
            }
            MaxTimeStamp = GetTime(0);
            Console.WriteLine("{0}\t最新作品发布时间:{1}", Name, Program.StampToTime(MaxTimeStamp));
            SongList = new List<Song>();

        }
        public Singer()
        { }

        /// <summary>
        /// 解析歌手UID,并构建一个歌手对象
        /// </summary>
        /// <param name="s">唯一识别码,支持完整URL</param>
        /// <returns></returns>
        public static Singer Parse(String s)
        {
            // A string ending in personal?uid=abc gives "abc" through GetRightText; a bare "abc"
            // or "abc:Name" is used unchanged.
            String UID = s.Contains("personal?uid=") ? Program.GetRightText(s, "personal?uid=") : s;//匹配歌手Uid字符串

            // "abc:Name" splits into inf[0]="abc" and inf[1]="Name". Text after a second colon is
            // ignored, and "abc:" gives an empty name.
            if (UID.Contains(":"))//严格识别 形如  uid:name 的字符串
            {
                String[] inf = UID.Split(':');
                return new Singer(inf[0], inf[1]);
            }
            else
                return new Singer(UID);
        }

        /// <summary>
        /// 从文件中构建一个歌手清单
        /// </summary>
        /// <param name="path">文本文件完整路径</param>
        /// <returns></returns>
        public static List<Singer> FromFile(String path)
        {
            List<Singer> result = new List<Singer>();
            String[] kgResult = File.ReadAllLines(path, Encoding.Default);

            foreach (var item in kgResult)
            {
                // Any line containing '/' is skipped, so full personal URLs in a file are skipped
                // too even though Parse accepts them. File entries must be a bare uid or uid:name.
                if (item.Trim()=="" || item.Contains("/"))//jump comments and blank line
                {
                    continue;
                }
                // Each Parse makes a network request, and a rejected uid throws out of FromFile,
                // so one bad line ends the whole read.
                result.Add(Parse(item));
            }

            return result;
        }

        public override string ToString()
        {
            return String.Format("{0}\t{1}\t最新作品发布时间:{2}", Uid, Name, MaxTime);
        }

        /// <summary>
        /// 获取该歌手全部的作品列表
        /// </summary>
        public void GetAll()
        {
            // This request only checks that the singer has any shareid at all; the works
            // themselves come from the paged loop below.
            Src = Program.Get(cgi + Uid, 600000);
            if (!Src.Contains("shareid"))
            {
                return;
            }
            else
            {
                Console.Write("获取{0}的所有作品信息:", Name);

                String kgResult = null;//临时字符串
                //接口每次返回8首作品,需要翻页查询

                int page = 1;
                while (true)
                {
                    // Example: page 3 builds CGI[0] + "3" + CGI[1] + uid, which asks for
                    // start=3&num=8 for this uid.
                    String s = String.Format("{0}{1}{2}{3}", Singer.CGI[0], page, Singer.CGI[1], Uid);

                    s = Program.Get(s, 600000);

                    if (!s.Contains("shareid"))
                    {
                        // The first page whose reply has no shareid ends the loop, so an empty
                        // page marks the end of the list.
                        break;
                    }

                    //为了保证正常读取,对拼接的字符串前端 进行修剪,保证读取出的内容时 ugclist": [........ 这种形式
                    kgResult += s.Substring(s.IndexOf("ugclist"));
                    page++;
                }
                //-----------将对返回的信息进行简单处理--------
                SrcPP = kgResult;//为了查看信息作用

                // Each pattern takes the value between a key and the key that follows it, so the
                // two arrays line up only while every work has both fields in the same order.
                String[] shareid = Program.GetMiddleTextMultiple(SrcPP, "shareid\": \"", "\", \"stralbumid");//从接口获取ShareiD列表
                String[] songName = Program.GetMiddleTextMultiple(SrcPP, "title\": \"", "\", \"ugcmask");//从接口获取songName列表

                for (int i = 0; i < shareid.Length; i++)
                {
                    // Entries are appended, so calling GetAll twice puts each work into SongList
                    // twice.
                    SongList.Add(new Song(shareid[i], Name, songName[i]));
                }

                Console.WriteLine("共有{0}首作品", SongList.Count);
            }
        }

        /// <summary>
        ///点击该歌手的下载,将对该歌手的所有作品进行下载
        /// </summary>
        public void DownloadAll()
        {
            // An empty list only prints a message; the loop below then has nothing to do.
            if (SongList.Count == 0)
            {
                Console.WriteLine("{0}没有任何作品", Name);
            }
            Console.WriteLine("开始下载{0}的所有作品", Name);
            foreach (var item in SongList)
            {
                // Download catches its own errors and queues failures in Song.exList, so one
                // failed work does not stop the rest.
                item.Download();
            }
            Console.WriteLine("下载完成");
        }

        /// <summary>
        /// Static, so it is shared by all singers; Monit's finally raises it on every poll, whether
        /// or not the poll succeeded.
        /// </summary>
        public static int count = 1;//轮询计数

        /// <summary>
        /// 监视该歌手作品发布情况
        /// 当询问CGI没有返回新作品发布的时间戳(1分钟/次)
        /// 时,不会搜索出作品的链接,从而节省带宽,防止IP被ban
        /// </summary>
        /// <returns>如果发现新作品返回新作品</returns>
        public Song Monit()
        {
            try
            {
                Src = Program.Get(cgi + Uid, 600000);//更新CGI请求

                // Passing the current MaxTimeStamp means a parse exception keeps the old value and
                // reports nothing new. A reply with no times gives 0, which is also not newer.
                int newTime = GetTime(MaxTimeStamp);//查看最新的作品发布时间戳
                // Example: MaxTimeStamp 1000 and newest time 1060 mean a new work. DownloadNew
                // then sets MaxTimeStamp to 1060, so the next poll sees no change.
                if (newTime > MaxTimeStamp)//时间戳不变代表没有新作品
                {
                    Console.WriteLine(DateTime.Now + "发现新作品,准备下载");
                    Program.Beep();

                    Song result = DownloadNew(MaxTimeStamp);//发现新作品则下载新作品
                    Console.WriteLine("下载完成:{0},目前最新作品发布时间为:{1}", result.Title, MaxTime);

                    // Only the returned song's row is written here; rows for further new works
                    // were written inside DownloadNew.
                    File.AppendAllText("song.sql", result.SQL, Encoding.Default);//记录作品SQL
                    Song.Retry();//尝试重下之前出现错误的歌曲
                    return result;
                }
                else
                {
                    return null;
                }


            }
            catch (Exception e)
            {
                // Any failure, including one rethrown by DownloadNew, is logged and becomes a null
                // result, so a polling caller can keep going.
                Program.WriteTxt(e.Message, true);
                Song.Retry();
                return null;
            }
            finally
            {
                // Runs on every path, including the plain null return, so count tracks every call.
                Program.Collect();
                count++;
            }
        }

        /// <summary>
        /// 获取该歌手最新的发布作品时间
        /// </summary>
        /// <param name="protectedTime">保护时间,防止链接发生错误导致提出异常,
        /// 如果不指定保护时间,当出现意料之外的情况时,返回0,
        /// 代表该歌手从未发送新作品,可传入时间戳防止出现异常时判定错误</param>
        /// <returns>最新作品的发布时间戳</returns>
        public int GetTime(int protectedTime)
        {
            try
            {
                // Collects every value between the time key and the title key in Src. The largest
                // is returned, so times 1000, 1060 and 990 give 1060.
                String[] time = Program.GetMiddleTextMultiple(Src, "time\": ", ", \"title");
                if (time.Length == 0)
                {
                    // With no time values this returns 0 rather than protectedTime.
                    return 0;
                }
                protectedTime = Program.ArrayMax(Program.StringArrayToInt(time));

            }
            catch (Exception e)
            {
                // Parse errors are logged and swallowed, so the caller gets protectedTime instead
                // of an exception.
                Console.WriteLine(e.Message);
                Program.WriteTxt(e.Message, true);

            }

            return protectedTime;

        }

        /// <summary>
        /// 对于比时间戳晚发布的新作品,进行下载
        /// </summary>
        /// <param name="t0"> 下载时间戳比t0晚的作品 </param>
        public Song DownloadNew(int t0)
        {
            try
            {

                // ShareID and Time come from the same reply and are matched by index, so Time[i]
                // is the publish time of ShareID[i].
                String[] ShareID = Program.GetMiddleTextMultiple(Src, "shareid\": \"", "\", \"stralbumid");//ShareID
                int[] Time = Program.StringArrayToInt(Program.GetMiddleTextMultiple(Src, "time\": ", ", \"title"));
                MaxTimeStamp = Program.ArrayMax(Time);//最大发布时间戳
                // Entries are checked in response order, and each one newer than t0 is downloaded.
                // The first of them is returned for Monit to record; the others' rows are
                // recorded here.
                Song result = null;
                // Only the first four entries are examined. With t0 1000 and times 1060, 1030,
                // 900, entries 0 and 1 are downloaded, and entry 0 is returned.
                if (Time[0] > t0)
                {
                    result = new Song(ShareID[0], Name);
                    result.Download();
                }
                // The Length checks let replies with fewer than four entries pass without an index
                // error.
                if (Time.Length > 1 && Time[1] > t0)
                {
                    Song s = new Song(ShareID[1], Name);
                    s.Download();
                    if (result != null)
                    {
                        File.AppendAllText("song.sql", s.SQL, Encoding.Default);//记录作品SQL
                    }
                    result = result ?? s;
                }
                if (Time.Length > 2 && Time[2] > t0)
                {
                    Song s = new Song(ShareID[2], Name);
                    s.Download();
                    if (result != null)
                    {
                        File.AppendAllText("song.sql", s.SQL, Encoding.Default);//记录作品SQL
                    }
                    result = result ?? s;
                }
                if (Time.Length > 3 && Time[3] > t0)
                {
                    Song s = new Song(ShareID[3], Name);
                    s.Download();
                    if (result != null)
                    {
                        File.AppendAllText("song.sql", s.SQL, Encoding.Default);//记录作品SQL
                    }
                    result = result ?? s;
                }
                // If no entry is newer, a Song for entry 0 is returned without being downloaded,
                // so the result is null only when an exception escapes.
                return result ?? new Song(ShareID[0], Name);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Program.WriteTxt(e.Message, true);

                // Rethrown after logging so that Monit's catch handles it.
                throw;
            }
        }


    }


}
