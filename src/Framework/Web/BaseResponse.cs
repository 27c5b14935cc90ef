namespace TestMaker.Framework.Web
{
    /// <summary>
    /// The outcome every response carries; a response counts as succeeded unless it says otherwise.
    /// </summary>
    public class BaseResponse
    {
        public bool Succeeded { get; set; } = true;

        public string Message { get; set; }

        public string[] Errors { get; set; }
    }

    public class BaseResponse<T> : BaseResponse
    {
        public T Data { get; set; }
    }
}
