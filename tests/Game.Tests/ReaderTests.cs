using System.Text;
using VelroVia;
using Xunit;

// J24: the readers of INI and CSV configs.
public class ReaderTests
{
    [Fact]
    public void ConfigReaderReadsIniSectionsSkippingComments()
    {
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
        string csv = "*comment\nid,name,hp\n1,cat,10\n2,dog,20\n";
        var withHead = new ConfigReader(Encoding.UTF8.GetBytes(csv)).ReadCsvWithHeadLine();
        Assert.Equal("dog", withHead["2"]["name"]);
        Assert.Equal("10", withHead["1"]["hp"]);

        var noHead = new ConfigReader(Encoding.UTF8.GetBytes(csv)).ReadCsvNoHeadLine(',', 2);
        Assert.Equal(new[] { "1", "cat", "10" }, noHead["1"]);
        Assert.False(noHead.ContainsKey("id"));
    }
}
