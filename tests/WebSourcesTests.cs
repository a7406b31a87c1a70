using DALFactory;
using IDAL;
using Model;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Through DataAccess.CreateMusic against stubs/Web (run under stubs/run.sh).
    /// </summary>
    public class WebSourcesTests
    {
        [Theory]
        [InlineData("Netease")]
        [InlineData("Xiami")]
        [InlineData("QQ")]
        [InlineData("Kugou")]
        [InlineData("Baidu")]
        [InlineData("Migu")]
        [InlineData("Kuwo")]
        public void SearchThenPlay(string source)
        {
            IMusic music = DataAccess.CreateMusic(source);
            List<Music> hits = music.Search("moon", 1, 10);
            Assert.Equal(new[] { "Moon Song", "Blue Moon", "Moonlight Bay" }, hits.Select(m => m.Name));
            Music first = hits[0];
            Assert.Equal(source, first.Source);
            Assert.True(DataAccess.CreateMusic(first.Source).GetData(first));
            Assert.EndsWith("/1001.mp3", first.Url);
            Assert.EndsWith("/1001.jpg", first.PicUrl.Replace("/api/musicPic?picId=1001&type=mg&size=big", "/cover/1001.jpg"));
            Assert.Equal(new[] { "Moon Song", "The moon is up", "And so am I" }, first.Lrc.Lines.Select(l => l.Text));
            Assert.Empty(music.Search("nothing-holds-this", 1, 10));
        }

        [Theory]
        [InlineData("Netease")]
        [InlineData("QQ")]
        [InlineData("Migu")]
        [InlineData("Kuwo")]
        public void UnknownIdGivesGetDataFalse(string source)
        {
            Assert.False(DataAccess.CreateMusic(source).GetData(new Music { Id = "9999", PicId = "9999" }));
        }

        [Fact]
        public void NeteasePlaylistListsItsSongsAndKeepsTheirFullCover()
        {
            List<Music> list = DataAccess.CreateMusic("Netease").SearchCollection("3001");
            Assert.Equal(new[] { "Moon Song", "Sunny Road", "星空" }, list.Select(m => m.Name));
            Assert.Equal("林小雨", list[2].Artist);
            Assert.True(DataAccess.CreateMusic(list[0].Source).GetData(list[0]));
            Assert.Equal("https://music-search.example/cover/1001.jpg", list[0].PicUrl);
            Music searched = DataAccess.CreateMusic("Netease").Search("Sunny", 1, 10)[0];
            DataAccess.CreateMusic("Netease").GetData(searched);
            Assert.Equal("https://music-api.example/cover/1003.jpg", searched.PicUrl);
        }

        [Fact]
        public void Together1KeepsEachSongOnceUnderItsOwnSource()
        {
            List<Music> hits = DataAccess.CreateMusic("Together1").Search("moon", 1, 20);
            Assert.Equal(new[] { "Moon Song", "Blue Moon", "Moonlight Bay" }, hits.Select(m => m.Name));
            Assert.All(hits, m => Assert.Equal("Kuwo", m.Source));
            Assert.True(DataAccess.CreateMusic(hits[1].Source).GetData(hits[1]));
        }

        [Fact]
        public void QQFallsBackWhenItsFirstLinkGivesNothing()
        {
            Music m = DataAccess.CreateMusic("QQ").Search("Blue", 1, 10)[0];
            Assert.True(DataAccess.CreateMusic("QQ").GetData(m));
            Assert.Equal("https://api88.net/media/tencent/1002.m4a", m.Url);
        }

        [Fact]
        public void KuwoPagesFromOne()
        {
            IMusic kuwo = DataAccess.CreateMusic("Kuwo");
            Assert.Equal(new[] { "1001", "1002" }, kuwo.Search("moon", 1, 2).Select(m => m.Id));
            Assert.Equal(new[] { "1006" }, kuwo.Search("moon", 2, 2).Select(m => m.Id));
        }
    }
}
