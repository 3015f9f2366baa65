using System.Linq;
using Character;
using Host;
using Realtime;
using StageControl;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>What the job tests read off the host: panels, the board as `look` prints it, owners.</summary>
    public abstract class JobTest : GameTest
    {
        protected static string Look() => GameHost.Look();

        protected static string Panels() => Look().Split('\n').First(l => l.StartsWith("panels:"));

        /// <summary>The camera line and the board rows of `look`.</summary>
        protected static string Board() => Look().Split("panels:")[0];

        /// <summary>The character `look` prints for cell x,y (line 0 is the camera, then the top row).</summary>
        protected static char Cell(int x, int y, string board = null) => (board ?? Board()).Split('\n')[StageParameter.yLength - y][x];

        protected static PlayerM Owner(int x, int y) => TerritoryManager.I.territoryPlayerDate[x, y];

        protected static bool Mine(int x, int y) => Owner(x, y)?.Id == Me.Id;

        protected static Vector2Int MyPos => CharactersPosManager.I.GetNowMyPosition();

        protected static StageValueDatas Stage => Find<StageValueControl>().StageValueDatas;

        /// <summary>A 4-player bot game just started (StartBotGame waits longer), start at 11,11.</summary>
        protected void StartJustNow()
        {
            Open();
            Run("play 4", "wait 7", "click 11 11", "wait 3.5");
            Assert.True(StartSignal.I.Started);
        }

        /// <summary>Presses each key (w, a, s, d) and lets its move end.</summary>
        protected void Move(string keys)
        {
            foreach (var key in keys) Run($"key {key}", "wait 0.7");
        }
    }
}
