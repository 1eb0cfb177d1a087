using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using _Scripts;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts as a fresh install with its own prefs file, its input typed into the console
    /// and the console's output kept.
    /// </summary>
    public abstract class Fresh : IDisposable
    {
        protected readonly StringWriter Output = new StringWriter();

        protected Fresh()
        {
            PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
            UnityPurchasing.Paid = false;
            Console.SetOut(Output);
            Type("");
            Restart();
        }

        protected static void Type(string lines)
        {
            Console.SetIn(new StringReader(lines));
        }

        /// <summary>
        /// Quits the program: what is kept is what the prefs file holds.
        /// </summary>
        protected static void Restart()
        {
            Engine.Reset();
            SoundManager.Instance = null;
            PlayerPrefs.Path = PlayerPrefs.Path;
        }

        /// <summary>
        /// Types each line into the start; each must name a click of the scene on screen.
        /// </summary>
        protected static void Click(params string[] lines)
        {
            foreach (var line in lines)
            {
                Assert.True(Program.Click(line), line);
            }
        }

        /// <summary>
        /// The line of the printed screen that shows the named object, or null when it is hidden.
        /// </summary>
        protected string Line(string name)
        {
            Output.GetStringBuilder().Clear();
            Program.PrintScreen();
            return Output.ToString().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l == name || l.StartsWith(name + ":") || l.StartsWith(name + " ("));
        }

        public void Dispose()
        {
            File.Delete(PlayerPrefs.Path);
        }
    }
}
