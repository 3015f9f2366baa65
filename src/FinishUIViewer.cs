/*
 * Shows the finish panel when the game ends, by subscribing to the finish event of a provider
 * component found on a serialized object; the subscription is tied to this component's lifetime.
 */
using UnityEngine;

using Game.Finish;
using UniRx;

public class FinishUIViewer : MonoBehaviour
{
    [SerializeField] GameObject GameFinishPanel;
    [SerializeField] Realtime.StartSignal startSignal;
    [SerializeField] UnityEngine.GameObject gameFinishJudgeProviderObj;
    IFinishEventProvider finishEventProvider;



    void Start()
    {
        // The assigned object must carry a component implementing IFinishEventProvider; otherwise
        // this yields null and the subscription below throws.
        finishEventProvider = gameFinishJudgeProviderObj.GetComponent<IFinishEventProvider>();

        startSignal.GameStart.Subscribe(_ =>
        {
        });


        finishEventProvider.GameFinishEvent.Subscribe(_ =>
        {
            GameFinishPanel.SetActive(true);
        }).AddTo(this);

    }


}
