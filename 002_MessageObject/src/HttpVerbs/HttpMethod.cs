namespace HttpVerbs
{
    /// <summary>
    /// HTTP methods for HttpRequestClient; ToString() gives the method name that is sent.
    /// </summary>
    internal enum HttpMethod
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
