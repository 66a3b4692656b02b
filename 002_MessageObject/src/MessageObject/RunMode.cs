namespace MessageObject
{
    /// <summary>
    /// 运行方式
    /// </summary>
    public enum RunMode
    {
    }
}
