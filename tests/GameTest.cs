using System;
using System.IO;
using System.Linq;
using Crusher.Core;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts from an empty PlayerPrefs file and a fresh scene built by the example's own
    /// code, and drives it with the host's commands.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string PrefsPath = Path.Combine(Path.GetTempPath(), $"crusher-test-{Guid.NewGuid():N}.json");
        protected readonly StringWriter Output = new StringWriter();
        protected SceneBuilder Scene;
        protected Host Host;

        protected Player Player => Scene.Player;

        protected GameTest()
        {
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Environment.SetEnvironmentVariable("CRUSHER_PLAYERPREFS", PrefsPath);
            UnityEngine.Random.InitState(7);
            Start();
        }

        /// <summary>
        /// Builds the scene and runs its first frame, as the example's start does.
        /// </summary>
        protected void Start()
        {
            Scene = SceneBuilder.Build();
            Engine.Frame();
            Host = new Host(Scene, Output);
        }

        /// <summary>
        /// Runs commands and returns what they printed.
        /// </summary>
        protected string Run(params string[] commands)
        {
            Output.GetStringBuilder().Clear();
            foreach (var command in commands)
            {
                Host.Execute(command);
            }
            return Output.ToString();
        }

        protected GameObject Find(string name) => Host.Find(name);

        protected T Get<T>(string name) where T : Component => Find(name).GetComponent<T>();

        public void Dispose()
        {
            File.Delete(PrefsPath);
        }
    }
}
