// The start: builds the scene, then plays it from typed input, one command a line (see README.md).
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene.Build();
        Console.WriteLine(Scene.Do("wait 1"));
        string line;
        while (Engine.Running && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(Scene.Do(line));
        }
    }
}
