/*
 * Runs the whole game flow as one state machine driven by Update, which switches on gamestate.
 * Each even state runs once to set up its screen, banner, music and analytics, then moves to the
 * odd "inside" state after it, which idles or polls until a UI handler writes a new state.
 * Handlers only write gamestate, returnto and gamestateafterinterstitial, so their effects appear
 * on the next Update. Overlays return through returnto, and ad breaks go through the interstitial
 * state and then to gamestateafterinterstitial. During play, dogameloop maps up to two touches
 * onto Player1 and Player2, and in one-player mode move2player steers Player2.
 */
using UnityEngine;

public class MainGameScript : MonoBehaviour
{
    /// <summary>
    /// Seconds the interstitial state waits for InterstitialReceived or InterstitialNotReceived
    /// before it gives up and moves on. Once a load is reported, this timeout stops and the wait
    /// lasts until UserClosedInterstitial.
    /// </summary>
    private const float MAX_LOAD_INTERSTITIAL_WAIT = 2.0f;

    /// <summary>
    /// Ad space names passed to every fetch, display and remove call. The fetch in STATE_INTRO and
    /// the later display and remove calls must use the same strings.
    /// </summary>
    private const string BANNER_BOTTOM_ID = "Banner inferior";
    private const string BANNER_INTERSTITIAL_ID = "Interstitial";

    /// <summary>
    /// Each screen has an even entry state and, one above it, an odd state that Update stays in
    /// while waiting for input. Update runs the entry state once to set the screen up. Handlers set
    /// the even state so that setup runs again, and writing an odd state directly would skip it.
    /// </summary>
    private const int STATE_INTRO = 0;
    private const int STATE_INTRO_INSIDE = 1;
    private const int STATE_MODE = 2;
    private const int STATE_MODE_INSIDE = 3;
    private const int STATE_PLAYER_SELECTION = 4;
    private const int STATE_PLAYER_SELECTION_INSIDE = 5;
	private const int STATE_STORE = 6;
    private const int STATE_STORE_INSIDE = 7;
    private const int STATE_GAME = 8;
    private const int STATE_GAME_INSIDE = 9;
    private const int STATE_PAUSE = 10;
    private const int STATE_PAUSE_INSIDE = 11;
    private const int STATE_MATCHEND = 12;
    private const int STATE_MATCHEND_INSIDE = 13;
    private const int STATE_TUTORIAL = 14;
    private const int STATE_TUTORIAL_INSIDE = 15;
    private const int STATE_INTERSTITIAL = 16;
    private const int STATE_INTERSTITIAL_INSIDE = 17;
    private const int STATE_EXIT_CONFIRMATION = 18;
    private const int STATE_EXIT_CONFIRMATION_INSIDE = 19;

    /// <summary>
    /// Screen numbers passed to activatescreen, which decides from them which objects are on. They
    /// are a separate numbering from the state constants.
    /// </summary>
    private const int SCREEN_INTRO = 1;
    private const int SCREEN_MODE = 2;
    private const int SCREEN_PLAYER_SELECTION = 3;
    private const int SCREEN_STORE = 4;
    private const int SCREEN_GAME = 5;
    private const int SCREEN_SCORE = 6;
    private const int SCREEN_PAUSE = 7;
    private const int SCREEN_TUTORIAL = 8;
    private const int SCREEN_INTERSTITIAL = 9;
    private const int SCREEN_EXIT_CONFIRMATION = 10;

    /// <summary>
    /// Ten objects that activatescreen switches on and off as wholes. The rules for which are on
    /// for each screen number are kept there.
    /// </summary>
    public GameObject P1;
    public GameObject P2;
    public GameObject P3;
    public GameObject P4;
    public GameObject P5;
    public GameObject P6;
    public GameObject P7;
    public GameObject P8;
    public GameObject P9;
    public GameObject P0;

    /// <summary>
    /// State entered when the interstitial flow ends. Every handler that sets STATE_INTERSTITIAL
    /// also sets this. activatescreen reads it to choose which object stays visible under the
    /// interstitial.
    /// </summary>
    private int gamestateafterinterstitial = -1;

    private int gamestate;
    /// <summary>
    /// State that the store, tutorial and exit confirmation go back to when closed. activatescreen
    /// also reads it to keep the calling screen's object on under the store and the exit
    /// confirmation.
    /// </summary>
    private int returnto = -1;

    /// <summary>
    /// False for a single player against move2player. True when touches on the right half drive
    /// Player2.
    /// </summary>
    private bool mode2players;
    /// <summary>
    /// Indices 0 to 5 into CharacterAnimationClip and CharacterSprite. chooseplayer always sets
    /// them as a pair, and the defaults 0 and 1 match its fallback.
    /// </summary>
    private int player1selected;
    private int player2selected = 1;

    /// <summary>
    /// Set by STATE_PAUSE. While it is true, STATE_GAME_INSIDE skips the game loop and the next
    /// STATE_GAME entry resumes instead of resetting the match. retrygame and returntomenu clear it
    /// first so that STATE_GAME starts fresh.
    /// </summary>
    private bool pauseactive;

    /// <summary>
    /// False while an interstitial is up. STATE_INTERSTITIAL_INSIDE leaves only when this becomes
    /// true, through UserClosedInterstitial, InterstitialNotReceived or the load timeout.
    /// </summary>
    private bool Interstitialclosed = true;

    /// <summary>
    /// True from STATE_INTERSTITIAL until the ad reports in or the wait limit passes.
    /// loadinginterstitialtimer counts the seconds spent waiting.
    /// </summary>
    private bool waitingforinterstitial;
    private float loadinginterstitialtimer;

    /// <summary>
    /// Set once the ad spaces have been fetched in STATE_INTRO. Every display and remove call
    /// checks it, so no ad call is made before a fetch, or at all if banners were already bought at
    /// that first intro visit.
    /// </summary>
    private bool addsfetch;

    /// <summary>
    /// bannersvisible records whether the bottom banner was last shown. numbanners only goes from 0
    /// to 1 when a state displays the banner, and the hiding states bring it back to 0, so it stays
    /// 0 or 1.
    /// </summary>
    private bool bannersvisible;
    private int numbanners;

    /// <summary>
    /// Becomes false when the stored NB flag is 1. Banners and interstitials are then skipped, and
    /// the store shows the first item as bought.
    /// </summary>
    private bool bannersactive = true;

    /// <summary>
    /// Whether packs one and two are unlocked, read from the P1 and P2 flags by
    /// checkitemsalreadybought.
    /// </summary>
    private bool pack1available;
    private bool pack2available;

    /// <summary>
    /// Seconds since the store screen last re-read purchases. STATE_STORE_INSIDE refreshes once
    /// this passes 1.0.
    /// </summary>
    private float storetimer;

    public GameObject debugtext;

    public GameObject MusicManager;

    public GameObject Player1, Player2, Score1, Score2, Ball;
    public GameObject ScoreGUI;
    public GameObject Fieldp1, Fieldp2;
    public GameObject PauseButton;

    public GameObject PauseP1, PauseP2, ScoreP1, ScoreP2, ScoreP1Text, ScoreP2Text;
    public GameObject SelectP1, SelectP2, SelectPackA, SelectPackB;

    public GameObject Store_Button1, Store_Purchased1, Store_Button2, Store_Purchased2, Store_Button3, Store_Purchased3;
    public GameObject Store_interfaz, Store_infopack1, Store_infopack2, Store_infopack_backbtn;
    public GameObject Store_RestorePurchases;

    /// <summary>
    /// Per-character animation clip and score sprite, both indexed by player1selected and
    /// player2selected. The two arrays must keep the order of the indices chooseplayer assigns.
    /// </summary>
    private string[] CharacterAnimationClip = new string[] { "pindio", "pvikingo", "pcolchon", "pmerengue",
            "pneptuno", "pcibeles" };
    
    private string[] CharacterSprite = new string[] { "cabindio", "cabvikingo", "cabcolchon", "cabmerengue",
            "cabneptuno", "cabcibeles" };

    /// <summary>
    /// cf1Player1 and cf2Player1 tell whether the finger held in currentfingerid1 or
    /// currentfingerid2 drives Player1 (true) or Player2 (false). They are set when that finger is
    /// first taken on, from the half of the screen it touched.
    /// </summary>
    private bool cf1Player1;
    private bool cf2Player1;
    private bool t1IsPlayer1;

