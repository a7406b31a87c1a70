/*
 * Scrapes a website's song search results and song pages, making one Music per results-table row.
 * Search stores the listen-page id in Id and the uploader's user path in PicId. GetData uses both:
 * it loads the user page for the cover and the listen page for the audio address. num is ignored,
 * so the number of results per page is set by the site.
 */
using IDAL;
using Model;
using System.Collections.Generic;

namespace DAL
{
    public class Tingwa : IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> l = new List<Music>();
            string url = string.Format("https://so.itingwa.com/?c=index&k={0}&t=1&p={1}", System.Uri.EscapeDataString(word), page);
            string html = Helper.HttpHelper.Get(url);
            // Each chunk runs from a result row's link to its small image tag, and the fields
            // below are cut from within it.
            string[] contents = Helper.CommonHelper.GetMiddleTextMultiple(html , "<td><a href=\"h", "height=\"20\" />");
            foreach (var item in contents)
            {
                Music m = new Music();
                m.Id = Helper.CommonHelper.GetMiddleText(item , "www.itingwa.com/listen/" , "\" target=");
                m.Artist = Helper.CommonHelper.RemoveInvalidFile(Helper.CommonHelper.GetMiddleText(item, "/?c=index&k=", "\">"));
                m.Name = Helper.CommonHelper.RemoveInvalidFile(Helper.CommonHelper.GetMiddleText(item, "listen\">", "</a></td>"));
                // The user path is kept in PicId because GetData loads that user page to find the
                // cover image.
                m.PicId = Helper.CommonHelper.GetMiddleText(item, "<a href=\"https://www.itingwa.com/u/", "\" >");
                m.Source = "Tingwa";
                l.Add(m);
            }
            return l;
        }

        public List<Music> SearchCollection(string id)
        {
            List<Music> l = new List<Music>();
            return l;
        }


        public bool GetData(Music m)
        {
            string url = "https://www.itingwa.com/u/" + m.PicId;
            string html = Helper.HttpHelper.Get(url);
            m.PicUrl = Helper.CommonHelper.GetMiddleText(html, "<img src=\"", "\" width=");
            string url2 = "https://www.itingwa.com/listen/" + m.Id;
            string html2 = Helper.HttpHelper.Get(url2);
            // The audio address is read from the init-data attribute of the listen page.
            m.Url = Helper.CommonHelper.GetMiddleText(html2, "init-data=\"","\">");
            return Helper.HttpHelper.CheckUri(m.Url);
        }

        /// <summary>
        /// No lyrics are read, so Lrc is left as it was.
        /// </summary>
        public void GetLrc(Music m)
        { 
        }
    }
}
