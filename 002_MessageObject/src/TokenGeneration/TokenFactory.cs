/*
 * Builds an auth token by passing a Mac, made from a lookup-table name and the UTF-8 bytes of a
 * lookup-table key, with the value 300 to TokenAuth.CreateToken.
 */
namespace TokenGeneration
{
    internal class TokenFactory
    {
        public static string CreateAuthToken()
        {
            MessageObject.Util.Mac mac = new MessageObject.Util.Mac(StringLookup.StringTable.N5b4i3QKVl(5826), System.Text.Encoding.UTF8.GetBytes(StringLookup.StringTable.N5b4i3QKVl(5878)));
            return MessageObject.Util.TokenAuth.CreateToken(mac, 300L);
        }
    }
}