    /// <summary>
    /// The t values are screen pixel positions of the first two touches, used only for the
    /// left-or-right half test. The p values are the same touches in world space, clamped and then
    /// used to place players.
    /// </summary>
    private float t1x, t1y, t2x, t2y, p1x, p1y, p2x, p2y;

    private bool moveplayer1;
    private float movep1x, movep1y;

    private bool moveplayer2;
    private float movep2x, movep2y;

    /// <summary>
    /// Scores pushed in through SetScorePlayer1 and SetScorePlayer2. They are shown at match end
    /// and read by move2player for its lead check.
    /// </summary>
    private int iScorePlayer1, iScorePlayer2;

    Vector3 target;
    bool uset1, uset2;
    /// <summary>
    /// Keeps move2player idle at the start of every STATE_GAME entry, including a resume from
    /// pause. It clears once a first touch, taken on as a new finger on the left half, places
    /// Player1.
    /// </summary>
    bool waitforfirstusermovement = true;

    /// <summary>
    /// Scratch component references shared by many states. Each use fetches the component again and
    /// checks it for null before touching it.
    /// </summary>
    private tk2dSpriteAnimator tempSpAnim;
    private tk2dSprite tempSp;
    private tk2dSlicedSprite tempSlSp;
    private tk2dTextMesh tempTm;

    private int cpu_state;
    private Vector3 cpu_target;
    private float cpu_count;
    private float cpu_speed = 150;
    private float cpu_targetx, cpu_targety;
    private float cpu_posx, cpu_posy;

    /// <summary>
    /// World-space rectangles of the two fields and the pause button, computed once in Start.
    /// Touches inside the pause rectangle are ignored by the game loop, and player positions are
    /// clamped to the field rectangles.
    /// </summary>
    float Fieldp1minx, Fieldp1maxx, Fieldp1miny, Fieldp1maxy;
    float Fieldp2minx, Fieldp2maxx, Fieldp2miny, Fieldp2maxy;
    float Fieldpauseminx, Fieldpausemaxx, Fieldpauseminy, Fieldpausemaxy;

    long Starttime, Endtime;
    long Startmatchtime, Endmatchtime;

    float speed = 0.1f;

    /// <summary>
    /// fingerid1 and fingerid2 hold this frame's usable touch ids, or -1 when a touch is absent or
    /// on the pause button. currentfingerid1 and currentfingerid2 remember, across frames, which
    /// fingers were already given a player.
    /// </summary>
    int fingerid1 = -1;
    int fingerid2 = -1;
    int currentfingerid1 = -1;
    int currentfingerid2 = -1;

    void checkitemsalreadybought()
    { 
        // Resets all three purchase flags to their unbought values, then applies any stored keys.
        // NB equal to 1 turns banners off, and P1 or P2 equal to 1 unlocks a pack. A missing key
        // keeps the default, and any other value counts as not bought.
        bannersactive = true;
        pack1available = false;
        pack2available = false;

        if (PlayerPrefs.HasKey ("NB")) {
            bannersactive = (PlayerPrefs.GetInt("NB") == 1) ? false : true;
        }

        if (PlayerPrefs.HasKey ("P1")) {
            pack1available = (PlayerPrefs.GetInt ("P1") == 1) ? true : false;
        }

        if (PlayerPrefs.HasKey ("P2")) {
            pack2available = (PlayerPrefs.GetInt ("P2") == 1) ? true : false;
        }
    }

    void Start()
    {
        Application.targetFrameRate = 60;

        // Each rectangle is the collider's bounds size centred on the transform position. For
        // example, a field at x 3 with width 4 spans x 1 to 5.
        Fieldp1minx = Fieldp1.transform.position.x - (Fieldp1.collider.bounds.size.x / 2.0f);
        Fieldp1maxx = Fieldp1.transform.position.x + (Fieldp1.collider.bounds.size.x / 2.0f);
        Fieldp1miny = Fieldp1.transform.position.y - (Fieldp1.collider.bounds.size.y / 2.0f);
        Fieldp1maxy = Fieldp1.transform.position.y + (Fieldp1.collider.bounds.size.y / 2.0f);

        Fieldp2minx = Fieldp2.transform.position.x - (Fieldp2.collider.bounds.size.x / 2.0f);
        Fieldp2maxx = Fieldp2.transform.position.x + (Fieldp2.collider.bounds.size.x / 2.0f);
        Fieldp2miny = Fieldp2.transform.position.y - (Fieldp2.collider.bounds.size.y / 2.0f);
        Fieldp2maxy = Fieldp2.transform.position.y + (Fieldp2.collider.bounds.size.y / 2.0f);

        Fieldpauseminx = PauseButton.transform.position.x - (PauseButton.collider.bounds.size.x / 2.0f);
        Fieldpausemaxx = PauseButton.transform.position.x + (PauseButton.collider.bounds.size.x / 2.0f);
        Fieldpauseminy = PauseButton.transform.position.y - (PauseButton.collider.bounds.size.y / 2.0f);
        Fieldpausemaxy = PauseButton.transform.position.y + (PauseButton.collider.bounds.size.y / 2.0f);

	    // Flags must be loaded before the first Update, because gamestate starts at STATE_INTRO
	    // and that state reads bannersactive to decide whether to fetch ads.
	    checkitemsalreadybought ();

	    // Starts the analytics session before any event below is logged.
	    FlurryAndroid.onStartSession ("YOUR_FLURRY_API_KEY", true, false);

        GoogleAnalytics.Client.SendScreenHit("Home Screen");

        // GameInstalled is written on the first run, so the new-install event is sent once until
        // stored preferences are cleared. The start-game events below are sent on every launch.
        if (!PlayerPrefs.HasKey ("GameInstalled")) {
            PlayerPrefs.SetInt("GameInstalled", 1 );
            GoogleAnalytics.Client.SendEventHit("INTRO", "NEWINSTALL", "value", 1);
            FlurryAndroid.logEvent("INTRO_NEWINSTALL", false);
        }
        FlurryAndroid.logEvent("INTRO_STARTGAME", false);
        GoogleAnalytics.Client.SendEventHit("INTRO", "STARTGAME", "value", 1);
    }

