/*
 * Static matching settings: the room size and the custom room property keys under which stage
 * parameters are published and matched.
 */
using UnityEngine;

namespace Realtime{
    public static class MatchingParameter 
    {
        public static byte MaxPlayerNum = 4;//最大何人でやるか
    
        public static float PosChoiceTime = 5;//おのおのの初期ポジションを選ぶ時間

        public static string xLength_key = "xLen";
        public static string yLength_key = "ylen";
        public static string bomNum_key = "bNum";
    }
}
