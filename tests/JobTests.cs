using UnityEngine;
using Xunit;

// One short test a job, in the order of the jobs' list (../shared/JOBS.md).
public class JobTests : Play
{
    /// <summary>
    /// The score part stays empty until a match starts, and the billing connects only after two
    /// wait steps.
    /// </summary>
    [Fact]
    public void StartShowsIntroCountsInstallConnectsBillingAndFetchesAds()
    {
        Assert.Equal("screens: P1 | score  - ", Scene.Status());
        Assert.Contains("GoogleAnalytics: event INTRO NEWINSTALL value 1", Log);
        Assert.Contains("Flurry: fetchAdsForSpace Interstitial INTERSTITIAL_INTERSTITIAL", Log);
        Do("wait 2");
        Assert.True(PaymentManager.isInited);
    }

    /// <summary>
    /// Info returns to whichever screen opened it: P2 from the menu, P3 from the selection; with no
    /// ad, the one-player button reaches P3 within the 125 steps.
    /// </summary>
    [Fact]
    public void MenusAndTutorialReturnWhereTheyCameFrom()
    {
        Assert.Equal("screens: P2", Screens("MainGame startgameclick"));
        Assert.Equal("screens: P8", Screens("MainGame showinfomenuclick"));
        Assert.Equal("screens: P2", Screens("MainGame ReturnFromInfo"));
        Assert.Equal("screens: P1", Screens("MainGame backintroclick"));
        Assert.Equal("screens: P3", Screens("MainGame startgameclick", "MainGame game1playerclick", "wait 125"));
        Assert.Equal("screens: P8", Screens("MainGame showinfoselclick"));
        Assert.Equal("screens: P3", Screens("MainGame ReturnFromInfo"));
        Assert.Equal("screens: P2", Screens("MainGame backmenuclick"));
    }

    /// <summary>
    /// P0 is the exit question laid over the current screen; No closes only it, Yes stops the
    /// engine and logs the session time.
    /// </summary>
    [Fact]
    public void ExitConfirmationOverTheScreenThenNoAndYes()
    {
        Assert.Equal("screens: P1 P0", Screens("MainGame exitgameclick btnExitIntro"));
        Assert.Equal("screens: P1", Screens("MainGame ExitNo"));
        Assert.Equal("screens: P2 P0", Screens("MainGame startgameclick", "MainGame exitgameclick btnExitMenu"));
        Assert.Equal("screens: P2", Screens("MainGame ExitNo"));
        Screens("MainGame game1playerclick", "wait 125");
        Assert.Equal("screens: P3 P0", Screens("MainGame exitgameclick btnExitSel"));
        Do("MainGame ExitYES");
        Assert.False(Engine.Running);
        Assert.Contains("GoogleAnalytics: event GAME SESSIONTIME", Log);
    }

    /// <summary>
    /// Two-player mode puts the interstitial P9 over the menu at once and reaches the selection
    /// within 125 steps.
    /// </summary>
    [Fact]
    public void TwoPlayerModeGoesThroughInterstitialToSelection()
    {
        Assert.Equal("screens: P2 P9", Screens("MainGame startgameclick", "MainGame game2playersclick"));
        Assert.Equal("screens: P3", Screens("wait 125"));
        Do("MainGame chooseplayer SelectP1", "wait 125");
        Assert.Contains("MODE MODE-2P", Log);
    }

    /// <summary>
    /// Once an ad has arrived, P9 outlasts the 125 steps and leaves only when the ad closes, one
    /// step later.
    /// </summary>
    [Fact]
    public void InterstitialLeftWhenTheAdIsClosed()
    {
        Assert.Equal("screens: P2 P9", Screens("MainGame startgameclick", "MainGame game1playerclick", "MobusiListener didReceiveAd", "wait 125"));
        Assert.Equal("screens: P3", Screens("MobusiListener didCloseAd", "wait 1"));
    }

    /// <summary>
    /// The banner is up on the menus and removed as play begins, just before the mode event; each
    /// testbanner flips it, and hidebanner logs a removal even with the banner already down.
    /// </summary>
    [Fact]
    public void BannerShowsOnMenusAndGoesInPlay()
    {
        Do("MainGame startgameclick");
        Assert.EndsWith("Flurry: displayAd Banner inferior IN_ACTIVITY", LogOf("Flurry"));
        ToGame();
        Assert.Contains("Flurry: removeAd Banner inferior\nGoogleAnalytics: event MODE MODE-1P", Log);
        ClearLog();
        Do("MainGame testbanner", "MainGame testbanner", "MainGame hidebanner", "MainGame showbanner");
        Assert.Equal("Flurry: displayAd Banner inferior IN_ACTIVITY\nFlurry: removeAd Banner inferior\n"
            + "Flurry: removeAd Banner inferior\nFlurry: displayAd Banner inferior IN_ACTIVITY", LogOf("Flurry"));
    }

