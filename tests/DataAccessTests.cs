/*
 * Checks that DataAccess.CreateMusic builds a source from its name. Each enabled entry of
 * Info.Sources gives the DAL class of that name, each research source gives an object, and an
 * unknown name gives null.
 */
using DAL;
using DALFactory;
using Xunit;

namespace Tests
{
    public class DataAccessTests
    {
        [Fact]
        public void EachEnabledSourceIsCreatedByItsValue()
        {
            foreach (MusicSource s in Info.Sources)
            {
                if (s.Enabled)
                {
                    // With ?. a source that can't be built compares as null against the expected
                    // name instead of throwing.
                    Assert.Equal("DAL." + s.Value, DataAccess.CreateMusic(s.Value)?.GetType().FullName);
                }
            }
            foreach (string s in Info.ResearchSource)
            {
                Assert.NotNull(DataAccess.CreateMusic(s));
            }
        }

        [Fact]
        public void DottedNameIsTakenWholeAndUnknownNameGivesNull()
        {
            Assert.IsType<Netease>(DataAccess.CreateMusic("DAL.Netease"));
            Assert.Null(DataAccess.CreateMusic("Nowhere"));
            Assert.Null(DataAccess.CreateMusic("DAL.Nowhere"));
        }
    }
}
