using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
#if PHOTON_UNITY_NETWORKING
    using RealtimeSettings = Photon.Realtime.AppSettings;
#endif

namespace Photon.Chat.Demo
{
    [ExecuteInEditMode]
    public class ChatAppIdCheckerUI : MonoBehaviour
    {
        public Text Description;

        public void Update()
        {
            if (string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat))
            {
                if (this.Description != null)
                {
                    this.Description.text = "<Color=Red>WARNING:</Color>\nPlease setup a Chat AppId in the PhotonServerSettings file.";
                }
            }
            else
            {
                if (this.Description != null)
                {
                    this.Description.text = string.Empty;
                }
            }
        }
    }
}