    /// <summary>
    /// SelectP2 gives Player1 the vikingo head and leaves the indio one to the rival, the reverse
    /// of SelectP1.
    /// </summary>
    [Fact]
    public void ChosenButtonGivesTheTeamAndItsRival()
    {
        ToGame(team: "SelectP2");
        Assert.Equal("cabvikingo", Sprite("Score1"));
        Assert.Equal("cabindio", Sprite("Score2"));
        Assert.Contains("PLAYERSEL VIKINGO", Log);
    }

    /// <summary>
    /// A match starts at 0 - 0 with the ball at the centre and the players 300 to each side.
    /// </summary>
    [Fact]
    public void MatchStartsWithResetScoresHeadsAnimationsAndMusic()
    {
        Assert.Equal("screens: P5 | score 0 - 0 | Ball 0 0, Player1 -300 0, Player2 300 0", ToGame());
        Assert.Equal("cabindio", Sprite("Score1"));
        Assert.Contains("Audio: play GameTheme\nAnimator Player1: play pindio\nAnimator Player2: play pvikingo", Log);
        Assert.Contains("MODE MODE-1P", Log);
    }

    [Fact]
    public void FingerOnLeftHalfDrivesPlayer1()
    {
        ToGame();
        // Touch 200, 400 less 480, 320 is -280, 80; Player1 sits 30 to the right of that, at -250,
        // 80.
        Do("touch 200 400");
        Assert.Equal(new Vector3(-250, 80, 0), At("Player1").position);
    }

    [Fact]
    public void ComputerMovesPlayer2AfterThePlayersFirstMove()
    {
        ToGame();
        Vector3 before = At("Player2").position;
        // With no touch yet, the computer leaves Player2 where it is.
        Do("wait 10");
        Assert.Equal(before, At("Player2").position);
        Do("touch 100 100", "wait 10");
        Assert.NotEqual(before, At("Player2").position);
    }

    [Fact]
    public void PlayerPushesTheBallIntoTheGoal()
    {
        ToGame();
        // Touch 430, 300 puts Player1 at -20, -20, against the ball at the centre; the ball leaves
        // rightwards faster than 500 and scores within 55 more steps.
        Do("touch 430 300", "wait 5");
        Assert.True(Find("Ball").rigidbody2D.velocity.x > 500);
        Assert.Contains("Animator", Log);
        Assert.Contains("score 1 - 0 |", Do("wait 55"));
    }

    [Fact]
    public void FifthGoalEndsTheMatchOnTheScoreScreenThenBackToIntro()
    {
        ToGame(team: "SelectP2");
        for (int goal = 0; goal < 5; goal++)
        {
            // Each goal needs 85 steps for the picture to run and the ball to come back (see
            // GoalRules), so 100 steps a goal is enough.
            At("Ball").position = new Vector3(450, 0, 0);
            Do("wait 100");
        }
        // One step after the fifth goal the score screen P6 shows 5 and 0 with each side's
        // picture.
        Assert.Equal("screens: P6", Screens("wait 1"));
        Assert.Equal("5", Find("ScoreP1Text").GetComponent<tk2dTextMesh>().text);
        Assert.Equal("0", Find("ScoreP2Text").GetComponent<tk2dTextMesh>().text);
        Assert.Equal("p_vikingo", Sprite("ScoreP1"));
        Assert.Equal("p_indio", Sprite("ScoreP2"));
        Assert.Equal("screens: P1", Screens("MainGame returntomenuinterstitial", "wait 125"));
        Assert.Single(LogOf("GoogleAnalytics: event GAME MATCHTIME").Split('\n'));
    }

    [Fact]
    public void PauseStopsPlayAndResumeKeepsTheScore()
    {
        ToGame();
        At("Ball").position = new Vector3(450, 0, 0);
        Do("wait 100");
        Find("Ball").rigidbody2D.velocity = new Vector2(100, 0);
        // Pause lays P7 over the match, makes the ball kinematic and stops both animations; the
        // score survives the pause, while retry resets it.
        Assert.StartsWith("screens: P5 P7 | score 1 - 0 |", Do("MainGame pausegame"));
        Assert.True(Find("Ball").rigidbody2D.isKinematic);
        Assert.Contains("Animator Player1: stop\nAnimator Player2: stop", Log);
        Assert.Equal("p_indio", Sprite("PauseP1"));
        Assert.StartsWith("screens: P5 | score 1 - 0 |", Do("MainGame unpausegame"));
        Assert.StartsWith("screens: P5 | score 0 - 0 |", Do("MainGame pausegame", "MainGame retrygame"));
        Assert.Equal("screens: P2", Screens("MainGame pausegame", "MainGame returntomenu"));
    }

