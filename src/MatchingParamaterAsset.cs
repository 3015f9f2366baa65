using Realtime;
using UnityEngine;

//モードごとのマッチングの設定
public class MatchingParamaterAsset : ScriptableObject
{
    [SerializeField, Range(2, 4)] private byte maxPlayerNum = 4;//何人でやるか

    //MatchingParameter に反映する
    public void setParameters()
    {
        MatchingParameter.MaxPlayerNum = maxPlayerNum;
    }
}
