/*
 * Shows the assigned panel whenever the Matching component signals a disconnect.
 */
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;

namespace Game.UI
{
    public class DisConnectErrorUI : MonoBehaviour
    {
        [SerializeField] GameObject disConectUI;
        [SerializeField] Realtime.Matching matching;
        // Start is called before the first frame update
        void Start()
        {
            matching.DisConnect
            .Subscribe(_ =>
            {
                Debug.Log("disConnectパネル表示");
                disConectUI.SetActive(true);
            })
            .AddTo(this);
        }

    }
}
