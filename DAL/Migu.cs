/*
 * Searches one source through a JSONP API and builds the cover and audio addresses from the Id and
 * PicId it returns. The cover URL is composed without any request, and the audio URL is passed
 * through HttpHelper.ConvereUrl. Lyrics come from a separate JSONP request keyed by Id.
 * SearchCollection returns an empty list.
 */
using Helper;
using Model;
using System.Collections.Generic;

namespace DAL
{
    public class Migu : IDAL.IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> musiclist = new List<Music>();
            string HtmlText = HttpHelper.Get(string.Format("https://myhkw.cn/api/web?callback=jQuery111302529165284412005_1606220690477&types=search&count={0}&source=migu&pages={1}&name={2}&_=1606220690483", num, page, System.Uri.EscapeDataString(word)), false);
            string[] mtextlist = CommonHelper.GetMiddleTextMultiple(HtmlText, "{\"", "}");
            foreach(string mtext in mtextlist)
            {
                Music music = new Music();
                music.Id = CommonHelper.GetMiddleText(mtext, "id\":\"", "\",\"name");
                // Artist and Name go through CommonHelper.RemoveInvalidFile, while Album and Id
                // are kept as cut.
                music.Artist = CommonHelper.RemoveInvalidFile(CommonHelper.GetMiddleText(mtext, "artist\":[\"", "\"],\"album"));
                music.Name = CommonHelper.RemoveInvalidFile(CommonHelper.GetMiddleText(mtext, "name\":\"", "\",\"artist"));
                // Here album is followed by pic_id, and pic_id by url_id. These end markers
                // therefore differ from the other JSONP sources and must match this API's key
                // order.
                music.Album = CommonHelper.GetMiddleText(mtext, "album\":\"", "\",\"pic_id");
                music.PicId = CommonHelper.GetMiddleText(mtext, "pic_id\":\"", "\",\"url_id");
                music.Source = "Migu";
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
            m.PicUrl = string.Format("https://myhkw.cn/api/musicPic?picId={0}&type=mg&size=big",m.PicId);
            // Lyrics are fetched before the audio URL, so they are set even when CheckUri returns
            // false.
            GetLrc(m);
            m.Url = HttpHelper.ConvereUrl(string.Format("https://myhkw.cn/api/musicUrl?songId={0}&type=mg&id=YOUR_PLAYER_ID",m.Id));
            return HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            string HtmlLrc = HttpHelper.Get(string.Format("https://myhkw.cn/api/musicLyric?callback=jQuery111302529165284412005_1606220690477&type=mg&songId={0}&id=myhkwebplayer&_=1606220690481", m.Id), false);
            // The lyric value ends where the br key begins. After trimming, escaped n sequences
            // become newlines and escaped r sequences are dropped before parsing.
            m.Lrc = Lyric.Parse(CommonHelper.GetMiddleText(HtmlLrc, "lyric\":\"", "\",\"br").Trim().Replace("\\n", "\n").Replace("\\r", ""));
        }
    }
}
