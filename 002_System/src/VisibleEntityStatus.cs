namespace System
{
    /// <summary>
    /// 實體的顯示狀態
    /// </summary>
    public enum VisibleEntityStatus
    {
        Enabled
    }
}
