using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Model
{
    /// <summary>
    /// A lyric's timed lines in time order, parsed from LRC text.
    /// </summary>
    public class Lyric
    {
        private static readonly Regex Tag = new Regex(@"\[(\d+):(\d+(?:\.\d+)?)\]");
        private static readonly Regex KuwoLine = new Regex("\"lineLyric\":\"(.*?)\",\"time\":\"([\\d.]+)\"");

        public List<LyricLine> Lines { get; } = new List<LyricLine>();

        /// <summary>
        /// Every [mm:ss.xx] tag of a line gives one line with the text after the tags; lines
        /// without a time tag are left out.
        /// </summary>
        public static Lyric Parse(string lrc)
        {
            Lyric lyric = new Lyric();
            foreach (string line in (lrc ?? "").Split('\n'))
            {
                MatchCollection tags = Tag.Matches(line);
                if (tags.Count == 0)
                {
                    continue;
                }
                string text = line.Substring(tags[tags.Count - 1].Index + tags[tags.Count - 1].Length).Trim();
                foreach (Match tag in tags)
                {
                    TimeSpan time = TimeSpan.FromMinutes(int.Parse(tag.Groups[1].Value))
                        + TimeSpan.FromSeconds(double.Parse(tag.Groups[2].Value, CultureInfo.InvariantCulture));
                    lyric.Lines.Add(new LyricLine(time, text));
                }
            }
            lyric.Lines.Sort((a, b) => a.Time.CompareTo(b.Time));
            return lyric;
        }

        /// <summary>
        /// Fetches Kuwo's lyric of the song with this rid; its list gives each line's text and
        /// time in seconds.
        /// </summary>
        public static Lyric ParseKuwo(string rid)
        {
            string json = Helper.HttpHelper.Get("http://m.kuwo.cn/newh5/singles/songinfoandlrc?musicId=" + rid, false);
            Lyric lyric = new Lyric();
            foreach (Match line in KuwoLine.Matches(json))
            {
                lyric.Lines.Add(new LyricLine(TimeSpan.FromSeconds(double.Parse(line.Groups[2].Value, CultureInfo.InvariantCulture)), line.Groups[1].Value));
            }
            return lyric;
        }

        public override string ToString()
        {
            return string.Join("\n", Lines.Select(l => l.ToString()));
        }
    }

    public readonly record struct LyricLine(TimeSpan Time, string Text)
    {
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0:mm\\:ss\\.ff}]{1}", Time, Text);
        }
    }
}
