namespace dorronor
{
    /// <summary>
    /// Post接口类型
    /// </summary>
    public enum PostType
    {
        /// <summary>
        /// json数据（XmlCommand用Json，WebRequestDownloadItem判断POST_JSON_TYPE，两者是同一个值）
        /// </summary>
        POST_JSON_TYPE,
        Json = POST_JSON_TYPE
    }
}
