/*
 * Scrapes a site's search page for songs and reads each song's audio address from its play page on
 * another host. Search pulls Id, Name and Artist from each result block with Extract, and GetData
 * builds the play-page address from that Id. The cover is always a fixed logo, and playlists and
 * lyrics throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Model;
using IDAL;

namespace DAL
{
    public class YDJ8 : IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> l = new List<Music>();
            string url =  string.Format("http://www.ydj8.com/?search={0}&p={1}.html",Uri.EscapeDataString(word) , page);
            string html = Helper.HttpHelper.Get(url);
            string[] a = Helper.CommonHelper.GetMiddleTextMultiple(html, "<span class=\"aleft\">", "<span class=\"time\">");
            foreach (var item in a)
            {
                Music m = new Music();
                // Id is the play-page name without .html, and GetData puts it back into the
                // address on the second host.
                m.Id = Helper.CommonHelper.Extract("href=\"/play/(.*?).html" , item);
                m.Name =Helper.CommonHelper.Extract("target=\"p\">(.*?)</a></span>" , item);
                m.Album =Helper.CommonHelper.Extract("" , item);
                m.Artist = Helper.CommonHelper.Extract("href='/user.*?'>(.*?)</a></span>" , item);
                m.PicId = Helper.CommonHelper.Extract("" , item);
                m.Source = "YDJ8";
                l.Add(m);
            }
            return l;
        }

        public List<Music> SearchCollection(string id)
        {
            throw new NotSupportedException("该平台暂未支持歌单解析");
        }

        public bool GetData(Music m)
        {
            string url = string.Format("http://mp3.flash127.com/play/{0}.html" , m.Id);
            string html = Helper.HttpHelper.Get(url);
            m.PicUrl = "http://www.ydj8.com/css/css/logo.png";
            // The audio address is the src value of the player setup on the play page.
            m.Url =Helper.CommonHelper.Extract("src : \"(.*?)\"," , html);
            return Helper.HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            throw new NotSupportedException();
        }
    }
}
