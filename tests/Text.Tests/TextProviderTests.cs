/*
 * Tests TextProvider on the two language files found in TestData\Language under the output folder.
 * It covers loading texts by language id, filling an argument into a text, and switching
 * languages, both through a compatible locale and when the switch fails.
 */
using System;
using System.IO;
using Xunit;
using ZALVAREN.EddDtmSuite.Runtime.Text;

public class TextProviderTests
{
    /// <summary>
    /// The path is resolved from the output folder, so the language files must be copied there with
    /// the build.
    /// </summary>
    static string LanguagePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData", "Language");

    [Fact]
    public void TextsLoadFromLanguageFolderAndSwitchLanguage()
    {
        var dictionary = new TextProvider(LanguagePath);
        Assert.Equal(2, dictionary.GetLanguageList().Count);

        Assert.True(dictionary.LoadTextStorage(1033));
        Assert.Equal("Level", dictionary.Text("sId_1"));
        // The extra argument is filled into the stored text.
        Assert.Equal("Distance 5 m", dictionary.Text("sId_2", "5 m"));
        // An unknown id comes back wrapped in question marks instead of throwing.
        Assert.Equal("?sId_9?", dictionary.Text("sId_9"));

        Assert.True(dictionary.ChangeLanguage(1031));
        Assert.Equal("DE", dictionary.CurrentLanguage.ShortName);
        Assert.Equal("Füllstand", dictionary.Text("sId_1"));
    }

    [Fact]
    public void CompatibleLocaleSelectsItsLanguage()
    {
        var dictionary = new TextProvider(LanguagePath);

        // de-CH (2055) is in the compatible list of the German file
        Assert.Equal(1031, dictionary.BaseLanguageId(2055));
        Assert.True(dictionary.ChangeLanguage(2055));
        Assert.Equal("Füllstand", dictionary.Text("sId_1"));
    }

    [Fact]
    public void UnknownLocaleKeepsTheLoadedLanguage()
    {
        var dictionary = new TextProvider(LanguagePath);
        Assert.True(dictionary.LoadTextStorage(1031));

        // Russian has no language file
        Assert.False(dictionary.ChangeLanguage(1049));
        Assert.Equal("DE", dictionary.CurrentLanguage.ShortName);
        Assert.Equal("Füllstand", dictionary.Text("sId_1"));
    }
}
