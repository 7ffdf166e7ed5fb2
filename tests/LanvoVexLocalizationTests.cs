using SpordiaConfiguration;
using Xunit;

namespace Spordia.Tests
{
    /// <summary>
    /// The season statistics plug-in's texts, read through its own localization manager with the
    /// language of the shared configuration manager.
    /// </summary>
    [Collection("SpordiaConfigurationManager")]
    public class LanvoVexLocalizationTests
    {
        [Theory]
        [InlineData(0, "Season statistics and planning")]
        [InlineData(1, "Season statistics and planning")]
        [InlineData(2, "Sezónna štatistika a plánovanie")]
        [InlineData(3, "SS_PLUGIN_TOOL_TIP")]
        public void PluginToolTipFollowsTheConfiguredLanguage(byte language_in, string expected_in)
        {
            SpordiaConfigurationManager.Instance.Language = language_in;

            Assert.Equal(expected_in, LanvoVex.SpordiaLocalizationManager.Instance.GetLocalizedString("SS_PLUGIN_TOOL_TIP"));
        }

        /// <summary>
        /// A key missing from the table comes back as the key itself, so every key the plug-in's
        /// pieces ask for must be there in both languages.
        /// </summary>
        [Fact]
        public void EveryKeyThePluginAsksForHasEnglishAndSlovakText()
        {
            LocalizationTests.AssertEveryKeyHasText("LanvoVex", LanvoVex.SpordiaLocalizationManager.Instance.GetLocalizedString);
        }
    }
}
