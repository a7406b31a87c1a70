/*
 * Searches songs and fetches their play and lyric data through a third-party music API with source
 * set to tencent, setting Source to "QQ". Search cuts one Music from each JSON object in the
 * reply. GetData then resolves the cover, the lyrics through GetLrc, and the play Url for one
 * entry. When that Url fails HttpHelper.CheckUri, GetData asks a second API by song id and checks
 * its answer instead. SearchCollection returns an empty list.
 */
using IDAL;
using Model;
using System;
using System.Collections.Generic;

namespace DAL
{
    public class QQ : IMusic
    {
        /// <summary>
        /// 搜索
        /// <param name="word">关键词</param>
        /// </summary>
        public List<Music> Search(string word, int page,int num)
        {
            List<Music> l = new List<Music>();
            string url = String.Format("https://player-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=search&count={0}&source=tencent&pages={1}&name={2}",num,page,Uri.EscapeDataString(word));
            string html = Helper.HttpHelper.Get(url);
            // The response is split into rough chunks at every "{" to "}" pair, one for each song.
            string[] songs = Helper.CommonHelper.GetMiddleTextMultiple(html, "{\"", "}");
            // Each field is found between its own key and the key after it, so this relies on the
            // keys coming in the order id, name, artist, album, pic_id, url_id.
            foreach (var item in songs)
            {
                Music m = new Music();
                m.Id = Helper.CommonHelper.GetMiddleText(item, "id\":\"", "\",\"name");
                m.Name = Helper.CommonHelper.GetMiddleText(item, "name\":\"", "\",\"artist");
                m.Album = Helper.CommonHelper.GetMiddleText(item, "album\":\"", "\",\"pic_id");
                m.Artist = Helper.CommonHelper.GetMiddleText(item, "artist\":[\"", "\"],\"album");
                m.PicId = Helper.CommonHelper.GetMiddleText(item, "pic_id\":\"", "\",\"url_id");
                m.Source = "QQ";
                l.Add(m);
            }
            return l;
        }

        /// <summary>
        /// Playlists are not read from this source, and callers get an empty list rather than an
        /// exception.
        /// </summary>
        public List<Music> SearchCollection(string id)
        {
            List<Music> l = new List<Music>();
            return l;
        }

        public bool GetData(Music m)
        { 
            string url = String.Format("https://music-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=url&id={0}&source=tencent", m.Id);
            string html = Helper.HttpHelper.Get(url); 
            string url2 = string.Format("https://music-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=pic&id={0}&source=tencent", m.PicId);
            string html2 = Helper.HttpHelper.Get(url2);
            m.PicUrl = Helper.CommonHelper.GetMiddleText(html2, "url\":\"", "\"})").Replace("\\", "");
            // Lyrics are loaded before the Url is parsed, so Lrc is set even when no working Url
            // is found.
            GetLrc(m);
            m.Url = Helper.CommonHelper.GetMiddleText(html, "url\":\"", "\",\"size").Replace("\\", "");
            // When the first Url does not pass CheckUri, the second API is asked by song id. Its
            // url field, passed through ConvereUrl, replaces Url, and the final check decides the
            // result.
            if (!Helper.HttpHelper.CheckUri(m.Url))
            {
                string h = Helper.HttpHelper.Get("https://api88.net/api/qqmusic/?key=YOUR_API_KEY&cache=1&type=song&id=" + m.Id);
                m.Url = Helper.HttpHelper.ConvereUrl(Helper.CommonHelper.GetMiddleText(h, "url\":\"", "\",\"pic"));
            }
            return Helper.HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            string url = String.Format("https://music-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=lyric&id={0}&source=tencent", m.Id);
            string html = Helper.HttpHelper.Get(url);
            m.Lrc = Lyric.Parse(Helper.CommonHelper.GetMiddleText(html, "lyric\":\"", "\",\"tlyric").Trim().Replace("\\n", "\n").Replace("\\r", ""));
        }
    }
}
