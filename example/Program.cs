/*
 * With no arguments, the program prints every source from Info.Sources, the research sources and
 * the usage. Otherwise it takes an adapter for args[0] from DataAccess.CreateMusic. Then it either
 * prints the playlist for "-p <id>", or searches and prints the hits. The first hit is then filled
 * through a second adapter chosen by the hit's own Source, which may differ from args[0], and its
 * Url, PicUrl and lyric are printed.
 */
using DAL;
using DALFactory;
using IDAL;
using Model;
using System;
using System.Collections.Generic;

namespace Example
{
    /// <summary>
    /// The library's start: lists the sources, searches one, plays and shows the lyric of its
    /// first hit, or opens a playlist.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                foreach (MusicSource s in Info.Sources)
                {
                    Console.WriteLine("{0}\t{1}\t{2}", s.DisplayName, s.Value, s.Enabled ? "enabled" : "disabled");
                }
                Console.WriteLine("ResearchSource: " + string.Join(", ", Info.ResearchSource));
                Console.WriteLine("usage: example <source> <word> [page] [num] | example <source> -p <id>");
                return 0;
            }
            IMusic music = DataAccess.CreateMusic(args[0]);
            if (music == null)
            {
                Console.WriteLine("unknown source: " + args[0]);
                return 1;
            }
            // Playlist mode needs an id as the third argument. "-p" given alone falls through to a
            // search for the word "-p".
            if (args.Length > 2 && args[1] == "-p")
            {
                // Only NotImplementedException and NotSupportedException are caught, as the
                // adapter's refusal of the call. Any other exception ends the program.
                try
                {
                    Print(music.SearchCollection(args[2]));
                }
                catch (Exception e) when (Unsupported(e))
                {
                    Console.WriteLine("SearchCollection: " + e.Message);
                    return 1;
                }
                return 0;
            }
            // A missing word, page or num defaults to "", 1 and 10. A page or num that is not a
            // number throws FormatException from int.Parse.
            List<Music> hits = music.Search(args.Length > 1 ? args[1] : "", args.Length > 2 ? int.Parse(args[2]) : 1, args.Length > 3 ? int.Parse(args[3]) : 10);
            Print(hits);
            if (hits.Count == 0)
            {
                return 0;
            }
            Music first = hits[0];
            // GetData runs on the adapter named by the hit's Source, so each platform fills only
            // its own songs.
            IMusic own = DataAccess.CreateMusic(first.Source);
            Console.WriteLine("GetData ({0}): {1}", first.Source, own.GetData(first));
            Console.WriteLine("Url: " + first.Url);
            Console.WriteLine("PicUrl: " + first.PicUrl);
            try
            {
                own.GetLrc(first);
            }
            catch (Exception e) when (Unsupported(e))
            {
                Console.WriteLine("GetLrc: " + e.Message);
            }
            Console.WriteLine("Lyric:");
            // Lrc stays null when GetLrc is refused or sets nothing, and "(none)" is printed then.
            Console.WriteLine(first.Lrc?.ToString() ?? "(none)");
            return 0;
        }

        /// <summary>How an adapter says that its platform does not take a call.</summary>
        private static bool Unsupported(Exception e)
        {
            return e is NotImplementedException || e is NotSupportedException;
        }

        private static void Print(List<Music> list)
        {
            Console.WriteLine("{0} hit(s)", list.Count);
            foreach (Music m in list)
            {
                Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", m.Source, m.Id, m.Name, m.Artist, m.Album);
            }
        }
    }
}
