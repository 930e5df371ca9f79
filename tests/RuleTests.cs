/*
 * Checks the finer rules behind the jobs, one class per part: touch, computer player, ball, goal,
 * screens and store. Each class builds on Play, so each test starts from a new scene. Step and Hit
 * each set the scene up, run one step and read back a single value.
 */
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, grouped by the part that holds them.
public class TouchRules : Play
{
    [Fact]
    public void FingerKeepsItsPlayerAndIsClampedToItsField()
    {
        ToGame("game2playersclick");
        // The expected points are the touch less 480, 320, moved 30 towards the player's own side
        // and kept within x ≤ 30 for Player1, x ≥ -30 for Player2, and y in -280 to 280: 700, 640
        // gives 220 - 30 = 190 and y 320 held at 280.
        Do("touch 200 320 700 640");
        Assert.Equal(new Vector3(-250, 0, 0), At("Player1").position);
        Assert.Equal(new Vector3(190, 280, 0), At("Player2").position);
        // The first finger, now on the right half, still drives Player1: 450 is held at 30; the
        // second gives -410, -320, held at -30, -280.
        Do("touch 900 100 100 0");
        Assert.Equal(new Vector3(30, -220, 0), At("Player1").position);
        Assert.Equal(new Vector3(-30, -280, 0), At("Player2").position);
    }

    [Fact]
    public void TouchOnPauseButtonMovesNobody()
    {
        ToGame("game2playersclick");
        // Both fingers are near the top centre, where the test's name places the pause button.
        Do("touch 480 610 470 600");
        Assert.Equal(new Vector3(-300, 0, 0), At("Player1").position);
        Assert.Equal(new Vector3(300, 0, 0), At("Player2").position);
    }

    [Fact]
    public void RightHalfTouchMovesPlayer2OnlyWithTwoPlayers()
    {
        ToGame();
        Do("touch 700 320", "wait 5");
        Assert.Equal(new Vector3(300, 0, 0), At("Player2").position);
    }
}

public class ComputerRules : Play
{
    /// <summary>
    /// The ball is made kinematic so it stays put for the step while its set velocity can still be
    /// read.
    /// </summary>
    Vector3 Step(Vector3 player2, Vector3 ball, Vector2 velocity)
    {
        At("Player2").position = player2;
        At("Ball").position = ball;
        Find("Ball").rigidbody2D.isKinematic = true;
        Find("Ball").rigidbody2D.velocity = velocity;
        Do("wait 1");
        return At("Player2").position;
    }

    [Fact]
    public void AimsByWhereTheBallAndItselfAre()
    {
        ToGame();
        // This touch is the player's first move, which sets the computer going.
        Do("touch 100 100", "release");
        float step = 150f * Time.deltaTime;
        Vector2 slow = new Vector2(5, 0), fast = new Vector2(-100, 0);
        Vector3 home = new Vector3(420, 0, 0);
        Vector3 behind = new Vector3(-100, -100, 0), p2 = new Vector3(300, 0, 0);
        // Player2 left of the ball goes home to 420, 0; a slow ball in front is chased; a fast one
        // at x -200 is met at x 420 on its y; a fast one behind at 350 sends it home; a fast one
        // at 200 is chased.
        Assert.Equal(Vector3.MoveTowards(behind, home, step), Step(behind, Vector3.zero, slow));
        Assert.Equal(Vector3.MoveTowards(p2, new Vector3(200, 100, 0), step), Step(p2, new Vector3(200, 100, 0), slow));
        Assert.Equal(Vector3.MoveTowards(p2, new Vector3(420, 100, 0), step), Step(p2, new Vector3(-200, 100, 0), fast));
        Assert.Equal(Vector3.MoveTowards(p2, home, step), Step(p2, new Vector3(350, 100, 0), fast));
        Assert.Equal(Vector3.MoveTowards(p2, new Vector3(200, 100, 0), step), Step(p2, new Vector3(200, 100, 0), fast));
    }

    [Fact]
    public void SometimesIdlesWhenLeadingByTwo()
    {
        ToGame();
        Do("touch 100 100", "release");
        // Player2 now leads 2 - 0, with the ball at rest at 300, 300.
        Find("MainGame").SendMessage("SetScorePlayer2", 2);
        Step(new Vector3(300, 0, 0), new Vector3(300, 300, 0), Vector2.zero);
        Do("wait 59");
        float moved = At("Player2").position.y;
        // Sixty full steps would give 150 at 1/60 s each, the rate the 25 below needs; under 140
        // shows idle steps, over 2.5 shows some movement.
        Assert.InRange(moved, 2.5f, 140f);
        Find("MainGame").SendMessage("SetScorePlayer2", 1);
        Do("wait 10");
        // At a one-goal lead it moves every step: ten times 150 × deltaTime is 25.
        Assert.Equal(moved + 25f, At("Player2").position.y, 3);
    }
}

public class BallRules : Play
{
    public BallRules() { ToGame(); }

