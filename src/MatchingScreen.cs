/*
 * Shows the matching screen while a room fills. The status line shows matchingText with the
 * current and maximum player counts, starting at 1 before any list update arrives. A timer
 * animates a loading text, and when Matching reports completion the screen slides away and is
 * deactivated.
 */
using System;
using UnityEngine;
using UniRx;
using Realtime;
using TMPro;
using DG.Tweening;


public class MatchingScreen : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI statusText;

    [SerializeField] private string matchingText="マッチング中";
    [SerializeField] private GameObject matchingScreenObj;
    [SerializeField] private TextMeshProUGUI matchingLoadAnime;

    [SerializeField] private string matchingLoadAnimeText;


    [SerializeField] private Matching matchingMana;

    void Start()
    {
        matchingScreenObj.SetActive(true);


        statusText.text=string.Format("{0}(1/{1})",matchingText,MatchingParameter.MaxPlayerNum);
       
        

        Observable.Interval(TimeSpan.FromMilliseconds(300)).Subscribe(
            _ =>
            {

                // Each 300 ms tick shows one more character from the end of matchingLoadAnimeText;
                // once all are shown the index is -1 and it wraps to the last character. With
                // "...", an empty text gives ".", then "..", then "...", then "." again.
                int startIndex=matchingLoadAnimeText.Length-matchingLoadAnime.text.Length-1;
                if(startIndex==-1)startIndex=matchingLoadAnimeText.Length-1;

                matchingLoadAnime.text = matchingLoadAnimeText.Substring(startIndex);

            }).AddTo(this);



        PlayersManager.I.PlayerlistUpdate.Subscribe(
            (players) =>
            {
                statusText.text=string.Format("{0}({1}/{2})",matchingText,players.Count,MatchingParameter.MaxPlayerNum);
                
            }).AddTo(this);

        matchingMana.MatchingComplete.Subscribe(
            _ =>
            {
                matchingScreenObj.transform.DOLocalMoveX(1000, 1.5f).SetRelative().OnComplete(() => matchingScreenObj.SetActive(false));
            }).AddTo(this);
    }

   
    void Update()
    {
        
    }
}
