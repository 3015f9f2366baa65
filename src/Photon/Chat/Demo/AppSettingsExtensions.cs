using Photon.Chat;
using Photon.Chat.Demo;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
#if PHOTON_UNITY_NETWORKING
    using RealtimeSettings = Photon.Realtime.AppSettings;
#endif

namespace Photon.Chat.Demo
{
    public static class AppSettingsExtensions
    {
        public static ChatAppSettings GetChatSettings(this RealtimeSettings appSettings)
        {
            return new ChatAppSettings
            {
                AppIdChat = appSettings.AppIdChat,
                AppVersion = appSettings.AppVersion,
                FixedRegion = appSettings.IsBestRegion ? null : appSettings.FixedRegion,
                NetworkLogging = appSettings.NetworkLogging,
                Protocol = appSettings.Protocol,
                EnableProtocolFallback = appSettings.EnableProtocolFallback,
                Server = appSettings.IsDefaultNameServer ? null : appSettings.Server,
                Port = (ushort)appSettings.Port
            };
        }
    }
}
