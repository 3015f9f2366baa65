/*
 * Previews the skill area while the joystick is held: a sprite sits at the player's position plus
 * the stick offset and is scaled by the radius from ISkillrangeRadiusNumProvider. It is hidden on
 * release. The sprite swaps between the usable and unusable images, and canUseSkill is polled on
 * every drag update and on release rather than subscribed to.
 */
using System;
using UnityEngine;
using UniRx;
using Cysharp.Threading.Tasks;

using Game.TouchManager;
using Character;
using Realtime.AddBom;

namespace Realtime.Skill
{
    public class SkillRangeViewer : MonoBehaviour
    {
        [SerializeField]
        private JoyStickInputProvider joystickProvider;
        [SerializeField]
        private SpriteRenderer viewSpriteObj;
        private Transform spriteTrans;
        [SerializeField, Range(0, 10)]
        private float scalesensitivity;
        [SerializeField, Range(-10, 10)]
        private float viewZpos;
        [SerializeField]
        private GameObject skillLimitProviderObj;
        private ISkillStatusProvider skillLimitRateProvider;
        [SerializeField]
        private GameObject ISkillrangeRadiusNumProviderObj;
        private ISkillrangeRadiusNumProvider rangeRadiusProvider;
        private CharactersPosManager characterPosMana;
        [SerializeField]
        private Sprite CanRangeSprite;
        [SerializeField]
        private Sprite cannotRangeSprite;
        /// <summary>
        /// Last seen canUseSkill, so SpriteSet swaps the sprite only when the value changes.
        /// </summary>
        private bool nowCanUseSkill;

        private bool usingJoyStick;


        void Start()
        {
            characterPosMana = Singleton_PunCallBacks<CharactersPosManager>.I;
            skillLimitRateProvider = skillLimitProviderObj.GetComponent<ISkillStatusProvider>();
            rangeRadiusProvider = ISkillrangeRadiusNumProviderObj.GetComponent<ISkillrangeRadiusNumProvider>();
            spriteTrans = viewSpriteObj.transform;
            nowCanUseSkill = skillLimitRateProvider.canUseSkill;
            // nowCanUseSkill was just copied from the provider, so this call changes nothing; the
            // sprite first swaps on a later change.
            SpriteSet();
            //ジョイスティックが持たれてる時
            joystickProvider.FingerPosUpdater.Subscribe(diffPos =>
            {
                if (!usingJoyStick)
                {
                    // Shows the preview only on the first drag update after a release, not on each
                    // update.
                    usingJoyStick = true;
                    viewSpriteObj.gameObject.SetActive(true);

                }
                SpriteSet();
                var pos = (Vector3)(Vector2)characterPosMana.GetNowMyPosition();
                pos += (Vector3)diffPos;
                pos.z = viewZpos;
                // The radius is scaled for display; for example, radius 4 with scalesensitivity
                // 0.5 gives scale 2 in x and y, while z stays 1.
                var scalenum = rangeRadiusProvider.getSkillRangeRadius(diffPos) * scalesensitivity;
                var scale = new Vector3(scalenum, scalenum, 1);
                spriteTrans.position = pos;
                spriteTrans.localScale = scale;
          　　}).AddTo(this);
            //ジョイスティックが離されたとき
            joystickProvider.FingerOutToMassDiff.Subscribe(_ =>
            {
                usingJoyStick = false;
                // Hidden on release whether or not the skill fired.
                viewSpriteObj.gameObject.SetActive(false);
                SpriteSet();
            }).AddTo(this);
        }

        private void SpriteSet()
        {
            if (nowCanUseSkill != skillLimitRateProvider.canUseSkill)
            {
                nowCanUseSkill = skillLimitRateProvider.canUseSkill;
                if (nowCanUseSkill)
                {
                    viewSpriteObj.sprite = CanRangeSprite;
                }
                else
                {
                    viewSpriteObj.sprite = cannotRangeSprite;
                }
            }
        }

　　　　void Update()
        {
        }
    }
}
