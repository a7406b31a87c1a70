/*
 * Reads a user's public recordings from a karaoke homepage API and resolves the play address and
 * lyrics for each one. Search takes a user id or a personal-page link and reads one page of up to
 * 8 recordings. SearchCollection calls Search page by page from 1 until a page comes back empty. A
 * recording's share id serves as both Id and PicId, and GetData calls GetLrc, so one GetData loads
 * the same play page twice.
 */
using IDAL;
using Model;
using System;
using System.Collections.Generic;

namespace DAL
{ 
    public class Wesing : IMusic
    { 
        /// <summary>
        /// CGI holds the homepage query split around the start value, so CGI[0] + start + CGI[1] +
        /// uid gives the same query as cgi, where start is fixed at 1.
        /// </summary>
        public static string[] CGI = new string[] { "https://cgi.kg.qq.com/fcgi-bin/kg_ugc_get_homepage?jsonpCallback=callback_0&inCharset=GB2312&outCharset=utf-8&g_tk=5381&g_tk_openkey=5381&type=get_uinfo&start=",
        "&num=8&touin=&share_uid=" };
        public const string cgi = "https://cgi.kg.qq.com/fcgi-bin/kg_ugc_get_homepage?jsonpCallback=callback_0&inCharset=GB2312&outCharset=utf-8&g_tk=5381&g_tk_openkey=5381&type=get_uinfo&start=1&num=8&touin=&share_uid=";
        public const string URL = "https://node.kg.qq.com/personal?uid=";

        public List<Music> Search(string word, int page, int num)
        {
            List<Music> l = new List<Music>();
            // page is sent as start, and the count is fixed at 8 whatever num is.
            string url = string.Format("https://cgi.kg.qq.com/fcgi-bin/kg_ugc_get_homepage?jsonpCallback=callback_0&inCharset=GB2312&outCharset=utf-8&g_tk=5381&g_tk_openkey=5381&type=get_uinfo&start={0}&num={1}&touin=&share_uid={2}", page, 8, Parse(word));
            string html = Helper.HttpHelper.Get(url);
            string[] ids = Helper.CommonHelper.GetMiddleTextMultiple(html, "shareid\": \"", "\", \"stralbumid");
            string[] tit = Helper.CommonHelper.GetMiddleTextMultiple(html, "title\": \"", "\", \"ugcmask");
            // Share ids and titles are gathered in separate passes and paired by position, so the
            // i-th title must belong to the i-th share id.
            for (int i = 0; i < ids.Length; i++)
            {
                Music m = new Music();
                m.Id = ids[i];
                // Artist is the first nickname in the whole reply, so every recording on the page
                // gets the same name.
                m.Artist = Helper.CommonHelper.GetMiddleText(html, "\"nickname\": \"", "\", \"sCityId");
                m.Name = tit[i];
                m.PicId = ids[i];
                m.Source = "Wesing";
                l.Add(m);
            }
            return l;
        }

        /// <summary>
        /// Accepts either a bare uid or a link containing personal?uid= and keeps the text after
        /// that marker, so .../personal?uid=abc gives abc.
        /// </summary>
        private string Parse(string s)
        {
            string sd;
            if (s.Contains("personal?uid="))
            {
                sd = Helper.CommonHelper.GetRightText(s, "personal?uid=");
            }
            else
            {
                sd = s;
            }
            return sd;
        }

        public List<Music> SearchCollection(string id)
        {
            List<Music> l = new List<Music>();
            // With 19 recordings the pages hold 8, 8 and 3, page 4 comes back empty, and 19
            // entries are returned.
            for (int i = 1; true; i++)
            {
                List<Music> s = Search(id, i, 8);
                if (s.Count != 0)
                {
                    l.AddRange(s);
                }
                else
                {
                    return l;
                }
            }
        }

        public bool GetData(Music m)
        {
            string url = "https://node.kg.qq.com/play?s=" + m.Id;
            string html = Helper.HttpHelper.Get(url);
            // There are three cases. A page without playurl falls back to the play-url endpoint
            // for the share id. A page mentioning .mp4 uses the video address. Any other page uses
            // the audio address, cut before &fromtag and with its backslashes removed.
            if (!html.Contains("playurl"))
            {
                m.Url = "https://node.kg.qq.com/cgi/fcgi-bin/fcg_get_play_url?shareid=" + m.Id; 
            }
            else if (html.Contains(".mp4"))
            {
                m.Url = Helper.CommonHelper.GetMiddleText(html, "playurl_video\":\"", "&fromtag").Replace("\\", "");
            }
            else
            {
                m.Url = Helper.CommonHelper.GetMiddleText(html, "playurl\":\"", "&fromtag").Replace("\\", "");
            }
            m.PicUrl = Helper.CommonHelper.GetMiddleText(html, "<meta itemprop=\"image\" content=\"", "\" />");
            GetLrc(m);
            return Helper.HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            string html = Helper.HttpHelper.Get("https://node.kg.qq.com/play?s=" + m.Id);
            // The file_mid value from the play page is the key the lyric endpoint takes as
            // ksongmid.
            string filename = Helper.CommonHelper.Extract("file_mid\":\"(.*?)\",", html);
            string html2 = Helper.HttpHelper.Get("http://node.kg.qq.com/cgi/fcgi-bin/fcg_lyric?jsonpCallback=callback_0&g_tk=360831677&outCharset=utf-8&format=jsonp&ksongmid=" + filename + "&g_tk_openkey=360831677&_=1513746815547");
            m.Lrc = Lyric.Parse(Helper.CommonHelper.GetMiddleText(html2, "lyric\":\"", "\"}})").Replace("\\n", "\n"));
        }
    }
}
