/*
 * Lyric.Parse gives one line per time tag, so [00:12.00][00:03.50]b yields two lines, all sorted
 * by time; [ti:x] and empty input give none.
 */
using Model;
using System.Linq;
using Xunit;

namespace Tests
{
    public class SharedTypesTests
    {
        [Fact]
        public void LyricGivesEachTagALineInTimeOrder()
        {
            Lyric l = Lyric.Parse("[ti:x]\n[00:12.00][00:03.50]b\n[00:05.00]a\r\n");
            Assert.Equal(new[] { 3.5, 5, 12 }, l.Lines.Select(x => x.Time.TotalSeconds));
            Assert.Equal(new[] { "b", "a", "b" }, l.Lines.Select(x => x.Text));
            Assert.Empty(Lyric.Parse("").Lines);
        }
    }
}
