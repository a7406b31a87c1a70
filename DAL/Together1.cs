/*
 * Merges search results from five sources into one list and asks each source for num/5 results.
 * With num 20 each is asked for 4, and with any num under 5 each is asked for 0. Duplicates are
 * dropped with List.Contains, which relies on Music's equality, and the first occurrence in source
 * order is kept. Only Search works: SearchCollection returns an empty list, and GetData and GetLrc
 * throw NotSupportedException.
 */
using IDAL;
using Model;
using System;
using System.Collections.Generic;

namespace DAL
{
    ///<summary>
    ///聚合A
    ///</summary>
    public class Together1 : IMusic
    {
        public List<Music> Search(string word, int page, int num)
        {
            List<Music> l = new List<Music>();
            l.AddRange(new Kuwo().Search(word, page, num/5));
            l.AddRange(new Netease().Search(word, page, num / 5));
            l.AddRange(new Kugou().Search(word, page, num / 5));
            l.AddRange(new QQ().Search(word, page, num / 5));
            l.AddRange(new Xiami().Search(word, page, num / 5));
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
            return new List<Music>();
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
