/*
 * Checks that the general statistics plug-in returns its total-distance text in the language set
 * on the shared configuration manager.
 */
using SpordiaConfiguration;
using Xunit;

namespace Spordia.Tests
{
    /// <summary>
    /// Shares a collection with the other language-setting tests, so xUnit runs them one at a time.
    /// </summary>
    [Collection("SpordiaConfigurationManager")]
    public class GeneralStatisticsLocalizationTests
    {
        [Theory]
        [InlineData(0, "Total distance")]
        [InlineData(1, "Total distance")]
        [InlineData(2, "Celková vzdialenosť")]
        [InlineData(3, "TOTAL_DISTANCE")]
        public void TextFollowsTheConfiguredLanguage(byte language_in, string expected_in)
        {
            SpordiaConfigurationManager.Instance.Language = language_in;

            Assert.Equal(expected_in, SpordiaGeneralStatistics.SpordiaLocalizationManager.Instance.GetLocalizedString("TOTAL_DISTANCE"));
        }
    }
}
