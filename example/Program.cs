using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Plays Unity's part: loads the game data, builds the scene, then runs the typed commands.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var scene = SceneBuilder.Build();
            Engine.Frame();
            var host = new Host(scene, Console.Out);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!host.Execute(line))
                {
                    return;
                }
            }
            host.Execute("quit");
        }
    }
}
