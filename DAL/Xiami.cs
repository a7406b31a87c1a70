/*
 * Handles the Xiami source. Search sends num and page to the search service and cuts the reply
 * into per-song chunks. It reads each field between fixed marker texts. GetData later makes
 * separate url, picture and lyric requests keyed by Id and PicId, then fills PicUrl, Lrc and Url
 * on the same Music.
 */
using IDAL;
using Model;
using System;
using System.Collections.Generic;

namespace DAL
{
    public class Xiami : IMusic
    {
        public List<Music> Search(string word, int page,int num)
        {
            List<Music> l = new List<Music>();
            string url = String.Format("https://music-search.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=search&count={0}&source=xiami&pages={1}&name={2}",num,page,Uri.EscapeDataString(word));
            string html = Helper.HttpHelper.Get(url);
            // Each chunk runs from a {" to the next }, and the lookups below search only inside
            // one chunk.
            string[] songs = Helper.CommonHelper.GetMiddleTextMultiple(html, "{\"", "}");
            foreach (var item in songs)
            {
                Music m = new Music();
                // The id is unquoted in this JSON, unlike in QQ.
                m.Id = Helper.CommonHelper.GetMiddleText(item, "id\":", ",\"name");
                m.Name = Helper.CommonHelper.GetMiddleText(item, "name\":\"", "\",\"artist");
                // Only the first artist is kept, because the end marker closes at the first quote
                // before "],".
                m.Artist = Helper.CommonHelper.GetMiddleText(item, "artist\":[\"", "\"],\"album");
                m.Album = Helper.CommonHelper.GetMiddleText(item, "album\":\"", "\",\"pic_id");
                // The song id doubles as the picture id for this source.
                m.PicId = m.Id;
                m.Source = "Xiami";
                l.Add(m);
            }
            return l;
        }

        /// <summary>
        /// Playlists are not supported for this source, so an empty list is returned.
        /// </summary>
        public List<Music> SearchCollection(string id)
        {
            List<Music> l = new List<Music>(); 
            return l;
        }

        public bool GetData(Music m)
        {
            string url = String.Format("https://music-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=url&id={0}&source=xiami", m.Id);
            string html = Helper.HttpHelper.Get(url);
            string url2 = string.Format("https://music-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=pic&id={0}&source=xiami", m.PicId);
            string html2 = Helper.HttpHelper.Get(url2);
            // Removing every backslash undoes the JSON escaping of "/" in the link.
            m.PicUrl = Helper.CommonHelper.GetMiddleText(html2, "url\":\"", "\"})").Replace("\\", "");
            GetLrc(m);
            m.Url = Helper.CommonHelper.GetMiddleText(html, "url\":\"", "\",\"size").Replace("\\", "");
            // False means Url should be treated as unusable.
            return Helper.HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            string url = String.Format("https://music-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=lyric&id={0}&source=xiami", m.Id);
            string html = Helper.HttpHelper.Get(url);
            // Literal \n becomes a newline and \r is dropped before parsing.
            m.Lrc = Lyric.Parse(Helper.CommonHelper.GetMiddleText(html, "lyric\":\"", "\",\"tlyric").Trim().Replace("\\n", "\n").Replace("\\r", ""));
        }
    }
}
