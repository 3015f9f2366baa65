/*
 * Handles mode selection on the title screen: each mode button applies its matching parameter
 * asset. A covering panel then slides from HidePos to ViewPos over half a second, and GameScene
 * loads when that tween completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Title
{
    public class PlaySceneLoad : MonoBehaviour
    {
        [SerializeField]
        private MatchingParamaterAsset twiceMode;
        [SerializeField]
        private MatchingParamaterAsset fourthMode;

        [SerializeField]
        private RectTransform SceneChangeBackground;
        [SerializeField]
        private Vector2 HidePos;
        [SerializeField]
        private Vector2 ViewPos;

        void Start()
        {
            // Parks the cover out of view so the title screen shows until a mode is chosen.
            SceneChangeBackground.anchoredPosition = HidePos;
        }

        public void twicePlayerMode()
        {
            this.twiceMode.setParameters();
            LoadGameScene();
        }

        public void fourthPlayerMode()
        {
            this.fourthMode.setParameters();
            LoadGameScene();
        }

        /// <summary>
        /// 画面を背景で隠してからゲームシーンを読み込む
        /// </summary>
        public void LoadGameScene()
        {
            SceneChangeBackground.gameObject.SetActive(true);
            // Loading in OnComplete keeps the screen covered while the scene switches.
            SceneChangeBackground.DOAnchorPos(ViewPos, 0.5f).SetEase(Ease.OutQuad).OnComplete(() => SceneManager.LoadScene("GameScene"));
        }
    }
}