    void Update()
    {
        // Even cases do their work once and advance to the next odd case. Odd cases run every
        // frame until a handler writes gamestate.
        switch (gamestate)
        {
            case STATE_INTRO:
                activatescreen(SCREEN_INTRO);
                // Payment setup is attempted on each intro visit until isInited reports it ready.
                // purchaseitem and the store entry retry it too.
                if (!PaymentManager.isInited) {
                    PaymentManager.init();
                }
                // Zeroes the banner count so that the next menu screen displays the banner again.
                while (numbanners > 0) {
                    numbanners--;
                }
                // Any banner already fetched is removed. The two ad spaces are fetched only once,
                // because addsfetch stays true afterwards.
                if (addsfetch) {
                    FlurryAndroid.removeAd( BANNER_BOTTOM_ID);
                }
                if (bannersactive && !addsfetch) {
                    FlurryAndroid.fetchAdsForSpace( BANNER_BOTTOM_ID, FlurryAdPlacement.IN_ACTIVITY);
                    FlurryAndroid.fetchAdsForSpace( BANNER_INTERSTITIAL_ID, FlurryAdPlacement.INTERSTITIAL_INTERSTITIAL);
                    addsfetch = true;
                }
                bannersvisible = false;
                gamestate = STATE_INTRO_INSIDE;
                break;
            case STATE_INTRO_INSIDE:
                break;
            case STATE_MODE:

                MusicManager.SendMessage("menumusic");
                activatescreen(SCREEN_MODE);
                
                // The bottom banner is displayed only when none is counted as shown, so coming
                // back from the store or tutorial does not display it a second time.
                if (bannersactive) {
                    if (numbanners == 0) {
                        bannersvisible = true;
                        numbanners++;
                        if (addsfetch) {
                            FlurryAndroid.displayAd( BANNER_BOTTOM_ID, FlurryAdPlacement.IN_ACTIVITY, 2000);
                        }
                    }
                }

                gamestate = STATE_MODE_INSIDE;
                break;
            case STATE_MODE_INSIDE:
                break;

		    case STATE_PLAYER_SELECTION:
                MusicManager.SendMessage("menumusic");

                activatescreen(SCREEN_PLAYER_SELECTION);
                
                if (bannersactive) {
                    if (numbanners == 0) {
                        bannersvisible = true;
                        numbanners++;
                        if (addsfetch) {
                            FlurryAndroid.displayAd( BANNER_BOTTOM_ID, FlurryAdPlacement.IN_ACTIVITY, 2000);
                        }
                    }
                }

                // An owned pack whose button still shows its buy sprite is switched to the plain
                // pack sprite. changepack then treats it as a selectable pack instead of a link to
                // the store.
                if (pack1available) {
                    tempSlSp = SelectPackA.GetComponentInChildren<tk2dSlicedSprite>();
                    if ((tempSlSp != null) && (tempSlSp.CurrentSprite.name == "btn_pack1_comprame")) {
                        tempSlSp.SetSprite("btn_pack1");
                    }
                }

                if (pack2available) {
                    tempSlSp = SelectPackB.GetComponentInChildren<tk2dSlicedSprite>();
                    if ((tempSlSp != null) && (tempSlSp.CurrentSprite.name == "btn_pack2_comprame")) {
                        tempSlSp.SetSprite("btn_pack2");
                    }
                }

                gamestate = STATE_PLAYER_SELECTION_INSIDE;
                break;
            case STATE_PLAYER_SELECTION_INSIDE:
                break;
		    case STATE_STORE:
                // Resetting the timer and re-reading PlayerPrefs here makes every store entry
                // redraw from the stored flags. This includes RefreshStore, restorepurchases and
                // each purchaseitem call.
                storetimer = 0.0f;
                checkitemsalreadybought ();
			    
                if (!PaymentManager.isInited) {
                    PaymentManager.init();
                }

			    MusicManager.SendMessage("menumusic");

                activatescreen(SCREEN_STORE);
			    
                if (bannersactive) {
                    if (numbanners == 0) {
                        bannersvisible = true;
                        numbanners++;
                        if (addsfetch) {
                            FlurryAndroid.displayAd( BANNER_BOTTOM_ID, FlurryAdPlacement.IN_ACTIVITY, 2000);
                        }
                    }
                } else {
                    // With banners bought, any shown banner is removed and the count dropped, so
                    // the store reflects the purchase at once.
                    if (addsfetch) {
                        FlurryAndroid.removeAd( BANNER_BOTTOM_ID);
                    }
                    if (numbanners > 0) {
                        numbanners--;
                    }
            	}
			    
                // Each item shows either its buy button or its bought mark, never both; the
                // restore button stays hidden.
                Store_Button1.SetActive(bannersactive);
			    Store_Purchased1.SetActive(!bannersactive);
    			
                Store_Button2.SetActive(!pack1available);
			    Store_Purchased2.SetActive(pack1available);
    			
                Store_Button3.SetActive(!pack2available);
			    Store_Purchased3.SetActive(pack2available);

                Store_RestorePurchases.SetActive(false);

                gamestate = STATE_STORE_INSIDE;
                break;
            case STATE_STORE_INSIDE:
                // Every second the flags are re-read and the buttons redrawn, so a change to the
                // stored flags made while the store is open shows within about a second.
                if (storetimer > 1.0f)
                {
                    checkitemsalreadybought ();

                    Store_Button1.SetActive(bannersactive);
                    Store_Purchased1.SetActive(!bannersactive);

                    Store_Button2.SetActive(!pack1available);
                    Store_Purchased2.SetActive(pack1available);

                    Store_Button3.SetActive(!pack2available);
                    Store_Purchased3.SetActive(pack2available);

                    Store_RestorePurchases.SetActive(false);

                    storetimer = 0.0f;
                }
                else
                {
                    storetimer += Time.deltaTime;
                }
                break;

            case STATE_GAME:
                
                // Play hides the banner and zeroes the count, so that pause or match end can
                // display it again.
                activatescreen(SCREEN_GAME);
                while (numbanners > 0) {
                    numbanners--;
                }
                if (addsfetch) {
                    FlurryAndroid.removeAd( BANNER_BOTTOM_ID);
                }

                // Analytics events and the match timer run only for a fresh start, not when
                // resuming from pause.
                if (!pauseactive) {
                    if (!mode2players) {
                        GoogleAnalytics.Client.SendEventHit("MODE", "MODE-1P", "value", 1);
                        FlurryAndroid.logEvent("MODE_MODE-1P", false);
                    } else {
                        GoogleAnalytics.Client.SendEventHit("MODE", "MODE-2P", "value", 1);
                        FlurryAndroid.logEvent("MODE_MODE-2P", false);
                    }

                    // The analytics name follows player1selected. An index outside 0 to 5 keeps
                    // the first name.
                    string player1 = "INDIO";
                    switch (player1selected)
                    {
                        case 0: player1 = "INDIO"; break;
                        case 1: player1 = "VIKINGO"; break;
                        case 2: player1 = "COLCHON"; break;
                        case 3: player1 = "MERENGUE"; break;
                        case 4: player1 = "NEPTUNO"; break;
                        case 5: player1 = "CIBELES"; break;
                    }
                    GoogleAnalytics.Client.SendEventHit("PLAYERSEL", player1, "value", 1);
                    FlurryAndroid.logEvent( "PLAYERSEL_" + player1, false);

                    // Seconds are truncated to whole numbers. The timed event started here is
                    // ended in STATE_MATCHEND.
                    Startmatchtime = (long)Time.time;
                    FlurryAndroid.logEvent("GAME_MATCHTIME", true);
                }

                bannersvisible = false;

                MusicManager.SendMessage( "gamemusic" );

                // Physics is switched back on because STATE_PAUSE made the ball kinematic.
                Ball.rigidbody2D.isKinematic = false;

                waitforfirstusermovement = true;

                // A resume keeps scores and positions but zeroes the ball's velocity. A fresh
                // start resets the scores, records Player2's current position and sets the score
                // sprites from the chosen characters.
                if (pauseactive)
                {
                    pauseactive = false;
                    Ball.rigidbody2D.velocity = Vector2.zero;
                }
                else
                {
                    ScoreGUI.SendMessage("ResetGame");

                    iScorePlayer1 = 0;
                    iScorePlayer2 = 0;

                    cpu_posx = Player2.transform.position.x;
                    cpu_posy = Player2.transform.position.y;

                    tempSp = Score1.GetComponent<tk2dSprite>();
                    if (tempSp != null) {
                        tempSp.SetSprite(CharacterSprite[player1selected]);
                    }

                    tempSp = Score2.GetComponent<tk2dSprite>();
                    if (tempSp != null) {
                        tempSp.SetSprite(CharacterSprite[player2selected]);
                    }
                }
                // Animations are started in both cases because STATE_PAUSE stops them.
                tempSpAnim = Player1.GetComponent<tk2dSpriteAnimator>();
                if (tempSpAnim != null)
                {
                    tempSpAnim.Play(CharacterAnimationClip[player1selected]);
                }
                tempSpAnim = Player2.GetComponent<tk2dSpriteAnimator>();
                if (tempSpAnim != null)
                {
                    tempSpAnim.Play(CharacterAnimationClip[player2selected]);
                }
                gamestate = STATE_GAME_INSIDE;
                break;

            case STATE_GAME_INSIDE:
                if (!pauseactive)
                {
                    // One pass of touch handling per frame, plus the CPU step in one-player mode.
                    dogameloop();
                }
                break;

            // Freezes play. The flag makes the next STATE_GAME entry resume, both animations stop,
            // and the ball becomes kinematic so physics no longer moves it.
            case STATE_PAUSE:
                pauseactive = true;
                tempSpAnim = Player1.GetComponent<tk2dSpriteAnimator>();
                if (tempSpAnim != null)
                {
                    tempSpAnim.Stop();
                }
                tempSpAnim = Player2.GetComponent<tk2dSpriteAnimator>();
                if (tempSpAnim != null)
                {
                    tempSpAnim.Stop();
                }
                Ball.rigidbody2D.isKinematic = true;
                tempSp = PauseP1.GetComponent<tk2dSprite>();
                if (tempSp != null)
                {
                    // Pause portraits follow the chosen characters. Player1's side flips odd
                    // indices and Player2's side flips even ones, so a given character faces
                    // opposite ways on the two sides.
                    switch (player1selected)
                    {
                        case 0: tempSp.SetSprite("p_indio"); tempSp.FlipX = false; break;
                        case 1: tempSp.SetSprite("p_vikingo"); tempSp.FlipX = true; break;
                        case 2: tempSp.SetSprite("p_colchon"); tempSp.FlipX = false; break;
                        case 3: tempSp.SetSprite("p_merengue"); tempSp.FlipX = true; break;
                        case 4: tempSp.SetSprite("p_neptuno"); tempSp.FlipX = false; break;
                        case 5: tempSp.SetSprite("p_cibeles"); tempSp.FlipX = true; break;
                    }
                }
                tempSp = PauseP2.GetComponent<tk2dSprite>();
                if (tempSp != null)
                {
                    switch (player2selected)
                    {
                        case 0: tempSp.SetSprite("p_indio"); tempSp.FlipX = true; break;
                        case 1: tempSp.SetSprite("p_vikingo"); tempSp.FlipX = false; break;
                        case 2: tempSp.SetSprite("p_colchon"); tempSp.FlipX = true; break;
                        case 3: tempSp.SetSprite("p_merengue"); tempSp.FlipX = false; break;
                        case 4: tempSp.SetSprite("p_neptuno"); tempSp.FlipX = true; break;
                        case 5: tempSp.SetSprite("p_cibeles"); tempSp.FlipX = false; break;
                    }
                }

                // Same banner rule as the menus: display only if none is counted as shown.
                activatescreen(SCREEN_PAUSE);
                if (bannersactive) {
                    if (numbanners == 0) {
                        bannersvisible = true;
                        numbanners++;
                        if (addsfetch) {
                            FlurryAndroid.displayAd( BANNER_BOTTOM_ID, FlurryAdPlacement.IN_ACTIVITY, 2000);
                        }
                    }
                }
                gamestate = STATE_PAUSE_INSIDE;
                break;

            case STATE_PAUSE_INSIDE:
                break;
            case STATE_TUTORIAL:
                // The tutorial covers the screen on its own. ReturnFromInfo later goes back to the
                // state stored in returnto.
                activatescreen(SCREEN_TUTORIAL);
                if (bannersactive) {
                    if (numbanners == 0) {
                        bannersvisible = true;
                        numbanners++;
                        if (addsfetch) {
                            FlurryAndroid.displayAd( BANNER_BOTTOM_ID, FlurryAdPlacement.IN_ACTIVITY, 2000);
                        }
                    }
                }
                gamestate = STATE_TUTORIAL_INSIDE;
                break;
            case STATE_TUTORIAL_INSIDE:
                break;
            case STATE_MATCHEND:
                activatescreen(SCREEN_SCORE);

                // Match time is the difference of truncated seconds. A start at 12.7 and an end at
                // 95.3 send 95 minus 12, that is 83.
                Endmatchtime = (long)Time.time;
                GoogleAnalytics.Client.SendEventHit("GAME", "MATCHTIME", "value", (int)(Endmatchtime-Startmatchtime));
                FlurryAndroid.endTimedEvent("GAME_MATCHTIME");

                if (bannersactive) {
                    if (numbanners == 0) {
                        bannersvisible = true;
                        numbanners++;
                        if (addsfetch) {
                            FlurryAndroid.displayAd( BANNER_BOTTOM_ID, FlurryAdPlacement.IN_ACTIVITY, 2000);
                        }
                    }
                }

                // Score portraits use the same sprites and mirroring as the pause screen.
                tempSp = ScoreP1.GetComponent<tk2dSprite>();
                if (tempSp != null)
                {
                    switch (player1selected)
                    {
                        case 0: tempSp.SetSprite("p_indio"); tempSp.FlipX = false; break;
                        case 1: tempSp.SetSprite("p_vikingo"); tempSp.FlipX = true; break;
                        case 2: tempSp.SetSprite("p_colchon"); tempSp.FlipX = false; break;
                        case 3: tempSp.SetSprite("p_merengue"); tempSp.FlipX = true; break;
                        case 4: tempSp.SetSprite("p_neptuno"); tempSp.FlipX = false; break;
                        case 5: tempSp.SetSprite("p_cibeles"); tempSp.FlipX = true; break;
                    }
                }
                tempSp = ScoreP2.GetComponent<tk2dSprite>();
                if (tempSp != null)
                {
                    switch (player2selected)
                    {
                        case 0: tempSp.SetSprite("p_indio"); tempSp.FlipX = true; break;
                        case 1: tempSp.SetSprite("p_vikingo"); tempSp.FlipX = false; break;
                        case 2: tempSp.SetSprite("p_colchon"); tempSp.FlipX = true; break;
                        case 3: tempSp.SetSprite("p_merengue"); tempSp.FlipX = false; break;
                        case 4: tempSp.SetSprite("p_neptuno"); tempSp.FlipX = true; break;
                        case 5: tempSp.SetSprite("p_cibeles"); tempSp.FlipX = false; break;
                    }
                }
                // The shown scores are the last values pushed through SetScorePlayer1 and
                // SetScorePlayer2.
                tempTm = ScoreP1Text.GetComponent<tk2dTextMesh>();
                if (tempTm != null)
                {
                    tempTm.text = iScorePlayer1.ToString();
                }
                tempTm = ScoreP2Text.GetComponent<tk2dTextMesh>();
                if (tempTm != null)
                {
                    tempTm.text = iScorePlayer2.ToString();
                }
                gamestate = STATE_MATCHEND_INSIDE;
                break;
            case STATE_MATCHEND_INSIDE:
                break;
            case STATE_INTERSTITIAL:
                // The banner is hidden and the count zeroed before the break, so the destination
                // screen can display a banner again.
                while (numbanners > 0) {
                    numbanners--;
                }
                if (addsfetch) {
                    FlurryAndroid.removeAd( BANNER_BOTTOM_ID);
                }
                bannersvisible = false;

                // With banners on, the interstitial screen is shown and the wait starts. The ad
                // display is skipped if nothing was fetched, leaving the timeout to end the wait.
                // With banners bought, the ad counts as closed at once, and the next frame goes
                // straight to the destination.
                if (bannersactive) {
                    activatescreen(SCREEN_INTERSTITIAL);

                    Interstitialclosed = false;

                    waitingforinterstitial = true;
                    loadinginterstitialtimer = 0.0f;

                    if (addsfetch) {
                        FlurryAndroid.displayAd( BANNER_INTERSTITIAL_ID, FlurryAdPlacement.INTERSTITIAL_INTERSTITIAL, 2000);
                    }
                } else {
                    Interstitialclosed = true;
                }

                gamestate = STATE_INTERSTITIAL_INSIDE;
                break;
            case STATE_INTERSTITIAL_INSIDE:
                // After more than MAX_LOAD_INTERSTITIAL_WAIT seconds with no report, the ad counts
                // as closed. InterstitialReceived clears the waiting flag and stops this count.
                if (waitingforinterstitial) {
                    loadinginterstitialtimer += Time.deltaTime;
                    if (loadinginterstitialtimer > MAX_LOAD_INTERSTITIAL_WAIT) {
                        Interstitialclosed = true;
                        waitingforinterstitial = false;
                    }
                }

                // The jump to the stored destination happens in the same frame the flag turns
                // true.
                if (Interstitialclosed) {
                    gamestate = gamestateafterinterstitial;
                }
                break;
            case STATE_EXIT_CONFIRMATION:
                // activatescreen keeps the object of the screen named by returnto on underneath
                // the confirmation.
                activatescreen(SCREEN_EXIT_CONFIRMATION);
                gamestate = STATE_EXIT_CONFIRMATION_INSIDE;
                break;
            case STATE_EXIT_CONFIRMATION_INSIDE:
                break;
        }
    }

