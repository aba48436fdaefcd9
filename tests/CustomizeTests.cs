/*
 * Drives the customize scene as user 1001 and checks what it shows against the server's copy of
 * the profile, which Info fetches and Coins parses. Every test logs in and opens EditIxneno first.
 * OpenGroup also clicks a group and waits a tenth of a second before the test looks at the
 * options. The profile persists between tests: the buying test takes 30 coins and adds Eyes_Heart,
 * and the saving test rewrites the chosen parts. Tests therefore read the coin count fresh from
 * the server instead of expecting a fixed amount.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests;

/// <summary>The customize scene. 1001's profile lives on across tests: coins are read from the
/// server; one test buys, one saves.</summary>
public class CustomizeTests
{
    static string Info(string user = "1001/7") => App.Server("/api/customize/getInfo/" + user);
    /// <summary>
    /// Takes the first run of digits after "coins": in the raw JSON. If the field is missing, the
    /// group value is empty and int.Parse throws.
    /// </summary>
    static int Coins() => int.Parse(Regex.Match(Info(), "\"coins\":(\\d+)").Groups[1].Value);
    static Image Img(string name) => App.Get<Image>(name);
    static void OpenGroup(string group) { App.LogIn(); App.Open("EditIxneno"); App.Do("click Group " + group, "wait 0.1"); }

    [Fact]
    public void GroupsShowTheSavedPartsAndTheCoins()
    {
        App.LogIn();
        App.Open("EditIxneno");
        Assert.Equal(new[] { "Group Eyes", "Group Cheek", "Group Face", "Group Glasses" },
            App.Find("Group_EditOptions").transform.Cast<Transform>().Select(t => t.name));
        // Coins is called twice, and each call is a server round trip. Both labels must show that
        // same value, for example "120 120".
        Assert.Equal(Coins() + " " + Coins(), App.Get<Text>("txtCoins").text + " " + App.Get<Text>("txtCoinsBack").text);
        // Saved parts appear as a set eye sprite and an opaque cheek. The unchosen glasses and
        // face feature show no sprite or a fully transparent one.
        Assert.True(Img("Left_Eye").sprite != null && Img("Bochecha").color.a == 1);
        Assert.True(Img("Eyeglass").sprite == null && Img("FeatLeft").color.a == 0);
        Assert.False(App.Find("Load").activeSelf);
    }

    [Fact]
    public void OwnedOptionsCanBeChosenOthersAreLocked()
    {
        OpenGroup("Eyes");
        // The Eyes group lays out six options.
        Assert.Equal(6, App.Find("Options").transform.childCount);
        Sprite eye = Img("Left_Eye").sprite;
        App.Do("click Option Red", "wait 0.1");
        // Clicking an owned option gives it the chosen sprite and gives the previously chosen one
        // the not-chosen sprite. It also changes the eye on the robot.
        Assert.Equal("Sprites/OptionChosen Sprites/OptionNotChosen", Img("Option Red").sprite.name + " " + Img("Option Blue").sprite.name);
        Assert.NotSame(eye, Img("Left_Eye").sprite);
        App.Do("click BtnBackGroups", "click Group Glasses", "wait 0.1");
        Assert.Equal(new[] { "Option None", "Option Round" }, App.Find("Options").transform.Cast<Transform>().Select(t => t.name));
        Assert.Equal("Sprites/OptionChosen", Img("Option None").sprite.name);
        // An option the user does not own is tinted away from white. Clicking it opens the buy
        // confirmation instead of choosing it.
        Assert.NotEqual(Color.white, Img("Option Round").color);
        App.Do("click Option Round");
        Assert.True(App.Find("ConfirmBuy").activeSelf);
    }

    [Fact]
    public void BuyingTakesTheCoinsOnTheServerAndChoosesThePart()
    {
        OpenGroup("Eyes");
        int coins = Coins();
        // BtnNotBuy closes the panel without buying, so the next click on Heart opens it again
        // from scratch.
        App.Do("click Option Heart", "click BtnNotBuy");
        Assert.False(App.Find("ConfirmBuy").activeSelf);
        App.Do("click Option Heart");
        Assert.True(App.Get<Text>("txtPrice").text == "30" && App.Get<Button>("BtnConfirm").interactable);
        App.Do("click BtnConfirm", "wait 0.1");
        Assert.False(App.Find("ConfirmBuy").activeSelf);
        // The label and the server both drop by the price of 30. For example, 120 coins before
        // gives "90" on screen and 90 from the server.
        Assert.Equal((coins - 30).ToString(), App.Get<Text>("txtCoins").text);
        Assert.Equal(coins - 30, Coins());
        Assert.Contains("Eyes_Heart;", Info());
        // After the purchase Heart is untinted, and Green shows the not-chosen sprite.
        Assert.True(Img("Option Heart").color == Color.white && Img("Option Green").sprite.name == "Sprites/OptionNotChosen");
    }

    [Fact]
    public void SavingStoresTheChosenPartsAndGoesBackToTheMenu()
    {
        OpenGroup("Eyes");
        App.Do("click Option Blue", "click BtnBackGroups", "click BtnSave", "wait 0.5");
        // The stored list has one Group_Option entry per group, in group order, each ending with a
        // semicolon.
        Assert.Contains("\"actualItens\":\"Eyes_Blue;Cheek_Basica;Face_0;Glasses_0;\"", Info());
        Assert.True(App.Loaded("SampleScene") && !App.Loaded("EditIxneno"));
    }

    [Fact]
    public void UserWithoutProfileGetsTheDefaultsAndCannotBuy()
    {
        App.LogIn("1003", "pobre");
        App.Open("EditIxneno");
        // User 1003 has no profile, so opening the scene leaves the server holding zero coins and
        // the default parts.
        Assert.Contains("\"coins\":0,\"actualItens\":\"Eyes_Blue;Cheek_Basica;Face_0;Glasses_0;\"", Info("1003/8"));
        Assert.Equal("0", App.Get<Text>("txtCoins").text);
        App.Do("click Group Eyes", "wait 0.1");
        Assert.Equal("Sprites/OptionChosen", Img("Option Blue").sprite.name);
        App.Do("click Option Heart");
        // With 0 coins against a price of 30, confirm is disabled and outlined red. Clicking it
        // keeps the panel open, and the part never reaches the server.
        Assert.True(!App.Get<Button>("BtnConfirm").interactable && App.Get<Outline>("BtnConfirm").effectColor == Color.red);
        App.Do("click BtnConfirm", "wait 0.1");
        Assert.True(App.Find("ConfirmBuy").activeSelf);
        Assert.DoesNotContain("Eyes_Heart", Info("1003/8"));
    }
}
