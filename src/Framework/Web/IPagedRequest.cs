namespace TestMaker.Framework.Web
{
    /// <summary>
    /// Marks a request that asks for one page of a list.
    /// </summary>
    public interface IPagedRequest
    {
    }
}
