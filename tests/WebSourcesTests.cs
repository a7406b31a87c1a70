/*
 * Puts each web source through one search-then-play check. Each later test then covers one
 * source's quirk: a playlist, two sources that merge others, a fallback link, paging from one, VIP
 * filtering and title splitting.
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
    /// Through DataAccess.CreateMusic against stubs/Web (run under stubs/run.sh).
    /// </summary>
    public class WebSourcesTests
    {
        /// <summary>
        /// count is how many of the three moon names the source returns, in order. cover says
        /// whether the played hit gets a cover holding 1001, and lyric whether its three lyric
        /// lines are checked.
        /// </summary>
        [Theory]
        [InlineData("Netease", 3, true, true)]
        [InlineData("Xiami", 3, true, true)]
        [InlineData("QQ", 3, true, true)]
        [InlineData("Kugou", 3, true, true)]
        [InlineData("Baidu", 3, true, true)]
        [InlineData("Migu", 3, true, true)]
        [InlineData("Kuwo", 3, true, true)]
        [InlineData("BZZG", 3, false, false)]
        [InlineData("Beiwa", 2, true, false)]
        [InlineData("DJ169", 3, false, false)]
        [InlineData("_5nd", 3, true, false)]
        [InlineData("_127", 3, true, false)]
        [InlineData("Htqyy", 3, true, false)]
        [InlineData("Lingdu", 3, true, false)]
        [InlineData("Missevan", 3, true, false)]
        [InlineData("_9ku", 3, false, false)]
        [InlineData("_1Ting", 3, true, true)]
        [InlineData("Tingwa", 3, true, false)]
        [InlineData("UUBZW", 3, true, false)]
        [InlineData("YDJ8", 3, false, false)]
        [InlineData("YYmp3", 3, false, false)]
        [InlineData("Yinyueke", 3, true, false)]
        public void SearchThenPlay(string source, int count, bool cover, bool lyric)
        {
            IMusic music = DataAccess.CreateMusic(source);
            List<Music> hits = music.Search("moon", 1, 10);
            // Take(count) keeps the leading names, so Beiwa, with 2, expects Moon Song and Blue
            // Moon, since it leaves Moonlight Bay out as VIP.
            Assert.Equal(new[] { "Moon Song", "Blue Moon", "Moonlight Bay" }.Take(count), hits.Select(m => m.Name));
            // Each hit must carry the source that found it, because playing builds the source from
            // that tag.
            Assert.All(hits, m => Assert.Equal(source, m.Source));
            Music first = hits[0];
            Assert.True(DataAccess.CreateMusic(first.Source).GetData(first));
            Assert.Contains("/1001.", first.Url);
            // When cover is false, the cover must be null or lack 1001, so a wrong cover also
            // fails.
            Assert.Equal(cover, first.PicUrl != null && first.PicUrl.Contains("1001"));
            if (lyric)
            {
                Assert.Equal(new[] { "Moon Song", "The moon is up", "And so am I" }, first.Lrc.Lines.Select(l => l.Text));
            }
            Assert.Empty(music.Search("nothing-holds-this", 1, 10));
        }

        [Theory]
        [InlineData("Netease")]
        [InlineData("QQ")]
        [InlineData("Migu")]
        [InlineData("Kuwo")]
        public void UnknownIdGivesGetDataFalse(string source)
        {
            // An id that no stub holds, for both the song and its cover, must give false.
            Assert.False(DataAccess.CreateMusic(source).GetData(new Music { Id = "9999", PicId = "9999" }));
        }

        [Fact]
        public void NeteasePlaylistListsItsSongsAndKeepsTheirFullCover()
        {
            List<Music> list = DataAccess.CreateMusic("Netease").SearchCollection("3001");
            Assert.Equal(new[] { "Moon Song", "Sunny Road", "星空" }, list.Select(m => m.Name));
            Assert.Equal("林小雨", list[2].Artist);
            Assert.True(DataAccess.CreateMusic(list[0].Source).GetData(list[0]));
            // A song taken from the playlist keeps the playlist's cover, while a searched song
            // gets a different cover url from GetData.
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
            // All three merged hits appear once each and are tagged Kuwo, so they play through
            // Kuwo.
            Assert.All(hits, m => Assert.Equal("Kuwo", m.Source));
            Assert.True(DataAccess.CreateMusic(hits[1].Source).GetData(hits[1]));
        }

        [Fact]
        public void QQFallsBackWhenItsFirstLinkGivesNothing()
        {
            Music m = DataAccess.CreateMusic("QQ").Search("Blue", 1, 10)[0];
            // The first link QQ tries for this hit gives nothing, yet GetData must succeed, with
            // the url taken from the fallback.
            Assert.True(DataAccess.CreateMusic("QQ").GetData(m));
            Assert.Equal("https://api88.net/media/tencent/1002.m4a", m.Url);
        }

        [Fact]
        public void KuwoPagesFromOne()
        {
            IMusic kuwo = DataAccess.CreateMusic("Kuwo");
            Assert.Equal(new[] { "1001", "1002" }, kuwo.Search("moon", 1, 2).Select(m => m.Id));
            // Page 2 of size 2 starts at the third match; Kuwo has three moon matches, so only
            // 1006 is left.
            Assert.Equal(new[] { "1006" }, kuwo.Search("moon", 2, 2).Select(m => m.Id));
        }
    
        [Fact]
        public void Together2KeepsEachSongOnceAndPlaysItThroughItsOwnSource()
        {
            List<Music> hits = DataAccess.CreateMusic("Together2").Search("moon", 1, 14);
            // No name/artist pair may appear twice, the hits must come only from Migu, Lingdu and
            // Beiwa, and each must play through the source it is tagged with.
            Assert.Equal(hits.Count, hits.Select(m => m.Name + "/" + m.Artist).Distinct().Count());
            Assert.Equal(new[] { "Migu", "Lingdu", "Beiwa" }, hits.Select(m => m.Source).Distinct());
            Assert.All(hits, m => Assert.True(DataAccess.CreateMusic(m.Source).GetData(m)));
        }

        [Fact]
        public void BeiwaLeavesVipItemsOut()
        {
            Assert.Empty(DataAccess.CreateMusic("Beiwa").Search("Moonlight", 1, 10));
        }

        [Fact]
        public void YinyuekeSplitsItsTitleIntoArtistAndName()
        {
            Music m = DataAccess.CreateMusic("Yinyueke").Search("Rain", 1, 10).Single();
            Assert.Equal(new[] { "Tom Hale", "Rain Walk" }, new[] { m.Artist, m.Name });
            Music untitled = DataAccess.CreateMusic("Yinyueke").Search("Quiet", 1, 10).Single();
            // A title with no artist part gives an empty Artist, not null.
            Assert.Equal(new[] { "", "Quiet Hour" }, new[] { untitled.Artist, untitled.Name });
        }
    }
}
