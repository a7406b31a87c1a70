/*
 * Runs one of three modes and hands the real work to Song and Singer. In song mode, each song from
 * the argument or a list file is downloaded, then Song.Retry is called once. In singer mode, each
 * singer's GetAll is called, its SongList exports are printed, then DownloadAll runs. In monit
 * mode, every singer's Monit is called once a minute, forever. The static helpers after Main share
 * one HttpClient with no timeout of its own, and the text-cutting ones only forward to
 * Helper.CommonHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace KgHelper
{
    /// <summary>
    /// The start of the downloader and watcher, and the helpers that Singer and Song call.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The timeout is infinite, so the client never cuts a transfer itself. Get bounds each
        /// request with its own cancellation token, and Down waits as long as the download takes.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private const string Usage = @"usage:
  KgHelper song <shareid | play?s= link | list file>     download works, then retry failed ones
  KgHelper singer <uid | personal?uid= link | list file> list and download all works of singers
  KgHelper monit <uid | personal?uid= link | list file>  watch singers once a minute, download each new work";

        public static int Main(string[] args)
        {
            // Fewer than two arguments, or a mode other than the three, gives the usage and exit
            // code 1. Arguments after the second are ignored.
            if (args.Length < 2 || (args[0] != "song" && args[0] != "singer" && args[0] != "monit"))
            {
                Console.WriteLine(Usage);
                return 1;
            }
            if (args[0] == "song")
            {
                // An existing file path is read as a list, and any other text is parsed as one
                // song. Exceptions from Parse, Download or Retry are not caught here.
                foreach (Song s in File.Exists(args[1]) ? Song.FromFile(args[1]) : new List<Song> { Song.Parse(args[1]) })
                {
                    s.Download();
                }
                Song.Retry();
                return 0;
            }
            List<Singer> singers;
            // Only a failure while building the singer list is reported with exit code 1. Errors
            // later in GetAll, DownloadAll or Monit are not caught.
            try
            {
                singers = File.Exists(args[1]) ? Singer.FromFile(args[1]) : new List<Singer> { Singer.Parse(args[1]) };
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            if (args[0] == "singer")
            {
                foreach (Singer singer in singers)
                {
                    singer.GetAll();
                    foreach (Song s in singer.SongList)
                    {
                        Console.WriteLine(s.Export);
                    }
                    singer.DownloadAll();
                }
                return 0;
            }
            // Monit mode never returns. The 60000 ms sleep starts after a whole pass, so the time
            // between checks is a minute plus the time the pass took.
            while (true)
            {
                foreach (Singer singer in singers)
                {
                    singer.Monit();
                }
                Thread.Sleep(60000);
            }
        }

        /// <summary>The page's text; a request that fails or takes longer than timeout ms throws.</summary>
        public static string Get(string url, int timeout)
        {
            using (CancellationTokenSource cts = new CancellationTokenSource(timeout))
            {
                // Result blocks the caller. When the token fires after timeout ms, the
                // cancellation comes out wrapped in an AggregateException.
                return Client.GetStringAsync(url, cts.Token).Result;
            }
        }

        /// <summary>Saves the answer's body to path; a failed download throws and writes nothing.</summary>
        public static void Down(string path, string url)
        {
            File.WriteAllBytes(path, Client.GetByteArrayAsync(url).Result);
        }

        public static DateTime StampToTime(int stamp)
        {
            // Treats the stamp as seconds since the Unix epoch in UTC and gives the time in this
            // machine's local zone.
            return DateTimeOffset.FromUnixTimeSeconds(stamp).LocalDateTime;
        }

        public static void Beep()
        {
            Console.Beep();
        }

        public static void Collect()
        {
            GC.Collect();
        }

        /// <summary>Appends a line to log.txt in the run folder, or to error.txt for an error.</summary>
        public static void WriteTxt(string text, bool isError)
        {
            // The path follows the current directory, not the program's folder. AppendAllText
            // creates the file if it is absent.
            File.AppendAllText(Path.Combine(Environment.CurrentDirectory, isError ? "error.txt" : "log.txt"), text + Environment.NewLine);
        }

        public static int ArrayMax(int[] a)
        {
            // An empty array throws InvalidOperationException, as does ArrayMin's.
            return a.Max();
        }

        public static int ArrayMin(int[] a)
        {
            return a.Min();
        }

        public static int[] StringArrayToInt(string[] a)
        {
            // Any item that is not an int throws FormatException. TriParse gives a fallback
            // instead, for example "12" gives 12 while "x" or null gives the fallback.
            return a.Select(int.Parse).ToArray();
        }

        public static int TriParse(string s, int fallback)
        {
            return int.TryParse(s, out int i) ? i : fallback;
        }

        /// <summary>
        /// These four forward unchanged, so an absent marker gives "" just as in CommonHelper.
        /// </summary>
        public static string GetMiddleText(string text, string left, string right) => Helper.CommonHelper.GetMiddleText(text, left, right);
        public static string[] GetMiddleTextMultiple(string text, string left, string right) => Helper.CommonHelper.GetMiddleTextMultiple(text, left, right);
        public static string GetRightText(string text, string left) => Helper.CommonHelper.GetRightText(text, left);
        public static string RemoveInvalidFile(string name) => Helper.CommonHelper.RemoveInvalidFile(name);
    }
}