    /// <summary>
    /// Handlers only write state fields. The matching setup runs in the next Update.
    /// </summary>
    public void startgameclick()
    {
        gamestate = STATE_MODE;
    }

    /// <summary>
    /// The pressed item's name picks where the dialog returns. btnExitMenu returns to the mode
    /// screen, btnExitSel to player selection, and any other name to the intro.
    /// </summary>
    public void exitgameclick( tk2dUIItem item )
    {
        gamestate = STATE_EXIT_CONFIRMATION;
        returnto = STATE_INTRO;
        if (item.name == "btnExitMenu") {
            returnto = STATE_MODE;
        } else if (item.name == "btnExitSel") {
            returnto = STATE_PLAYER_SELECTION;
        }
    }

    /// <summary>
    /// Like the other mode and selection handlers, this acts only in the matching inside state, so
    /// taps during a transition frame are ignored.
    /// </summary>
    public void backintroclick()
    {
        if (gamestate == STATE_MODE_INSIDE)
        {
            gamestate = STATE_INTRO;
        }
    }

    public void showinfomenuclick()
    {
        if (gamestate == STATE_MODE_INSIDE)
        {
            returnto = STATE_MODE;
            gamestate = STATE_TUTORIAL;
        }
    }

	public void showstoremenuclick() {
		if (gamestate == STATE_MODE_INSIDE)
		{
            returnto = STATE_MODE;
            gamestate = STATE_STORE;
		}
	}

