namespace System.Securities
{
    /// <summary>
    /// 操作的 HTTP 動詞
    /// </summary>
    public enum ActionVerbs
    {
    }
}
