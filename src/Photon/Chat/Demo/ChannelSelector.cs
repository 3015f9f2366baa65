using Photon.Chat;
using Photon.Chat.Demo;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Photon.Chat.Demo
{
    /// <summary>
    /// Simple script to link a button to a chat channel to join / show.
    /// </summary>
    public class ChannelSelector : MonoBehaviour, IPointerClickHandler // UI.Button is not used directly to allow different handling "on click"
    {
        //Note: "channel" is public and not a property to make sure it gets copied / cloned when instantiating this GO / prefab (without copying name).
        public string Channel; //This must match the channel's name when you join it!

        public void SetChannel(string channel)
        {
            this.Channel = channel;
            // The label is the first Text found in the children.
            this.GetComponentInChildren<Text>().text = this.Channel;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Searches the scene on every click, so an active ChatGui has to exist.
            FindObjectOfType<ChatGui>().ShowChannel(this.Channel);
        }
    }
}
