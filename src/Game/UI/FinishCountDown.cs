/*
 * Shows a whole-second countdown after the finish provider announces how many seconds are left. It
 * then replaces the number with FinishViewText when the count reaches zero.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using TMPro;
using System;

namespace Game.UI
{
    public class FinishCountDown : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI countText;
        [SerializeField] string FinishViewText;
        [SerializeField] GameObject finishEventProviderObj;
        Game.Finish.IFinishEventProvider finishEventProvider;

        int timeLeft;
        IDisposable disposable_CountTimer;
        // Start is called before the first frame update
        void Start()
        {
            finishEventProvider = finishEventProviderObj.GetComponent<Game.Finish.IFinishEventProvider>();
            countText.text = "";

            finishEventProvider.AfterFewSecondsFinish
            .Subscribe(secondLater =>
                {
                    // Flooring drops the fraction: 3.7 seconds shows 3, then 2, 1 and 0 at
                    // one-second steps, and 0 is at once replaced by FinishViewText.
                    timeLeft = (int)Mathf.Floor(secondLater);
                    countText.text = timeLeft.ToString();
                    // Each emission starts a new one-second interval and overwrites the stored
                    // handle.
                    disposable_CountTimer = Observable.Interval(TimeSpan.FromSeconds(1))
                    .Subscribe(_ =>
                    {
                        timeLeft--;
                        countText.text = timeLeft.ToString();
                        // Checked after the decrement, so a starting value of 0 or less ends on
                        // the first tick.
                        if (timeLeft <= 0)
                        {
                            countText.text = FinishViewText;
                            disposable_CountTimer.Dispose();

                        }

                    })
                    .AddTo(this);

                })
            .AddTo(this);
        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