    /// <summary>
    /// Both mode buttons go through an interstitial before player selection. activatescreen keeps
    /// P2, the mode screen's object, on under it.
    /// </summary>
    public void game1playerclick()
    {
        if (gamestate == STATE_MODE_INSIDE)
        {
            mode2players = false;
            gamestate = STATE_INTERSTITIAL;
            gamestateafterinterstitial = STATE_PLAYER_SELECTION;
        }
    }

    public void game2playersclick()
    {
        if (gamestate == STATE_MODE_INSIDE)
        {
            mode2players = true;
            gamestate = STATE_INTERSTITIAL;
            gamestateafterinterstitial = STATE_PLAYER_SELECTION;
        }
    }

    public void backmenuclick()
    {
        if (gamestate == STATE_PLAYER_SELECTION_INSIDE)
        {
            gamestate = STATE_MODE;
        }
    }

    public void showinfoselclick()
    {
        if (gamestate == STATE_PLAYER_SELECTION_INSIDE)
        {
            returnto = STATE_PLAYER_SELECTION;
            gamestate = STATE_TUTORIAL;
        }
    }

    public void showstoreselclick()
    {
        if (gamestate == STATE_PLAYER_SELECTION_INSIDE)
        {
            returnto = STATE_PLAYER_SELECTION;
            gamestate = STATE_STORE;
        }
    }

    /// <summary>
    /// The pressed button's sprite name sets both indices as a fixed pair: btn_vikingos gives 1 and
    /// 0, btn_colchon 2 and 3, btn_merengue 3 and 2, btn_neptuno 4 and 5, btn_cibeles 5 and 4. Any
    /// other name, or no sprite found, gives 0 and 1. The match then starts after an interstitial.
    /// </summary>
    public void chooseplayer(tk2dUIItem item)
    {
        if (gamestate == STATE_PLAYER_SELECTION_INSIDE)
        {
            tempSlSp = item.GetComponentInChildren<tk2dSlicedSprite>();
            player1selected = 0;
            player2selected = 1;
            if (tempSlSp != null)
            {
                if (tempSlSp.CurrentSprite.name == "btn_vikingos")
                {
                    player1selected = 1;
                    player2selected = 0;
                }
                else if (tempSlSp.CurrentSprite.name == "btn_colchon")
                {
                    player1selected = 2;
                    player2selected = 3;
                }
                else if (tempSlSp.CurrentSprite.name == "btn_merengue")
                {
                    player1selected = 3;
                    player2selected = 2;
                }
                else if (tempSlSp.CurrentSprite.name == "btn_neptuno")
                {
                    player1selected = 4;
                    player2selected = 5;
                }
                else if (tempSlSp.CurrentSprite.name == "btn_cibeles")
                {
                    player1selected = 5;
                    player2selected = 4;
                }
            }
            
            gamestate = STATE_INTERSTITIAL;
            gamestateafterinterstitial = STATE_GAME;
        }
    }

    /// <summary>
    /// Swaps packs between the two selection slots and the tapped pack button. The slots' current
    /// pack is worked out from SelectP1's sprite, the slots take the tapped pack's two characters,
    /// and the tapped button takes the old pack's name. With btn_indios in SelectP1, tapping
    /// btn_pack1 puts btn_colchon and btn_merengue in the slots and turns the button into
    /// btn_pack0. A button still showing a buy sprite opens the store instead.
    /// </summary>
    public void changepack( tk2dUIItem item )
    {
        string packname = string.Empty;
        string temppackname = string.Empty;
        string tempsave = string.Empty;
        string tempsave2 = string.Empty;
        tk2dSlicedSprite tempWD1 = null;
        tk2dSlicedSprite tempWD2 = null;

        if (gamestate == STATE_PLAYER_SELECTION_INSIDE)
        {
            tempWD1 = SelectP1.GetComponentInChildren<tk2dSlicedSprite>();
            tempWD2 = SelectP2.GetComponentInChildren<tk2dSlicedSprite>();
            tempSlSp = item.GetComponentInChildren<tk2dSlicedSprite>();
            if ((tempSlSp != null) && (tempWD1 != null) && (tempWD2 != null))
            {
                if (tempWD1.CurrentSprite.name == "btn_indios")
                {
                    tempsave2 = "btn_pack0";
                } else if (tempWD1.CurrentSprite.name == "btn_colchon")
                {
                    tempsave2 = "btn_pack1";
                } else if (tempWD1.CurrentSprite.name == "btn_neptuno")
                {
                    tempsave2 = "btn_pack2";
                }

                packname = tempSlSp.CurrentSprite.name;
                if (packname == "btn_pack0")
                {
                    tempWD1.SetSprite("btn_indios");
                    tempWD2.SetSprite("btn_vikingos");
                    tempSlSp.SetSprite(tempsave2);
                }
                else if (packname == "btn_pack1")
                {
                    tempWD1.SetSprite("btn_colchon");
                    tempWD2.SetSprite("btn_merengue");
                    tempSlSp.SetSprite(tempsave2);
                }
                else if (packname == "btn_pack2")
                {
                    tempWD1.SetSprite("btn_neptuno");
                    tempWD2.SetSprite("btn_cibeles");
                    tempSlSp.SetSprite(tempsave2);
                }
                else if ((packname == "btn_pack1_comprame") || (packname == "btn_pack2_comprame"))
                {
                    showstoreselclick();
                }
            }
        }
    }

    /// <summary>
    /// Goes back to the screen that opened the store, which showstoremenuclick or showstoreselclick
    /// stored in returnto.
    /// </summary>
    public void closestore()
    {
        gamestate = returnto;
    }

    /// <summary>
    /// Each info panel replaces the store's main panel together with a back button.
    /// closestoreinfopack turns both info panels off and brings the main panel back.
    /// </summary>
    public void showstoreinfopack1()
    {
        Store_interfaz.SetActive(false);
        Store_infopack1.SetActive(true);
        Store_infopack_backbtn.SetActive(true);
    }

    public void showstoreinfopack2()
    {
        Store_interfaz.SetActive(false);
        Store_infopack2.SetActive(true);
        Store_infopack_backbtn.SetActive(true);
    }

    public void closestoreinfopack()
    {
        Store_interfaz.SetActive(true);
        Store_infopack1.SetActive(false);
        Store_infopack2.SetActive(false);
        Store_infopack_backbtn.SetActive(false);
    }

	/// <summary>
	/// Re-enters STATE_STORE, which re-reads the stored flags and redraws the store.
	/// </summary>
	public void restorepurchases() {
		gamestate = STATE_STORE;
	}

    /// <summary>
    /// The pressed item's name picks the product. With payments ready, a purchase request is sent
    /// and logged; otherwise an error dialog appears and payment setup is retried. Either way the
    /// store state is re-entered so its buttons are redrawn from the stored flags. Any other name
    /// does nothing.
    /// </summary>
    public void purchaseitem(tk2dUIItem item)
    {
		if (item.name == "btnBuy1") {
				if (PaymentManager.isInited) {
				SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase("indiosvsvikingos.nobanners");
				GoogleAnalytics.Client.SendEventHit("STORE", "NOBANNERS", "value", 1);
				FlurryAndroid.logEvent("STORE_NOBANNERS", false);
			} else {
				AndroidMessage.Create("Error", "Conexion con la tienda no disponible, reintentelo de nuevo...");
				PaymentManager.init();
			}
		    gamestate = STATE_STORE;
		} else if (item.name == "btnBuy2") {
            if (PaymentManager.isInited) {
                SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase("indiosvsvikingos.pack1");
                GoogleAnalytics.Client.SendEventHit("STORE", "PACK1", "value", 1);
				FlurryAndroid.logEvent("STORE_PACK1", false);
			} else {
				AndroidMessage.Create("Error", "Conexion con la tienda no disponible, reintentelo de nuevo...");
				PaymentManager.init();
			}
		    gamestate = STATE_STORE;
		} else if (item.name == "btnBuy3") {
            if (PaymentManager.isInited) {
                SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase("indiosvsvikingos.pack2");
                GoogleAnalytics.Client.SendEventHit("STORE", "PACK2", "value", 1);
				FlurryAndroid.logEvent("STORE_PACK2", false);
			} else {
				AndroidMessage.Create ("Error", "Conexion con la tienda no disponible, reintentelo de nuevo...");
				PaymentManager.init();
			}
		    gamestate = STATE_STORE;
		}
    }

