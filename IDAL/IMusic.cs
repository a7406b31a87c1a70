using Model;
using System.Collections.Generic;

namespace IDAL
{
    /// <summary>
    /// One music source: search, playlist, stream link and cover, lyric.
    /// </summary>
    public interface IMusic
    {
        List<Music> Search(string word, int page, int num);
        List<Music> SearchCollection(string id);
        bool GetData(Music m);
        void GetLrc(Music m);
    }
}
