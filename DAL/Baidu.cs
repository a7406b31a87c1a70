/*
 * Talks to a JSONP music API for one source. Search turns one page of results into Music records,
 * and GetData then uses the Id and PicId from those records to fill the cover, lyrics and audio
 * URL. Fields are cut out of the raw response text by fixed start and end markers rather than
 * parsed as JSON, so the order of the API's fields matters. SearchCollection returns an empty
 * list.
 */
using Helper;
using Model;
using System.Collections.Generic;

namespace DAL
{
    public class Baidu : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>(); 
            string HtmlText = HttpHelper.Get(string.Format("http://guozhivip.com/yinyue/api.php?callback=jQuery11130182920795747622_1585018563804&types=search&count={0}&source=baidu&pages={1}&name={2}", num, page, System.Uri.EscapeDataString(word)), false);
            // Each record is taken from an opening {" up to the next }, the last one in the array
            // included.
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "{\"", "}");
            foreach(string mtext in mtextlist)
            {
                Music music = new Music();
                // Each end marker is the opening of the key that should come next, so a field is
                // read correctly only while that key directly follows it in the response.
                music.Id = CommonHelper.GetMiddleText(mtext, "id\":\"", "\",\"name");
                music.Artist = CommonHelper.GetMiddleText(mtext, "artist\":[\"", "\"],\"album");
                music.Name = CommonHelper.GetMiddleText(mtext, "name\":\"", "\",\"artist");
                music.Album = CommonHelper.GetMiddleText(mtext, "album\":\"", "\",\"url_id");
                music.PicId = CommonHelper.GetMiddleText(mtext, "pic_id\":\"", "\",\"lyric_id");
                music.Source = "Baidu";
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
            string HtmlText = HttpHelper.Get(string.Format("http://guozhivip.com/yinyue/api.php?callback=jQuery11130182920795747622_1585018563804&types=url&id={0}&source=baidu", m.Id), false);
            string HtmlPic = HttpHelper.Get(string.Format("http://guozhivip.com/yinyue/api.php?callback=jQuery11130182920795747622_1585018563804&types=pic&id={0}&source=baidu", m.PicId), false);
            // The JSON escapes slashes, so every backslash is removed to get a usable URL.
            m.PicUrl = CommonHelper.GetMiddleText(HtmlPic, "img\":\"", "\",\"have_mv").Replace("\\", "");
            GetLrc(m);
            m.Url = CommonHelper.GetMiddleText(HtmlText, "url\":\"", "\",\"size").Replace("\\", "");
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            string HtmlLrc = HttpHelper.Get(string.Format("http://guozhivip.com/yinyue/api.php?callback=jQuery11130182920795747622_1585018563804&types=lyric&id={0}&source=baidu", m.Id), false);
            // The lyric arrives with its line breaks as a backslash followed by n. After trimming,
            // these become real newlines and escaped carriage returns are dropped, so Lyric.Parse
            // sees one lyric line per text line.
            m.Lrc = Lyric.Parse(CommonHelper.GetMiddleText(HtmlLrc, "lyric\":\"", "\",\"tlyric").Trim().Replace("\\n", "\n").Replace("\\r", ""));
        }
    }
}
