/*
 * Shows a countdown panel while start positions are chosen: ChooseTimeStart opens it and starts a
 * one-second interval timer, and ChooseTimeEnd disposes that timer and hides the panel.
 */
using System;
using UniRx;
using UnityEngine;
using TMPro;
namespace Realtime
{
public class ChoosingPanel : MonoBehaviour
{
    [SerializeField] GameObject choosingPnaelObj;
    [SerializeField] ChoosingStartPos choosingPosMana;
    [SerializeField] TextMeshProUGUI panelText;
    [SerializeField] string viewText;
    private int viewTime;
    IDisposable timer;
    void Start()
    {
        
        choosingPosMana.ChooseTimeStart.Subscribe(milliSecond => 
            {
                // Integer division drops the remainder: 9800 ms gives 9, and the first tick a
                // second later shows 8.
                viewTime = milliSecond/1000;
                choosingPnaelObj.SetActive(true);
                timer = Observable.Interval(TimeSpan.FromSeconds(1))
                .Subscribe(_ => 
                {
                    viewTime --;
                    panelText.text = $"{viewText}({viewTime})";
                });
            }).AddTo(this);

        choosingPosMana.ChooseTimeEnd.Subscribe(_ => 
        {
            timer.Dispose();
            choosingPnaelObj.SetActive(false);
        }).AddTo(this);
    }
}

}
