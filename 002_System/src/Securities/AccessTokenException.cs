/*
 * Exception hierarchy for access token failures: a base type plus two subclasses, one for a
 * missing token and one for an expired token. A catch of the base type handles both, and each type
 * has only a parameterless constructor.
 */
using System;


namespace System.Securities
{
    /// <summary>
    /// 憑證服務的相關例外
    /// </summary>
    public class AccessTokenException : Exception
    {
        public AccessTokenException() : base() { }
    }

    /// <summary>
    /// 沒有找到符合憑證
    /// </summary>
    public class NotFoundAccessTokenException : AccessTokenException
    {
        public NotFoundAccessTokenException() : base() { }
    }

    /// <summary>
    /// 憑證過期
    /// </summary>
    public class AccessTokenExpiredException : AccessTokenException
    {
        public AccessTokenExpiredException() : base() { }
    }
}
