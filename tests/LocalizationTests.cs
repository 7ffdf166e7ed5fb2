using System;
using System.IO;
using System.Text.RegularExpressions;

using SpordiaConfiguration;
using Xunit;

namespace Spordia.Tests
{
    /// <summary>
    /// The program's texts, read through its localization manager with the language of the
    /// shared configuration manager.
    /// </summary>
    [Collection("SpordiaConfigurationManager")]
    public class LocalizationTests
    {
        [Theory]
        [InlineData(0, "Registration key is probably invalid")]
        [InlineData(1, "Registration key is probably invalid")]
        [InlineData(2, "Registračný kľúč je pravdepodobne neplatný")]
        [InlineData(3, "INVALID_KEY")]
        public void TextFollowsTheConfiguredLanguage(byte language_in, string expected_in)
        {
            SpordiaConfigurationManager.Instance.Language = language_in;

            Assert.Equal(expected_in, Selnodex.SpordiaLocalizationManager.Instance.GetLocalizedString("INVALID_KEY"));
        }

        [Fact]
        public void TableLineBreaksBecomeNewLines()
        {
            SpordiaConfigurationManager.Instance.Language = 0;

            Assert.Equal("Full version.\nWith fully supported all types of exercises and unlimited number of exercises.\nYou have a valid key.\n",
                         Selnodex.SpordiaLocalizationManager.Instance.GetLocalizedString("ABOUT_BOX_INFO2_FULL"));
        }

        /// <summary>
        /// A key missing from the table comes back as the key itself, so every key the program
        /// asks for must be there in both languages.
        /// </summary>
        [Fact]
        public void EveryKeyTheProgramAsksForHasEnglishAndSlovakText()
        {
            AssertEveryKeyHasText("Selnodex", Selnodex.SpordiaLocalizationManager.Instance.GetLocalizedString);
        }

        /// <summary>
        /// Asks localize_in, in English and in Slovak, for every key that part_in's sources name.
        /// </summary>
        internal static void AssertEveryKeyHasText(string part_in, Func<string, string> localize_in)
        {
            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, part_in)))
            {
                root = root.Parent;
            }

            int count = 0;
            foreach (string file in Directory.GetFiles(Path.Combine(root.FullName, part_in), "*.cs"))
            {
                foreach (Match match in Regex.Matches(File.ReadAllText(file), "GetLocalizedString\\(\"([A-Z0-9_]+)\"\\)"))
                {
                    foreach (byte language in new byte[] { 0, 2 })
                    {
                        SpordiaConfigurationManager.Instance.Language = language;
                        string text = localize_in(match.Groups[1].Value);
                        Assert.False(string.IsNullOrEmpty(text) || text == match.Groups[1].Value);
                    }
                    count++;
                }
            }
            Assert.True(count > 0);
        }
    }
}
