namespace System.Data
{
    /// <summary>
    /// 有多語系內容的物件
    /// </summary>
    public interface ILocalizable<T>
    {
    }
}
