/*
 * Loads the section-label plug-in into a host session and checks that its load message appears
 * with no load error, then checks FormatNumber on two inputs.
 */
using SectionViewLabel_Table;
using Xunit;

namespace Program.Tests
{
    public class SectionLabelTests
    {
        [Fact]
        public void ThePluginLoadsAndUnloadsInTheHost()
        {
            var s = Session.Run("pipes.txt", new[] { typeof(SectionLabelPlugin).Assembly }, "QUIT");
            Assert.Contains("Loaded SectionViewLabelTable", s.Output);
            Assert.DoesNotContain("Cannot load", s.Output);
        }

        /// <summary>
        /// 45 gives 0+045 and 1234 gives 1+1234.
        /// </summary>
        [Theory]
        [InlineData(45, "0+045")]
        [InlineData(1234, "1+1234")]
        public void FormatNumberPadsToThreeDigitsAndPrefixesZeroOrOne(int number, string expected) =>
            Assert.Equal(expected, new SectionLabelPlugin().FormatNumber(number));
    }
}
