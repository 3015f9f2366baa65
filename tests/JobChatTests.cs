/*
 * Checks two links to the network layer. A bomb layout written into the current room reads back
 * unchanged. The chat demo shows its channel and builds its chat settings from the app settings,
 * and its app id warning is gone once a chat id is set.
 */
using Photon.Chat.Demo;
using Photon.Pun;
using Realtime;
using StageControl;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class JobChatTests : JobTest
    {
        [Fact]
        public void RoomBombLayoutReadsBackAsSet()
        {
            Open();
            Run("play 4", "wait 1");
            // The layout is generated around one start at (3, 4), so the round trip carries a real
            // field of bombs.
            var layout = new StageValueDatas(StageParameter.xLength, StageParameter.yLength, StageParameter.bomNum, new[] { new Vector2Int(3, 4) }).BomPos;
            PhotonNetwork.CurrentRoom.OnlineBomSet(layout);
            Assert.Equal(layout, PhotonNetwork.CurrentRoom.GetBomPos());
        }

        [Fact]
        public void ChatSettingsChannelButtonAndAppIdWarning()
        {
            Open();
            Run("load ChatDemo", "channel general");
            Assert.Equal("general", Find<ChatGui>().ShownChannel);
            Assert.Contains("Label: general", Look());
            Assert.Contains("AppIdWarning: <Color=Red>WARNING:</Color>", Look());

            var settings = PhotonNetwork.PhotonServerSettings.AppSettings;
            (settings.AppIdChat, settings.AppVersion, settings.FixedRegion, settings.Port) = ("chat-id", "1.2", "eu", 5058);
            var chat = settings.GetChatSettings();
            // App id, version, region and port carry over, with the port narrowed to ushort, while
            // Server stays null.
            Assert.Equal(("chat-id", "1.2", "eu", null, (ushort)5058), (chat.AppIdChat, chat.AppVersion, chat.FixedRegion, chat.Server, chat.Port));
            // Protocol and logging follow the app settings, and protocol fallback is switched on.
            Assert.Equal((settings.Protocol, settings.NetworkLogging, true), (chat.Protocol, chat.NetworkLogging, chat.EnableProtocolFallback));
            Run("wait 0.1");
            Assert.DoesNotContain("AppIdWarning", Look());
        }
    }
}
