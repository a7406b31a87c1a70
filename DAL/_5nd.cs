/*
 * Scrapes a song site whose pages are read with Encoding.Default. Search turns each result row
 * into a Music with Id, Artist and Name. GetData loads the song page for that Id, takes the album
 * image as the cover, and builds the stream link from a script variable. Lyrics are a no-op and
 * playlists throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Model;
namespace DAL
{
    public class _5nd : IDAL.IMusic
    {
        public bool GetData(Music m)
        {
            string js = Helper.HttpHelper.Get(string.Format("http://www.5nd.com/ting/{0}.html", m.Id),Encoding.Default);
            m.PicUrl = Helper.CommonHelper.GetMiddleText(js, "_album\"><img src=\"", "\" width");
            // urlht in the page script holds a path relative to the media host.
            m.Url = "http://mpge.5nd.com/" + Helper.CommonHelper.GetMiddleText(js, "var urlht = \"", "\";</script></div>");
            return Helper.HttpHelper.CheckUri(m.Url);

        }
        public List<Music> Search(string word,int page,int num)
        {
            List<Music> l = new List<Music>();
            string r = Helper.HttpHelper.Get(string.Format("http://so.5nd.com/s_{0}_{1}", Uri.EscapeDataString(word),page),Encoding.Default);
            // A row runs from the checkbox input to the add-to-playlist text.
            string[] lines = Helper.CommonHelper.GetMiddleTextMultiple(r, "<i><input", "加入到我的歌单"); ;
            foreach(string line in lines)
            {
                Music m = new Music();

                m.Id = Helper.CommonHelper.GetMiddleText(line, "data-id=\"", "\" type=\"checkbox");
        
                // Artist and Name share an end marker and differ only in the start marker. An
                // artist link ends in ".htm\">" and a song link in ".html\">", and the 'l' keeps
                // the two apart.
                m.Artist = Helper.CommonHelper.GetMiddleText(line, ".htm\">", "</a></p>");
                m.Name = Helper.CommonHelper.GetMiddleText(line, ".html\">", "</a></p>");
                m.Source = "_5nd";
                l.Add(m);
            }

            return l;
        }
        public List<Music> SearchCollection(string id)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Left empty so callers can invoke it without an exception, and m.Lrc stays unset.
        /// </summary>
        public void GetLrc(Music m)
        {
        }
    }
}
