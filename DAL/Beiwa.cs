/*
 * Searches a site's JSONP search API and skips entries flagged as vip or lacking kan. GetData then
 * resolves each remaining entry to a media URL in two requests. The item page yields a vid, and an
 * auth API keyed by that vid yields the URL. GetLrc does nothing and SearchCollection returns an
 * empty list.
 */
using Helper;
using Model;
using System.Collections.Generic;

namespace DAL
{
    public class Beiwa : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>();
            // Backslashes are stripped from the whole response first, so escaped slashes in link
            // and image paths come out plain before the records are split.
            string HtmlText = HttpHelper.Get(string.Format("http://www.beva.com/newApi/searchItemList?&callback=jQuery19101301397098509094_1606226312613&name={0}&_=1606226312618", System.Uri.EscapeDataString(word)), false).Replace("\\", "");
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "{\"i", "\"}");
            foreach (string mtext in mtextlist)
            {
                // An entry whose vip flag is Y, or whose text lacks kan, is skipped and never
                // reaches GetData.
                if (mtext.Contains("vip\":\"Y") || !mtext.Contains("kan")) continue;
                Music music = new Music();
                // Id is a site-relative link path, and GetData appends it to the site host to load
                // the item page.
                music.Id = CommonHelper.GetMiddleText(mtext, "link\":\"", "\",\"vip");
                music.Artist = "贝瓦儿歌";
                music.Name = CommonHelper.GetMiddleText(mtext, "title\":\"", "\",\"tag");
                music.Album = CommonHelper.GetMiddleText(mtext, "album\":\"", "\",\"url_id");
                music.PicId = CommonHelper.GetMiddleText(mtext, "img_url\":\"", "\",\"img_murl");
                music.Source = "Beiwa";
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
            string HtmlText = HttpHelper.Get("http://www.beva.com" + m.Id, false);
            // The vid read from the item page is the only input the auth request below takes.
            string vid = CommonHelper.GetMiddleText(HtmlText, "vid\":\"", "\"},");
            string sid = HttpHelper.Get(string.Format("http://www.beva.com/newApi/ergeAuthInfo?vid={0}&client=pc&callback=jQuery191002740938870906562_1606226477013&_=1606226477015", vid), false).Replace("\\","");
            // PicId already holds the image URL taken from search, so it is copied without a
            // request.
            m.PicUrl = m.PicId;
            m.Url = CommonHelper.GetMiddleText(sid, "high\":\"", "\"}})");
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
        }
    }
}
