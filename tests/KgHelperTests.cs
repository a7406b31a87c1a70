/*
 * Drives KgHelper through Program.Main, Song and Singer against the web stub, with each test's
 * temporary folder as the current directory so that saved files, list.txt and song.sql land there.
 * Run captures what Main prints. SetWork edits the stub's catalog.json on disk, and every test
 * that calls it removes its works again in a finally block so later tests see the catalog
 * unchanged.
 */
using DALFactory;
using KgHelper;
using Model;
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    /// <summary>
    /// KgHelper's jobs against stubs/Web, each in a fresh run folder.
    /// </summary>
    public class KgHelperTests : IDisposable
    {
        /// <summary>
        /// Uids of the two catalog users: Kara's works are saved under "Kara Lee" and Tom's under
        /// "Tom Hale".
        /// </summary>
        private const string Kara = "639a9d82222a3b8b", Tom = "5f4e3d2c1b0a9f8e";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder with a kg
        /// prefix.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory("kg").FullName;

        public KgHelperTests()
        {
            Environment.CurrentDirectory = dir;
            // Song.exList holds failed downloads and is static, so it is emptied here and Retry
            // then counts only this test's failures.
            Song.exList.Clear();
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = Path.GetTempPath();
        }

        /// <summary>Adds a work to a user of the stand-in's data, or takes it off again.</summary>
        private static void SetWork(string uid, string shareId, int time, bool add)
        {
            // STUB_WEB_DATA must name the stub's data folder; if it is unset, Path.Combine throws
            // ArgumentNullException.
            string path = Path.Combine(Environment.GetEnvironmentVariable("STUB_WEB_DATA"), "catalog.json");
            JsonNode c = JsonNode.Parse(File.ReadAllText(path));
            JsonArray works = c["users"].AsArray().First(u => (string)u["uid"] == uid)["works"].AsArray();
            if (add)
            {
                works.Add(new JsonObject { ["shareId"] = shareId, ["title"] = "New Work", ["time"] = time, ["playNum"] = 1, ["lyric"] = new JsonArray("[00:01.00]New Work") });
            }
            else
            {
                works.Remove(works.First(w => (string)w["shareId"] == shareId));
            }
            // Writes a side file and moves it over catalog.json with overwrite, so the file is
            // replaced whole rather than rewritten in place.
            File.WriteAllText(path + ".new", c.ToJsonString());
            File.Move(path + ".new", path, true);
        }

        private static string Run(params string[] args)
        {
            TextWriter was = Console.Out;
            StringWriter o = new StringWriter();
            Console.SetOut(o);
            // Output is captured even if Main throws; the finally puts the old writer back before
            // the exception goes on.
            try
            {
                Program.Main(args);
            }
            finally
            {
                Console.SetOut(was);
            }
            return o.ToString();
        }

        [Fact]
        public void SongSavesAWorkUnderItsSingerAndASecondCopyUnderItsTime()
        {
            Run("song", "https://node.kg.qq.com/play?s=kgA01xxxxxxxxxxx&g_f=personal");
            Run("song", "kgA01xxxxxxxxxxx");
            Assert.True(File.Exists(Path.Combine(dir, "Kara Lee", "Kara Lee - Moon Song.m4a")));
            // Saving the same work a second time writes a copy whose name starts with the work's
            // time as yyyy-MM-dd HHmmss.
            string prefix = Program.StampToTime(1600000000).ToString("yyyy-MM-dd HHmmss");
            Assert.True(File.Exists(Path.Combine(dir, "Kara Lee", prefix + "Kara Lee - Moon Song.m4a")));
            // The list mixes an id:singer:title line, a blank line and a bare id of the other
            // user; kgA04 is expected as .mp4.
            File.WriteAllLines("list.txt", new[] { "kgA04xxxxxxxxxxx:Kara Lee:Blue Moon", "", "kgB01xxxxxxxxxxx" });
            Run("song", "list.txt");
            Assert.True(File.Exists(Path.Combine(dir, "Kara Lee", "Kara Lee - Blue Moon.mp4")));
            Assert.True(File.Exists(Path.Combine(dir, "Tom Hale", "Tom Hale - Rain Walk.m4a")));
        }

        [Fact]
        public void SingerListsAndSavesAllWorksPastTheFirstPage()
        {
            // Ten kgA lines are more than the stub's default homepage page of 8, so listing must
            // go past the first page. Lines are trimmed because Split('\n') leaves any '\r'.
            string[] lines = Run("singer", "https://node.kg.qq.com/personal?uid=" + Kara).Split('\n').Where(l => l.StartsWith("kgA")).ToArray();
            Assert.Equal(10, lines.Length);
            Assert.Contains("kgA01xxxxxxxxxxx:Kara Lee:Moon Song", lines.Select(l => l.Trim()));
            Assert.Equal(10, Directory.GetFiles(Path.Combine(dir, "Kara Lee")).Length);
        }

        [Fact]
        public void UnknownSingerPrintsTheConstructorsMessageAndNoArgumentsTheUsage()
        {
            // The stub answers an unknown uid with code -1; the test only checks that the
            // network-or-uid message is printed.
            Assert.Contains("请检查网络连接以及输入的uid是否正确", Run("singer", "0000000000000000"));
            Assert.StartsWith("usage:", Run());
        }

        [Fact]
        public void MonitDownloadsANewWorkAndAppendsItsRow()
        {
            Singer tom = new Singer(Tom);
            // Nothing is newer yet, so Monit gives null and creates no singer folder.
            Assert.Null(tom.Monit());
            Assert.False(Directory.Exists(Path.Combine(dir, "Tom Hale")));
            SetWork(Tom, "kgB03monitxxxxxx", 1620000000, true);
            SetWork(Tom, "kgB04monitxxxxxx", 1620000100, true);
            try
            {
                Song s = tom.Monit();
                Assert.Equal("kgB04monitxxxxxx", s.Shareid);
                Assert.True(File.Exists(Path.Combine(dir, "Tom Hale", "Tom Hale - New Work.m4a")));
                // Both new works are titled New Work, so the second is saved with its time prefix,
                // which gives two files.
                Assert.Equal(2, Directory.GetFiles(Path.Combine(dir, "Tom Hale")).Length);
                // Rows are appended oldest first, each ending in \r\n, while Monit returns the
                // newest work.
                Assert.Equal("insert into Wesing values('kgB03monitxxxxxx','New Work','Tom Hale')\r\ninsert into Wesing values('kgB04monitxxxxxx','New Work','Tom Hale')\r\n", File.ReadAllText("song.sql"));
                Assert.Null(tom.Monit());
            }
            finally
            {
                SetWork(Tom, "kgB03monitxxxxxx", 0, false);
                SetWork(Tom, "kgB04monitxxxxxx", 0, false);
            }
        }

        [Fact]
        public void DownloadNewTakesTheFirstNewerWork()
        {
            // With this stamp the result carries Kara's newest id, kgA10, but no title.
            Song none = new Singer(Kara).DownloadNew(1600777600);
            Assert.Equal("kgA10xxxxxxxxxxx", none.Shareid);
            Assert.Null(none.Title);
            Song s = new Singer(Tom).DownloadNew(1610000000);
            Assert.Equal("Moonlight Bay", s.Title);
            Assert.True(File.Exists(Path.Combine(dir, "Tom Hale", "Tom Hale - Moonlight Bay.m4a")));
        }

        [Fact]
        public void ParseTakesALinkAFullLineOrAShareId()
        {
            // A link gives its s parameter, and a colon line gives up to three trimmed fields; any
            // missing field stays null.
            Assert.Equal("kgA01xxxxxxxxxxx", Song.Parse("https://node.kg.qq.com/play?s=kgA01xxxxxxxxxxx&g_f=x").Shareid);
            Song full = Song.Parse("kgA01xxxxxxxxxxx: Kara Lee :Moon Song");
            Assert.Equal(new[] { "kgA01xxxxxxxxxxx", "Kara Lee", "Moon Song" }, new[] { full.Shareid, full.SingerName, full.Title });
            Song two = Song.Parse("kgA01xxxxxxxxxxx:Kara Lee");
            Assert.Equal("Kara Lee", two.SingerName);
            Assert.Null(two.Title);
            Assert.Null(Song.Parse("kgA01xxxxxxxxxxx").SingerName);
        }

        [Fact]
        public void GetdataFallsBackToThePlayUrlEndpoint()
        {
            Song s = new Song("kgA07xxxxxxxxxxx");
            // kgA07's play page has no playurl, so DownUrl falls back to the play-url endpoint
            // with the share id.
            s.Getdata(true);
            Assert.Equal("https://node.kg.qq.com/cgi/fcgi-bin/fcg_get_play_url?shareid=kgA07xxxxxxxxxxx", s.DownUrl);
            Song full = new Song("kgA08xxxxxxxxxxx");
            full.Getdata(true);
            Assert.Equal(new object[] { "Kara Lee", "Old Friend", 17, 1600604800 }, new object[] { full.SingerName, full.Title, full.Count, full.Time });
        }

        [Fact]
        public void FailedDownloadIsRetriedAndTakenOffTheList()
        {
            Song s = new Song("kgB09retryxxxxxx", "Tom Hale", "Late");
            s.Download();
            Assert.Contains(s, Song.exList);
            // Retry returns how many songs still fail: 1 while kgB09 is missing, and 0 once the
            // work is added and saved.
            Assert.Equal(1, Song.Retry());
            SetWork(Tom, "kgB09retryxxxxxx", 1615000000, true);
            try
            {
                Assert.Equal(0, Song.Retry());
                Assert.True(File.Exists(Path.Combine(dir, "Tom Hale", "Tom Hale - Late.m4a")));
            }
            finally
            {
                SetWork(Tom, "kgB09retryxxxxxx", 0, false);
            }
        }

        [Fact]
        public void WesingSearchThenPlay()
        {
            // Search by uid gives one page of 8 works, newest first, while SearchCollection gives
            // all 10.
            var hits = DataAccess.CreateMusic("Wesing").Search(Kara, 1, 8);
            Assert.Equal(8, hits.Count);
            Assert.Equal(10, DataAccess.CreateMusic("Wesing").SearchCollection(Kara).Count);
            Music first = hits[0];
            Assert.True(DataAccess.CreateMusic(first.Source).GetData(first));
            // The expected Url stops at vkey=1, without the fromtag parameter that the stub's play
            // page puts on the media link.
            Assert.Equal("https://node.kg.qq.com/media/kgA10xxxxxxxxxxx.m4a?vkey=1", first.Url);
            Assert.Equal("https://node.kg.qq.com/cover/kgA10xxxxxxxxxxx.jpg", first.PicUrl);
            Assert.Equal("Last Dance", first.Lrc.Lines[0].Text);
        }
    }
}
