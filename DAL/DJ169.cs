/*
 * Scrapes an HTML search page with regular expressions through CommonHelper.Extract, then gets
 * each track's audio file path from the track's own page. The Id captured in Search is the page
 * name that GetData puts back into the page address, so GetData needs a record made by Search.
 * Collection search and lyrics throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Helper;
using Model;

namespace DAL
{
    public class DJ169 : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>();
            string HtmlText = HttpHelper.Get(string.Format("https://www.dj169.com/search/?key={0}&page={1}.html", Uri.EscapeDataString(word), page,num), false);            
            // Each hit is the markup from its checkbox input up to the closing tags of its list
            // item, so every pattern below matches within one hit.
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "<input type=\"checkbox", "</i></em></li>");
            foreach (string mtext in mtextlist)
            {
                Music music = new Music();
                // Id is the page name between /dj/ and .html, which GetData inserts back into the
                // same address pattern.
                music.Id = CommonHelper.Extract("<a href=\"/dj/(.*?).html", mtext);
                music.Name = CommonHelper.Extract("</span>(.*?)</a>", mtext);
                music.Album = CommonHelper.Extract("", mtext);
                music.Artist =CommonHelper.Extract("target=\"u\">(.*?)</a></p>", mtext);
                music.PicId = CommonHelper.Extract("", mtext);
                music.Source = "DJ169";
                musiclist.Add(music);
            }
            return musiclist;
        }

        public List<Music> SearchCollection(string id)
        {
            throw new NotImplementedException("该平台暂未支持歌单解析");
        }
        public bool GetData(Music m)
        {
            string HtmlText = HttpHelper.Get(string.Format("https://www.dj169.com/dj/{0}.html", m.Id),false);
            // The audio address is the quoted value assigned to danceFilePath in the page's
            // script, captured up to the wname that follows it.
            m.Url = CommonHelper.Extract("danceFilePath = \"(.*?)\",wname", HtmlText);
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            throw new NotImplementedException();
        }
    }
}
