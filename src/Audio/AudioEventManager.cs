/*
 * Turns gameplay events into sound effects: Start looks up the skill status provider on the
 * joystick limiter object, then subscribes to flag set and removal, the local character's moves,
 * stepping on a bomb, territory updates and skill use, each playing one clip through the shared
 * DoAudioManager. A territory update plays at most one clip, however many cells it opens.
 */
using Photon.Pun;
using Realtime;
using RPC;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Audio
{
    public class AudioEventManager : MonoBehaviour
    {
        //音を鳴らす
        [SerializeField]
        private DoAudioManager aoudioMana;

        [SerializeField]
        private FlagSetManager flagMana;
        [SerializeField]
        private TerritoryManager territoryMana;


        [SerializeField]
        private GameObject ISkillJoyStickLimiterObj;

        /// <summary>
        /// Start needs the limiter object to carry a component implementing this interface;
        /// otherwise GetComponent gives null here.
        /// </summary>
        private Realtime.AddBom.ISkillStatusProvider skillStatusProvider;

        [SerializeField]
        private AudioClip removeFlag;
        [SerializeField]
        private AudioClip setFlag;
        [SerializeField]
        private AudioClip moveCharacter;
        [SerializeField]
        private AudioClip stepOnBomb;
        [SerializeField]
        private AudioClip OpenCell;
        [SerializeField]
        private AudioClip PluralOpenCell;
        [SerializeField]
        private AudioClip useSkill;




        // Start is called before the first frame update
        void Start()
        {
            //スキル状況の取得
            skillStatusProvider = ISkillJoyStickLimiterObj.GetComponent<Realtime.AddBom.ISkillStatusProvider>();


            flagMana.FlagSetEvent.Subscribe(_ => {
            aoudioMana.PlayAudio(setFlag);
            }).AddTo(this);
            flagMana.RemoveFlagEvent.Subscribe(_ => {
                aoudioMana.PlayAudio(removeFlag);
            }).AddTo(this);

            Singleton_PunCallBacks<Character.CharactersPosManager>.I.MyCharaMovePos.Subscribe(pos => {
                aoudioMana.PlayAudio(moveCharacter);
            });

            territoryMana.MyStepBom.Subscribe(_ => {
                                aoudioMana.PlayAudio(stepOnBomb);
            }).AddTo(this);

            territoryMana.TerritoryUpdate.Subscribe(_ => {
                // Counts changed cells now owned by the local player, matched by Id. None plays
                // nothing, and exactly one plays OpenCell after the loop. A second match plays
                // PluralOpenCell at once, clears the flag and stops, so three opened cells give a
                // single PluralOpenCell.
                var oneOpened = false;
                //同時に複数を踏むと音がなりすぎるので一回のみ再生する
                foreach (var pos in territoryMana.beforePlayerDataDff) {
                    PlayerM player =territoryMana.territoryPlayerDate[pos.x, pos.y];
                    if (player != null && player.Id == PlayersManager.I.GetMyPlayerM.Id)
                    {
                        if(oneOpened)
                        {
                            aoudioMana.PlayAudio(PluralOpenCell);
                            oneOpened = false;
                            break;
                        }
                        else
                        {
                        oneOpened = true;

                        }
                    }
                }
                if (oneOpened)
                {
                aoudioMana.PlayAudio(OpenCell);
                }
            }).AddTo(this);

            skillStatusProvider.DoAddBomEvent.Subscribe(_ => {
                aoudioMana.PlayAudio(useSkill);
            }).AddTo(this);

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
