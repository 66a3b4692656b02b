/*
 * Writes Internet Explorer security settings for the current user into the zone 2 key under
 * Internet Settings\Zones. On its first call, InitActiveX fills a shared static table that maps
 * GUID strings to registry value names, and it opens that zone key for writing. SetActiveX then
 * takes the returned key and one table key, and writes the mapped value name as 3 or 0.
 * InitActiveX must run first: with an empty table every SetActiveX lookup fails silently and
 * nothing is written. The caller holds the returned RegistryKey and decides when to close it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace MessageObject.Bizlogic
{
    public class IESafeSet
    {
        /// <summary>
        /// Shared by every caller for the life of the process. Keys are GUID strings compared
        /// case-sensitively by the default comparer, and each value is the name of a registry value
        /// written under the zone key.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, string> activeXSettings = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// Returns the zone key opened for writing, or null when that subkey does not exist;
        /// opening can also throw if the user lacks permission to write it.
        /// </summary>
        public static Microsoft.Win32.RegistryKey InitActiveX()
        {
            // The table is filled only while it is empty, so later calls reuse it; adding the same
            // keys again would make Dictionary.Add throw.
            if (IESafeSet.activeXSettings.Count == 0)
            {
                IESafeSet.activeXSettings.Add("{E8CCCDDF-FA28-11cf-ABA1-00A0C90DCB8B}", "1200");
                IESafeSet.activeXSettings.Add("{69C9C1C4-E363-4761-8275-9A9AA58B94BD}", "1206");
                IESafeSet.activeXSettings.Add("{5852F5ED-8BF4-11D4-A245-0080C6F74284}", "1200");
                IESafeSet.activeXSettings.Add("{B7085BE6-1960-4C60-9EBE-B65F41952234}", "1201");
                IESafeSet.activeXSettings.Add("{F6D90F11-9C73-11D3-B32E-00C04F990BB4}", "1001");
                IESafeSet.activeXSettings.Add("{533333E7-A44B-4D98-8F58-1ED1BA12A5FD}", "1001");
                IESafeSet.activeXSettings.Add("{EAB22AC3-30C1-11CF-A7EB-0000C05BAE0B}", "1200");
                IESafeSet.activeXSettings.Add("{BF20CB6B-1DE4-45D7-B00C-E6BBC89822DE}", "1206");
                IESafeSet.activeXSettings.Add("{4EE0803F-CE14-4A15-B2A7-41E4E4A8C2A7}", "1001");
                IESafeSet.activeXSettings.Add("{30BA91C4-4C47-4d5c-9FF4-B9ED53E4FA62}", "1001");
                IESafeSet.activeXSettings.Add("{74E42A2E-40C4-401E-BC16-C2FB5A86F968}", "1001");
                IESafeSet.activeXSettings.Add("{037A6DAB-19EA-49BD-898C-FC9A9A40592B}", "1001");
                IESafeSet.activeXSettings.Add("{391F2A70-C14C-11D1-8164-00C04FB9D202}", "3");
                IESafeSet.activeXSettings.Add("{EAB22AC0-30C1-11CF-A7EB-0000C05BAE0B}", "1200");
                IESafeSet.activeXSettings.Add("{289AAAC7-72B7-4DB7-AE05-B8E33C7BFB3A}", "1001");
                IESafeSet.activeXSettings.Add("{6cfb9d51-22bc-11d4-8faa-00d0b7712c56}", "1001");
                IESafeSet.activeXSettings.Add("{636B18CA-514E-11D4-8FAC-00D0B7712C56}", "1001");
                IESafeSet.activeXSettings.Add("{41E8AA2B-50E6-11D4-8FAC-00D0B7712C56}", "1001");
                IESafeSet.activeXSettings.Add("{A09A21B1-682C-46A5-95E1-1D10843FD65C}", "1200");
                IESafeSet.activeXSettings.Add("{07BF6FEE-7A0E-45A2-83FB-936AE9FDAC28}", "1200");
                IESafeSet.activeXSettings.Add("{05D0B715-E1C0-4791-8071-6906EF5B2934}", "1606");
                IESafeSet.activeXSettings.Add("{6414512B-B978-451D-A0D8-FCFDF33E833C}", "1606");
                IESafeSet.activeXSettings.Add("{7584C670-2274-4EFB-B00B-D6AAC6F43EC2}", "1201");
                IESafeSet.activeXSettings.Add("{28AF69A5-2E8D-4A77-949A-A03F7C93E077}", "1201");
                IESafeSet.activeXSettings.Add("{e74a218a-9920-4e3c-b4c5-0f77de7e26c2}", "1001");
                // This key and the one added further down differ only in the case of "407f" versus
                // "407F". Because comparison is case-sensitive, both are kept as separate entries
                // and Add does not throw.
                IESafeSet.activeXSettings.Add("{BD4D17E5-EE7E-407f-9DC0-01C90F391C16}", "1001");
                IESafeSet.activeXSettings.Add("{052D3A65-399C-409B-A0A4-80DF127E49D3}", "1001");
                IESafeSet.activeXSettings.Add("{35AD91F8-47DF-499A-B81F-76F9A4472BD0}", "1001");
                IESafeSet.activeXSettings.Add("{148aaef6-f0a7-40bb-a7e1-a8f3269b3f66}", "1001");
                IESafeSet.activeXSettings.Add("{C3702D47-5334-4C49-8B15-8EBC281CEE8A}", "1001");
                IESafeSet.activeXSettings.Add("{BD4D17E5-EE7E-407F-9DC0-01C90F391C16}", "1001");
                IESafeSet.activeXSettings.Add("{DEEEAD1B-469A-4ecf-BDF1-441B57C217AA}", "1001");
                IESafeSet.activeXSettings.Add("{8EDDA976-F849-4ef4-ACC0-66F6A0153A60}", "1001");
                IESafeSet.activeXSettings.Add("{55D41366-93C9-49BF-88E3-E94BA1C3CEF8}", "1001");
                IESafeSet.activeXSettings.Add("{50E7D8CF-F1F2-4E26-8C5A-0BDD783D48E4}", "1001");
                IESafeSet.activeXSettings.Add("{1789A5E2-CCCB-4189-81EE-7FCDCA09F54C}", "1001");
                IESafeSet.activeXSettings.Add("{7F6CBFB4-8179-4E39-A1F2-C6E9604A61E8}", "1001");
                IESafeSet.activeXSettings.Add("{8C9B5BCF-0BAA-4fd8-BA61-9F67F19C11FE}", "1001");
                IESafeSet.activeXSettings.Add("{868A2CED-58EA-42D1-9D95-C9538F14B802}", "1001");
                IESafeSet.activeXSettings.Add("{E3E20D38-C6B2-49ad-A65A-50C44E54C697}", "1001");
                IESafeSet.activeXSettings.Add("{132169E2-D6E7-45e6-8D17-AA5A97DAF987}", "1001");
                IESafeSet.activeXSettings.Add("{C7E1105D-1C53-462B-82FE-F4BFF3E248FE}", "1001");
                IESafeSet.activeXSettings.Add("{29D49587-07EF-4126-BE8C-50B82BA7218D}", "1001");
                IESafeSet.activeXSettings.Add("{4951BC19-1F2B-43CE-876C-876192C06076}", "1001");
                // This key differs from the earlier "45e6" entry only by letter case, so it too is
                // a separate entry.
                IESafeSet.activeXSettings.Add("{132169E2-D6E7-45E6-8D17-AA5A97DAF987}", "1001");
                IESafeSet.activeXSettings.Add("{805F2D09-E0F9-422E-A761-E20E1C18EFC8}", "1001");
                IESafeSet.activeXSettings.Add("{2E42847F-0301-4C9B-9DC6-7CD3951423F8}", "1001");
                IESafeSet.activeXSettings.Add("{9496D8F4-5CAD-4931-9C23-EFDB8BFD58A0}", "1001");
                IESafeSet.activeXSettings.Add("{E5244493-31E0-4A85-9328-46CCD6AAEB46}", "1001");
                IESafeSet.activeXSettings.Add("{3ad4c273-08aa-4412-8542-4fc3cd10066e}", "1001");
                IESafeSet.activeXSettings.Add("{055A7702-1A89-4195-9126-036474E76C1A}", "1001");
                IESafeSet.activeXSettings.Add("{13939F31-C2FF-47DC-9EF2-E128A38DB13C}", "1001");
                IESafeSet.activeXSettings.Add("{53FC57FB-1557-4844-9FFE-A563605954DD}", "1001");
                IESafeSet.activeXSettings.Add("{7608BB96-F34E-4bac-B4DF-47DDF648752E}", "1001");
                IESafeSet.activeXSettings.Add("{6acd7ef4-560d-4cfd-a14c-1704396900d3}", "1001");
                IESafeSet.activeXSettings.Add("{97903365-5764-490c-B53E-B132CAC7EC2C}", "1001");
                IESafeSet.activeXSettings.Add("{6CBD831F-4FBC-40E7-AE19-86E1890A3E25}", "1001");
                IESafeSet.activeXSettings.Add("{3FB14641-E2F9-48F3-AB35-B3E46A234E51}", "1001");
                IESafeSet.activeXSettings.Add("{722F7238-B14F-47b8-B888-784E62C18E6E}", "1001");
                IESafeSet.activeXSettings.Add("{C03F8C99-4923-4947-A573-71925923BC71}", "1001");
                IESafeSet.activeXSettings.Add("{046EB470-031E-4953-8CE8-F52D1A5F75F5}", "1001");
                IESafeSet.activeXSettings.Add("{236CA8AF-3E4B-11d4-91C8-444553540000}", "1001");
                // This is the only entry whose value has a suffix after a colon, and SetActiveX
                // picks it out by its key rather than by its value.
                IESafeSet.activeXSettings.Add("{F4E76DE3-E365-4a55-A45C-3D7658D3C45E}", "1001:0");
                IESafeSet.activeXSettings.Add("{04EE1BCA-D308-4CF9-A9B8-F68F87B1E451}", "1001");
            }

            // The settings go under HKEY_CURRENT_USER, so the change affects only the user running
            // the process.
            RegistryKey basekey = Registry.CurrentUser;
            string subkeyname = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\2";
            RegistryKey zoneKey = basekey.OpenSubKey(subkeyname, true);

            return zoneKey;
        }

        /// <summary>
        /// Looks up the value name stored for key and writes it under zoneKey as the integer 3 or
        /// 0. Any failure is caught and dropped, such as a key missing from the table, a null
        /// zoneKey or a registry write error, so the caller gets no sign that nothing was written.
        /// </summary>
        public static void SetActiveX(RegistryKey zoneKey, string key)
        {
            try
            {
                string value = IESafeSet.activeXSettings[key];
                // String.Equals here is ordinal and case-sensitive, so the key must match the
                // table spelling exactly. For example, a value name of "1001" gets 3, "1200" gets
                // 0, and the one "1001:0" entry gets 3 through its key check.
                if (key.Equals("{F4E76DE3-E365-4a55-A45C-3D7658D3C45E}") || value.Equals("1001"))
                {
                    // Passing an int makes SetValue store a DWORD value.
                    zoneKey.SetValue(value, 3);
                }
                else
                {
                    zoneKey.SetValue(value, 0);
                }
            }
            catch
            {
            }
        }
    }
}
