/*
 * Merges search results from seven sources and asks each one for num/7 results. With num 20 each
 * is asked for 2, and with num under 7 each is asked for 0. Tingwa ignores num, so its share is
 * set by its site. Duplicates are removed with List.Contains, keeping the first in source order.
 * Every other member throws NotSupportedException, so this class cannot play songs or load
 * playlists.
 */
using IDAL;
using Model;
using System;
using System.Collections.Generic;

namespace DAL
{
    ///<summary>
    ///聚合B
    ///</summary>
    public class Together2 : IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> l = new List<Music>();
            l.AddRange(new Migu().Search(word, page, num / 7));
            l.AddRange(new Lingdu().Search(word, page, num / 7));
            l.AddRange(new _5nd().Search(word, page, num / 7));
            l.AddRange(new Yinyueke().Search(word, page, num / 7));
            l.AddRange(new _9ku().Search(word, page, num / 7));
            l.AddRange(new Tingwa().Search(word, page, num / 7));
            l.AddRange(new Beiwa().Search(word, page, num / 7));

            //去除重复项 
            List<Music> l2 = new List<Music>();
            foreach (var item in l)
            {
                if (!l2.Contains(item))
                {
                    l2.Add(item);
                }
            }
            return l2;
        }

        public List<Music> SearchCollection(string id)
        {
            throw new NotSupportedException();
        }

        public bool GetData(Music m)
        {
            throw new NotSupportedException();
        }

        public void GetLrc(Music m)
        {
            throw new NotSupportedException();
        }
    }
}
