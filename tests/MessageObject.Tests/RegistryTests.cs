/*
 * Tests the helpers that write to the registry: TrustSiteHelper's trusted sites, IESafeSet's
 * ActiveX settings, starting the CA driver from an uninstall entry, and SysHelper's system
 * queries. The constructor removes the whole ZoneMap tree so each test starts from an empty zone
 * map. The IESafeSet test clears its own Zones key, and the other tests delete the keys and values
 * they add.
 */
using System.IO;
using MessageObject;
using MessageObject.Bizlogic;
using MessageObject.Helpers;
using Microsoft.Win32;
using Xunit;

public class RegistryTests : LibraryTest
{
    private const string ZoneMap = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap";

    public RegistryTests()
    {
        // The false argument keeps the call from throwing when the tree does not exist yet.
        Registry.CurrentUser.DeleteSubKeyTree(ZoneMap, false);
    }

    [Fact]
    public void AddTrustSiteKeysADomainByItsParentAndName()
    {
        // The host is stored with trust.example as the parent key and www beneath it, holding one
        // value per scheme. The two calls with different schemes fill the same key.
        TrustSiteHelper.addTrustSite("https://www.trust.example/login");
        TrustSiteHelper.addTrustSite("http://www.trust.example");

        RegistryKey key = Registry.CurrentUser.OpenSubKey(ZoneMap + @"\Domains\trust.example\www");
        Assert.Equal(2, key.GetValue("https"));
        Assert.Equal(2, key.GetValue("http"));

        // A port is not part of the zone entry, and a host with no dot is its own key.
        TrustSiteHelper.addTrustSite("https://mail.trust.example:8443/");
        Assert.Equal(2, Registry.CurrentUser.OpenSubKey(ZoneMap + @"\Domains\trust.example\mail").GetValue("https"));
        TrustSiteHelper.addTrustSite("http://intranet/app");
        Assert.Equal(2, Registry.CurrentUser.OpenSubKey(ZoneMap + @"\Domains\intranet").GetValue("http"));

        // Under Mono the current user's SID is not known, so delete ends in its own catch.
        TrustSiteHelper.deleteTrustSite("https://www.trust.example/login");
    }

    [Fact]
    public void AddTrustSiteGivesAnIpTheFirstFreeRangeAndReusesItsRange()
    {
        // Range1 and Range3 already hold other addresses, which leaves Range2 as the first free
        // number.
        RegistryKey ranges = Registry.CurrentUser.CreateSubKey(ZoneMap + @"\IPMap\Ranges");
        ranges.CreateSubKey("Range1").SetValue(":Range", "127.0.0.2");
        ranges.CreateSubKey("Range3").SetValue(":Range", "127.0.0.3");

        TrustSiteHelper.addTrustSite("http://127.0.0.1/app");
        // The second call finds the same IP already in Range2 and adds https there, so the count
        // stays at three.
        TrustSiteHelper.addTrustSite("https://127.0.0.1:8443");

        RegistryKey range = ranges.OpenSubKey("Range2");
        Assert.Equal("127.0.0.1", range.GetValue(":Range"));
        Assert.Equal(2, range.GetValue("http"));
        Assert.Equal(2, range.GetValue("https"));
        Assert.Equal(3, ranges.SubKeyCount);
    }

    [Fact]
    public void IESafeSetMarksActiveXSettingsOfTheTrustedZoneAlone()
    {
        const string zones = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\";
        Registry.CurrentUser.DeleteSubKeyTree(zones, false);
        // Zone 3 is created next to zone 2 so the test can show that it stays untouched.
        RegistryKey internet = Registry.CurrentUser.CreateSubKey(zones + "3");
        Registry.CurrentUser.CreateSubKey(zones + "2");

        RegistryKey zone = IESafeSet.InitActiveX();
        IESafeSet.SetActiveX(zone, "{F6D90F11-9C73-11D3-B32E-00C04F990BB4}");
        IESafeSet.SetActiveX(zone, "{E8CCCDDF-FA28-11cf-ABA1-00A0C90DCB8B}");
        IESafeSet.SetActiveX(zone, "{not-listed}");

        Assert.Equal(3, zone.GetValue("1001"));
        Assert.Equal(0, zone.GetValue("1200"));
        Assert.Null(internet.GetValue("1200"));
    }

    [Fact]
    public void StartCADriverRunsTheInstallerThatTheRegistryNames()
    {
        string marker = Path.Combine(Temp, "driver-ran");
        string script = MarkerScript(marker);
        // The uninstall key gets a value named after CSPName whose data is the script path.
        // StartCADriver runs the installer this value names, as the marker shows.
        RegistryKey uninstall = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\");
        uninstall.SetValue("mo-test-csp", script);
        DetectionContext.Instance.CSPName = "mo-test-csp";

        Assert.Equal(script, DownloadSetup.GetRegistryData(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall\", "mo-test-csp"));
        // A value that is missing reads as "" rather than null.
        Assert.Equal("", DownloadSetup.GetRegistryData(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Uninstall\", "absent"));
        DownloadSetup.StartCADriver(null);
        Assert.True(WaitFor(marker));
        uninstall.DeleteValue("mo-test-csp");
    }

    [Fact]
    public void SysHelperFallsBackToThePointerSizeAndFindsRegisteredClasses()
    {
        // The entry is a format with {0} standing for the class ID, so "{mo-test}" is looked up as
        // CLSID\{mo-test} under ClassesRoot.
        Table("12332=CLSID\\{0}");
        Registry.ClassesRoot.CreateSubKey(@"CLSID\{mo-test}");

        // The expected width is the pointer size in bits, for example 8 × 8 = 64 in a 64-bit
        // process.
        Assert.Equal(System.IntPtr.Size * 8, SysHelper.GetSysAddressWidth());
        Assert.True(SysHelper.IsRegistered("{mo-test}"));
        Assert.False(SysHelper.IsRegistered("{mo-absent}"));
        Assert.Equal("", SysHelper.GetFileVersion(Path.Combine(Temp, "absent.exe")));

        // A patch key without its value, or naming a file that is gone, is no patch.
        Table("11714=Software\\mo-test-patch", "418=Path", "11880=12.0.0.0", "12298={0}.{1}.{2}.{3}");
        Registry.LocalMachine.DeleteSubKeyTree(@"Software\mo-test-patch", false);
        RegistryKey patch = Registry.LocalMachine.CreateSubKey(@"Software\mo-test-patch");
        // The key exists but has no Path value yet, so it does not count as a patch.
        Assert.False(SysHelper.IsOfficePatch());
        patch.SetValue("Path", Path.Combine(Temp, "absent.dll"));
        Assert.False(SysHelper.IsOfficePatch());
        Registry.LocalMachine.DeleteSubKeyTree(@"Software\mo-test-patch");
        Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\{mo-test}");
    }
}