    /// <summary>
    /// Only sets the state. STATE_PAUSE does the freezing and sets pauseactive.
    /// </summary>
    public void pausegame()
    {
        gamestate = STATE_PAUSE;
    }

    /// <summary>
    /// Logs the share, then hands a prepared share address to Application.OpenURL.
    /// </summary>
    public void sharetw()
    {
        GoogleAnalytics.Client.SendEventHit("SHARE", "TWITTER", "value", 1);
        FlurryAndroid.logEvent("SHARE_TWITTER", false);
        Application.OpenURL("https://twitter.com/intent/tweet?text=%23Indios%20vs%20%23Vikingos%20Toda%20la%20emoción%20del%20DERBI%20en%20http://bit.ly/indiosvsvikingos%20%23GanaMadrid%20o%20%23GanaAtleti");
    }

    public void sharefb()
    {
        GoogleAnalytics.Client.SendEventHit("SHARE", "FACEBOOK", "value", 1);
        FlurryAndroid.logEvent("SHARE_FACEBOOK", false);
        Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=https://play.google.com/store/apps/details?id=com.Solderia.indiosvsvikingos");
    }

    /// <summary>
    /// Clearing pauseactive makes STATE_GAME treat this as a fresh match, with scores reset and
    /// analytics sent.
    /// </summary>
    public void retrygame()
    {
        pauseactive = false;
        gamestate = STATE_GAME;
    }

    /// <summary>
    /// Clearing pauseactive here means the next STATE_GAME entry starts a new match instead of
    /// resuming.
    /// </summary>
    public void returntomenu()
    {
        pauseactive = false;
        gamestate = STATE_MODE;
    }

    /// <summary>
    /// Goes to the intro through an interstitial. activatescreen keeps P6, the score screen's
    /// object, on underneath.
    /// </summary>
    public void returntomenuinterstitial()
    {
        pauseactive = false;
        gamestate = STATE_INTERSTITIAL;
        gamestateafterinterstitial = STATE_INTRO;
    }

    /// <summary>
    /// pauseactive is still true here, so STATE_GAME resumes: it clears the flag, zeroes the ball's
    /// velocity and keeps the scores.
    /// </summary>
    public void unpausegame()
    {
        gamestate = STATE_GAME;
    }

    /// <summary>
    /// Score setters used by other objects. Values are read at match end and by the CPU's lead
    /// check.
    /// </summary>
    public void SetScorePlayer1(int sc)
    {
        iScorePlayer1 = sc;
    }

    public void SetScorePlayer2(int sc)
    {
        iScorePlayer2 = sc;
    }

    /// <summary>
    /// STATE_MATCHEND then logs the match time and fills in the score screen.
    /// </summary>
    public void EndMatch()
    {
        gamestate = STATE_MATCHEND;
    }

    /// <summary>
    /// Returns to the screen stored in returnto by the handler that opened the tutorial.
    /// </summary>
    public void ReturnFromInfo()
    {
        gamestate = returnto;
    }

    /// <summary>
    /// Dismisses the confirmation and returns to the screen stored in returnto by exitgameclick.
    /// </summary>
    public void ExitNo()
    {
        gamestate = returnto;
    }

    /// <summary>
    /// Reports Endtime minus Starttime as whole seconds before quitting.
    /// </summary>
    public void ExitYES()
    {
        Endtime = (long)Time.time;
        GoogleAnalytics.Client.SendEventHit("GAME", "SESSIONTIME", "value", (int)(Endtime-Starttime));
        Application.Quit();
    }

	/// <summary>
	/// Writes 0 to all three flags so every item counts as not bought, then reloads the fields.
	/// Store buttons follow on their next one-second refresh or store entry.
	/// </summary>
	public void clearpurchases() {
		PlayerPrefs.SetInt("NB", 0);
		PlayerPrefs.SetInt("P1", 0);
		PlayerPrefs.SetInt("P2", 0);
		checkitemsalreadybought ();
	}

    // DEBUG ANDROID
    public void testbanner()
    {
        // Toggles the bottom banner based on bannersvisible alone. numbanners is not changed here.
        if (bannersvisible) {
            if (addsfetch) {
                FlurryAndroid.removeAd( BANNER_BOTTOM_ID);
            }
            bannersvisible = false;
        }
        else {
            if (addsfetch) {
                FlurryAndroid.displayAd( BANNER_BOTTOM_ID, FlurryAdPlacement.IN_ACTIVITY, 2000);
            }
            bannersvisible = true;
        }
    }
    public void hidebanner()
    {
        // Unlike the state code, hidebanner and showbanner leave bannersvisible and numbanners
        // unchanged.
        if (addsfetch) {
            FlurryAndroid.removeAd( BANNER_BOTTOM_ID);
        }
    }
    public void showbanner()
    {
        if (addsfetch) {
            FlurryAndroid.displayAd( BANNER_BOTTOM_ID, FlurryAdPlacement.IN_ACTIVITY, 2000);
        }
    }
    // DEBUG ANDROID

    private void activatescreen(int scr)
    {
        // Each object is on for its own screen number, and some stay on under overlays. Under the
        // store and exit confirmation, the object for returnto's screen stays on. Under the
        // interstitial, P2 stays on when heading to player selection, P3 when heading to the game,
        // and P6 when heading to the intro. P5 stays on under pause.
        P1.SetActive((scr == SCREEN_INTRO) || ((scr == SCREEN_EXIT_CONFIRMATION) && (returnto == STATE_INTRO)));
        P2.SetActive((scr == SCREEN_MODE) || ((scr == SCREEN_STORE) && (returnto == STATE_MODE)) ||
            ((scr == SCREEN_EXIT_CONFIRMATION) && (returnto == STATE_MODE)) ||
            ((scr == SCREEN_INTERSTITIAL) && (gamestateafterinterstitial == STATE_PLAYER_SELECTION)));
        P3.SetActive((scr == SCREEN_PLAYER_SELECTION) || ((scr == SCREEN_EXIT_CONFIRMATION) && (returnto == STATE_PLAYER_SELECTION)) ||
            ((scr == SCREEN_STORE) && (returnto == STATE_PLAYER_SELECTION)) ||
            ((scr == SCREEN_INTERSTITIAL) && (gamestateafterinterstitial == STATE_GAME)));
        P4.SetActive(scr == SCREEN_STORE);
        P5.SetActive((scr == SCREEN_GAME) || (scr == SCREEN_PAUSE));
        P6.SetActive((scr == SCREEN_SCORE) || ((scr == SCREEN_INTERSTITIAL) && (gamestateafterinterstitial == STATE_INTRO)));
        P7.SetActive(scr == SCREEN_PAUSE);
        P8.SetActive(scr == SCREEN_TUTORIAL);
        P9.SetActive(scr == SCREEN_INTERSTITIAL);
        P0.SetActive(scr == SCREEN_EXIT_CONFIRMATION);
    }

    private void dogameloop()
    {

        // Reads the first two touches, drops any on the pause button and maps each to a player. A
        // finger remembered in currentfingerid1 or currentfingerid2 keeps driving the player
        // chosen for it. A new finger is assigned by screen half: left to Player1, right to
        // Player2, and Player2 only moves by touch in two-player mode.
        uset1 = false;
        uset2 = false;

        moveplayer1 = false;
        moveplayer2 = false;

        // In one-player mode move2player steers Player2. Right-half touches then find mode2players
        // false and leave Player2 alone.
        if (!mode2players)
        {
            move2player();
        }

        // -1 means no usable touch in that slot this frame.
        fingerid1 = -1;
        fingerid2 = -1;

        if (Input.touchCount > 0)
        {
            t1x = Input.GetTouch(0).position.x;
            t1y = Input.GetTouch(0).position.y;

            p1x = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).x;
            p1y = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position).y;

