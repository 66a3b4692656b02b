/*
 * Tests the settings layer. Ini reads and writes the configuration file by section and key, and
 * DetectionContext.Instance exposes the loaded values. UpdateIniByBQ and InitSys take area
 * settings as JSON and apply them to the file, to the context and to the registry's trusted sites.
 * Tests write their starting values through new Ini instances, then read results back through a
 * fresh Ini or through Instance.
 */
using System.IO;
using MessageObject;
using MessageObject.Bizlogic;
using MessageObject.Helpers;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

public class ConfigTests : LibraryTest
{
    [Fact]
    public void InstanceLoadsTheShippedConfigAndIsCheckDesCNFollowsIt()
    {
        // These texts are written first so the IsCheckDes_CN checks below compare against known
        // values.
        new Ini().SetValue(CONTAST.CheckControls, "CheckDes_CN", "已认证");
        new Ini().SetValue(CONTAST.CheckControls, "NoCheckDes_CN", "未认证");
        new Ini().SetValue(CONTAST.OtherInfo, "HasControl", "0");

        DetectionContext context = DetectionContext.Instance;

        Assert.Equal("", context.CAType);
        Assert.Empty(context.AddressList);
        Assert.Contains("CSPName", context.Controls.Keys);
        Assert.Empty(context.OBAddressList);
        // With true, "有效" passes and the NoCheckDes_CN text fails. With false, the CheckDes_CN
        // text passes and "有效" fails.
        Assert.True(DetectionContext.IsCheckDes_CN(true, "有效"));
        Assert.False(DetectionContext.IsCheckDes_CN(true, "未认证"));
        Assert.True(DetectionContext.IsCheckDes_CN(false, "已认证"));
        Assert.False(DetectionContext.IsCheckDes_CN(false, "有效"));
    }

    [Fact]
    public void IniWritesBackKeepingOtherLinesAndAnswersAbsentSections()
    {
        Ini ini = new Ini();
        ini.SetValue(CONTAST.OtherParam, "CAType", "SM2");
        ini.SetValue(CONTAST.TrueWebAddressSet, "a", "https://a.example");
        ini.SetValue("NewSection", "k", "v");

        Assert.Equal("SM2", new Ini().GetValue(CONTAST.OtherParam, "CAType"));
        // KeyType reads as an empty string, while a key missing from the section reads as null, so
        // callers can tell the two apart.
        Assert.Equal("", new Ini().GetValue(CONTAST.OtherParam, "KeyType"));
        Assert.Equal(new[] { "a" }, ini.GetEntryNames(CONTAST.TrueWebAddressSet));
        Assert.Equal("v", ini.GetDicts("NewSection")["k"]);
        Assert.Null(ini.GetValue("Absent", "k"));
        Assert.Null(ini.GetValue(CONTAST.OtherParam, "Absent"));
        Assert.Null(ini.GetEntryNames("Absent"));
        Assert.Empty(ini.GetDicts("Absent"));
        // A section that none of the three writes touched is still in the file afterwards.
        Assert.Contains("[OpenBidAddressSet]", File.ReadAllText(ConfigPath));
    }

    [Fact]
    public void UpdateIniByBQTrimsUrlsSetsLoginAndAddsTrustSites()
    {
        // Each url entry has the form name=address, and entries are separated by ';' and a
        // newline. The first address loses its last path segment, so .../login/index.html becomes
        // .../login. The bare IP is kept as it is.
        JObject area = JObject.Parse(@"{area:'north', Login_Url:'https://login.example/in',
            url:'web=https://www.bq.example/login/index.html;\nip=http://127.0.0.1'}");

        DetectionContext.UpdateIniByBQ(area);

        Assert.Equal(new[] { "https://www.bq.example/login", "http://127.0.0.1" }, DetectionContext.Instance.AddressList);
        Assert.Equal("https://login.example/in", DetectionContext.Instance.Login_Url);
        Assert.Equal("north", new Ini().GetValue(CONTAST.OtherInfo, "area"));
        // The www host is added as a trusted site under its parent domain, the same layout that
        // RegistryTests checks.
        Assert.NotNull(Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains\bq.example\www"));

        // The same area again changes nothing.
        DetectionContext.UpdateIniByBQ(JObject.Parse("{area:'north', Login_Url:'https://other.example', url:''}"));
        // Login_Url is read back from the file, which shows that the repeated area wrote nothing.
        Assert.Equal("https://login.example/in", new Ini().GetValue(CONTAST.GetLoginWebAddress, "Login_Url"));
    }

    [Fact]
    public void UpdateIniByBQTakesOneBidOpenUrlOrAListOfThem()
    {
        // A single openbidurl entry becomes BidOpenUrl itself and leaves the list empty.
        DetectionContext.UpdateIniByBQ(JObject.Parse("{area:'a1', Login_Url:'', url:'', openbidurl:'bid=https://bid.example/open;'}"));
        Assert.Equal("https://bid.example/open", DetectionContext.Instance.BidOpenUrl);
        Assert.Empty(DetectionContext.Instance.OBAddressList);

        // A new area name is needed here, because a repeated area is skipped.
        DetectionContext.UpdateIniByBQ(JObject.Parse("{area:'a2', Login_Url:'', url:'', openbidurl:'b1=https://b1.example;\nb2=https://b2.example'}"));
        // With several entries, BidOpenUrl becomes the text "false" and the addresses go to
        // OBAddressList in order, without the trailing ';'.
        Assert.Equal("false", DetectionContext.Instance.BidOpenUrl);
        Assert.Equal(new[] { "https://b1.example", "https://b2.example" }, DetectionContext.Instance.OBAddressList);
    }

    [Fact]
    public void UpdateIniByBQTakesALicenseKeyOnlyWhenItExtendsTheOldOne()
    {
        new Ini().SetValue(CONTAST.SpecialSignature, "LicenseKey", "K1");

        // "OTHER" does not extend the stored "K1", so both keys stay as they were. "K1-2" does
        // extend it, so it replaces the license key and RegisterKey takes the same value.
        DetectionContext.UpdateIniByBQ(JObject.Parse("{area:'a1', Login_Url:'', url:'', LicenseKey:'OTHER'}"));
        Assert.Equal("K1", DetectionContext.Instance.LicenseKey);
        Assert.Equal("", DetectionContext.Instance.RegisterKey);

        DetectionContext.UpdateIniByBQ(JObject.Parse("{area:'a2', Login_Url:'', url:'', LicenseKey:'K1-2'}"));
        Assert.Equal("K1-2", DetectionContext.Instance.LicenseKey);
        Assert.Equal("K1-2", DetectionContext.Instance.RegisterKey);
    }

    [Fact]
    public void InitSysPostsTheProductAndAppliesTheServersSettings()
    {
        new Ini().SetValue(CONTAST.OtherInfo, "PRODUCT_NAME_EN", "tool");
        string url = Serve(200, "application/json", "{\"data\":{\"area\":\"east\",\"Login_Url\":\"https://east.example\",\"url\":\"\"}}", out var request);
        // The recorded body comes out as name=, then the product name, then &v=1. The server's
        // answer nests the area settings under a data object.
        Table("4604=application/x-www-form-urlencoded", "5742=utf-8", "5348=" + url, "5472=name=", "5626=&v=1", "5640=data");

        SysInfoSync.InitSys(null);

        Assert.Equal("POST application/x-www-form-urlencoded name=tool&v=1", request.Result);
        Assert.Equal("https://east.example", DetectionContext.Instance.Login_Url);
        Assert.Equal("east", new Ini().GetValue(CONTAST.OtherInfo, "area"));
    }
}
