namespace Farm.Code
{
    /// <summary>
    /// The server's answer to a contracts request: the player's contracts, the server time in
    /// milliseconds and the price of switching a contract.
    /// </summary>
    public class ContractsGlobalData
    {
        public UserData UserData;
        public long NowTime;
        public Price PriceToSwitch;
    }

    public class UserData
    {
        public ContractQuest[] Contracts;
    }

    public class ContractData
    {
    }
}
