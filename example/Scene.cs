// The engine's part of the start: builds the scene that the game's scripts expect (art is blank,
// a sprite is only its name), and plays it one typed command at a time.
using System;
using System.Linq;
using UnityEngine;

public static class Scene
{
    static readonly string[] Screens = { "P1", "P2", "P3", "P4", "P5", "P6", "P7", "P8", "P9", "P0" };

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        GameObject g = new GameObject(name);
        g.transform.position = new Vector3(x, y, 0);
        if (parent != null) g.transform.parent = parent.transform;
        return g;
    }

    static GameObject Box(string name, GameObject parent, float x, float y, float w, float h, bool trigger = false)
    {
        GameObject g = Make(name, parent, x, y);
        Collider c = g.AddComponent<Collider>();
        c.size = new Vector3(w, h, 0);
        c.isTrigger = trigger;
        return g;
    }

    static T With<T>(string name, GameObject parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    static GameObject Button(string name, GameObject parent, string sprite)
    {
        GameObject g = Make(name, parent);
        g.AddComponent<tk2dUIItem>();
        g.AddComponent<tk2dSlicedSprite>().SetSprite(sprite);
        return g;
    }

    static GameObject Player(string name, GameObject parent, float x, GameObject ball)
    {
        GameObject g = Box(name, parent, x, 0, 60, 60);
        g.AddComponent<Renderer>().size = new Vector3(60, 60, 0);
        g.AddComponent<AudioSource>();
        g.AddComponent<tk2dSpriteAnimator>();
        playermovement p = g.AddComponent<playermovement>();
        p.ball = ball;
        p.kicksound = new AudioClip("kick");
        return g;
    }

    // Starts from an empty world and builds the scene: Screen 960 x 640, the camera at (0, 0, -10).
    public static GameObject Build()
    {
        Engine.Reset();
        Screen.width = 960;
        Screen.height = 640;
        GameObject camera = Make("Main Camera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();

        GameObject[] p = Screens.Select(n => Make(n)).ToArray();
        GameObject logo = Make("Logo", p[0]);
        logo.AddComponent<Renderer>().size = new Vector3(300, 100, 0);
        logo.AddComponent<XScaleModifayer>().XMaxSize = 40;

        GameObject mainGame = Make("MainGame");
        MainGameScript m = mainGame.AddComponent<MainGameScript>();
        m.P1 = p[0]; m.P2 = p[1]; m.P3 = p[2]; m.P4 = p[3]; m.P5 = p[4];
        m.P6 = p[5]; m.P7 = p[6]; m.P8 = p[7]; m.P9 = p[8]; m.P0 = p[9];

        m.debugtext = Make("debugtext");
        m.debugtext.AddComponent<tk2dTextMesh>();
        m.debugtext.SetActive(false);

        m.MusicManager = Make("MusicManager");
        AudioSource source = m.MusicManager.AddComponent<AudioSource>();
        MusicManager music = m.MusicManager.AddComponent<MusicManager>();
        music.GameTheme = new AudioClip("GameTheme");
        music.MenuTheme = new AudioClip("MenuTheme");
        source.clip = music.MenuTheme;
        source.Play(); // plays on awake

        GameObject game = p[4];
        m.Ball = Box("Ball", game, 0, 0, 30, 30);
        m.Player1 = Player("Player1", game, -300, m.Ball);
        m.Player2 = Player("Player2", game, 300, m.Ball);
        m.Score1 = With<tk2dSprite>("Score1", game).gameObject;
        m.Score2 = With<tk2dSprite>("Score2", game).gameObject;

        m.ScoreGUI = Make("ScoreGUI", game);
        m.ScoreGUI.AddComponent<AudioSource>();
        GuiManager gui = m.ScoreGUI.AddComponent<GuiManager>();
        gui.MainGame = mainGame;
        gui.Ball = m.Ball;
        gui.Player1 = m.Player1;
        gui.Player2 = m.Player2;
        gui.goalscore = Make("GoalScore", game);
        gui.goalsound = new AudioClip("goal");
        gui.ScoreTextP1 = With<tk2dTextMesh>("ScoreTextP1", game);
        gui.ScoreTextP2 = With<tk2dTextMesh>("ScoreTextP2", game);

        m.Ball.AddComponent<AudioSource>();
        m.Ball.AddComponent<Rigidbody2D>();
        ballmovement ball = m.Ball.AddComponent<ballmovement>();
        ball.Player1 = m.Player1;
        ball.Player2 = m.Player2;
        ball.mainGUI = m.ScoreGUI;
        ball.ballhitsound = new AudioClip("ballhit");

        m.Fieldp1 = Box("Fieldp1", game, -240, 0, 480, 560, true);
        m.Fieldp2 = Box("Fieldp2", game, 240, 0, 480, 560, true);
        m.PauseButton = Box("PauseButton", game, 0, 290, 60, 60, true);
        Box("GOALP1", game, 470, 0, 20, 200);
        Box("GOALP2", game, -470, 0, 20, 200);
        // The table's sides: along the top and the bottom of the play fields, and at each end above and below its goal.
        Box("SideTop", game, 0, 300, 1000, 40);
        Box("SideBottom", game, 0, -300, 1000, 40);
        foreach (float x in new[] { -480f, 480f })
            foreach (float y in new[] { -190f, 190f })
                Box("SideEnd", game, x, y, 40, 180);
        game.AddComponent<P5>().GuiP5 = m.ScoreGUI;

        m.PauseP1 = With<tk2dSprite>("PauseP1", p[6]).gameObject;
        m.PauseP2 = With<tk2dSprite>("PauseP2", p[6]).gameObject;
        m.ScoreP1 = With<tk2dSprite>("ScoreP1", p[5]).gameObject;
        m.ScoreP2 = With<tk2dSprite>("ScoreP2", p[5]).gameObject;
        m.ScoreP1Text = With<tk2dTextMesh>("ScoreP1Text", p[5]).gameObject;
        m.ScoreP2Text = With<tk2dTextMesh>("ScoreP2Text", p[5]).gameObject;

        m.SelectP1 = Button("SelectP1", p[2], "btn_indios");
        m.SelectP2 = Button("SelectP2", p[2], "btn_vikingos");
        m.SelectPackA = Button("SelectPackA", p[2], "btn_pack1_comprame");
        m.SelectPackB = Button("SelectPackB", p[2], "btn_pack2_comprame");

        GameObject store = p[3];
        m.Store_Button1 = Make("Store_Button1", store);
        m.Store_Purchased1 = Make("Store_Purchased1", store);
        m.Store_Button2 = Make("Store_Button2", store);
        m.Store_Purchased2 = Make("Store_Purchased2", store);
        m.Store_Button3 = Make("Store_Button3", store);
        m.Store_Purchased3 = Make("Store_Purchased3", store);
        m.Store_interfaz = Make("Store_interfaz", store);
        m.Store_infopack1 = Make("Store_infopack1", store);
        m.Store_infopack2 = Make("Store_infopack2", store);
        m.Store_infopack_backbtn = Make("Store_infopack_backbtn", store);
        m.Store_RestorePurchases = Make("Store_RestorePurchases", store);
        m.Store_infopack1.SetActive(false);
        m.Store_infopack2.SetActive(false);
        m.Store_infopack_backbtn.SetActive(false);

        Make("MobusiListener").AddComponent<MobusiListenerScript>().MainGame = mainGame;
        return mainGame;
    }

    static tk2dUIItem ButtonNamed(string name)
    {
        GameObject g = GameObject.Find(name) ?? new GameObject(name);
        return g.GetComponent<tk2dUIItem>() ?? g.AddComponent<tk2dUIItem>();
    }

    // Runs one typed command, then plays its frames; gives the status line.
    public static string Do(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) w = new[] { "wait", "1" };
        int frames = 1;
        if (w[0] == "wait") frames = int.Parse(w[1]);
        else if (w[0] == "release") Input.touches = new Touch[0];
        else if (w[0] == "touch")
        {
            Input.touches = Enumerable.Range(0, (w.Length - 1) / 2).Select(i => new Touch
            {
                fingerId = i,
                position = new Vector2(float.Parse(w[1 + 2 * i]), float.Parse(w[2 + 2 * i]))
            }).ToArray();
        }
        else GameObject.Find(w[0]).SendMessage(w[1], w.Length > 2 ? ButtonNamed(w[2]) : null);
        for (int i = 0; i < frames && Engine.Running; i++) Engine.Frame();
        return Status();
    }

    static string At(string name)
    {
        Vector3 p = GameObject.Find(name).transform.position;
        return name + " " + (int)Math.Round(p.x) + " " + (int)Math.Round(p.y);
    }

    // The active screens and the score; while the game screen shows, where the ball and the players are.
    public static string Status()
    {
        string screens = string.Join(" ", Screens.Where(n => GameObject.Find(n).activeSelf));
        string status = "screens: " + screens + " | score " + GameObject.Find("ScoreTextP1").GetComponent<tk2dTextMesh>().text
            + " - " + GameObject.Find("ScoreTextP2").GetComponent<tk2dTextMesh>().text;
        if (GameObject.Find("P5").activeSelf) status += " | " + At("Ball") + ", " + At("Player1") + ", " + At("Player2");
        return status;
    }
}
