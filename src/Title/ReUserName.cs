/*
 * Restores the saved player name into the input field and the Photon nickname at start; setName
 * stores the field's text under name_Key and applies it as the nickname.
 */
using UnityEngine;
using TMPro;
using Photon.Pun;

namespace Title
{
    public class ReUserName : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField cardNameText;

        [SerializeField]
        private string name_Key;
        [SerializeField]
        private string defaultName;

        void Start()
        {
            string prevName = PlayerPrefs.GetString(name_Key,defaultName);
            // When nothing is saved, the field is left as it is, but the nickname still becomes
            // defaultName.
            if (prevName != defaultName)
            {
                cardNameText.text = prevName;
            }
            PhotonNetwork.NickName = prevName;
        }

        public void setName()
        {
            string playerName = cardNameText.text;
            PlayerPrefs.SetString(name_Key, playerName);
            PhotonNetwork.NickName = playerName;
        }

    }
}
