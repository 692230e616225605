/*
 * Feeds ConfigReader INI and CSV text as bytes and checks how sections, comment lines starting
 * with *, header rows and malformed lines come out. Configuration reads a Config.txt written into
 * a fresh folder passed to World.Start, and its float parsing is checked under a culture that
 * writes decimals with a comma. NationalMgr and LocalizationManager are checked for per-language
 * lookups, and LocalizationUI components for the text and sprite they set.
 */
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using VelroVia;
using Xunit;

// J24: the readers of INI and CSV configs, Config.txt, the localisation table and the language texts.
public class ReaderTests
{
    [Fact]
    public void ConfigReaderReadsIniSectionsSkippingComments()
    {
        // Pairs before any section land in the Config section. The * line and the line without =
        // are skipped, so Audio has just two keys, and url splits only at its first =.
        string ini = "top=1\r\n*not a pair\r\n[Audio]\r\nmusic = on\r\nurl=a=b\r\nnoequals\r\n[Video]\r\nsize=3";
        var d = new ConfigReader(Encoding.UTF8.GetBytes(ini)).ReadDictionary();
        Assert.Equal("1", d["Config"]["top"]);
        Assert.Equal("on", d["Audio"]["music"]);
        Assert.Equal("a=b", d["Audio"]["url"]);
        Assert.Equal(2, d["Audio"].Count);
        Assert.Equal("3", d["Video"]["size"]);
    }

    [Fact]
    public void ConfigReaderReadsCsvWithAndWithoutHeadLine()
    {
        // The * line is skipped and id,name,hp is the header, so each row is keyed by its first
        // field.
        string csv = "*comment\nid,name,hp\n1,cat,10\n2,dog,20\n3,,30\n";
        var withHead = new ConfigReader(Encoding.UTF8.GetBytes(csv)).ReadCsvWithHeadLine();
        Assert.Equal("dog", withHead["2"]["name"]);
        Assert.Equal("10", withHead["1"]["hp"]);

        // An empty field stays as an empty string, and the header row is not kept as a key.
        var noHead = new ConfigReader(Encoding.UTF8.GetBytes(csv)).ReadCsvNoHeadLine(',', 2);
        Assert.Equal(new[] { "1", "cat", "10" }, noHead["1"]);
        Assert.Equal(new[] { "3", "", "30" }, noHead["3"]);
        Assert.False(noHead.ContainsKey("id"));
    }

    [Fact]
    public void ConfigurationReadsConfigTxtFromThePersistentFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // GetContent drops name's quotes and trailing semicolon, and Get returns section.key for a
        // missing key, here Net.host.
        File.WriteAllText(Path.Combine(dir, "Config.txt"), "*server list\n[Net]\nport=7001\nname=\"east\";\ntimeout=1.5\n");
        World.Start(null, dir);
        Assert.Equal(7001, Configuration.GetInt("Net", "port"));
        Assert.Equal("east", Configuration.GetContent("Net", "name"));
        Assert.Equal("Net.host", Configuration.Get("Net", "host"));
        Assert.Equal(0, Configuration.GetChildCount("Audio"));
        // On a device whose language writes decimals with a comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE writes 1,5, so reading 1.5 here shows the value is not parsed by the current
        // culture's rules.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Assert.Equal(1.5f, Configuration.GetFloat("Net", "timeout")); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void NationalMgrGivesTheTextOfTheLanguageColumn()
    {
        World.Start();
        // After the * line, the header names the tag column and then one column per language; an
        // unknown tag gives null.
        NationalMgr.Instance.StartReadConfig(new TextAsset("*tag and one column per eLanguageType\ntag,China,English\nplay,开始,Play\n"));
        Assert.Equal("开始", NationalMgr.Instance.Get("play", eLanguageType.China));
        Assert.Equal("Play", NationalMgr.Instance.Get("play", eLanguageType.English));
        Assert.Null(NationalMgr.Instance.Get("quit", eLanguageType.English));
    }

    [Fact]
    public void LocalizationUISetsTextsAndImagesOfTheChosenLanguage()
    {
        World.Start();
        LocalizationManager.Instance.Init(LocalizationManager.Languages.English);
        Text title = NewUI<Text>("title_t", LocalizationUI.LocalizationUIType.Text);
        Text missing = NewUI<Text>("nothing_t", LocalizationUI.LocalizationUIType.Text);
        Image logo = NewUI<Image>("logo_i", LocalizationUI.LocalizationUIType.Image);
        // Texts and sprites are set only once a frame has been stepped; a key with no entry shows
        // the text null.
        World.Step(1);
        Assert.Equal("Bomb Cat", title.text);
        Assert.Equal("null", missing.text);
        Assert.Equal("logo_en", logo.sprite.texture.name);

        LocalizationManager.Instance.Init(LocalizationManager.Languages.China);
        Assert.Equal("开始", LocalizationManager.Instance.GetValue("play_t"));
        // For an image key, GetValue returns the sprite's path rather than a text.
        Assert.Equal("Localization/logo_cn", LocalizationManager.Instance.GetValue("logo_i"));
        Assert.Empty(StandIn.Player.Errors);
    }

    /// <summary>
    /// Gives a new RectTransform object the graphic and a LocalizationUI with the given type and
    /// key, then returns the graphic for the asserts.
    /// </summary>
    private static T NewUI<T>(string key, LocalizationUI.LocalizationUIType type) where T : Component
    {
        GameObject go = new GameObject(key, typeof(RectTransform));
        T graphic = go.AddComponent<T>();
        LocalizationUI ui = go.AddComponent<LocalizationUI>();
        ui.Type = type;
        ui.Key = key;
        return graphic;
    }
}
