/*
 * Plays a short-lived effect sprite at each position the TerritoryManager's StepBom stream
 * reports, placing it at a fixed z depth. Sprites cycle between an active list and a hidden pool,
 * so a new instance is created only when no hidden sprite is left, and none is ever destroyed
 * here. A timer per effect moves its sprite back to the pool after ViewBomTime seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Assertions;
using Realtime;
using System;
using UniRx;

namespace StageControl
{
    public class BomEffectView : MonoBehaviour
    {
        [SerializeField, Range(0.1f, 5)] float ViewBomTime;
        [SerializeField, Range(-10, 10)] float viewBomZpos;
        [SerializeField] SpriteRenderer bomSprite;
        [SerializeField] TerritoryManager territoryMana;

        List<SpriteRenderer> BomSprites_active = new List<SpriteRenderer>(16);
        List<SpriteRenderer> BomSprites_hide = new List<SpriteRenderer>(16);


        private void Start()
        {
            territoryMana.StepBom.Subscribe(bomPos =>
            {
                var viewPos = new Vector3(bomPos.x, bomPos.y, viewBomZpos);

                SpriteRenderer useObj;
                // Reuses the first hidden sprite when one exists, so at most as many sprites exist
                // as effects that were visible at once.
                if (BomSprites_hide.Any())
                {
                    useObj = BomSprites_hide[0];
                    BomSprites_hide.Remove(useObj);
                }
                else
                {
                    useObj = Instantiate(bomSprite);
                }


                BomSprites_active.Add(useObj);
                useObj.gameObject.SetActive(true);
                useObj.transform.position = viewPos;


                // ViewBomTime is in seconds; 0.5 gives a 500 ms timer. The timer is tied to this
                // component, so it stops firing once the component is destroyed.
                Observable.Timer(TimeSpan.FromMilliseconds(1000 * ViewBomTime)).Subscribe(_ =>
                {
                    BomSprites_hide.Add(useObj);
                    BomSprites_active.Remove(useObj);
                    useObj.gameObject.SetActive(false);
                }).AddTo(this);




            }).AddTo(this);
        }


    }



}
