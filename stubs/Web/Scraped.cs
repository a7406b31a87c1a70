// Stand-in handlers for the scraped sites: search pages and play pages in the shape that each
// adapter's markers read, 10 hits a page where the site pages, from the catalog.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;

namespace Stubs.Web
{
    public static partial class Sites
    {
        private const int Size = 10;

        private static Reply Scraped(Uri u, NameValueCollection q, Catalog c)
        {
            string path = Uri.UnescapeDataString(u.AbsolutePath);
            string[] seg = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            string id = System.IO.Path.GetFileNameWithoutExtension(path);
            Song s = c.Song(id);
            string page = (q["p"] ?? q["page"] ?? q["pages"] ?? "1").Replace(".html", "");
            switch (u.Host + (seg.Length > 0 ? "/" + seg[0] : ""))
            {
                case "www.banzouzhongguo.com/index.php":
                    if (path.StartsWith("/index.php/dance/so/"))
                    {
                        return Rows(c, q["key"], page, Size, x => "<tr><td><div class=\"search-number\"><span>" + x.Id + "</span></div></td><td><div class=\"search-name\"><span><a href=\"/index.php/dance/play/"
                            + x.Id + "\" target=\"p\">" + x.Name + "</a></span></div></td><td><div class=\"search-price\">免费</div></td></tr>\n");
                    }
                    return Page(s, () => "<audio src=\"http://www.banzouzhongguo.com/media/" + s.Id + ".mp3\" controls=\"controls\"></audio>");
                case "www.beva.com/newApi":
                    if (seg[1] == "searchItemList")
                    {
                        return Text(q["callback"] + "({\"data\":{\"list\":[" + string.Join(",", c.Find(q["name"]).Select(x => string.Format(
                            "{{\"id\":\"{0}\",\"title\":\"{1}\",\"tag\":\"儿歌\",\"album\":\"{2}\",\"url_id\":\"{0}\",\"img_url\":\"{3}\",\"img_murl\":\"\",\"link\":\"{4}\",\"vip\":\"{5}\"}}",
                            x.Id, Js(x.Name), Js(x.Album), Js("http://www.beva.com/cover/" + x.Id + ".jpg"), Js("/kan/" + x.Id + ".html"), x.Vip ? "Y" : "N"))) + "]}})");
                    }
                    s = c.Song(q["vid"]);
                    return Text(q["callback"] + (s == null ? "({\"code\":1,\"data\":{}})" : "({\"code\":0,\"data\":{\"high\":\"" + Js("http://www.beva.com/media/" + s.Id + ".mp4") + "\"}})"));
                case "www.beva.com/kan":
                    return Page(s, () => "<script>var info = [{\"vid\":\"" + s.Id + "\"},{}];</script>");
                case "www.dj169.com/search":
                    return Rows(c, q["key"], page, Size, x => "<li><input type=\"checkbox\" value=\"" + x.Id + "\" /><p><a href=\"/dj/" + x.Id + ".html\" target=\"p\"><span>"
                        + x.Id + ".</span>" + x.Name + "</a></p><p><a href=\"/u/1\" target=\"u\">" + x.Artist + "</a></p><em><i>播放</i></em></li>\n");
                case "www.dj169.com/dj":
                    return Page(s, () => "<script>var danceFilePath = \"https://www.dj169.com/media/" + s.Id + ".mp3\",wname = \"" + s.Name + "\";</script>");
                case "www.5nd.com/ting":
                    return Page(s, () => "<div class=\"_album\"><img src=\"http://www.5nd.com/cover/" + s.Id + ".jpg\" width=\"100\" /></div><div><script>var urlht = \"2020/" + s.Id + ".mp3\";</script></div>");
                case "mp3.flash127.com/sou":
                    return Rows(c, seg[1], id, Size, x => "<li><input type=\"checkbox\" class=\"check\" value=\"" + x.Id + "\"> " + x.Artist + " - " + x.Name
                        + "<a href=\"/play/" + x.Id + ".html\" class=\"m_z\" target=\"play\">播放</a></li>\n");
                case "mp3.flash127.com/play":
                    string media = "http://mp3.flash127.com/media/" + s?.Id + ".mp3";
                    return Page(s, () => "<img src=\"/qr/" + s.Id + ".png\" class=\"qrcode\" />\n<script>var song = {\"url\":\"" + Js(media) + "\",\"url2\":\"\"};\nnew Player({ src : \"" + media + "\", auto: true });</script>");
                case "www.htqyy.com/home":
                    return Rows(c, q["wd"], "1", int.MaxValue, x => "<li class=\"musicItem\"><span class=\"title\"><a href=\"" + x.Id + "\" target=\"play\" title=\"" + x.Name + "\" sid=\"" + x.Id + "\">"
                        + x.Name + "</a></span><span class=\"artist\"><a href=\"/artist/1\" title=\"" + x.Artist + "\" target=\"_blank\">" + x.Artist + "</a></span><span class=\"album\"><a href=\"/album/1\" title=\""
                        + x.Album + "\" target=\"_blank\">" + x.Album + "</a></span><a href=\"https://www.itingwa.com/u/" + x.Id + "\" >uploader</a><a class=\"add\">加入列表</a></li>\n");
                case "www.itingwa.com/u":
                    return Page(s, () => "<div class=\"user\"><img src=\"https://www.itingwa.com/cover/" + s.Id + ".jpg\" width=\"100\" /></div>");
                case "www.itingwa.com/listen":
                    return Page(s, () => "<div id=\"player\" init-data=\"https://www.itingwa.com/media/" + s.Id + ".mp3\"></div>");
                case "so.itingwa.com":
                    return Rows(c, q["k"], page, Size, x => "<tr><td><a href=\"https://www.itingwa.com/listen/" + x.Id + "\" target=\"listen\">" + x.Name + "</a></td><td><a href=\"https://so.itingwa.com/?c=index&k="
                        + x.Artist + "\">" + x.Artist + "</a></td><td><a href=\"https://www.itingwa.com/u/" + x.Id + "\" ><img src=\"https://www.itingwa.com/cover/" + x.Id + ".jpg\" width=\"20\" height=\"20\" /></a></td></tr>\n");
                case "www.0dutv.com/include":
                    return Rows(c, q["key"], page, Size, x => "<li class=\"item\"><input type=\"checkbox\" id=\"songid\" did='" + x.Id + "'><i>" + x.Id + "</i><span class=\"name\"><a href=\"/play/" + x.Id
                        + ".html\" target=\"play\">" + x.Name + "</a></span><span class=\"singer\"><a href=\"/singer/1.html\" target=\"singer\">" + x.Artist + "</a></span></li>\n");
                case "www.0dutv.com/play":
                    return Page(s, () => "<img src=\"cover/" + s.Id + ".jpg\" width=\"120\" />\n<audio src=\"https://www.0dutv.com/media/" + s.Id + ".mp3\" controls></audio>");
                case "www.missevan.com/sound":
                    if (seg[1] == "getsearch")
                    {
                        return Text("{\"success\":true,\"info\":{\"Datas\":[" + string.Join(",", Catalog.Page(c.Find(q["s"]), Int(page, 1), Int(q["page_size"], 30)).Select(x => string.Format(
                            "{{\"soundstr\":\"{0}\",\"username\":\"{1}\",\"id\":\"{2}\",\"front_cover\":\"{3}\",\"video\":false,\"view_count\":1,\"view_count_formatted\":\"1\"}}",
                            x.Name, x.Artist, x.Id, Js("https://www.missevan.com/cover/" + x.Id + ".jpg")))) + "]}}");
                    }
                    s = c.Song(q["soundid"]);
                    return Text(s == null ? "{\"success\":false,\"info\":\"声音不存在\"}" : "{\"success\":true,\"info\":{\"sound\":{\"id\":" + s.Id + ",\"soundurl\":\"" + Js("https://www.missevan.com/media/" + s.Id + ".mp3") + "\",\"soundstr\":\"" + s.Name + "\"}}}");
                case "baidu.9ku.com/song":
                    return Rows(c, q["key"], "1", int.MaxValue, x => "<li><input  style=\"display:none\" type=\"checkbox\" value=\"" + x.Id + "@\" name=\"chk\" /><a class=\"songName\" href=\"http://www.9ku.com/play/" + x.Id + ".htm\">"
                        + x.Name + "</a><a href=\"http://www.9ku.com/geshou/1.htm\" class=\"singerName\" target=\"_blank\"> " + x.Artist + " </a><a href=\"http://www.9ku.com/mv/" + x.Id + ".htm\" class=\"mv\">MV</a></li>\n");
                case "so.1ting.com/song":
                    return Text("{\"results\":[" + string.Join(",", Catalog.Page(c.Find(q["q"]), Int(page, 1), Int(q["size"], 20)).Select(x => string.Format(
                        "{{\"singer_name\":\"{3}\",\"singer_alias\":\"\",\"song_name\":\"{0}\",\"song_id\":\"{1}\",\"album_id\":\"1\",\"album_name\":\"{2}\",\"album_published\":\"2020\",\"pic_id\":\"{1}\",\"url_id\":\"{1}\"}}",
                        Js(x.Name), x.Id, Js(x.Album), Js(x.Artist)))) + "]}");
                case "h5.1ting.com/touch":
                    if (seg[2] == "song")
                    {
                        s = c.Song(q["ids"]);
                        return Text(s == null ? "[]" : "[{\"song_id\":\"" + s.Id + "\",\"song_filepath\":\"" + Js("/2020/" + s.Id + ".wma") + "\",\"singer_name\":\"" + Js(s.Artist) + "\",\"album_cover\":\"" + Js("//h5.1ting.com/cover/" + s.Id + ".jpg") + "\"}]");
                    }
                    return Text("{\"lyric_content\":\"" + Lrc(s?.Lyric).Replace("\n", "\r\n") + "\",\"lyric_lock\":0}");
                case "www.uiu.cc/search":
                    return Rows(c, seg[5], seg[3], Size, x => "<tr><td>《<a title=\"" + x.Name + "\" href=\"/accompaniment/show/id/" + x.Id + "\" target=\"_blank\">" + x.Name + "</a>》 <a title=\"" + x.Artist
                        + "的所有伴奏\" href=\"/artist/1\">" + x.Artist + "</a></td><td><span class=\"play\"></span> 试听</td></tr>\n");
                case "www.uiu.cc/accompaniment":
                    s = c.Song(seg[3]);
                    return Text(s == null ? "{\"code\":404,\"msg\":\"not found\"}" : "{\"code\":0,\"data\":{\"photo\":\"" + s.Id + ".jpg\",\"cap\":\"\",\"url\":\"" + Js("preview/" + s.Id) + "\",\"accName\":\"" + Js(s.Name) + "\"}}");
                case "www.uiu.cc/preview":
                    return s == null ? NotFound() : new Reply(302, "text/html", new byte[0], "https://www.uiu.cc/media/" + s.Id + ".mp3");
                case "www.ydj8.com":
                    return Rows(c, q["search"], page, Size, x => "<li><span class=\"aleft\"><a href=\"/play/" + x.Id + ".html\" target=\"p\">" + x.Name + "</a></span><span class=\"aright\"><a href='/user/1'>"
                        + x.Artist + "</a></span><span class=\"time\">2020-01-01</span></li>\n");
                case "www.yymp3.com/search":
                    string word = q["key"];
                    Func<string, string> red = t => Regex.Replace(t, Regex.Escape(word ?? ""), m => "<font color=red>" + m.Value + "</font>", RegexOptions.IgnoreCase);
                    return Rows(c, word, page, Size, x => "<li><input type=checkbox name=id value=" + x.Id + "><div class=\"p3\"><a href=\"/Play/1/" + x.Id + ".htm\" target=\"_yymp3\">" + red(x.Name)
                        + "</a></div><div class=\"p4\"><a href=\"/Art/1.htm\" target=_blank>" + red(x.Artist) + "</a></div><div class=\"p5\"><a href=\"/Lrc/" + x.Id + ".htm\" target=_blank>歌词</a></div></li>\n");
                case "www.yymp3.com/Play":
                    return Page(s, () => "<script>var song = \"" + s.Name + "|" + s.Artist + "|new/2020/" + s.Id + ".wma|\";</script>");
                case "www.yinyueke.net":
                    return Rows(c, q["keyword"], page, Size, x => "<div class=\"item\"><span class=\"qr\">手机浏览器扫描下载</span><div class=\"thumb_t\"><a href=\"http://www.yinyueke.net/song/" + x.Id + ".html\">"
                        + (x.Artist == "" ? "" : x.Artist + " - ") + x.Name + "</a></div><div class=\"thumb\"><a href=\"#play\"><img src=\"http://www.yinyueke.net/cover/" + x.Id + ".jpg\"  /></a></div><span class=\"dl\"><a href=\"#\">下载</a></span></div>\n");
                case "www.yinyueke.net/song":
                    return Page(s, () => "<img src=\"http://qr.liantu.com/api.php?text=http://www.yinyueke.net/media/" + s.Id + ".mp3?attname=" + s.Id + ".mp3\" />");
            }
            if (u.Host == "so.5nd.com" && path.StartsWith("/s_"))
            {
                int last = path.LastIndexOf('_');
                return Rows(c, path.Substring(3, last - 3), path.Substring(last + 1), Size, x => "<li><i><input data-id=\"" + x.Id + "\" type=\"checkbox\" /></i><p><a href=\"/ting/" + x.Id + ".html\">" + x.Name
                    + "</a></p><p><a href=\"/singer/1.htm\">" + x.Artist + "</a></p><a class=\"add\">加入到我的歌单</a></li>\n");
            }
            return NotFound();
        }

        /// <summary>A search page: one row for each hit of the word on that page.</summary>
        private static Reply Rows(Catalog c, string word, string page, int size, Func<Song, string> row)
        {
            // The reply is a bare list of rows inside html, body and ul, so any markup that a real
            // site's search page carries around its results is absent.
            return Text("<html><body><ul>\n" + string.Concat(Catalog.Page(c.Find(word), Int(page, 1), size).Select(row)) + "</ul></body></html>");
        }

        /// <summary>A song's page, or the site's 404 for an unknown id.</summary>
        private static Reply Page(Song s, Func<string> body)
        {
            // The song page holds only the snippet the body function builds, wrapped in html and
            // body, rather than a real site's full page.
            return s == null ? NotFound() : Text("<html><body>\n" + body() + "\n</body></html>");
        }
    }
}
