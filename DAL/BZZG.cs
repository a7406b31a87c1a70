/*
 * Scrapes a site's HTML search results into Music records, then gets each record's audio address
 * from its play page, implementing IDAL.IMusic. Search fills Id, Name, a fixed Artist text and
 * Source. GetData builds the play page address from that Id, so it needs a record that Search
 * produced. Collection search and lyrics throw NotImplementedException.
 */
using Helper;
using Model;
using System;
using System.Collections.Generic;

namespace DAL
{
    public class BZZG : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>();
            string HtmlText = HttpHelper.Get(string.Format("http://www.banzouzhongguo.com/index.php/dance/so/key?key={0}&sort=&type=&p={1}", Uri.EscapeDataString(word), page), false);
            // Each result row is the HTML between the row's number cell and its price cell, so the
            // name and id markers below are searched only within one row.
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "<td><div class=\"search-number\">", "<td><div class=\"search-price\">");
            foreach (string mtext in mtextlist)
            {
                Music music = new Music();
                music.Artist = "伴奏中国";
                music.Name = CommonHelper.GetMiddleText(mtext, "target=\"p\">", "</a></span>");
                music.Id = CommonHelper.GetMiddleText(mtext, "<span>", "</span></div></td>");
                music.Source = "BZZG";
                musiclist.Add(music);
            }
            return musiclist;
        }

        public List<Music> SearchCollection(string id)
        {
            throw new NotImplementedException();
        }

        public bool GetData(Music m)
        {
            // Every record gets the same fixed cover image, and no request is made for it.
            m.PicUrl = "http://www.banzouzhongguo.com/templet/skins/img/40d03c_190x190.png";
            string HtmlText = HttpHelper.Get("http://www.banzouzhongguo.com/index.php/dance/play/" + m.Id, false);
            m.Url = CommonHelper.GetMiddleText(HtmlText, "<audio src=\"", "\" controls=\"controls");
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            throw new NotImplementedException();
        }
    }
}
