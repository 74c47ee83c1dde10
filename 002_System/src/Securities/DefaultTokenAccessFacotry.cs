namespace System.Securities
{
    /// <summary>
    /// 未設定 token-access provider 時使用的憑證服務
    /// </summary>
    public class DefaultTokenAccessFacotry : ITokenAccessService
    {
    }
}
