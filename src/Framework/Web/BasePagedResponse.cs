using System.Collections.Generic;

namespace TestMaker.Framework.Web
{
    /// <summary>
    /// One page of items; Count is the number of all items, not only of this page.
    /// </summary>
    public class BasePagedResponse<T> : BaseResponse
    {
        public List<T> Data { get; set; }

        public int Count { get; set; }
    }
}
