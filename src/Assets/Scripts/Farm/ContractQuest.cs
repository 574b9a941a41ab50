namespace Farm.Code
{
    public enum ContractState
    {
        Available,
        InProgress,
        Completed
    }

    /// <summary>
    /// Condition a contract sets before it is offered; FarmController.ApproveCondition accepts any.
    /// </summary>
    public class ContractCondition
    {
    }

    /// <summary>
    /// One contract as the server sends it. Times ending in "Time" are in milliseconds, lifetimes
    /// and durations in seconds.
    /// </summary>
    public class ContractQuest
    {
        public int Id;
        public Reward Reward;
        public bool Won;
        public ContractCondition ContractCondition;
        public ContractState _state;
        public long _startTime;
        public long ContractLifeTime;
        public long _launchTime;
        public int TimeToComplete;
        public int TargetRating;
        public int CarsForContract;
        public int[] _carsIds;
        public int ContractFuel;
        public Price PriceToSkip;
    }
}
