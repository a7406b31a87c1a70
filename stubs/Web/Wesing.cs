// Stand-in handlers for the 全民K歌 hosts; any other host goes on to the scraped sites.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

namespace Stubs.Web
{
    public static partial class Sites
    {
        private static Reply RouteWesing(Uri u, NameValueCollection q, Catalog c)
        {
            string path = u.AbsolutePath;
            switch (u.Host)
            {
                case "cgi.kg.qq.com":
                    return path == "/fcgi-bin/kg_ugc_get_homepage" ? Homepage(q, c) : NotFound();
                case "node.kg.qq.com":
                    Work w = c.Work(q["s"] ?? q["shareid"] ?? q["ksongmid"]);
                    switch (path)
                    {
                        case "/play":
                            return PlayPage(w, c);
                        case "/cgi/fcgi-bin/fcg_get_play_url":
                            return w == null ? NotFound() : new Reply(200, "audio/mp4", Encoding.ASCII.GetBytes("stand-in media " + w.ShareId));
                        case "/cgi/fcgi-bin/fcg_lyric":
                            return Text("callback_0({\"code\":0,\"data\":{\"lyric\":\"" + Js(Lrc(w?.Lyric)) + "\"}})");
                    }
                    break;
            }
            return Scraped(u, q, c);
        }

        /// <summary>
        /// A user's homepage: 8 works a page from start (1 on), newest first; "key": "value"
        /// pairs with a space after each separator.
        /// </summary>
        private static Reply Homepage(NameValueCollection q, Catalog c)
        {
            string cb = q["jsonpCallback"] ?? "callback";
            User user = c.Users.FirstOrDefault(x => x.Uid == q["share_uid"]);
            if (user == null)
            {
                return Text(cb + "({\"code\": -1, \"message\": \"参数错误\", \"subcode\": -10030})");
            }
            List<Work> works = Catalog.Page(user.Works.OrderByDescending(w => w.Time).ToList(), Int(q["start"], 1), Int(q["num"], 8));
            return Text(cb + "({\"code\": 0, \"data\": {\"nickname\": \"" + Js(user.Nickname) + "\", \"sCityId\": \"0\", \"ugclist\": ["
                + string.Join(", ", works.Select(w => string.Format("{{\"time\": {0}, \"title\": \"{1}\", \"ugcmask\": {2}, \"shareid\": \"{3}\", \"stralbumid\": \"\"}}",
                    w.Time, Js(w.Title), w.Mv ? 1 : 0, w.ShareId)))
                + "], \"ugc_total_count\": " + user.Works.Count + "}, \"message\": \"ok\", \"subcode\": 0})");
        }

        /// <summary>A work's play page, its data in window.__DATA__; no playurl for an unknown id.</summary>
        private static Reply PlayPage(Work w, Catalog c)
        {
            if (w == null)
            {
                return Text("<html><head><title>全民K歌</title></head><body>作品不存在</body></html>");
            }
            string media = Js("https://node.kg.qq.com/media/" + w.ShareId + (w.Mv ? ".mp4" : ".m4a") + "?vkey=1&fromtag=46");
            string data = w.NoPlayUrl ? "\"ctime\":" + w.Time + ",\"f_lat\":\"0\",\"shareNick\":\"" + Js(c.OwnerOf(w).Nickname) + "\"};"
                : string.Format("\"ctime\":{0},\"f_lat\":\"0\",\"file_mid\":\"{1}\",\"play_num\":{2},\"playurl\":\"{3}\",\"playurl_video\":\"{4}\",\"shareNick\":\"{5}\"}};",
                    w.Time, w.ShareId, w.PlayNum, w.Mv ? "" : media, w.Mv ? media : "", Js(c.OwnerOf(w).Nickname));
            return Text("<html><head><meta itemprop=\"name\" content=\"" + w.Title + "\" />\n<meta itemprop=\"image\" content=\"https://node.kg.qq.com/cover/"
                + w.ShareId + ".jpg\" />\n</head><body><script>window.__DATA__ = {\"detail\":{" + data + "</script></body></html>");
        }
    }
}
