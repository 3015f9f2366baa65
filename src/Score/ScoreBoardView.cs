/*
 * Draws the live ranking board and expands it when the game ends. Row panels are cloned on demand
 * and keyed by player id. On each ScoreUpdate, they are reordered, relabelled and rescored from
 * the manager's ranking. DoAllView grows the board's RectTransform so that rows past the default
 * visible count come into view.
 */
using UnityEngine;
using UnityEngine.UI;
using Realtime;
using System.Linq;
using DG.Tweening;
using UniRx;
using TMPro;
using System.Collections.Generic;
using Score.Anime;

namespace Score
{
    public class ScoreBoardView : MonoBehaviour, IScoreViewAnime
    {
        [Range(0, 100)]
        [SerializeField] float lineUpLength;
        [Range(1, 10)]
        [SerializeField] int defaultViewPlayerCount;
        [SerializeField] ScoreBoardManager scoreMana;
        [SerializeField] Transform playerPanelParent;

        [SerializeField] RectTransform ScoreBoardScale;
        [SerializeField] TerritorySpriteAsset backColorAsset;

        Dictionary<int, RectTransform> playerPanels = new Dictionary<int, RectTransform>(16);
        Dictionary<int, TextMeshProUGUI> playerPanelsText = new Dictionary<int, TextMeshProUGUI>(16);
        Dictionary<int, TextMeshProUGUI> playerPanelsText_Score = new Dictionary<int, TextMeshProUGUI>(16);
        /// <summary>
        /// Clones the first child of playerPanelParent as a template the first time an id is seen.
        /// SetParent adds each clone as the last child, so GetChild(0) stays the template.
        /// </summary>
        RectTransform getPlayerPanel(int id)
        {
            if (!playerPanels.ContainsKey(id))
            {
                var panel = Instantiate(playerPanelParent.GetChild(0)).GetComponent<RectTransform>();
                panel.gameObject.SetActive(true);
                panel.SetParent(playerPanelParent, false);
                // The clone's layout is assumed: child 0 holds the name text, child 1 the score
                // text, and child 2 the background image.
                playerPanelsText.Add(id, panel.GetChild(0).GetComponent<TextMeshProUGUI>());
                playerPanelsText_Score.Add(id, panel.GetChild(1).GetComponent<TextMeshProUGUI>());


                playerPanels.Add(id, panel);

                // The background sprite is chosen by indexing the asset's sprites with the
                // player's CharacterSkinId.
                panel.GetChild(2).GetComponent<Image>().sprite = backColorAsset.sprites[Singleton<PlayersManager>.I.GetPlayerbyId(id).CharacterSkinId];
            }

            return playerPanels[id];
        }
        void Start()
        {
            scoreMana.ScoreUpdate
            .Subscribe(_ =>
            {
                var ranking = scoreMana.RankingForId.Select(id => Singleton<PlayersManager>.I.GetPlayerbyId(id)).ToArray();

                for (int i = 0; i < ranking.Length; i++)
                {
                    var player = ranking[i];
                    // Rank i slides to y = -i*lineUpLength over 0.5 s; with lineUpLength 40, third
                    // place (i=2) goes to -80.
                    getPlayerPanel(player.Id).DOAnchorPosY(-(i * lineUpLength), 0.5f);
                    var col = "";
                    // Ranks 1 to 3 get yellow, gray and dark goldenrod rank numbers; all lower
                    // ranks get black.
                    switch (i)
                    {
                        case 0:
                            col = "#ffff00";
                            break;
                        case 1:
                            col = "#808080";
                            break;

                        case 2:
                            col = "#b8860b";
                            break;

                        default:
                            col = "#000000";
                            break;
                    }

                    // Uses TextMeshPro rich text, so only the rank number is coloured, with the
                    // nickname after it.
                    playerPanelsText[player.Id].text = string.Format("<color={0}>{1}</color>   {2}", col, i + 1, player.nickName);



                    playerPanelsText_Score[player.Id].text = player.score.ToString();

                }
            })
            .AddTo(this);
        }
        public void DoAllView()
        {

            // Lowers offsetMin.y by (players - defaultViewPlayerCount) * lineUpLength over 1 s.
            // Example: 6 players, default 4 and spacing 50 lower it by 100. With fewer players
            // than the default, the difference is negative and the edge moves up.
            DOTween.To(() => ScoreBoardScale.offsetMin.y, num => { ScoreBoardScale.offsetMin = new Vector2(ScoreBoardScale.offsetMin.x, num); },
            -((Singleton<PlayersManager>.I.PlayerList.Count - defaultViewPlayerCount) * lineUpLength) + ScoreBoardScale.offsetMin.y, 1);
        }
    }
}
