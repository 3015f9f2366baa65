using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using Photon.Pun;
using TMPro;

namespace Game.UI
{
    /// <summary>
    /// Holds only a name label prefab; Start and Update are empty.
    /// </summary>
    public class PlayerNameViewer : MonoBehaviour
    {
        [SerializeField]TextMeshProUGUI nameViewPrefab;
        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
