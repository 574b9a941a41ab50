/*
 * Drives the game end to end through Host, which loads a contracts file and a save file, takes
 * text commands (click, wait, drag, key, permission, server, speed, rotate), returns the screen as
 * text from Show, and lets the code check the game's singletons, the server data and the rewritten
 * save file. Helpers write edited copies of the sample files to temp files, open the contracts
 * board with the completed contracts' reward panels closed, and open a single contract card. Tests
 * run one at a time because they all share static instances such as FarmController.Instance,
 * ProfileData.Instance and JsonManager.SavePath.
 */
using System;
using System.IO;
using System.Linq;
using Farm.Code;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the game driven through the start (example/Host) on the sample files: contracts
/// 11 (Available, 2 cars, fuel 10), 12 (Available, 3 cars, fuel 30), 13 (InProgress, won when it
/// ends), 14 (Completed, won) and 15 (Completed, lost); a player with 1000 money, 25 fuel and
/// five FULL cars, car 3 on contract 13.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Sample files are looked up next to the test assembly, so they must be copied to the build
    /// output.
    /// </summary>
    static string Sample(string name) => Path.Combine(AppContext.BaseDirectory, name);

    /// <summary>
    /// Parses a sample, lets the caller edit the JSON, and writes the result to a fresh temp file
    /// whose path replaces the sample's; the sample file itself is never changed.
    /// </summary>
    static string Variant(string name, Action<JObject> change)
    {
        var json = JObject.Parse(File.ReadAllText(Sample(name)));
        change(json);
        var path = Path.GetTempFileName();
        File.WriteAllText(path, json.ToString());
        return path;
    }

    static Host Game(string contracts = null, string save = null)
    {
        // Null paths fall back to the samples; granted: true starts with storage permission
        // already given, which skips the permission dialog the first-scene tests go through.
        var host = new Host(contracts ?? Sample("contracts.json"), save ?? Sample("save.json"), granted: true);
        // Two seconds of game time pass first; the permission test shows that once permission is
        // granted, the Contracts button is on screen after such a wait.
        host.Run("wait 2");
        return host;
    }

    /// <summary>The board open, with the rewards of the completed contracts closed.</summary>
    static Host Board(string contracts = null, string save = null)
    {
        var host = Game(contracts, save);
        host.Run("click Contracts");
        // The sample holds two completed contracts, so opening the board shows two reward panels
        // in turn, the win and then the loss, and both must be closed.
        host.Run("click CloseReward");
        host.Run("click CloseReward");
        return host;
    }

    static void OpenCard(Host host, int contractId)
    {
        var farm = FarmController.Instance;
        // Finds the card through the contract id's position in Ids, assuming Ids and Quests share
        // an order, and invokes the button's listeners directly instead of sending a click
        // command.
        farm.Quests[Array.IndexOf(farm.Ids, contractId)]._quest.ContractButton.onClick.Invoke();
        // The briefing opens with a delay: it is still closed 0.1 s after the click and open by
        // 0.4 s, so half a second is enough.
        host.Run("wait 0.5");
    }

    /// <summary>Cars 2 and 4 picked for contract 11: 4 stars of the 5 wanted.</summary>
    static Host TwoCarsOnContract11()
    {
        var host = Board();
        OpenCard(host, 11);
        // One Next shifts the three cards by one car, from cars 1–3 to cars 2–4, so cards 1 and 3
        // now hold cars 2 and 4.
        host.Run("click Next");
        host.Run("click Car1");
        host.Run("click Car3");
        return host;
    }

    static string Text(string name) => Host.Find(name).GetComponent<Text>().text;
    /// <summary>
    /// Name of the sprite on the card's first child; null when the card shows no car, as when fewer
    /// than three cars are listed.
    /// </summary>
    static string Icon(int card) => Host.Find("Car" + card).transform.GetChild(0).GetComponent<Image>().sprite?.name;
    static DataBase.PlayerData Player => ProfileData.Instance.PlayerData;
    /// <summary>
    /// Reads the save file from disk on every access, so it reflects only what the game has
    /// actually written.
    /// </summary>
    static JObject Saved => JObject.Parse(File.ReadAllText(JsonManager.SavePath));

    static ContractsGlobalData Server()
    {
        ContractsGlobalData data = null;
        // The result is read right after the call, so this works only when the callback runs
        // before GetContractsData returns; a later callback would leave null.
        FirebaseController.GetContractsData(answer => data = answer);
        return data;
    }

    [Fact]
    public void BoardPlacesACardPerContractOnFreeSlotsAndTicks()
    {
        // Drops contracts 14 and 15 so no reward panels appear; ToList collects the matches before
        // any of them is removed from the array being enumerated.
        var contracts = Variant("contracts.json", c => c["UserData"]["Contracts"].Where(q => (string)q["_state"] == "Completed").ToList().ForEach(q => q.Remove()));
        // An empty ContractBusyIds makes the board choose new slots for all three remaining
        // contracts.
        var host = Board(contracts, Variant("save.json", s => s["ContractBusyIds"] = new JArray()));
        var slots = Saved["ContractBusyIds"].Values<int>().ToArray();
        Assert.Equal(3, slots.Distinct().Count());
        // Cards are read through the saved slot numbers, so their order follows the slots; the
        // price texts show this matches contracts 11, 12 and 13 in turn.
        var cards = slots.Select(i => FarmController.Instance.DummyQuests.GetChild(i).GetChild(0).GetComponent<FarmQuest>()._quest).ToArray();
        Assert.Equal(new[] { "500", "3", "20" }, cards.Select(c => c.PriceText.text));
        Assert.Equal(new[] { "Available", "Available", "In progress" }, cards.Select(c => c.StateText.text));
        Assert.Equal("Rewards/Money", cards[0].RewardImage.sprite.name);
        // Contract 12's card hides the reward image and shows a detail image and a car image
        // instead.
        Assert.False(cards[1].RewardImage.enabled);
        Assert.Equal(new[] { "Rewards/Detail", "Cars/Icons/supercar" }, new[] { cards[1].DetailImage.sprite.name, cards[1].CarImage.sprite.name });
        // TimeQuest[2] is the remaining time of contract 13, the one in progress; three seconds of
        // waiting take exactly three seconds off it.
        var before = FarmController.Instance.TimeQuest[2];
        host.Run("wait 3");
        Assert.Equal(before.TotalSeconds - 3, FarmController.Instance.TimeQuest[2].TotalSeconds);
        Assert.Equal(FarmController.Instance.CarSelector.FormattedTime(FarmController.Instance.TimeQuest[2]), cards[2].TimeText.text);
    }

    [Fact]
    public void UnreachableServerShowsTheErrorAfterTenSecondsAndDestroysTheBoard()
    {
        var host = Game();
        host.Run("server down");
        host.Run("click Contracts");
        // Loading has a ten-second limit: at 9.5 s the loading screen is still up, and by 10.5 s
        // the error is shown.
        host.Run("wait 9.5");
        Assert.True(Host.Find("Loading").activeSelf);
        host.Run("wait 1");
        Assert.Equal("An internet connection is required.", Text("Message"));
        // Compared with == so that any equality operator the controller's type defines is applied,
        // rather than a plain reference check.
        Assert.True(FarmController.Instance == null);
    }

    [Fact]
    public void NullAnswerShowsTheErrorAndLeavesTheBoard()
    {
        var host = Board();
        // Feeds a null answer straight into the manager, as if the server had replied with
        // nothing.
        ContractManager.Instance.GlobalData(null);
        host.Run("wait 0.1");
        Assert.Equal("An internet connection is required.", Text("Message"));
        // Unlike the timeout, a null answer only hides the board; Instance stays set.
        Assert.False(FarmController.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void CompletedContractsAreRemovedPaidAndShownWinsFirst()
    {
        var host = Game();
        host.Run("click Contracts");
        // Contracts 14 and 15 leave the server once the board opens; only the win pays, 1000 + 300
        // = 1300 money, while fuel stays at 25.
        Assert.Equal(new[] { 11, 12, 13 }, Server().UserData.Contracts.Select(c => c.Id));
        Assert.Equal((1300, 25), (Player.Money, Player.ContractFuel));
        Assert.Equal(1300, (int)Saved["Money"]);
        // Both the car flag and the "14" entry of in-progress cars are released along with the
        // completed contract.
        Assert.False(Player.CarsFixed["car_4"].IsContract);
        Assert.False(Player.ContractInProgressCars.ContainsKey("14"));
        // The win panel comes first; closing it brings up the loss, and closing that hides the
        // panel.
        Assert.Equal(("Contract won!", "300"), (Text("Title"), Text("Value")));
        host.Run("click CloseReward");
        Assert.Equal(("Contract lost", "15"), (Text("Title"), Text("Value")));
        host.Run("click CloseReward");
        Assert.False(RewardPanel.Instance.IsShow);
    }

    [Fact]
    public void CompletedContractsFreeTheirOwnSlots()
    {
        var middle = Variant("contracts.json", c =>
        {
            // Index 3 is contract 14, the won one; it is moved to index 1 so a completed contract
            // sits between active ones in the file.
            var won = c["UserData"]["Contracts"][3];
            won.Remove();
            ((JArray)c["UserData"]["Contracts"]).Insert(1, won);
        });
        Board(middle);
        Assert.Equal(new[] { 5, 6, 1 }, Saved["ContractBusyIds"].Values<int>());
        Assert.Same(FarmController.Instance.Quests[3], FarmController.Instance.DummyQuests.GetChild(1).GetChild(0).GetComponent<FarmQuest>());
        // With ContractBusyIds set to null the board still saves three distinct slots.
        Board(save: Variant("save.json", s => s["ContractBusyIds"] = null));
        Assert.Equal(3, Saved["ContractBusyIds"].Values<int>().Distinct().Count());
    }

    [Fact]
    public void CardOpensTheBriefingAfterADelayWithTheContractsFigures()
    {
        var host = Board();
        FarmController.Instance.Quests[0]._quest.ContractButton.onClick.Invoke();
        host.Run("wait 0.1");
        // 0.1 s after the click the briefing is still closed; 0.3 s more opens it.
        Assert.False(FarmController.Instance.PanelBriefing.Panel.activeSelf);
        host.Run("wait 0.3");
        var screen = host.Show();
        // Contract 11's figures: Price 10 is its fuel cost against the 25 owned, 2 cars wanted,
        // and 4 of 5 cars free because car 3 is on contract 13.
        foreach (var line in new[] { "Fuel: 25", "Price: 10", "Duration: 01:00:00", "TargetRating: 5", "Cars: 0/2",
                     "Free cars: 4/5", "RewardValue: 500", "Chance 0%", "Label: Switch" })
            Assert.Contains(line, screen);
        // The shown id has to match the pattern, one of Contract #101 to #110, and end its line.
        Assert.Matches(@"ContractId: Contract #1(0[1-9]|10)\n", screen);
        // The raw text contract_briefing must not reach the screen.
        Assert.DoesNotContain("contract_briefing", screen);
        Assert.Equal("Skip", FarmController.Instance.CarSelector.Selector.SkipText.text);
        // The time left keeps counting down while the briefing is open.
        var left = Text("TimeLeft");
        host.Run("wait 1");
        Assert.NotEqual(left, Text("TimeLeft"));
    }

    [Fact]
    public void CarsArePagedAddedAndRemovedWithRatingChanceAndStartGate()
    {
        var host = Board();
        OpenCard(host, 11);
        // On the first view card 3 holds car 3, which works on contract 13, so it is labelled and
        // cannot be pressed.
        Assert.Equal("Cars/Icons/hatchback", Icon(1));
        Assert.Equal("On contract", Host.Find("Car3").transform.GetChild(2).GetComponent<Text>().text);
        Assert.Contains("can't be pressed", host.Run("click Car3"));
        host.Run("click Next");
        host.Run("click Next");
        Assert.Equal(("Cars/Icons/coupe", "Cars/Icons/roadster"), (Icon(1), Icon(3)));
        // Two Next clicks reach the last view, cars 3–5; a third changes nothing, and Prev goes
        // back to cars 2–4.
        host.Run("click Next");
        Assert.Equal("Cars/Icons/roadster", Icon(3));
        host.Run("click Prev");
        host.Run("click Car1");
        // Chance is the summed rating over the target rating, capped at 100: car 2 gives 2 of 5 =
        // 40%, cars 2 and 4 give 4 of 5 = 80%.
        Assert.Equal(("2", "Chance 40%"), (Text("Rating"), Text("Chance")));
        // Start stays locked until the wanted number of cars, here 2, is picked.
        Assert.False(Host.Find("Start").GetComponent<Button>().interactable);
        host.Run("click Car3");
        Assert.Equal(("4", "Cars: 2/2"), (Text("Rating"), Text("CarsCounter")));
        Assert.Contains("ChanceColour: #33CC00", host.Show());
        Assert.True(Host.Find("Start").GetComponent<Button>().interactable);
        // Removing the first pick leaves one entry, empties the second choice slot and locks Start
        // again.
        host.Run("click Choice1");
        Assert.Equal(new[] { 2 }, FarmController.Instance.CarSelector.ChoiseCars);
        Assert.Equal("empty", Host.Find("Choice2").transform.GetChild(0).GetComponent<Image>().sprite.name);
        Assert.False(Host.Find("Start").GetComponent<Button>().interactable);
    }

    [Fact]
    public void FewerThanThreeCarsFillTheFirstCardsOnly()
    {
        // Rent type NONE takes cars 2–5 out of the list, leaving car 1 alone on the first card.
        var host = Board(save: Variant("save.json", s => { foreach (var car in new[] { 2, 3, 4, 5 }) s["CarsFixed"]["car_" + car]["RentType"] = "NONE"; }));
        OpenCard(host, 11);
        Assert.Equal(("Cars/Icons/hatchback", null), (Icon(1), Icon(2)));
        // Clicking the empty second card picks nothing.
        host.Run("click Car2");
        host.Run("click Car1");
        Assert.Equal(new[] { 1 }, FarmController.Instance.CarSelector.ChoiseCars);
    }

    [Fact]
    public void StartSendsTheCarsChargesFuelAndReopensInProgress()
    {
        var host = TwoCarsOnContract11();
        host.Run("click Start");
        host.Run("wait 1");
        Assert.Equal(ContractState.InProgress, Server().UserData.Contracts.First(c => c.Id == 11)._state);
        // Starting charges the contract's fuel, 25 − 10 = 15, flags cars 2 and 4 as on contract
        // and saves them under "11", while the current car stays car 1.
        Assert.Equal(15, Player.ContractFuel);
        Assert.True(Player.CarsFixed["car_2"].IsContract && Player.CarsFixed["car_4"].IsContract);
        Assert.Equal(1, GameManager.Instance.CurrentCar.CarId);
        Assert.Equal(new[] { 2, 4 }, Saved["ContractInProgressCars"]["11"].Values<int>());
        // The card reopens as in progress, with Skip and the 80% chance of its 4 of 5 rating.
        Assert.True(Host.Find("Skip") != null);
        Assert.Contains("Chance 80%", host.Show());
    }

    [Fact]
    public void StartTheServerRefusesChangesNothing()
    {
        var host = TwoCarsOnContract11();
        // Starts contract 11 on the server beforehand with car 5 and an ignored answer, so the
        // Start clicked next is a second start of the same contract; the loading text must not
        // stay behind.
        FirebaseController.StartContract(_ => { }, 11, new[] { 5 }, new[] { 4f });
        host.Run("click Start");
        host.Run("wait 1");
        Assert.Equal(25, Player.ContractFuel);
        Assert.False(Player.CarsFixed["car_2"].IsContract);
        Assert.False(Player.ContractInProgressCars.ContainsKey("11"));
        Assert.DoesNotContain("Loading...", host.Show());
    }

    [Fact]
    public void LastFreeCarIsLockedAndStartNeedsFuel()
    {
        var host = Board();
        OpenCard(host, 12);
        host.Run("click Prev");
        // Contract 12 wants 3 cars: Prev on the first view changes nothing, cards 1 and 2 give
        // cars 1 and 2, and after one Next card 3 gives car 4.
        host.Run("click Car1");
        host.Run("click Car2");
        host.Run("click Next");
        host.Run("click Car3");
        host.Run("click Next");
        // After a second Next card 3 shows car 5, the only car neither picked nor on contract 13,
        // so it is held back as the last free car.
        Assert.Equal("Last free car", Host.Find("Car3").transform.GetChild(2).GetComponent<Text>().text);
        Assert.Equal("Keep one free car to drive.", Text("Attention"));
        var screen = host.Show();
        Assert.Contains("Cars: 3/3", screen);
        Assert.Contains("Duration: 01:30:00", screen);
        // With all 3 cars picked Start is still locked, since the 30 fuel this contract takes is
        // more than the 25 owned.
        Assert.False(Host.Find("Start").GetComponent<Button>().interactable);
    }

    [Fact]
    public void ChanceIsCappedAtAHundred()
    {
        var host = Board();
        OpenCard(host, 11);
        host.Run("click Car2");
        host.Run("click Next");
        host.Run("click Next");
        host.Run("click Car3");
        // Cars 2 and 5 rate 6 against a target of 5, which is 120% and is shown as 100%.
        Assert.Equal(("6", "Chance 100%"), (Text("Rating"), Text("Chance")));
        Assert.Contains("ChanceColour: #00FF00", host.Show());
    }

    [Fact]
    public void SwitchChargesThePriceAndBringsTheNextContract()
    {
        var host = Board();
        OpenCard(host, 11);
        host.Run("click Car1");
        host.Run("click Switch");
        host.Run("click Buy");
        host.Run("wait 1");
        // The switch is paid from the 1300 held after the board's payout, leaving 1000.
        Assert.Equal(1000, Player.Money);
        // Contract 21 takes the place of 11 in the same position, and its briefing opens with no
        // cars picked, so the earlier pick of car 1 is dropped.
        Assert.Equal(new[] { 21, 12, 13 }, FarmController.Instance.Ids);
        Assert.Equal(("800", "Cars: 0/2"), (Text("RewardValue"), Text("CarsCounter")));
        Assert.Contains("can't be pressed", host.Run("click Choice1"));
        // The second switch from here finds no spare left, and the server refuses it.
        for (int i = 0; i < 2; i++)
            foreach (var command in new[] { "click Switch", "click Buy", "wait 1" })
                host.Run(command);
        Assert.DoesNotContain("Loading...", host.Show());
    }

    [Fact]
    public void SwitchShortOfMoneySendsNothingAndSaysSo()
    {
        // A price of 5000 is above the 1300 the player holds after the board pays for contract 14.
        var host = Board(Variant("contracts.json", c => c["PriceToSwitch"]["PriceCount"] = 5000));
        OpenCard(host, 11);
        host.Run("click Switch");
        host.Run("click Buy");
        Assert.Equal("Not enough money.", Text("Message"));
        Assert.Equal(1300, Player.Money);
        Assert.Equal(new[] { 11, 12, 13 }, Server().UserData.Contracts.Select(c => c.Id));
    }

    [Fact]
    public void SkipClosesTheBriefingChargesAndPaysTheContract()
    {
        var host = Board();
        OpenCard(host, 13);
        host.Run("click Skip");
        host.Run("click Buy");
        Assert.False(FarmController.Instance.PanelBriefing.Panel.activeSelf);
        // Skipping contract 13 costs 150 money, 1300 to 1150, and pays its reward of 20 fuel, 25
        // to 45.
        Assert.Equal((1150, 45), (Player.Money, Player.ContractFuel));
        Assert.Equal(("Contract won!", "20"), (Text("Title"), Text("Value")));
        // Its server entry is removed and car 3 is released.
        Assert.DoesNotContain(Server().UserData.Contracts, c => c.Id == 13);
        Assert.False(Player.CarsFixed["car_3"].IsContract);
    }

    [Fact]
    public void FarmQuestShowsAStateAndPaysRewards()
    {
        Board();
        var quest = FarmController.Instance.Quests[0];
        quest.UpdateState(ContractState.Completed, new Reward { Type = GiftType.Money, Value = 7 }, TimeSpan.FromHours(5));
        // Five hours are shown as 5.00 : 0.00 : 0.00.
        Assert.Equal(("Completed", "7", "5.00 : 0.00 : 0.00"), (quest._quest.StateText.text, quest._quest.PriceText.text, quest._quest.TimeText.text));
        // A state outside the enum's named values throws instead of being shown.
        Assert.Throws<ArgumentOutOfRangeException>(() => quest.UpdateState((ContractState)7, new Reward(), TimeSpan.Zero));
        // Complete pays every reward given: 5 money on top of 1300, and 2 details counted under
        // car_6.
        quest.Complete(new Reward { Type = GiftType.Money, Value = 5 }, new Reward { Type = GiftType.Detail, Value = 2, CarId = 6 });
        Assert.Equal((1305, 2), (Player.Money, Player.Details["car_6"]));
    }

    [Fact]
    public void FirstSceneWaitsForStoragePermission()
    {
        // Without granted the host starts at the storage permission request.
        var host = new Host(Sample("contracts.json"), Sample("save.json"));
        host.Run("wait 0.5");
        Assert.NotNull(AndroidDevice.Dialog);
        host.Run("permission deny");
        host.Run("wait 0.5");
        Assert.Contains("] OK", host.Show());
        host.Run("click OK");
        // A second plain denial still offers OK to ask again.
        host.Run("permission deny");
        host.Run("wait 0.5");
        Assert.Contains("] OK", host.Show());
        host.Run("click OK");
        // A never-ask-again denial replaces OK with Settings, which starts the application details
        // settings action for the game's package.
        host.Run("permission never");
        host.Run("wait 0.5");
        var screen = host.Show();
        Assert.Contains("] Settings", screen);
        Assert.DoesNotContain("] OK", screen);
        host.Run("click Settings");
        Assert.Equal("android.settings.APPLICATION_DETAILS_SETTINGS package:com.example.cargame", AndroidDevice.Started.Single());
        // Once permission is granted the game moves on to the screen with Contracts, where Escape
        // no longer quits.
        host.Run("permission grant");
        host.Run("wait 2");
        Assert.Contains("] Contracts", host.Show());
        host.Run("key escape");
        Assert.False(host.Quit);
    }

    [Fact]
    public void EscapeQuitsTheFirstScene()
    {
        // On the permission scene Escape quits at once.
        var host = new Host(Sample("contracts.json"), Sample("save.json"));
        host.Run("key escape");
        Assert.True(host.Quit);
    }

    [Fact]
    public void CarouselPagesOnDragsInItsBand()
    {
        var host = Game();
        var carousel = Host.Find("Carousel").GetComponent<Corousel>();
        RectTransform Page(int i) => carousel.introImages[i];
        // Page 1 starts at x 330, off to the right.
        Assert.Equal(330, Page(1).anchoredPosition.x);
        // A drag at height 1000 is outside the carousel's band and a 10-unit drag inside it is too
        // short, so neither turns the page.
        host.Run("drag 800 1000 400 1000");
        host.Run("drag 800 1500 790 1500");
        Assert.Equal(1, carousel.pageCount);
        // A 400-unit leftward drag at height 1500 turns to page 2, which is introImages[1]; after
        // a second it is centred within 20 units, scaled above 1.1, while page 0 shrinks below
        // 0.8.
        host.Run("drag 800 1500 400 1500");
        host.Run("wait 1");
        Assert.Equal(2, carousel.pageCount);
        Assert.True(Page(1).localScale.x > 1.1f && Page(0).localScale.x < 0.8f);
        Assert.InRange(Page(1).anchoredPosition.x, -20, 20);
    }

    [Fact]
    public void SmallHelpersDoTheirJobs()
    {
        var host = Game();
        host.Run("rotate Dummy 80 45 0");
        // Rotating the dummy to x 80 gives back x 30, with y kept at 45.
        Assert.Equal((30f, 45f), (Host.Find("Dummy").transform.rotation.eulerAngles.x, Host.Find("Dummy").transform.rotation.eulerAngles.y));
        Assert.Equal(3, Host.Find("Probes").GetComponent<Destructor>().probes.Length);
        // The speed fill colour goes from #3300FF before any speed command to #FF9900 at 100 and
        // #FF0000 at 200.
        Assert.Contains("SpeedFill: #3300FF", host.Show());
        host.Run("speed 100");
        Assert.Contains("SpeedFill: #FF9900", host.Show());
        host.Run("speed 200");
        Assert.Contains("SpeedFill: #FF0000", host.Show());
        // Converting hex to a colour and back returns the same string.
        Assert.Equal("FF0080", ColorConverter.ColorToHex(ColorConverter.HexToColor("FF0080")));
    }
}
