/*
 * Fills a skill gauge from territory updates. When the stick is released while the gauge is full,
 * it fires DoAddBomEvent with the joystick offset and then empties the gauge.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Cysharp.Threading.Tasks;
using Game.TouchManager;
using Realtime.AddBom;

namespace Realtime.Skill
{
    public class AddBomInputLimiter : MonoBehaviour, ISkillStatusProvider
    {

        [SerializeField]
        private JoyStickInputProvider joystickInputProvider;
        [SerializeField, Range(1, 50)]
        private int OpenCellNumLimit = 20;
        private TerritoryManager territoryMana;
        private int OpenCellNum;
        /// <summary>
        /// Not capped, so a count past the limit gives more than 1; for example 22 of 20 is 1.1.
        /// </summary>
        public float skillGageRate { get { return (float)OpenCellNum / OpenCellNumLimit; } }
        public bool canUseSkill{get; private set;}
        Subject<Vector2Int> doAddBomProvider = new Subject<Vector2Int>();
        Subject<float> skillGageRateProvider = new Subject<float>();
        public IObservable<Vector2Int> DoAddBomEvent{get {return doAddBomProvider;} }
        public IObservable<float> SkillGageRateProvider { get { return skillGageRateProvider; } }


        void Start()
        {
            territoryMana = Singleton<TerritoryManager>.I;
            //自分のコマが変わったらゲージを加算
            territoryMana.TerritoryUpdate.Subscribe(_ =>
            {
                // A territory update adds 1 if GetBeforeGetMyCellNum is above 0 and 3 more if it
                // is above 4, so 5 cells add 4. With a limit of 20, five such updates fill the
                // gauge.
                if (territoryMana.GetBeforeGetMyCellNum() > 0)
                {
                    OpenCellNum += 1;
                }
                if (territoryMana.GetBeforeGetMyCellNum() > 4)
                {
                    OpenCellNum += 3;
                }
                UpdateGageRate();
            }).AddTo(this);


            //スキルが使える状態ならジョイスティックを離した時にスキルを発動
            joystickInputProvider.FingerOutToMassDiff.Subscribe(diffPos =>
            {
                if (canUseSkill){
                    // The flag and count are reset before OnNext so subscribers see the spent
                    // state; canUseSkill is cleared only here.
                    canUseSkill = false;
                    OpenCellNum = 0;

                    doAddBomProvider.OnNext(diffPos);
                    UpdateGageRate();
                }
            }).AddTo(this);
        }

        private void UpdateGageRate()
        {
            if (OpenCellNum >= OpenCellNumLimit){
                canUseSkill = true;
            }
            skillGageRateProvider.OnNext(skillGageRate);
        }
    }
}
