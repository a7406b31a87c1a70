/*
 * Scrapes an HTML search page with regular expressions and gets each song's cover and audio URL
 * from its play page. Id is the did attribute of the song's list item, and GetData uses it to name
 * the play page. Collection search and lyrics throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Helper;
using Model;

namespace DAL
{
    public class Lingdu : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>();
            string HtmlText = HttpHelper.Get(string.Format("http://www.0dutv.com/include/search.php?ac=play&key={0}&pages={1}", Uri.EscapeDataString(word), page, num),false);
            // Each item spans from an li class attribute to the closing span and li, and every
            // pattern below is applied within one item.
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "<li class=\"", "</span></li>");
            foreach (string mtext in mtextlist)
            {
                Music music = new Music();
                music.Id = CommonHelper.Extract("id=\"songid\" did='(.*?)'><i>", mtext);
                music.Name = CommonHelper.Extract("target=\"play\">(.*?)</a></span>", mtext);
                music.Artist = CommonHelper.Extract("target=\"singer\">(.*?)</a>", mtext);
                music.PicId = CommonHelper.Extract("", mtext);
                music.Source = "Lingdu";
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
            string HtmlText = HttpHelper.Get(string.Format("http://www.0dutv.com/play/{0}.html", m.Id),false);
            // The img src is a relative path, so the site root is put in front of it.
            m.PicUrl = "http://www.0dutv.com/" + CommonHelper.Extract("<img src=\"(.*?)\" width=", HtmlText);
            // This takes the first https address in the page that ends in .rm, .mp3 or .wma. An
            // address using plain http does not match.
            m.Url = CommonHelper.Extract("(https:\\/\\/([\\w.]+\\/?)\\S*\\.(rm|mp3|wma))", HtmlText);
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            throw new NotImplementedException();
        }
    }
}