            uset1 = true;

            // A touch on the pause button is left to the button and never moves a player.
            if ((p1y >= Fieldpauseminy) && (p1y <= Fieldpausemaxy) && (p1x >= Fieldpauseminx) && (p1x <= Fieldpausemaxx))
            {
                uset1 = false;
            }

            if (uset1)
            {
                fingerid1 = Input.GetTouch(0).fingerId;
                // Height is clamped to Fieldp1's vertical range at once. The horizontal clamp
                // waits until the owning player is known, since the two fields have different x
                // ranges.
                if (p1y < Fieldp1miny)
                {
                    p1y = Fieldp1miny;
                }
                else if (p1y > Fieldp1maxy)
                {
                    p1y = Fieldp1maxy;
                }
            } 
        }
        if (Input.touchCount > 1)
        {
            t2x = Input.GetTouch(1).position.x;
            t2y = Input.GetTouch(1).position.y;

            p2x = Camera.main.ScreenToWorldPoint(Input.GetTouch(1).position).x;
            p2y = Camera.main.ScreenToWorldPoint(Input.GetTouch(1).position).y;

            uset2 = true;

            if ((p2y >= Fieldpauseminy) && (p2y <= Fieldpausemaxy) && (p2x >= Fieldpauseminx) && (p2x <= Fieldpausemaxx))
            {
                uset2 = false;
            }

            if (uset2)
            {
                fingerid2 = Input.GetTouch(1).fingerId;
            }

            // The second touch is clamped to Fieldp1's vertical range as well, so both players
            // share that height range.
            if (p2y < Fieldp1miny)
            {
                p2y = Fieldp1miny;
            }
            else if (p2y > Fieldp1maxy)
            {
                p2y = Fieldp1maxy;
            }
        }
        // With no usable touch, both remembered fingers are forgotten. -1 and -2 differ from each
        // other and from the ids of touching fingers, so the next touch is taken on afresh and
        // assigned by screen half.
        if ((fingerid1 == fingerid2) && (fingerid1 == -1))
        {
            currentfingerid1 = -1;
            currentfingerid2 = -2;
        }

        if (uset1)
        {
            // A known first-slot finger keeps the player recorded in cf1Player1, even after it
            // crosses the middle of the screen.
            if (fingerid1 == currentfingerid1)
            {
                if (cf1Player1)
                {
                    if (p1x < Fieldp1minx)
                    {
                        p1x = Fieldp1minx;
                    }
                    else if (p1x > Fieldp1maxx)
                    {
                        p1x = Fieldp1maxx;
                    }
                    Player1.SendMessage("stoppushing");
                    // Player1 is offset right by half its rendered width and Player2 left by half,
                    // after the x clamp. For example, a touch clamped to x 2 with width 1 puts
                    // Player1's centre at 2.5.
                    Player1.transform.position = new Vector3(p1x + Player1.renderer.bounds.size.x / 2.0f, p1y, 0);
                }
                else if (mode2players)
                {
                    if (p1x < Fieldp2minx)
                    {
                        p1x = Fieldp2minx;
                    }
                    else if (p1x > Fieldp2maxx)
                    {
                        p1x = Fieldp2maxx;
                    }
                    Player2.SendMessage("stoppushing");
                    Player2.transform.position = new Vector3(p1x - Player2.renderer.bounds.size.x / 2.0f, p1y, 0);
                }
            }
            else if (fingerid1 == currentfingerid2)
            {
                if (cf2Player1)
                {
                    if (p1x < Fieldp1minx)
                    {
                        p1x = Fieldp1minx;
                    }
                    else if (p1x > Fieldp1maxx)
                    {
                        p1x = Fieldp1maxx;
                    }
                    Player1.SendMessage("stoppushing");
                    Player1.transform.position = new Vector3(p1x + Player1.renderer.bounds.size.x / 2.0f, p1y, 0);
                }
                else if (mode2players)
                {
                    if (p1x < Fieldp2minx)
                    {
                        p1x = Fieldp2minx;
                    }
                    else if (p1x > Fieldp2maxx)
                    {
                        p1x = Fieldp2maxx;
                    }
                    Player2.SendMessage("stoppushing");
                    Player2.transform.position = new Vector3(p1x - Player2.renderer.bounds.size.x / 2.0f, p1y, 0);
                }
            }
            else if (uset2)
            {
                // The first touch is new while a second touch exists. If the second finger already
                // owns slot 1, the new finger takes slot 2; otherwise it takes slot 1. Either way,
                // its player comes from its screen x.
                if (fingerid2 == currentfingerid1)
                {
                    currentfingerid2 = fingerid1;
                    // Integer half width decides the side. For a 1080-pixel-wide screen the limit
                    // is 540, so x 539.9 counts as left and 540 as right.
                    if (t1x < Screen.width / 2)
                    {
                        if (p1x < Fieldp1minx)
                        {
                            p1x = Fieldp1minx;
                        }
                        else if (p1x > Fieldp1maxx)
                        {
                            p1x = Fieldp1maxx;
                        }
                        cf2Player1 = true;
                        Player1.SendMessage("stoppushing");
                        Player1.transform.position = new Vector3(p1x + Player1.renderer.bounds.size.x / 2.0f, p1y, 0);
                        // This and the two matching lines below are the only places the CPU's
                        // start-of-game wait ends.
                        waitforfirstusermovement = false;

                    }
                    else
                    {
                        cf2Player1 = false;
                        if (mode2players)
                        {
                            if (p1x < Fieldp2minx)
                            {
                                p1x = Fieldp2minx;
                            }
                            else if (p1x > Fieldp2maxx)
                            {
                                p1x = Fieldp2maxx;
                            }
                            Player2.SendMessage("stoppushing");
                            Player2.transform.position = new Vector3(p1x - Player2.renderer.bounds.size.x / 2.0f, p1y, 0);
                        }
                    }
                }
                else
                {
                    // Neither remembered finger matches, so this touch takes over slot 1.
                    currentfingerid1 = fingerid1;
                    if (t1x < Screen.width / 2)
                    {
                        if (p1x < Fieldp1minx)
                        {
                            p1x = Fieldp1minx;
                        }
                        else if (p1x > Fieldp1maxx)
                        {
                            p1x = Fieldp1maxx;
                        }
                        cf1Player1 = true;
                        Player1.SendMessage("stoppushing");
                        Player1.transform.position = new Vector3(p1x + Player1.renderer.bounds.size.x / 2.0f, p1y, 0);
                        waitforfirstusermovement = false;
                    }
                    else
                    {
                        cf1Player1 = false;
                        if (mode2players)
                        {
                            if (p1x < Fieldp2minx)
                            {
                                p1x = Fieldp2minx;
                            }
                            else if (p1x > Fieldp2maxx)
                            {
                                p1x = Fieldp2maxx;
                            }
                            Player2.SendMessage("stoppushing");
                            Player2.transform.position = new Vector3(p1x - Player2.renderer.bounds.size.x / 2.0f, p1y, 0);
                        }
                    }
                }
            }
            else
            {
                // There is only one usable touch and it is new: it takes slot 1 and picks its
                // player by screen half.
                currentfingerid1 = fingerid1;
                if (t1x < Screen.width / 2)
                {
                    if (p1x < Fieldp1minx)
                    {
                        p1x = Fieldp1minx;
                    }
                    else if (p1x > Fieldp1maxx)
                    {
                        p1x = Fieldp1maxx;
                    }
                    cf1Player1 = true;
                    Player1.SendMessage("stoppushing");
                    Player1.transform.position = new Vector3(p1x + Player1.renderer.bounds.size.x / 2.0f, p1y, 0);
                    waitforfirstusermovement = false;
                }
                else
                {
                    cf1Player1 = false;
                    if (mode2players)
                    {
                        if (p1x < Fieldp2minx)
                        {
                            p1x = Fieldp2minx;
                        }
                        else if (p1x > Fieldp2maxx)
                        {
                            p1x = Fieldp2maxx;
                        }
                        Player2.SendMessage("stoppushing");
                        Player2.transform.position = new Vector3(p1x - Player2.renderer.bounds.size.x / 2.0f, p1y, 0);
                    }
                }
            }
        }

        if (uset2)
        {
            if (!((p2y >= Fieldpauseminy) && (p2y <= Fieldpausemaxy) && (p2x >= Fieldpauseminx) && (p2x <= Fieldpausemaxx)))
            {
                // The second touch follows the same rules: a remembered finger keeps its player,
                // and a new one takes a slot and picks its player by screen half. When both
                // fingers drive the same player, the second touch is applied last and wins for
                // this frame.
                if (fingerid2 == currentfingerid1)
                {
                    if (cf1Player1)
                    {
                        if (p2x < Fieldp1minx)
                        {
                            p2x = Fieldp1minx;
                        }
                        else if (p2x > Fieldp1maxx)
                        {
                            p2x = Fieldp1maxx;
                        }
                        Player1.SendMessage("stoppushing");
                        Player1.transform.position = new Vector3(p2x + Player1.renderer.bounds.size.x / 2.0f, p2y, 0);
                    }
                    else if (mode2players)
                    {
                        if (p2x < Fieldp2minx)
                        {
                            p2x = Fieldp2minx;
                        }
                        else if (p2x > Fieldp2maxx)
                        {
                            p2x = Fieldp2maxx;
                        }
                        Player2.SendMessage("stoppushing");
                        Player2.transform.position = new Vector3(p2x - Player2.renderer.bounds.size.x / 2.0f, p2y, 0);
                    }
                }
                else if (fingerid2 == currentfingerid2)
                {
                    if (cf2Player1)
                    {
                        if (p2x < Fieldp1minx)
                        {
                            p2x = Fieldp1minx;
                        }
                        else if (p2x > Fieldp1maxx)
                        {
                            p2x = Fieldp1maxx;
                        }
                        Player1.SendMessage("stoppushing");
                        Player1.transform.position = new Vector3(p2x + Player1.renderer.bounds.size.x / 2.0f, p2y, 0);
                    }
                    else  if (mode2players)
                    {
                        if (p2x < Fieldp2minx)
                        {
                            p2x = Fieldp2minx;
                        }
                        else if (p2x > Fieldp2maxx)
                        {
                            p2x = Fieldp2maxx;
                        }
                        Player2.SendMessage("stoppushing");
                        Player2.transform.position = new Vector3(p2x - Player2.renderer.bounds.size.x / 2.0f, p2y, 0);
                    }
                }
                else if (fingerid1 == currentfingerid1)
                {
                    // The first finger is already known, so the new second finger takes slot 2.
                    currentfingerid2 = fingerid2;
                    if (t2x < Screen.width / 2)
                    {
                        if (p2x < Fieldp1minx)
                        {
                            p2x = Fieldp1minx;
                        }
                        else if (p2x > Fieldp1maxx)
                        {
                            p2x = Fieldp1maxx;
                        }
                        cf2Player1 = true;
                        Player1.SendMessage("stoppushing");
                        Player1.transform.position = new Vector3(p2x + Player1.renderer.bounds.size.x / 2.0f, p2y, 0);
                    }
                    else
                    {
                        cf2Player1 = false;
                        if (mode2players)
                        {
                            if (p2x < Fieldp2minx)
                            {
                                p2x = Fieldp2minx;
                            }
                            else if (p2x > Fieldp2maxx)
                            {
                                p2x = Fieldp2maxx;
                            }
                            Player2.SendMessage("stoppushing");
                            Player2.transform.position = new Vector3(p2x - Player2.renderer.bounds.size.x / 2.0f, p2y, 0);
                        }
                    }
                }
                else
                {
                    // Neither slot matches and slot 1's finger is gone, so this finger takes slot
                    // 1.
                    currentfingerid1 = fingerid2;
                    if (t2x < Screen.width / 2)
                    {
                        if (p2x < Fieldp1minx)
                        {
                            p2x = Fieldp1minx;
                        }
                        else if (p2x > Fieldp1maxx)
                        {
                            p2x = Fieldp1maxx;
                        }
                        cf1Player1 = true;
                        Player1.SendMessage("stoppushing");
                        Player1.transform.position = new Vector3(p2x + Player1.renderer.bounds.size.x / 2.0f, p2y, 0);
                    }
                    else
                    {
                        cf1Player1 = false;
                        if (mode2players)
                        {
                            if (p2x < Fieldp2minx)
                            {
                                p2x = Fieldp2minx;
                            }
                            else if (p2x > Fieldp2maxx)
                            {
                                p2x = Fieldp2maxx;
                            }
                            Player2.SendMessage("stoppushing");
                            Player2.transform.position = new Vector3(p2x - Player2.renderer.bounds.size.x / 2.0f, p2y, 0);
                        }
                    }
                }
            }
        }
    }

    void move2player()
    {
        // Moves Player2 one frame toward a target chosen from the ball's position and speed.
        // Nothing moves until the user's first move in this game.
        if (waitforfirstusermovement) {
            return;
        }

        // When the CPU leads by two or more, about 30 percent of frames are skipped, the ones
        // where Random.value exceeds 0.7. At 1 to 3 the difference is 2, which exceeds 1.
        if ((iScorePlayer2 - iScorePlayer1 > 1) && (UnityEngine.Random.value > 0.7)) {
            return;
        }

        // A Player2 more than half its width past its field's near edge is sent back to a spot one
        // width inside the far edge, at mid height.
        if (Player2.transform.position.x < (Fieldp2minx - Player2.renderer.bounds.size.x / 2.0f))
        {
            cpu_target.x = Fieldp2maxx - Player2.renderer.bounds.size.x;
            cpu_target.y = Fieldp2miny + (Fieldp2maxy - Fieldp2miny) / 2.0f;
        }
        else
        {
            // A ball slower than 10 units per second is chased directly.
            if (Ball.rigidbody2D.velocity.magnitude < 10)
            {
                cpu_target.x = Ball.transform.position.x;
                cpu_target.y = Ball.transform.position.y;
            }
            else if (Ball.transform.position.x < (Fieldp1maxx + Player2.renderer.bounds.size.x))
            {
                // A fast ball still within one player width of Fieldp1's far edge sends Player2 to
                // the far spot, matching the ball's height.
                cpu_target.x = Fieldp2maxx - Player2.renderer.bounds.size.x;
                cpu_target.y = Ball.transform.position.y;
            }
            else if (Ball.transform.position.x > Player2.transform.position.x)
            {
                // A fast ball already past Player2 sends it back to the far spot at mid height.
                // Otherwise Player2 chases the ball.
                cpu_target.x = Fieldp2maxx - Player2.renderer.bounds.size.x;
                cpu_target.y = Fieldp2miny + (Fieldp2maxy - Fieldp2miny) / 2.0f;
            }
            else
            {
                cpu_target.x = Ball.transform.position.x;
                cpu_target.y = Ball.transform.position.y;
            }
        }

        Player2.SendMessage("stoppushing");

        // At 60 frames per second deltaTime is about 0.0167, so a step is about 2.5 units.
        // MoveTowards stops at the target rather than overshooting.
        float step = cpu_speed * Time.deltaTime;
        Player2.transform.position = Vector3.MoveTowards(Player2.transform.position, cpu_target, step);
    }

    /// <summary>
    /// Ends the interstitial wait. The next STATE_INTERSTITIAL_INSIDE frame goes to
    /// gamestateafterinterstitial.
    /// </summary>
    public void UserClosedInterstitial() {
        Interstitialclosed = true;
    }

    /// <summary>
    /// Stops the load timeout, so the state now waits for UserClosedInterstitial.
    /// </summary>
    public void InterstitialReceived() {
        waitingforinterstitial = false;
    }

    /// <summary>
    /// With no ad to show, the wait ends at once on the next frame.
    /// </summary>
    public void InterstitialNotReceived() {
        waitingforinterstitial = false;
        Interstitialclosed = true;
    }

    /// <summary>
    /// Re-enters the store setup so its buttons are rebuilt from the stored flags.
    /// </summary>
    public void RefreshStore() {
        gamestate = STATE_STORE;
    }

    private void printdebug( string txt1 )
    {
        // Text is written only while debugtext is active; otherwise it is dropped.
        if (debugtext.activeSelf)
        {
            debugtext.GetComponent<tk2dTextMesh>().text = txt1;
        }
    }

}
