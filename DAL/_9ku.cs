/*
 * Scrapes one search page into Music entries and derives stream links straight from their Ids,
 * without a second request. Search reads hidden-input rows for Id, Name and Artist. GetData
 * formats an m4a link from the Id and returns CheckUri's verdict on it.
 */
using System;
using System.Collections.Generic;
using Model;
namespace DAL
{
    public class _9ku : IDAL.IMusic
    {
        public List<Music> Search(string word,int page,int num)
        {
            List<Music> l = new List<Music>();
            string r = Helper.HttpHelper.Get(string.Format("http://baidu.9ku.com/song/?key={0}",Uri.EscapeDataString(word)));
            string[] lines = Helper.CommonHelper.GetMiddleTextMultiple(r, "<li><input  style=\"display:none", "</a></li>"); ;
            foreach (string line in lines)
            {
                Music m = new Music();
               
                // The Id is the input value up to the "@" before the name attribute, so the "@" is
                // left out.
                m.Id = Helper.CommonHelper.GetMiddleText(line, "value=\"", "@\" name");
                m.Name = Helper.CommonHelper.GetMiddleText(line, "htm\">", "</a><a href=\"http://www.9ku.com");
                // Trim removes whitespace around the singer link text.
                m.Artist = Helper.CommonHelper.GetMiddleText(line, "singerName\" target=\"_blank\">", "</a>").Trim() ;
                m.Source = "_9ku";
                l.Add(m);
            }
            return l;
        }
        public List<Music> SearchCollection(string id)
        {
            throw new NotImplementedException();
        }
        public bool GetData(Music m)
        {
            m.Url = string.Format("http://mp3.9ku.com/m4a/{0}.m4a", m.Id);
                return Helper.HttpHelper.CheckUri(m.Url);

        }

        /// <summary>
        /// The body is empty, so lyrics stay unset and no exception is thrown.
        /// </summary>
        public void GetLrc(Music m)
        {
        }
    }
}
