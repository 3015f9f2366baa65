/*
 * Slides a mode-choice panel between two anchored positions over half a second and keeps it
 * inactive while it is hidden.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;
public class ModeChoosePanelManager : MonoBehaviour
{
    [SerializeField] Vector2 HidePos;
    [SerializeField] Vector2 ViewPos;
    [SerializeField]RectTransform ModeChoosePanel;
    Tween hideTween;

    public void OnViewPanel()
    {
        // A hide still sliding would take the panel back out and deactivate it.
        hideTween?.Kill();
        ModeChoosePanel.gameObject.SetActive(true);
        ModeChoosePanel.DOAnchorPos(ViewPos,0.5f).SetEase(Ease.OutQuad);
    }
    public void OnHidePanel()
    {
        // Deactivation waits for the slide out to finish, so the panel stays visible while it
        // moves.
        hideTween = ModeChoosePanel.DOAnchorPos(HidePos,0.5f).SetEase(Ease.OutQuad).OnComplete(()=>ModeChoosePanel.gameObject.SetActive(false));
    }

    private void Start()
    {
        // Starting at HidePos makes the first OnViewPanel slide in from the hidden spot.
        ModeChoosePanel.anchoredPosition = HidePos;
        ModeChoosePanel.gameObject.SetActive(false);
    }
}
