/*
 * Fetches search results, covers, lyrics and audio URLs for one source from two JSONP API hosts.
 * Search and covers come from one host, and the audio URL and lyrics come from the other. Values
 * are sliced out of the response text by fixed surrounding markers. A record from Search supplies
 * the Id and PicId that the GetData requests need. SearchCollection returns an empty list.
 */
using Helper;
using Model;
using System.Collections.Generic;

namespace DAL
{
    public class Kugou : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>();
            string HtmlText = HttpHelper.Get(string.Format("https://yinle.rzzkk520.cn/api.php?callback=jQuery11130182920795747622_1585018563804&types=search&count={0}&source=kugou&pages={1}&name={2}", num, page, System.Uri.EscapeDataString(word)), false);
            // Records run from {" to }, the last one in the array included.
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "{\"", "}");
            foreach (string mtext in mtextlist)
            {
                Music music = new Music();
                // End markers are the opening text of the next key, so a field is read correctly
                // only while the API keeps this key order.
                music.Id = CommonHelper.GetMiddleText(mtext, "id\":\"", "\",\"name");
                music.Artist = CommonHelper.GetMiddleText(mtext, "artist\":[\"", "\"],\"album");
                music.Name = CommonHelper.GetMiddleText(mtext, "name\":\"", "\",\"artist");
                music.Album = CommonHelper.GetMiddleText(mtext, "album\":\"", "\",\"url_id");
                music.PicId = CommonHelper.GetMiddleText(mtext, "pic_id\":\"", "\",\"lyric_id");
                music.Source = "Kugou";
                musiclist.Add(music);
            }
            return musiclist;
        }

        public List<Music> SearchCollection(string id)
        {
            List<Music> musiclist = new List<Music>();
            return musiclist;
        }

        public bool GetData(Music m)
        {
            string HtmlText = HttpHelper.Get(string.Format("http://guozhivip.com/yinyue/api.php?callback=jQuery11130182920795747622_1585018563804&types=url&id={0}&source=kugou", m.Id), false);
            string HtmlPic = HttpHelper.Get(string.Format("http://yinle.rzzkk520.cn/api.php?callback=jQuery11130182920795747622_1585018563804&types=pic&id={0}&source=kugou", m.PicId), false);
            // The cover URL is the last value in the pic response, so it ends at the quote, brace
            // and parenthesis that close the JSONP call. Backslash escapes are then removed.
            m.PicUrl = CommonHelper.GetMiddleText(HtmlPic, "url\":\"", "\"})").Replace("\\", "");
            // GetLrc runs before the audio URL is read, so lyrics are filled even when CheckUri
            // later returns false.
            GetLrc(m);
            m.Url = CommonHelper.GetMiddleText(HtmlText, "url\":\"", "\",\"size").Replace("\\", "");
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            string HtmlLrc = HttpHelper.Get(string.Format("http://guozhivip.com/yinyue/api.php?callback=jQuery11130182920795747622_1585018563804&types=lyric&id={0}&source=kugou", m.Id), false);
            // The lyric text is trimmed first. Then escaped n sequences become newlines and
            // escaped r sequences are dropped, which gives Lyric.Parse one lyric line per text
            // line.
            m.Lrc = Lyric.Parse(CommonHelper.GetMiddleText(HtmlLrc, "lyric\":\"", "\",\"tlyric").Trim().Replace("\\n", "\n").Replace("\\r", ""));
        }
    }
}
