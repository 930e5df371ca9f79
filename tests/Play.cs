using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's own scene from an empty world, as a new run of the game,
// with what the stand-ins log captured.
public abstract class Play : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected Play()
    {
        Console.SetOut(log);
        foreach (Type t in typeof(MainGameScript).Assembly.GetTypes())
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
                if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
        Scene.Build();
        Scene.Do("wait 1");
    }

    public void Dispose() { Console.SetOut(console); }

    protected static string Do(params string[] lines)
    {
        string status = null;
        foreach (string l in lines) status = Scene.Do(l);
        return status;
    }

    protected static string Screens(params string[] lines) { return Do(lines).Split(" | ")[0]; }

    protected string Log { get { return log.ToString(); } }
    protected string LogOf(string prefix)
    {
        return string.Join("\n", Array.FindAll(Log.Split('\n'), l => l.StartsWith(prefix)));
    }

    protected void ClearLog() { log.GetStringBuilder().Clear(); }
    protected static GameObject Find(string name) { return GameObject.Find(name); }
    protected static Transform At(string name) { return Find(name).transform; }
    protected static string Sprite(string name) { return Find(name).GetComponent<tk2dBaseSprite>().CurrentSprite.name; }

    // Through the menus to a match, with the team of the given selection button.
    protected static string ToGame(string mode = "game1playerclick", string team = "SelectP1")
    {
        return Do("MainGame startgameclick", "MainGame " + mode, "wait 125", "MainGame chooseplayer " + team, "wait 125");
    }

    // The store answers paid: only the tests do this.
    protected static void Paid(string sku)
    {
        AndroidInAppPurchaseManager.instance.dispatch("on_product_purchased",
            new BillingResult { isSuccess = true, purchase = new GooglePurchaseTemplate { SKU = sku } });
    }
}
