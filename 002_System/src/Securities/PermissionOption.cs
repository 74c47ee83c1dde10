namespace System.Securities
{
    /// <summary>
    /// 允許或拒絕
    /// </summary>
    public enum PermissionOption
    {
        Allow,
        Deny
    }
}
