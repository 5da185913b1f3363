using Xunit;

namespace AccountsMatcher.Tests
{
    public class RecordTests
    {
        /// <summary>
        /// The match rule: same amount and key match whatever the mark; another key, another
        /// amount or another type do not.
        /// </summary>
        [Fact]
        public void TradeRecordsMatchOnAmountAndKeyOnly()
        {
            TradeRecord bank = new TradeRecord() { Amount = 100.5, MatchKey = "甲公司", MarkNum = 1 };

            Assert.True(bank.Equals(new TradeRecord() { Amount = 100.5, MatchKey = "甲公司" }));
            Assert.False(bank.Equals(new TradeRecord() { Amount = 100.5, MatchKey = "乙公司" }));
            Assert.False(bank.Equals(new TradeRecord() { Amount = -100.5, MatchKey = "甲公司" }));
            Assert.False(bank.Equals("100.5"));
        }

        /// <summary>
        /// The result line: the stream number first, then the set parts, with no slot for null
        /// parts.
        /// </summary>
        [Fact]
        public void BaseDataPrintsStreamNumberAndSetParts()
        {
            BaseData.StreamNum = 7;

            Assert.Equal("7|x", new BaseData() { Part2 = "x" }.ToString());
        }
    }
}
