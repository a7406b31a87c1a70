/*
 * Queries a search endpoint that returns records with single-quoted fields, then gets the cover,
 * lyrics and audio with plain requests keyed by the song id. The cover and audio endpoints reply
 * with a bare URL, so their response bodies are stored directly rather than parsed.
 * SearchCollection returns an empty list.
 */
using Helper;
using Model;
using System.Collections.Generic;

namespace DAL
{
    public class Kuwo : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>();
            // The pn parameter is page minus one, so page 1 sends pn=0 and page 3 sends pn=2. The
            // rn parameter carries num.
            string HtmlText = HttpHelper.Get(string.Format("http://search.kuwo.cn/r.s?client=kt&all={0}&pn={1}&rn={2}&ft=music&plat=pc&cluster=1&result=json&rformat=json&ver=mbox&show_copyright_off=1&vipver=MUSIC_8.1.2.0_W4&encoding=utf8", System.Uri.EscapeDataString(word), page - 1, num), false);
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "{'AA", "tpay");
            foreach (string mtext in mtextlist)
            {
                Music music = new Music();
                // Id is the text after the MUSIC_ prefix, ending where the MUTI_VER key begins, so
                // only the part after the prefix goes into the rid parameters below.
                music.Id = CommonHelper.GetMiddleText(mtext, "MUSIC_", "','MUTI_VER");
                music.Name = CommonHelper.GetMiddleText(mtext, "NAME':'", "','NEW");
                music.Album = CommonHelper.GetMiddleText(mtext, "ALBUM':'", "','ALBUMID");
                music.Artist = CommonHelper.GetMiddleText(mtext, "ARTIST':'", "','ARTISTID");
                music.Source = "Kuwo";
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
            m.PicUrl = HttpHelper.Get("http://artistpicserver.kuwo.cn/pic.web?type=rid_pic&pictype=url&size=120&rid=" + m.Id, false);
            GetLrc(m);
            m.Url = HttpHelper.Get("https://antiserver.kuwo.cn/anti.s?response=url&type=convert_url&br=320kmp3&format=mp3&rid=" + m.Id, false);
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            // Lyric.ParseKuwo loads the lyrics from the id alone, not from a response read in this
            // class.
            m.Lrc = Lyric.ParseKuwo(m.Id);
        }
    }
}
