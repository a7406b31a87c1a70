/*
 * Scrapes search results and play pages into Music objects for the shared interface. Search cuts
 * each checkbox row and fills Id, Name and Artist from it. GetData uses that Id to load the play
 * page, then sets the cover and the stream link. Playlist parsing and lyrics throw
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Model;
namespace DAL
{
    public class _127 : IDAL.IMusic
    {
        public List<Music> Search(string word,int page,int num)
        {
            List<Music> l = new List<Music>();
            string html = Helper.HttpHelper.Get(string.Format("http://mp3.flash127.com/sou/{0}/{1}.html",Uri.EscapeDataString(word),page,num));
            // A row runs from a checkbox attribute to the play link's class, so the id, artist and
            // name all sit in one fragment.
            string[] lines = Helper.CommonHelper.GetMiddleTextMultiple(html, "type=\"checkbox", "class=\"m_z\" target=\"play\">");
            foreach (string line in lines)
            {
                Music m = new Music();
                // The checkbox value carries the id, and the text after it reads "artist - name"
                // up to the next tag; the three patterns split that one fragment.
                m.Id = Helper.CommonHelper.Extract("class=\"check\" value=\"(.*?)\"> .*? - .*?", line);
                m.Name = Helper.CommonHelper.Extract("class=\"check\" value=\".*?\"> .*? - (.*?)<", line);
                m.Album = Helper.CommonHelper.Extract("", line);
                m.Artist = Helper.CommonHelper.Extract("class=\"check\" value=\".*?\"> (.*?) - .*?", line);
                m.PicId = Helper.CommonHelper.Extract("", line);
                m.Source = "_127";
                l.Add(m);
            }
            return l;
        }
        public List<Music> SearchCollection(string id)
        {
            // Throws with a message saying that playlist parsing is not yet supported on this
            // platform.
            throw new NotImplementedException("该平台暂未支持歌单解析");
        }
        public bool GetData(Music m)
        {
            string html = Helper.HttpHelper.Get(string.Format("http://mp3.flash127.com/play/{0}.html", m.Id));
            // The QR-code image source is site-relative, so the host is prepended to form PicUrl.
            m.PicUrl = "http://mp3.flash127.com" + Helper.CommonHelper.Extract("<img src=\"(.*?)\" class=\"qrcode\" />", html);
            m.Url = (Helper.CommonHelper.Extract("\"url\":\"(.*?)\",\"url2", html)).Replace("\\","");
            // Callers get CheckUri's verdict on the built link as GetData's result.
            return Helper.HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            throw new NotImplementedException();
        }
    }
}
