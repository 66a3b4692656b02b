/*
 * Tests ParamSign.LoadByJSON. A full request returns 0 and fills SignType, Cert, File and Seal.
 * Requests that lack a cert or a file name, give text for posX, are cut short or are not an object
 * return ErrorConfig.PARAM_ERROR. Parts left out take defaults.
 */
using DraroLio.tgpdfsign.config;
using DraroLio.tgpdfsign.param;
using Xunit;

public class ParamSignTests
{
    [Fact]
    public void LoadByJSONReadsCertFileAndSeal()
    {
        ParamSign param = new ParamSign();

        // posPage is sent as the string "2" and kept as a string, while posX and posY are JSON
        // numbers read as floats, so 80 becomes 80f.
        Assert.Equal(0, param.LoadByJSON("{\"signType\":2,\"cert\":{\"mobile\":\"13800000000\",\"userPwd\":\"pw\",\"authType\":\"1\"},"
            + "\"file\":{\"fileName\":\"/tmp/a.pdf\",\"posPage\":\"2\",\"posX\":120.5,\"posY\":80},\"seal\":{\"sealType\":3,\"image\":\"iVBO\"}}"));

        Assert.Equal(2, param.SignType);
        Assert.Equal("13800000000", param.Cert.Mobile);
        Assert.Equal("pw", param.Cert.UserPwd);
        Assert.Equal("1", param.Cert.AuthType);
        Assert.Equal("/tmp/a.pdf", param.File.FileName);
        Assert.Equal("2", param.File.PosPage);
        Assert.Equal(120.5f, param.File.PosX);
        Assert.Equal(80f, param.File.PosY);
        Assert.Equal(3, param.Seal.SealType);
        Assert.Equal("iVBO", param.Seal.Image);
    }

    /// <summary>
    /// The cases, in order: a cert only; a file only; a file with no fileName; posX given as
    /// "left"; JSON cut short; a top-level array.
    /// </summary>
    [Theory]
    [InlineData("{\"cert\":{\"mobile\":\"1\"}}")]
    [InlineData("{\"file\":{\"fileName\":\"a.pdf\"}}")]
    [InlineData("{\"cert\":{\"mobile\":\"1\"},\"file\":{\"posPage\":1}}")]
    [InlineData("{\"cert\":{\"mobile\":\"1\"},\"file\":{\"fileName\":\"a.pdf\",\"posX\":\"left\"}}")]
    [InlineData("{\"cert\":")]
    [InlineData("[1,2]")]
    public void LoadByJSONRefusesParamsWithoutCertOrFile(string json)
    {
        Assert.Equal(ErrorConfig.PARAM_ERROR, new ParamSign().LoadByJSON(json));
    }

    [Fact]
    public void LoadByJSONLeavesTheSealOutAndPageOneByDefault()
    {
        ParamSign param = new ParamSign();
        Assert.Equal(0, param.LoadByJSON("{\"cert\":{\"mobile\":\"1\"},\"file\":{\"fileName\":\"a.pdf\",\"posX\":1,\"posY\":2}}"));
        Assert.Null(param.Seal);
        Assert.Equal(1, param.SignType);
        Assert.Equal("1", param.File.PosPage);
    }
}
