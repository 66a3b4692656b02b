/*
 * Returns true when the string is null or has no characters.
 */
namespace DraroLio.zalbenix.util
{
    /**
    * 字符串处理工具类
    */
    class StringUtil
    {
        public static bool IsNull(string str)
        {
            return string.IsNullOrEmpty(str) || str.Length <= 0;
        }
    }
}
