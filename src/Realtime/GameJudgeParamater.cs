/*
 * Static, writable settings for judging a match's end: fill ratio, game length and a final-phase
 * threshold.
 */
using UnityEngine;

namespace Realtime
{
public static class  GameJudgeParamater
{
    public static float MaxFillCellRate = 0.85f;//この割合(0~1)以上陣地を広げたら終了
    public static int MaxGameTime = 10;//ゲーム時間
    public static float fewSecondFinish = 10;//これ以下ならシータイムスタート
}
}
