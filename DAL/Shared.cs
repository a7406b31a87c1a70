using IDAL;
using Model;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DAL
{
    public class Shared : IMusic
    {
        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="word">关键词</param>
        public List<Music> Search(string word, int page , int num)
        {
            // This pages with nested TOP. Take the first page*num rows by Id, leave out the first
            // (page-1)*num of them, keep the last num, then restore ascending order. For example,
            // page 3 with num 10 takes rows 1–30 and keeps 21–30; a last partial page keeps only
            // its own rows, and a page past the end is empty.
            string sql =
            @"select Id,Name,Artist,Album,Source='Shared' 
                        from (select top (@num) Id,Name,Artist,Album,Source='Shared' 
                        from (select top ( @page * @num ) Id,Name,Artist,Album,Source='Shared'  
                        from Shared 
                        where Name like @word or Artist like @word 
                        order by Id asc )
                        as temp_sum_student 
                        where Id not in (select top ((@page - 1) * @num) Id from Shared where Name like @word or Artist like @word order by Id asc)
                        order by Id desc ) temp_order
                        order by Id asc";
            // The word is wrapped in % for a contains match. Any % or _ inside it acts as a
            // wildcard too.
            DataTable t = Helper.DBUtil.SqlHelper.Quary(sql, new SqlParameter("@num", num), new SqlParameter("@page", page), new SqlParameter("@word", "%" + word + "%"));
            return Music.TableToModel(t);
        }

        public List<Music> SearchCollection(string id)
        {
            // The playlist id is matched against the Group column, so a "playlist" here is a group
            // of shared songs.
            string sql = "select Id,Name,Artist,Album,Source='Shared' from Shared where [Group]=@id";
            DataTable t = Helper.DBUtil.SqlHelper.Quary(sql, new SqlParameter("@id", id));
            return Music.TableToModel(t);
        }

        /// <summary>
        /// 获取歌曲文件
        /// </summary>
        public bool GetData(Music m)
        {
            string sql = "select PicUrl,Url,Lrc from Shared Where Id=@id";
            // Rows[0] throws when no row has this Id. The song must exist in Shared.
            DataRow t = Helper.DBUtil.SqlHelper.Quary(sql, new SqlParameter("@id", m.Id)).Rows[0];
            m.PicUrl = t["PicUrl"].ToString();
            m.Url = t["Url"].ToString();
            m.Lrc = Lyric.Parse(t["Lrc"].ToString());
            return Helper.HttpHelper.CheckUri(m.Url);
        }
        /// <summary>
        /// 获取歌词
        /// </summary>
        public void GetLrc(Music m)
        {
            string sql = "select Lrc from Shared Where Id=@id";
            DataRow t = Helper.DBUtil.SqlHelper.Quary(sql, new SqlParameter("@id", m.Id)).Rows[0];
            m.Lrc = Lyric.Parse(t["Lrc"].ToString());
        }
    }
}
