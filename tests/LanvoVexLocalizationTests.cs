using System;
using System.IO;
using System.Text.RegularExpressions;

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
        public void PluginToolTipFollowsTheConfiguredLanguage(byte language_in, string expected_in)
        {
            SpordiaConfigurationManager.Instance.Language = language_in;

            Assert.Equal(expected_in, LanvoVex.SpordiaLocalizationManager.Instance.GetLocalizedString("SS_PLUGIN_TOOL_TIP"));
        }

        /// <summary>
        /// A key missing from the table makes the manager throw, so every key the plug-in's
        /// pieces ask for must be there in both languages.
        /// </summary>
        [Fact]
        public void EveryKeyThePluginAsksForHasEnglishAndSlovakText()
        {
            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "004_LanvoVex")))
            {
                root = root.Parent;
            }

            int count = 0;
            foreach (string file in Directory.GetFiles(Path.Combine(root.FullName, "004_LanvoVex", "src"), "*.cs"))
            {
                foreach (Match match in Regex.Matches(File.ReadAllText(file), "GetLocalizedString\\(\"([A-Z0-9_]+)\"\\)"))
                {
                    foreach (byte language in new byte[] { 0, 2 })
                    {
                        SpordiaConfigurationManager.Instance.Language = language;
                        Assert.False(string.IsNullOrEmpty(LanvoVex.SpordiaLocalizationManager.Instance.GetLocalizedString(match.Groups[1].Value)));
                    }
                    count++;
                }
            }
            Assert.True(count > 0);
        }
    }
}
