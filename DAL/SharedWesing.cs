/*
 * Searches a local database table of shared recordings and hands playback and lyrics to Wesing.
 * Search returns every row whose Title or Singer contains the word, and page and num are not used.
 * It maps ShareId to Id, so Wesing.GetData and GetLrc can find the recording by its share id.
 */
using IDAL;
using Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DAL
{
    public class SharedWesing : IMusic
    {
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="word">关键词</param>
        public List<Music> Search(string word, int page, int num)
        {
            string sql = @"select ShareId as Id,Title as Name,Singer as Artist,Album='全民k歌',Source='SharedWesing' 
from Wesing
                        where Title like @word or Singer like @word 
                        order by Id asc";
            DataTable t = Helper.DBUtil.SqlHelper.Quary(sql, new SqlParameter("@word", "%" + word + "%"));
            return Music.TableToModel(t);
        }

        public List<Music> SearchCollection(string id)
        {
            string sql = "select Id,Name,Artist,Album,Source='Shared' from Shared where [Group]=@id";
            DataTable t = Helper.DBUtil.SqlHelper.Quary(sql, new SqlParameter("@id", id));
            return Music.TableToModel(t);
        }
        /// <summary>
        /// 获取歌曲文件
        /// </summary>
        public bool GetData(Music m)
        {
            // A new Wesing is created on each call, and it has no instance state, so nothing
            // carries over between calls.
            Wesing w = new Wesing();
            return w.GetData(m);
        }
        /// <summary>
        /// 获取歌词
        /// </summary>
        public void GetLrc(Music m)
        {
            Wesing w = new Wesing();
            w.GetLrc(m);
        }
    }
}