    /// <summary>
    /// Player1 waits at its start during the ball's reset step, then stands at playerX against the
    /// ball; the ball's x speed is returned one step later.
    /// </summary>
    float Hit(float playerX, float speed)
    {
        At("Player1").position = new Vector3(-300, 0, 0);
        Find("Ball").SendMessage("Reset");
        Do("wait 1");
        At("Player1").position = new Vector3(playerX, 0, 0);
        Find("Ball").rigidbody2D.velocity = new Vector2(speed, 0);
        Do("wait 1");
        return Find("Ball").rigidbody2D.velocity.x;
    }

    [Fact]
    public void PlayerPushesStrongBelow500WeakAboveNoneAt1500()
    {
        // From rest the push adds 50000 × fixedDeltaTime, at 600 only 500 × fixedDeltaTime, and at
        // 1500 nothing.
        Assert.Equal(50000f * Time.fixedDeltaTime, Hit(-30, 0), 2);
        Assert.Contains("Audio: play once kick", Log);
        Assert.Equal(600f + 500f * Time.fixedDeltaTime, Hit(-30, 600), 2);
        Assert.Equal(1500f, Hit(20, 1500), 2);
        Assert.NotEqual(20f, At("Player1").position.x);
    }

    [Fact]
    public void SpinReversesOnOtherObjects()
    {
        // Rising at 300, the ball turns one way; within 60 more steps it has struck an edge and
        // its angle then falls from step to step.
        Find("Ball").rigidbody2D.velocity = new Vector2(0, 300);
        Do("wait 2");
        float z = At("Ball").eulerAngles.z;
        Assert.True(z > 0);
        Do("wait 60");
        z = At("Ball").eulerAngles.z;
        Do("wait 1");
        Assert.True(At("Ball").eulerAngles.z < z);
    }

    [Fact]
    public void BallPushedAtAnAngleBouncesOffTheSidesAndStaysOnTheTable()
    {
        // Touch 440, 300 puts Player1 at -10, -20, below and left of the ball, so the push is at
        // an angle.
        Do("touch 440 300", "wait 3", "release", "wait 300");
        Assert.InRange(At("Ball").position.x, -480f, 480f);
        Assert.InRange(At("Ball").position.y, -280f, 280f);
    }

    [Fact]
    public void BallLeftStillIsNudgedBackTowardsItsStart()
    {
        // Left at rest at 100, 0, the ball gets nothing for 50 steps, then within two more a push
        // of 1000 × fixedDeltaTime towards x 0.
        At("Ball").position = new Vector3(100, 0, 0);
        Do("wait 50");
        Assert.Equal(0f, Find("Ball").rigidbody2D.velocity.x);
        Do("wait 2");
        Assert.Equal(-1000f * Time.fixedDeltaTime, Find("Ball").rigidbody2D.velocity.x, 2);
    }
}

public class GoalRules : Play
{
    [Fact]
    public void GoalPictureGrowsWaitsShrinksThenBallComesBack()
    {
        ToGame();
        // A ball at x -450 scores for Player2; the ball hides at once and the picture starts at
        // scale 0.1.
        At("Ball").position = new Vector3(-450, 0, 0);
        Assert.Contains("score 0 - 1 |", Do("wait 1"));
        GameObject picture = Find("GoalScore");
        Assert.False(Find("Ball").activeSelf);
        Assert.Equal(0.1f, picture.transform.localScale.x, 3);
        // Nine steps bring the picture to full size, 60 hold it, it shrinks within 5 and is gone
        // by 10 more, with the ball back at the centre.
        Do("wait 9");
        Assert.Equal(1f, picture.transform.localScale.x, 3);
        Do("wait 60");
        Assert.Equal(1f, picture.transform.localScale.x, 3);
        Do("wait 5");
        Assert.True(picture.transform.localScale.x < 1f);
        Do("wait 10");
        Assert.False(picture.activeSelf);
        Assert.True(Find("Ball").activeSelf);
        Assert.Equal(Vector3.zero, At("Ball").position);
    }
}

public class ScreenRules : Play
{
    [Fact]
    public void StoreAndInterstitialShowOverTheScreenTheyReturnTo()
    {
        Do("MainGame startgameclick", "MainGame game1playerclick", "wait 125");
        // From the pause, returntomenuinterstitial lays P9 over the score screen P6, and P1
        // follows.
        Assert.Equal("screens: P3 P4", Screens("MainGame showstoreselclick"));
        Assert.Equal("screens: P3", Screens("MainGame closestore"));
        Assert.Equal("screens: P3 P9", Screens("MainGame chooseplayer SelectP1"));
        Do("wait 125", "MainGame pausegame");
        Assert.Equal("screens: P6 P9", Screens("MainGame returntomenuinterstitial"));
        Assert.Equal("screens: P1", Screens("wait 125"));
    }

    [Fact]
    public void InterstitialLeftAfterTwoSecondsOrWhenNoAdComes()
    {
        Do("MainGame startgameclick", "MainGame game1playerclick");
        // Still up after 115 steps and gone by 125 fits leaving at two seconds, 120 steps of 1/60
        // s.
        Assert.Equal("screens: P2 P9", Screens("wait 115"));
        Assert.Equal("screens: P3", Screens("wait 10"));
        Do("MainGame chooseplayer SelectP1");
        // When no ad comes the interstitial goes after one step, here into the match P5.
        Assert.Equal("screens: P5", Screens("MobusiListener didFailToReceiveAd", "wait 1"));
    }

