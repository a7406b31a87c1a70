/*
 * Looks up songs through a third-party search API with source set to netease and turns its JSONP
 * text into Music objects. Search and SearchCollection build the list entries. GetData then fills
 * in one entry's playable Url, its cover PicUrl and, through GetLrc, its lyrics, and returns
 * whether the Url passes HttpHelper.CheckUri. A playlist entry carries a full picture address in
 * PicId while a search entry carries only a picture id, and GetData tells the two apart. Every
 * method sets Source to "Netease".
 */
using IDAL;
using Model;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DAL
{
    public class Netease : IMusic
    {
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="page">第几页</param>
        /// <param name="num">数量</param>
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> l = new List<Music>();
            // The word is escaped for the query. page and num are passed through as the service's
            // pages and count values.
            string url =          string.Format("https://music-search.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=search&count={0}&source=netease&pages={1}&name={2}",num,page,Uri.EscapeDataString(word));
            string html = Helper.HttpHelper.Get(url);
            #region 正则表达式

            // Groups 1 to 5 map in order to Id, Name, Artist, Album and PicId, so a song is
            // matched only when its keys appear in exactly this order from id through source.
            Regex reg = new Regex("\"id\":(.*?),\"name\":\"(.*?)\",\"artist\":\\[\"(.*?)\"\\],\"album\":\"(.*?)\",\"pic_id\":\"(.*?)\",\"url_id\":.*?,\"lyric_id\":(.*?),\"source");
            MatchCollection match = reg.Matches(html);
            foreach (Match ss in match)
            {
                Music m = new Music();
                m.Id = ss.Groups[1].Value;
                m.Name = ss.Groups[2].Value;
                m.Artist = ss.Groups[3].Value;
                m.Album = ss.Groups[4].Value;
                m.PicId = ss.Groups[5].Value;
                m.Source = "Netease";
                l.Add(m);
            } 
            #endregion
            return l;
        }
        /// <summary>
        /// 搜索歌单中的歌曲
        /// </summary>
        /// <param name="id">歌单ID</param>
        public List<Music> SearchCollection(string id)
        {
            List<Music> l = new List<Music>();
            string url = String.Format("https://music-search.example/api.php?callback=jQuery11130915479096928357_1587695091669&types=playlist&id={0}&_=1587695091671", id);
            string html = Helper.HttpHelper.Get(url);
            // Each chunk runs from a "{"n" marker to the next "vd" key, one per track of the
            // playlist reply, and the fields below are cut from that chunk.
            string[] songs = Helper.CommonHelper.GetMiddleTextMultiple(html, "{\"n", "\"vd\"");

            foreach (var item in songs)
            {
                Music m = new Music();
                m.Id = Helper.CommonHelper.GetMiddleText(item, "id\":", ",\"pst");
                m.Artist = Helper.CommonHelper.GetMiddleText(item, "\"name\":\"", "\",\"tns");
                 
                m.Name = Helper.CommonHelper.GetMiddleText(item, "ame\":\"", "\",\"id\":"); 
                m.Album = Helper.CommonHelper.GetMiddleText(item, "", "");
                m.PicId = Helper.CommonHelper.GetMiddleText(item, "picUrl\":\"", "\",\"tns").Replace("\\", "");
                m.Source = "Netease";
                l.Add(m);
            }
            return l;
        }
        /// <summary>
        /// 获取歌曲文件
        /// </summary>
        public bool GetData(Music m)
        {
            m.Source = "Netease";
            string url = String.Format("https://music-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=url&id={0}&source=netease", m.Id);
            string html = Helper.HttpHelper.Get(url);
            // A playlist entry from SearchCollection already holds a picture address in PicId and
            // uses it directly, while a search entry holds only an id that needs a second request.
            if (m.PicId.Contains("http"))
            {
                m.PicUrl = m.PicId;
            }
            else
            {
                string url2 = string.Format("https://music-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=pic&id={0}&source=netease", m.PicId);
                string html2 = Helper.HttpHelper.Get(url2);
                m.PicUrl = Helper.CommonHelper.GetMiddleText(html2, "url\":\"", "\"})").Replace("\\", "");
            }
            // Lyrics are fetched as part of GetData, so a caller that plays a song gets Lrc
            // without a separate GetLrc call.
            GetLrc(m);
            m.Url = Helper.CommonHelper.GetMiddleText(html, "url\":\"","\",\"size").Replace("\\","");
            return Helper.HttpHelper.CheckUri(m.Url);
        }
        /// <summary>
        /// 获取歌词
        /// </summary>
        public void GetLrc(Music m)
        {
            m.Source = "Netease";
            string url = String.Format("https://music-api.example/api.php?callback=jQuery11130182920795747622_1585018563804&types=lyric&id={0}&source=netease", m.Id);
            string html = Helper.HttpHelper.Get(url);
            // The lyric text arrives with escaped line breaks: each two-character \n becomes a
            // real newline and each \r sequence is dropped before Lyric.Parse reads it.
            m.Lrc = Lyric.Parse(Helper.CommonHelper.GetMiddleText(html, "lyric\":\"", "\",\"tlyric").Trim().Replace("\\n","\n").Replace("\\r",""));
        }
    }

}
