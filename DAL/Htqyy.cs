/*
 * Searches one site's HTML results page, but GetData loads the cover and audio from a second host.
 * It uses the song path and user path captured during search as Id and PicId. Each result is cut
 * from the musicItem list tag up to the link text that closes the item. SearchCollection returns
 * an empty list and GetLrc does nothing.
 */
using System.Collections.Generic;
using Helper;
using Model;

namespace DAL
{
    public class Htqyy : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>();
            string HtmlText = HttpHelper.Get(string.Format("http://www.htqyy.com/home/search?wd={0}", System.Uri.EscapeDataString(word)), false);
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "<li class=\"musicItem\">", "加入列表</a>");
            foreach (string mtext in mtextlist)
            {
                Music music = new Music();
                music.Id = CommonHelper.GetMiddleText(mtext, "<a href=\"", "\" target=\"play");
                // Artist and Album are read by regex because their links carry a numeric id in the
                // path that changes from item to item.
                music.Artist = CommonHelper.Extract("<a href=\"/artist/\\d+\" title=\"(.*?)\" target=\"_blank\">", mtext);
                music.Name = CommonHelper.GetMiddleText(mtext, "target=\"play\" title=\"", "\" sid");
                music.Album = CommonHelper.Extract("<a href=\"/album/\\d+\" title=\"(.*?)\" target=\"_blank\">", mtext);
                // PicId is a user path on the second host, and GetData loads that page to find the
                // cover's img src.
                music.PicId =CommonHelper.GetMiddleText(mtext, "<a href=\"https://www.itingwa.com/u/", "\" >");
                music.Source = "Htqyy";
                musiclist.Add(music);
            }
            return musiclist;
        }

        public List<Music> SearchCollection(string id)
        {
            List<Music> musiclist = new List<Music>();
            return musiclist;
        }
        public bool GetData(Music m)
        {
            string HtmlPic = HttpHelper.Get("https://www.itingwa.com/u/" + m.PicId, false);
            m.PicUrl = CommonHelper.GetMiddleText(HtmlPic, "<img src=\"", "\" width=");
            string HtmlText = HttpHelper.Get("https://www.itingwa.com/listen/" + m.Id, false);
            // The audio URL is the init-data attribute of the listen page, and CheckUri's answer
            // for it becomes the method's result.
            m.Url = CommonHelper.GetMiddleText(HtmlText, "init-data=\"","\">");
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
        }
    }
}
