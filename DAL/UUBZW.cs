/*
 * Searches a backing-track site and resolves a playable preview for one result. Search scrapes the
 * artist, the name and an accompaniment id from each result row. GetData requests a preview file
 * for that id and builds the cover and audio addresses from fields of the reply. Playlists and
 * lyrics throw NotSupportedException.
 */
using IDAL;
using Model;
using System;
using System.Collections.Generic;

namespace DAL
{
    public class UUBZW : IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> l = new List<Music>();
            string url = string.Format("https://www.uiu.cc/search/index/p/{0}/s/{1}", page, Uri.EscapeDataString(word));
            string html = Helper.HttpHelper.Get(url);
            string[] ss = Helper.CommonHelper.GetMiddleTextMultiple(html, "<td>《<a title=", "</span> 试听");
            foreach (var item in ss)
            {
                Music m = new Music();
                m.Artist = Helper.CommonHelper.GetMiddleText(item, " <a title=\"", "的所有伴奏");
                m.Name = Helper.CommonHelper.GetMiddleText(item, "target=\"_blank\">", "</a>");
                // Search sets no PicId, so GetData takes the cover from the preview reply instead.
                m.Id = Helper.CommonHelper.GetMiddleText(item, "/accompaniment/show/id/", "\" target=\"_blank");
                m.Source = "UUBZW";
                l.Add(m);
            }
            return l;
        }

        public List<Music> SearchCollection(string id)
        {
            throw new NotSupportedException();
        }

        public bool GetData(Music m)
        {
            string url = "https://www.uiu.cc/accompaniment/generate-preview-file/id/" + m.Id + "/keyChange/0";
            // All backslashes are stripped from the reply first, so escaped paths such as \/a\/b
            // read as /a/b before the fields are cut out.
            string html = Helper.HttpHelper.Get(url).Replace("\\","");
            // Only the photo file name comes from the reply, and it is joined onto a fixed image
            // folder.
            m.PicUrl = "https://uiu-web-resources.sh1a.qingstor.com/images/artists_avar/320/" + Helper.CommonHelper.GetMiddleText(html, "photo\":\"", "\",\"cap");
            m.Url = Helper.HttpHelper.ConvereUrl("https://www.uiu.cc/" + Helper.CommonHelper.GetMiddleText(html, "url\":\"","\",\"accName"));
            return Helper.HttpHelper.CheckUri(m.Url);
        }

        public void GetLrc(Music m)
        {
            throw new NotSupportedException();
        }
    }
}
