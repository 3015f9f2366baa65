/*
 * Shows the skill gauge: each rate tweens the fill image, and when the rate first reaches 1 it
 * shows the full marker and pulses the handle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Cysharp.Threading.Tasks;

using Realtime.AddBom;

namespace Realtime.Skill
{
    public class SkillLimitGageViewer : MonoBehaviour
    {
        [SerializeField]
        private GameObject skillLimitProviderObj;
        [SerializeField]
        private Image SkillGageImage;
        [SerializeField]
        private RectTransform Handle;
        [SerializeField]
        private GameObject fullSkillSprite;
        [SerializeField, Range(1, 5)]
        private float scaleUpRate;
        private Vector2 firstHandleSize;

        private ISkillStatusProvider skillLimitRateProvider;

        private bool fullSkillView;


        void Start()
        {
      　　　　skillLimitRateProvider = skillLimitProviderObj.GetComponent<ISkillStatusProvider>();
            firstHandleSize = Handle.sizeDelta;
            skillLimitRateProvider.SkillGageRateProvider.Subscribe(skillRate =>
            {
                SkillGageImage.DOFillAmount(skillRate, 0.5f);
                // Acts only when the rate crosses 1. Rates of 0.9, 1.05 and 1.1 show the marker
                // once, at 1.05, and a later 0 hides it.
                if ((skillRate >= 1) != fullSkillView){
                    fullSkillView = !fullSkillView;
                    fullSkillSprite.SetActive(fullSkillView);
                    if (fullSkillView){
                        // Grows the handle to scaleUpRate times its starting size and back, half a
                        // second each way.
                        DOTween.Sequence()
                            .Append(Handle.DOSizeDelta(firstHandleSize * scaleUpRate, 0.5f))
                            .Append(Handle.DOSizeDelta(firstHandleSize, 0.5f));
                    }
                }
            }).AddTo(this);
        }
    }
}
