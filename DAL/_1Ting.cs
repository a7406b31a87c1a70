/*
 * Talks to a JSON search API and a mobile song and lyric API, cutting fields out with string
 * markers instead of parsing the JSON. Search slices each result object into a Music. GetData uses
 * the song Id to fetch details, the cover, the lyrics (through Lyric.Parse) and the stored file
 * path, which becomes the stream link. GetLrc fetches and parses lyrics on its own, and GetData
 * also calls it.
 */
using System;
using System.Collections.Generic;
using Helper;
using Model;
namespace DAL
{
    public class _1Ting : IDAL.IMusic
    {
        public List<Music> Search(string word,int page,int num)
        {
            List<Music> l = new List<Music>();
            string r = HttpHelper.Get(string.Format("https://so.1ting.com/song/json?q={0}&page={1}&size={2}", Uri.EscapeDataString(word), page, num));
            // Each result object is cut from an opening {"s to the next "}. Every field is then
            // bounded by the key that follows it, so a change in the API's key order breaks
            // extraction.
            string[] lines = CommonHelper.GetMiddleTextMultiple(r, "{\"s", "\"}");
            foreach(string line in lines)
            {
                Music m = new Music();
                m.Id = CommonHelper.GetMiddleText(line, "song_id\":\"", "\",\"album_id");
                m.Name = CommonHelper.GetMiddleText(line, "song_name\":\"", "\",\"song_id");
                m.Album = CommonHelper.GetMiddleText(line, "album_name\":\"", "\",\"album_published");
                m.Artist = CommonHelper.GetMiddleText(line, "inger_name\":\"", "\",\"singer_alias");
                m.PicId = CommonHelper.GetMiddleText(line, "pic_id\":\"", "\",\"url_id");
                m.Source = "_1Ting";
                l.Add(m);
            }
            return l;
        }
        public List<Music> SearchCollection(string id)
        {
            throw new NotImplementedException();
        }
        public bool GetData(Music m)
        {
            string js = HttpHelper.Get("https://h5.1ting.com/touch/api/song?ids=" + m.Id);
            m.PicUrl = "https:"+CommonHelper.GetMiddleText(js, "album_cover\":\"", "\"}]").Replace("\\","");
            string l = HttpHelper.Get("https://h5.1ting.com/touch/api/lyric/" + m.Id); 
            m.Lrc = Lyric.Parse(CommonHelper.GetMiddleText(l, "lyric_content\":\"", "\",\"lyric_lock"));
            GetLrc(m);
            // The file path is unescaped, and every "wma" in it becomes "mp3" before it is joined
            // to the fixed host prefix. For example, "\/a\/b.wma" becomes "/a/b.mp3".
            m.Url = "https://96.f.1ting.com/local_to_cube_202004121813/96kmp3"+CommonHelper.GetMiddleText(js, "song_filepath\":\"", "\",\"singer_name").Replace("\\","").Replace("wma","mp3");
            return HttpHelper.CheckUri(m.Url);
        }

        /// <summary>
        /// Fetches the lyric endpoint for m.Id and stores the parsed lyric_content in m.Lrc. When
        /// called from GetData, this value replaces the one GetData just set.
        /// </summary>
        public void GetLrc(Music m)
        {
            string l = HttpHelper.Get("https://h5.1ting.com/touch/api/lyric/" + m.Id);
            m.Lrc = Lyric.Parse(CommonHelper.GetMiddleText(l, "lyric_content\":\"", "\",\"lyric_lock"));

        }
    }
}
