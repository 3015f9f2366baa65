using UnityEngine;

namespace Realtime
{
public static class  GameJudgeParamater
{
    public static float MaxFillCellRate = 85f;//この割合以上陣地を広げたら終了
    public static int MaxGameTime = 10;//ゲーム時間
    public static float fewSecondFinish = 10;//これ以下ならシータイムスタート
}
}
