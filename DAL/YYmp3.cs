/*
 * Scrapes a song search site's HTML into Music entries for the shared music interface, and later
 * turns an entry into a playable link. Search reads one results page and gives each entry a
 * site-relative page path as its Id. GetData then loads that page and builds the stream link from
 * it, so Search must run first to supply the Id.
 */
using System;
using System.Collections.Generic;
using Model;
using Helper;
namespace DAL
{
    public class YYmp3 : IDAL.IMusic
    {
        public List<Music> Search(string word,int page,int num)
        {
            List<Music> l = new List<Music>();
            string r = HttpHelper.Get(string.Format("http://www.yymp3.com/search/?page={0}&key={1}&tp=1",page,Uri.EscapeDataString(word)));
            // Each result row is cut out between the checkbox input and the closing lyrics link,
            // and each row becomes one Music.
            string[] lines = CommonHelper.GetMiddleTextMultiple(r, "<input type=checkbox", "target=_blank>歌词</a></div></li>");
            foreach(string line in lines)
            {
                Music m = new Music();
                // Matched keywords arrive wrapped in red font tags, which are stripped so Artist
                // and Name hold plain text.
                m.Artist = CommonHelper.GetMiddleText(line, "\" target=_blank>", "</a></div>").Replace("<font color=red>","").Replace("</font>","");
                m.Name = CommonHelper.GetMiddleText(line, "\" target=\"_yymp3\">", "</a></div>").Replace("<font color=red>", "").Replace("</font>", ""); ;
                // The Id is a path relative to the site root, and GetData appends it to the host.
                m.Id = CommonHelper.GetMiddleText(line, "<div class=\"p3\"><a href=\"", "\" target=\"_yymp3\">");
                m.Source = "YYmp3";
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
            string r = HttpHelper.Get("http://www.yymp3.com" + m.Id);
            // The file path between "|new" and ".wma" is rebuilt on a separate media host with an
            // .mp3 extension.
            m.Url = "http://ting6.yymp3.net:82/new" + CommonHelper.GetMiddleText(r, "|new", ".wma") + ".mp3";
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            throw new NotImplementedException();
        }
    }
}
