// Stand-in handlers: each answers in the shape that its adapter's markers read, from the catalog.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace Stubs.Web
{
    public static partial class Sites
    {
        private static readonly string[] MediaTypes = { ".mp3", ".m4a", ".mp4", ".wma" };

        public static Reply Route(Uri u, Catalog c)
        {
            NameValueCollection q = HttpUtility.ParseQueryString(u.Query);
            string path = u.AbsolutePath;
            string stem = Path.GetFileNameWithoutExtension(path);
            if (MediaTypes.Contains(Path.GetExtension(path)))
            {
                // The media body is a short ASCII text naming the id, served as audio/mpeg
                // whatever the extension, unlike the real hosts, which return the audio data
                // itself.
                return c.Knows(stem) ? new Reply(200, "audio/mpeg", Encoding.ASCII.GetBytes("stand-in media " + stem)) : NotFound();
            }
            if (path.StartsWith("/cover/") || path.StartsWith("/images/"))
            {
                // Likewise a cover is a short ASCII text labelled image/jpeg, not image data.
                return c.Knows(stem) ? new Reply(200, "image/jpeg", Encoding.ASCII.GetBytes("stand-in cover " + stem)) : NotFound();
            }
            switch (u.Host)
            {
                case "music-search.example":
                case "music-api.example":
                case "player-api.example":
                case "yinle.rzzkk520.cn":
                case "guozhivip.com":
                    return Meting(q, c, u.Host);
                case "myhkw.cn":
                    return Myhkw(path, q, c, u.Host);
                case "api88.net":
                    Song s = c.Song(q["id"]);
                    return Text(string.Format("{{\"code\":{0},\"url\":\"{1}\",\"pic\":\"\"}}", s == null ? 404 : 200, s == null ? "" : "https://api88.net/media/tencent/" + s.Id + ".m4a"));
                case "search.kuwo.cn":
                    return KuwoSearch(q, c);
                case "artistpicserver.kuwo.cn":
                    return Text(c.Song(q["rid"]) == null ? "NO_PIC" : "http://artistpicserver.kuwo.cn/cover/" + q["rid"] + ".jpg");
                case "antiserver.kuwo.cn":
                    return Text(c.Song(q["rid"]) == null ? "res not found" : "https://antiserver.kuwo.cn/media/kuwo/" + q["rid"] + ".mp3");
                case "m.kuwo.cn":
                    return KuwoLyric(q, c);
            }
            return RouteWesing(u, q, c);
        }

        public static Reply Text(string s)
        {
            return new Reply(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(s));
        }

        public static Reply NotFound()
        {
            return new Reply(404, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<h1>404 Not Found</h1>"));
        }

        /// <summary>JSON string content with escaped slashes, quotes and line breaks.</summary>
        public static string Js(string s)
        {
            return (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("/", "\\/").Replace("\n", "\\n");
        }

        public static int Int(string s, int fallback)
        {
            return int.TryParse(s, out int i) ? i : fallback;
        }

        public static string Lrc(string[] lines)
        {
            return string.Join("\n", lines ?? new string[0]);
        }

        /// <summary>
        /// The music API proxies: types search, playlist, url, pic and lyric for one source.
        /// </summary>
        private static Reply Meting(NameValueCollection q, Catalog c, string host)
        {
            string source = q["source"];
            Song s = c.Song(q["id"]);
            string body;
            switch (q["types"])
            {
                case "search":
                    bool quoted = source != "netease" && source != "xiami";
                    bool urlFirst = source == "kugou" || source == "baidu";
                    body = "[" + string.Join(",", Catalog.Page(c.Find(q["name"]), Int(q["pages"], 1), Int(q["count"], 20)).Select(x =>
                    {
                        string id = quoted ? "\"" + x.Id + "\"" : x.Id;
                        string pic = "\"pic_id\":\"" + x.Id + "\"", url = "\"url_id\":" + id;
                        return string.Format("{{\"id\":{0},\"name\":\"{1}\",\"artist\":[\"{2}\"],\"album\":\"{3}\",{4},{5},\"lyric_id\":{0},\"source\":\"{6}\"}}",
                            id, Js(x.Name), Js(x.Artist), Js(x.Album), urlFirst ? url : pic, urlFirst ? pic : url, source);
                    })) + "]";
                    break;
                case "playlist":
                    Playlist p = c.Playlists.FirstOrDefault(x => x.Id == q["id"]);
                    IEnumerable<Song> songs = p == null ? new Song[0] : p.Songs.Select(c.Song);
                    body = "{\"playlist\":{\"id\":" + Js(q["id"]) + ",\"tracks\":[" + string.Join(",", songs.Select(x => string.Format(
                        "{{\"name\":\"{0}\",\"id\":{1},\"pst\":0,\"ar\":[{{\"id\":1,\"name\":\"{2}\",\"tns\":[]}}],\"al\":{{\"id\":1,\"name\":\"{3}\",\"picUrl\":\"{4}\",\"tns\":[]}},\"vd\":0}}",
                        Js(x.Name), x.Id, Js(x.Artist), Js(x.Album), Js("https://" + host + "/cover/" + x.Id + ".jpg")))) + "]}}";
                    break;
                case "url":
                    bool dead = s == null || (source == "tencent" && s.QqFirstLinkDead);
                    body = string.Format("{{\"url\":\"{0}\",\"size\":{1},\"br\":320}}", dead ? "" : Js("https://" + host + "/media/" + source + "/" + s.Id + ".mp3"), dead ? 0 : 1024);
                    break;
                case "pic":
                    string cover = s == null ? "" : Js("https://" + host + "/cover/" + s.Id + ".jpg");
                    body = source == "baidu" ? "{\"img\":\"" + cover + "\",\"have_mv\":0}" : "{\"url\":\"" + cover + "\"}";
                    break;
                case "lyric":
                    body = "{\"lyric\":\"" + Js(Lrc(s?.Lyric)) + "\",\"tlyric\":\"\"}";
                    break;
                default:
                    return NotFound();
            }
            return Text((q["callback"] ?? "callback") + "(" + body + ")");
        }

        /// <summary>The Migu proxy: api/web as Meting, musicUrl and musicPic by redirect, musicLyric.</summary>
        private static Reply Myhkw(string path, NameValueCollection q, Catalog c, string host)
        {
            Song s = c.Song(q["songId"] ?? q["picId"]);
            switch (path)
            {
                case "/api/web":
                    return Meting(q, c, host);
                case "/api/musicUrl":
                    return s == null ? NotFound() : new Reply(302, "text/html", new byte[0], "https://myhkw.cn/media/migu/" + s.Id + ".mp3");
                case "/api/musicPic":
                    return s == null ? NotFound() : new Reply(302, "text/html", new byte[0], "https://myhkw.cn/cover/" + s.Id + ".jpg");
                case "/api/musicLyric":
                    return Text((q["callback"] ?? "callback") + "({\"lyric\":\"" + Js(Lrc(s?.Lyric)) + "\",\"br\":128})");
            }
            return NotFound();
        }

        /// <summary>Kuwo's r.s: single-quoted keys, pn counted from 0, rn a page.</summary>
        private static Reply KuwoSearch(NameValueCollection q, Catalog c)
        {
            List<Song> page = Catalog.Page(c.Find(q["all"]), Int(q["pn"], 0) + 1, Int(q["rn"], 20));
            return Text("{'TOTAL':'" + page.Count + "','abslist':[" + string.Join(",", page.Select(s => string.Format(
                "{{'AAINFO':'','ALBUM':'{0}','ALBUMID':'0','ARTIST':'{1}','ARTISTID':'0','MUSICRID':'MUSIC_{2}','MUTI_VER':'0','NAME':'{3}','NEW':'0','tpay':'0'}}",
                s.Album, s.Artist, s.Id, s.Name))) + "]}");
        }

        /// <summary>Kuwo's lyric: each LRC line as lineLyric with its time in seconds.</summary>
        private static Reply KuwoLyric(NameValueCollection q, Catalog c)
        {
            Song s = c.Song(q["musicId"]);
            if (s == null)
            {
                return Text("{\"data\":null,\"status\":404}");
            }
            StringBuilder list = new StringBuilder();
            foreach (string line in s.Lyric)
            {
                int close = line.IndexOf(']');
                string[] t = line.Substring(1, close - 1).Split(':');
                double seconds = int.Parse(t[0]) * 60 + double.Parse(t[1], CultureInfo.InvariantCulture);
                list.AppendFormat(CultureInfo.InvariantCulture, "{0}{{\"lineLyric\":\"{1}\",\"time\":\"{2:0.00}\"}}", list.Length == 0 ? "" : ",", Js(line.Substring(close + 1)), seconds);
            }
            return Text("{\"data\":{\"lrclist\":[" + list + "]},\"status\":200}");
        }
    }
}