    [Fact]
    public void PacksSwapTheTeamsAndALockedPackOpensTheStore()
    {
        Do("MainGame startgameclick", "MainGame game1playerclick", "wait 125");
        Assert.Equal("screens: P3 P4", Screens("MainGame changepack SelectPackA"));
        Paid(PaymentManager.PACK1);
        Paid(PaymentManager.PACK2);
        // Seventy steps give the store time to reread both paid packs, as it does each second.
        Do("wait 70", "MainGame closestore", "wait 1");
        Assert.Equal("btn_pack1", Sprite("SelectPackA"));
        Assert.Equal("btn_pack2", Sprite("SelectPackB"));
        // The pressed button takes the pack that was on show: A gives pack1 and then shows pack0,
        // B gives pack2 and shows pack1, A gives pack0 and shows pack2.
        Do("MainGame changepack SelectPackA");
        Assert.Equal("btn_colchon btn_merengue btn_pack0", Sprite("SelectP1") + " " + Sprite("SelectP2") + " " + Sprite("SelectPackA"));
        Do("MainGame changepack SelectPackB");
        Assert.Equal("btn_neptuno btn_cibeles btn_pack1", Sprite("SelectP1") + " " + Sprite("SelectP2") + " " + Sprite("SelectPackB"));
        Do("MainGame changepack SelectPackA");
        Assert.Equal("btn_indios btn_vikingos btn_pack2", Sprite("SelectP1") + " " + Sprite("SelectP2") + " " + Sprite("SelectPackA"));
    }
}

public class StoreRules : Play
{
    [Fact]
    public void StoreRereadsBoughtItemsEverySecond()
    {
        Do("MainGame startgameclick", "MainGame showstoremenuclick");
        Paid(PaymentManager.PACK2);
        // PACK2's buy button is Store_Button3; it is still up after 30 steps and swapped by 70,
        // and clearpurchases swaps it back at the next reread.
        Do("wait 30");
        Assert.True(Find("Store_Button3").activeSelf);
        Do("wait 40");
        Assert.False(Find("Store_Button3").activeSelf);
        Assert.True(Find("Store_Purchased3").activeSelf);
        Do("MainGame clearpurchases", "wait 70");
        Assert.True(Find("Store_Button3").activeSelf);
    }

    [Fact]
    public void NoAdsSkipsTheInterstitialAndTheBanners()
    {
        Do("MainGame startgameclick", "MainGame showstoremenuclick");
        Paid(PaymentManager.NOBANNERS);
        Do("wait 70", "MainGame closestore");
        ClearLog();
        // With NOBANNERS bought, the selection comes within two steps with no interstitial and no
        // ad.
        Assert.Equal("screens: P3", Screens("MainGame game1playerclick", "wait 2"));
        Assert.DoesNotContain("displayAd", Log);
    }

    [Fact]
    public void OwnedItemsAreRestoredWhenTheBillingConnects()
    {
        // An item owned before the billing connects sets its own flag once it does.
        AndroidInAppPurchaseManager.instance.inventory.purchased.Add(PaymentManager.NOBANNERS);
        Do("wait 2");
        Assert.Equal(1, PlayerPrefs.GetInt("NB"));
        Assert.False(PlayerPrefs.HasKey("P1"));
    }

    [Fact]
    public void BuyWhileNotConnectedShowsErrorAndReconnects()
    {
        ClearLog();
        // Without the two connecting steps the buy shows an error, registers the products again
        // and is never sent.
        Do("MainGame purchaseitem btnBuy1");
        Assert.Contains("Android dialog: Error: Conexion con la tienda no disponible", Log);
        Assert.Contains("Billing: addProduct indiosvsvikingos.nobanners", Log);
        Assert.DoesNotContain("Billing: purchase", Log);
    }

    [Fact]
    public void IOSFailedBuyBeforeTheStoreConnects()
    {
        IOSPaymentManager.buyItem(IOSPaymentManager.NOBANNERS);
        IOSPaymentManager.init();
        Do("wait 1");
        Assert.Contains("iOS popup: Error: Conexión con el AppStore en curso", Log);
    }

    [Fact]
    public void IOSBoughtItemSetsItsFlagAndVerificationShows()
    {
        IOSPaymentManager.init();
        // The bought item's flag is set on product_bought, and the verification status is shown in
        // a popup.
        IOSInAppPurchaseManager.instance.dispatch("product_bought", new IOSStoreKitResponse { productIdentifier = IOSPaymentManager.PACK1 });
        IOSInAppPurchaseManager.instance.dispatch("verification_response", new IOSStoreKitVerificationResponse { status = 0 });
        Assert.Equal(1, PlayerPrefs.GetInt("P1"));
        Assert.Contains("iOS popup: Verificación: Estado de la verificación de la transacción: 0", Log);
    }
}
