/*
 * Works out where a skill throw places bombs: cells around the player's position, shifted by the
 * joystick offset, within a radius that grows with the offset's squared length, then thinned at
 * random to at most AddBomNum cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Cysharp.Threading.Tasks;
using StageControl;
using Character;
using Realtime.Skill;

namespace Realtime.AddBom
{
    public class AddBomPosesProvider : MonoBehaviour ,IAddBomPosesProvider, ISkillrangeRadiusNumProvider 
    {
        [SerializeField]
        private int AddBomNum;
        [SerializeField]
        private float skillRangeSensitivity;

        [SerializeField]
        private float skillRange_Min;
        [SerializeField]
        private float skillRange_Max;


        private CharactersPosManager charaPosInfoProvide;
        private Subject<List<Vector2Int>> addBomPoses = new Subject<List<Vector2Int>>();
        /// <summary>
        /// Reused for every call and returned as is, so a caller must copy it before the next
        /// GetAddBomPos call clears it.
        /// </summary>
        private List<Vector2Int> addBomPosesResult_Cash = new List<Vector2Int>(32);
        public IObservable<List<Vector2Int>> AddBomPosesEvent{get { return addBomPoses; }}


        void Start()
        {
            charaPosInfoProvide = Singleton_PunCallBacks<CharactersPosManager>.I;
        }

        public List<Vector2Int> GetAddBomPos(Vector2Int diffPos)
        {
            addBomPosesResult_Cash.Clear();

            var pos = charaPosInfoProvide.GetNowMyPosition();
            // The radius is truncated to an int, so 3.9 gives offsets for radius 3; offsets that
            // fall off the stage are dropped by therePos.
            var emissionPoss = TouchMath.emissionMass((int)getSkillRangeRadius(diffPos));
            foreach (var emissionPos in emissionPoss)
            {
                var radiusPos = pos + emissionPos + diffPos;
                if (TouchMath.therePos(radiusPos))
                {
                    //周辺マスに渡すデータ追加
                    addBomPosesResult_Cash.Add(radiusPos);
                }
            }
            //ランダムでAddBomNumの個数分にデータを絞り、return
            // Removes random cells until at most AddBomNum remain, for example 12 candidates with
            // AddBomNum 5 take 7 removals.
            while (addBomPosesResult_Cash.Count > AddBomNum){
                var addBomID = UnityEngine.Random.Range(0, addBomPosesResult_Cash.Count);
                addBomPosesResult_Cash.RemoveAt(addBomID);
            }
            return addBomPosesResult_Cash;
        }

        public float getSkillRangeRadius(Vector2 diffPos)
        {
            // Squared length times skillRangeSensitivity, clamped to the min and max. For example,
            // offset (3, 4) gives 25, sensitivity 0.2 makes it 5, and a max of 4 returns 4.
            var newRange = diffPos.sqrMagnitude * skillRangeSensitivity;
            if (newRange < skillRange_Min)
            {
                newRange = skillRange_Min;
            }
            if (newRange > skillRange_Max)
            {
                newRange = skillRange_Max;
            }
            Debug.Log("半径" + newRange);
            return newRange;
        }
    }
}
