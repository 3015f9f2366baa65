using System;
using System.IO;
using System.Linq;
using Host;
using Photon.Pun;
using Realtime;
using UnityEngine;
using Xunit;

// The frame loop, Photon's stand-in and the game's singletons are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of the tests: a fresh frame loop and server, the host's own scenes and commands, the
    /// printed lines captured, and no exception left in the frame loop at the end.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected GameHost Host;
        protected readonly StringWriter Output = new StringWriter();
        readonly TextWriter console = Console.Out;
        readonly string prefs = Path.Combine(Path.GetTempPath(), $"prefs-{Guid.NewGuid():N}.txt");

        protected GameTest()
        {
            FrameLoop.Reset();
            PhotonNetwork.ResetStandIn();
            UnityEngine.Random.InitState(7);
            PlayerPrefs.FilePath = prefs;
            MatchingParameter.MaxPlayerNum = 4;
            Console.SetOut(Output);
        }

        protected void Open(bool mobile = false, bool rateJudge = false) => Host = new GameHost(mobile, rateJudge);

        /// <summary>Runs host commands; returns what they printed besides the log.</summary>
        protected string Run(params string[] lines) => string.Concat(lines.Select(l => Host.Execute(l)));

        /// <summary>
        /// From the title to a started 4-player game against bots, the player's start at (x, y).
        /// </summary>
        protected void StartBotGame(int x = 11, int y = 11, bool mobile = false, bool rateJudge = false)
        {
            Open(mobile, rateJudge);
            Run("play 4", "wait 7", $"click {x} {y}", "wait 15");
            Assert.True(StartSignal.I.Started);
        }

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        protected static PlayerM Me => PlayersManager.I.GetMyPlayerM;

        public void Dispose()
        {
            Console.SetOut(console);
            File.Delete(prefs);
            Assert.Empty(FrameLoop.Errors);
        }
    }
}
