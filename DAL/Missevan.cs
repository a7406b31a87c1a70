/*
 * Searches a sound site's JSON API and gets each hit's audio address from a second request per
 * sound. Search stores the cover URL in PicId, so GetData needs only one request, for the sound
 * URL. Fields are pulled with non-greedy regular expressions through CommonHelper.Extract.
 * Collection search and lyrics throw NotImplementedException.
 */
using Helper;
using Model;
using System;
using System.Collections.Generic;

namespace DAL
{
    public class Missevan : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>();
            string HtmlText = HttpHelper.Get(string.Format("https://www.missevan.com/sound/getsearch?s={0}&p={1}&type=3&page_size={2}&cid=48", Uri.EscapeDataString(word), page, num),false);
            // A record runs from the opening of its sound object to its view_count_formatted key,
            // so each pattern below stays inside one hit.
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "{\"sou", "view_count_formatted");
            foreach (string mtext in mtextlist)
            {
                Music music = new Music();
                // The non-greedy capture takes the first quoted id value in the record.
                music.Id = CommonHelper.Extract("\"id\":\"(.*?)\",",mtext);
                music.Name = CommonHelper.Extract("str\":\"(.*?)\",\"username", mtext);
                music.Album = CommonHelper.Extract("", mtext);
                // Artist holds the record's username value, captured up to the id key that follows
                // it.
                music.Artist =CommonHelper.Extract("username\":\"(.*?)\",\"id", mtext);
                music.PicId = CommonHelper.Extract("front_cover\":\"(.*?)\",\"video",mtext);
                music.Source = "Missevan";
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
            string HtmlText = HttpHelper.Get(string.Format("https://www.missevan.com/sound/getsound?soundid={0}", m.Id),false);
            // The front_cover value from search is the cover URL; the JSON escapes its slashes, so
            // backslashes are stripped from it and from the sound URL.
            m.PicUrl = m.PicId?.Replace("\\", "");
            m.Url = CommonHelper.Extract("soundurl\":\"(.*?)\",", HtmlText).Replace("\\", "");
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            throw new NotImplementedException();
        }
    }
}
