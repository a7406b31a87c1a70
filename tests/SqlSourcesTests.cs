/*
 * Each test builds a source by name and searches. It then plays a hit through the source named in
 * its Source field and checks the url, cover and lyric that this fills in.
 */
using DALFactory;
using IDAL;
using Model;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shared and SharedWesing through DataAccess.CreateMusic against stubs/SqlServer.
    /// </summary>
    public class SqlSourcesTests
    {
        [Fact]
        public void SharedSearchThenPlay()
        {
            IMusic shared = DataAccess.CreateMusic("Shared");
            List<Music> hits = shared.Search("moon", 1, 10);
            Assert.Equal(new[] { "Moon Song", "Blue Moon", "Moonlight Bay", "Moon Tide" }, hits.Select(m => m.Name));
            Assert.True(DataAccess.CreateMusic(hits[0].Source).GetData(hits[0]));
            Assert.Equal("https://music-api.example/media/shared/1001.mp3", hits[0].Url);
            Assert.Equal("https://music-api.example/cover/1001.jpg", hits[0].PicUrl);
            Assert.Equal(new[] { "Moon Song", "The moon is up" }, hits[0].Lrc.Lines.Select(l => l.Text));
            Assert.Empty(shared.Search("nothing-holds-this", 1, 10));
        }

        [Fact]
        public void SharedPagesGiveOnlyTheirOwnRows()
        {
            IMusic shared = DataAccess.CreateMusic("Shared");
            // Four rows match moon. Page 2 of size 2 is rows 3–4, page 2 of size 3 starts at row
            // 4, and page 3 of size 2 starts at row 5, past the end.
            Assert.Equal(new[] { "3", "4" }, shared.Search("moon", 2, 2).Select(m => m.Id));
            Assert.Equal(new[] { "4" }, shared.Search("moon", 2, 3).Select(m => m.Id));
            Assert.Empty(shared.Search("moon", 3, 2));
        }

        [Fact]
        public void SharedGroupListsItsSongs()
        {
            // The group named sea lists only its two songs, in this order.
            Assert.Equal(new[] { "Moonlight Bay", "Moon Tide" }, DataAccess.CreateMusic("Shared").SearchCollection("sea").Select(m => m.Name));
        }

        [Fact]
        public void SharedWesingSearchThenPlayThroughTheKaraokeHosts()
        {
            List<Music> hits = DataAccess.CreateMusic("SharedWesing").Search("Kara", 1, 10);
            // Only Kara's kgA01 and kgA04 come back, tagged with the karaoke album. Playing kgA04
            // goes through the stub's karaoke hosts, and as an MV it gets an .mp4 url.
            Assert.Equal(new[] { "kgA01xxxxxxxxxxx", "kgA04xxxxxxxxxxx" }, hits.Select(m => m.Id));
            Assert.Equal("全民k歌", hits[0].Album);
            Assert.True(DataAccess.CreateMusic(hits[1].Source).GetData(hits[1]));
            Assert.Equal("https://node.kg.qq.com/media/kgA04xxxxxxxxxxx.mp4?vkey=1", hits[1].Url);
            Assert.Equal("Blue Moon", hits[1].Lrc.Lines[0].Text);
        }
    }
}
