/*
 * Scrapes a song search page and reads each song's audio address from its detail page. Search
 * stores the full detail-page address in Id and the thumbnail address in PicId. GetData requests
 * that Id directly and copies PicId into PicUrl. Playlists come back empty, and no lyrics are
 * read.
 */
using IDAL;
using Model;
using System;
using System.Collections.Generic;

namespace DAL
{
    public class Yinyueke : IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> l = new List<Music>();
            string url = string.Format("http://www.yinyueke.net/?keyword={0}&page={1}",Uri.EscapeDataString(word),page);
            string html = Helper.HttpHelper.Get(url);
            string[] ss = Helper.CommonHelper.GetMiddleTextMultiple(html , "手机浏览器扫描下载" , "</a></span></div>");
            foreach (var item in ss)
            {
                Music m = new Music();
                m.Id = Helper.CommonHelper.GetMiddleText(item, "<div class=\"thumb_t\"><a href=\"", "html") + "html";
                // The title reads "artist - name". A title without a "-" is taken whole as the
                // name, with no artist.
                string[] an = Helper.CommonHelper.GetMiddleText(item, "html\">", "</a></div>").Split('-');
                m.Artist = an.Length > 1 ? an[0].Trim() : "";
                // For example, "Singer - Song" gives Artist "Singer" and Name "Song".
                m.Name = an[an.Length > 1 ? 1 : 0].Trim();
                m.PicId = Helper.CommonHelper.GetMiddleText(item, "<img src=\"", "\"  /></a>");
                m.Source = "Yinyueke";
                l.Add(m);
            }
            return l;
        }

        public List<Music> SearchCollection(string id)
        {
            List<Music> l = new List<Music>();
            return l;
        }

        public bool GetData(Music m)
        {
            string url = m.Id;
            string html = Helper.HttpHelper.Get(url); 
            m.PicUrl = m.PicId;
            // The audio address is the text passed to a QR-code link on the page, up to ?attname.
            m.Url = Helper.CommonHelper.GetMiddleText(html, "qr.liantu.com/api.php?text=", "?attname");
            return Helper.HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        { 
        }
    }
}
