/*
 * Drives a pause menu from UI button callbacks: two handlers show or hide the menu panel, and a
 * third leaves the match and returns to the title scene. The provider is resolved from the
 * serialized object in Start, and its finish event force-closes the menu so it cannot stay open
 * over the end of the game.
 */
using UnityEngine;

using UnityEngine.UI;
using Game.Finish;
using UniRx;
using Photon.Pun;
using UnityEngine.SceneManagement;

public class GameStopMenue : MonoBehaviour
{
    [SerializeField] GameObject StopMenueUI;
    [SerializeField] UnityEngine.GameObject gameFinishJudgeProviderObj;
    IFinishEventProvider finishEventProvider;
    [SerializeField] string titleSceneName;





    public void OnStopBottun()
    {
        menueView();
    }

    public void OnCloseMenue()
    {
        menueClose();
    }

    public void OnReturnTitleBottun()
    {
        // Leaves the Photon session before switching scenes, so the title scene starts with no
        // active room connection.
        PhotonNetwork.Disconnect();
        SceneManager.LoadScene(titleSceneName);
    }








    #region




    void menueView()
    {
        StopMenueUI.SetActive(true);
    }

    void menueClose()
    {
        StopMenueUI.SetActive(false);
    }








    #endregion



    // Start is called before the first frame update
    void Start()
    {
        finishEventProvider = gameFinishJudgeProviderObj.GetComponent<IFinishEventProvider>();

        // Closes the menu on game finish, whether or not it was open; hiding an already hidden
        // panel has no effect.
        finishEventProvider.GameFinishEvent.Subscribe(_ =>
        {
            menueClose();
        }).AddTo(this);
    }


}
