namespace Farm.Code
{
    /// <summary>
    /// The server's answer to a contract request.
    /// </summary>
    public class BaseResponse
    {
        public string status;
        public bool Success;
    }

    public class SwitchContractResponse : BaseResponse
    {
    }
}