    [Fact]
    public void StoreShowsBuyAndGoesBack()
    {
        Assert.Equal("screens: P2 P4", Screens("MainGame startgameclick", "MainGame showstoremenuclick"));
        // An unbought pack shows its buy button and hides its purchased mark; a pack's info panel
        // hides the store's main panel until closed.
        Assert.True(Find("Store_Button2").activeSelf);
        Assert.False(Find("Store_Purchased2").activeSelf);
        Do("MainGame showstoreinfopack1");
        Assert.True(Find("Store_infopack1").activeSelf);
        Assert.False(Find("Store_interfaz").activeSelf);
        Do("MainGame closestoreinfopack");
        Assert.True(Find("Store_interfaz").activeSelf);
        Assert.Equal("screens: P2", Screens("MainGame closestore"));
    }

    [Fact]
    public void AndroidBuyAsksTheBillingAndTheUnpaidStoreSetsNothing()
    {
        Do("MainGame startgameclick", "wait 2", "MainGame showstoremenuclick", "MainGame purchaseitem btnBuy2", "wait 2");
        Assert.Contains("Billing: purchase indiosvsvikingos.pack1\nGoogleAnalytics: event STORE PACK1", Log);
        Assert.Contains("Store answers on_product_purchased", Log);
        Assert.False(PlayerPrefs.HasKey("P1"));
        Paid(PaymentManager.PACK1);
        Assert.Equal(1, PlayerPrefs.GetInt("P1"));
    }

    [Fact]
    public void IOSBuyIsRefusedWithThePopup()
    {
        // The product is registered, but the buy is refused with a popup and no P2 flag is set.
        IOSPaymentManager.init();
        Do("wait 1");
        IOSPaymentManager.buyItem(IOSPaymentManager.PACK2);
        IOSPaymentManager.restorePurchases();
        Do("wait 1");
        Assert.Contains("StoreKit: addProductId indiosvsvikingos.pack2", Log);
        Assert.Contains("iOS popup: Error: Payment not made", Log);
        Assert.False(PlayerPrefs.HasKey("P2"));
    }

    [Fact]
    public void ShareOpensThePage()
    {
        // Each share logs its events before opening the page.
        Do("MainGame sharetw", "MainGame sharefb");
        Assert.Contains("SHARE TWITTER value 1\nFlurry: logEvent SHARE_TWITTER\nApplication: open https://twitter.com/intent/tweet", Log);
        Assert.Contains("Application: open https://www.facebook.com/sharer/sharer.php", Log);
    }

    [Fact]
    public void MusicPlaysEachThemeWithoutRestartingIt()
    {
        ClearLog();
        // The first menumusic and the second gamemusic log nothing, their theme being already on.
        Do("MusicManager menumusic", "MusicManager gamemusic", "MusicManager gamemusic", "MusicManager menumusic");
        Assert.Equal("Audio: play GameTheme\nAudio: play MenuTheme", LogOf("Audio"));
    }

    [Fact]
    public void MobusiAdsReachTheJavaClass()
    {
        // Both ad calls reach the same static getBanner and differ only in its last argument.
        MobusiAdSDK.AdBanner();
        MobusiAdSDK.AdInterstitial();
        MobusiAdSDK.RemoveBanner();
        Assert.Contains("Java: static com.mobusi.adsmobusi.MainActivity.getBanner(com.unity3d.player.UnityPlayer.currentActivity.getApplicationContext(), BOTTOM, 250)", Log);
        Assert.Contains("MainActivity.getBanner(com.unity3d.player.UnityPlayer.currentActivity.getApplicationContext(), BOTTOM, 251)", Log);
        Assert.Contains("MainActivity.removeBanner(", Log);
    }

    [Fact]
    public void LayoutPlacesAndScales()
    {
        GameObject logo = Find("Logo");
        // 470, 300 is 480 less the offset 10 and 320 less 20.
        logo.ScreenPlacement(ScreenPosition.UpperRight, new Vector2(10, 20));
        Assert.Equal(new Vector3(470, 300, 0), logo.transform.position);
        Do("wait 2");
        Assert.Equal(384f, logo.renderer.bounds.size.x, 3);
    }

    [Fact]
    public void RestartFromGameScreenResetsScoresBallAndPlayers()
    {
        ToGame("game2playersclick");
        // In two-player mode the same push scores after the finger lifts; Restart from P5 puts
        // score, ball and players back to their start.
        Assert.Contains("score 1 - 0 |", Do("touch 430 300", "wait 5", "release", "wait 80"));
        Assert.StartsWith("screens: P5 | score 0 - 0 |", Do("P5 Restart"));
        Assert.Equal(Vector3.zero, At("Ball").position);
        Assert.Equal(new Vector3(-300, 0, 0), At("Player1").position);
        Assert.Equal(new Vector3(300, 0, 0), At("Player2").position);
    }
}
