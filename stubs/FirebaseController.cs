// Stand-in for the game's Firebase backend (not Firebase): an in-memory contract server seeded
// from a JSON file the host names. Its clock starts at the file's NowTime and moves with engine
// time. Answers come at once, inside the call; while Reachable is false nothing answers.
using System;
using System.IO;
using System.Linq;
using Farm.Code;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class FirebaseController
{
    public static bool Reachable = true;
    /// <summary>The seed's shape: UserData.Contracts, NowTime, PriceToSwitch, and Spares for switches.</summary>
    private static JObject data;
    private static long seedTime;
    private static double loadedAt;

    public static void Load(string path)
    {
        data = JObject.Parse(File.ReadAllText(path));
        seedTime = (long)data["NowTime"];
        loadedAt = Time.timeAsDouble;
        Reachable = true;
    }

    private static long Now => seedTime + (long)((Time.timeAsDouble - loadedAt) * 1000);
    private static JArray Contracts => (JArray)data["UserData"]["Contracts"];
    private static ContractState StateOf(JToken contract) => contract["_state"].ToObject<ContractState>();

    private static void Complete(JToken contract)
    {
        contract["_state"] = nameof(ContractState.Completed);
        float rating = contract["_ratings"]?.Values<float>().Sum() ?? 0;
        contract["Won"] = rating >= (int)contract["TargetRating"];
    }

    /// <summary>A fresh copy each time, after finishing the contracts whose time is up.</summary>
    public static void GetContractsData(Action<ContractsGlobalData> callback)
    {
        if (!Reachable) return;
        foreach (var contract in Contracts.Where(c => StateOf(c) == ContractState.InProgress))
            if ((long)contract["_launchTime"] + (int)contract["TimeToComplete"] * 1000L <= Now) Complete(contract);
        data["NowTime"] = Now;
        callback(data.ToObject<ContractsGlobalData>());
    }

    public static void StartContract(Action<BaseResponse> callback, int id, int[] carsIds, float[] ratings)
    {
        Change(callback, id, ContractState.Available, contract =>
        {
            contract["_state"] = nameof(ContractState.InProgress);
            contract["_launchTime"] = Now;
            contract["_carsIds"] = JArray.FromObject(carsIds);
            contract["_ratings"] = JArray.FromObject(ratings);
            return "started";
        });
    }

    /// <summary>Replaces the contract with the next spare, offered from now.</summary>
    public static void SwitchContract(Action<SwitchContractResponse> callback, int id)
    {
        Change(callback, id, ContractState.Available, contract =>
        {
            var spares = (JArray)data["Spares"];
            if (spares == null || spares.Count == 0) return null;
            var spare = spares[0];
            spares.RemoveAt(0);
            spare["_state"] = nameof(ContractState.Available);
            spare["_startTime"] = Now;
            contract.Replace(spare);
            return "switched to " + spare["Id"];
        });
    }

    public static void SkipContract(Action<BaseResponse> callback, int id)
    {
        Change(callback, id, ContractState.InProgress, contract =>
        {
            Complete(contract);
            return "skipped";
        });
    }

    public static void RemoveCompletedContracts(Action<BaseResponse> callback, int[] ids)
    {
        if (!Reachable) return;
        var found = Contracts.Where(c => ids.Contains((int)c["Id"]) && StateOf(c) == ContractState.Completed).ToList();
        if (found.Count < ids.Length)
        {
            callback(new BaseResponse { status = "not all contracts are completed", Success = false });
            return;
        }
        foreach (var contract in found) contract.Remove();
        callback(new BaseResponse { status = "removed", Success = true });
    }

    /// <summary>Applies change to the contract id when it is in the wanted state; change answers
    /// the status, or null when it can't be done.</summary>
    private static void Change<T>(Action<T> callback, int id, ContractState wanted, Func<JToken, string> change)
        where T : BaseResponse, new()
    {
        if (!Reachable) return;
        var contract = Contracts.FirstOrDefault(c => (int)c["Id"] == id);
        string failure = contract == null ? $"contract {id} not found"
            : StateOf(contract) != wanted ? $"contract {id} is {StateOf(contract)}, not {wanted}" : null;
        string status = failure ?? change(contract);
        callback(new T { status = status ?? "no spare contract", Success = failure == null && status != null });
    }
}
