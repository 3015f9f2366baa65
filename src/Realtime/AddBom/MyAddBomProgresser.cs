/*
 * Turns each skill activation into bombs: it asks the position provider for target cells and plays
 * the local throw animation at once. After doAddBomSend_Latetime seconds it sends the same cells
 * to every client as the AddBoms RPC.
 */
using System;
using UnityEngine;
using UniRx;
using Cysharp.Threading.Tasks;
using Photon.Pun;

using Character;
using StageControl;

namespace Realtime.AddBom
{
    public class MyAddBomProgresser : MonoBehaviour
    {
        [SerializeField, Range(1, 20)]
        private int maxRadusNum = 10;
        [SerializeField]
        private PhotonView photonView;
        [SerializeField]
        private GameObject DoAddBomSkillProviderObj;
        private ISkillStatusProvider DoAddBomSkillProvider;
        [SerializeField]
        private GameObject AddBomPosesProviderObj;
        private IAddBomPosesProvider addBomPosesProvider;
        [SerializeField]
        private GameObject ThrowAddBomLocalViewerObj;
        private IThrowAddBomLocalViewer addBomLocalViewer;

        [SerializeField, Range(0.01f, 5)]
        private float doAddBomSend_Latetime = 1.0f;


        void Start()
        {
            DoAddBomSkillProvider = DoAddBomSkillProviderObj.GetComponent<ISkillStatusProvider>();
            addBomPosesProvider = AddBomPosesProviderObj.GetComponent<IAddBomPosesProvider>();
            addBomLocalViewer = ThrowAddBomLocalViewerObj.GetComponent<IThrowAddBomLocalViewer>();


            DoAddBomSkillProvider.DoAddBomEvent.Subscribe(DiffPos =>
            {
                var addBomPosesList = addBomPosesProvider.GetAddBomPos(DiffPos);

                // Copies the cells because the provider reuses its list on the next call, and the
                // delayed RPC must still send this throw's cells.
                var addBomPoses_Ar = addBomPosesList.ToArray();
                addBomLocalViewer.AddBomView(addBomPoses_Ar);
                // Seconds become milliseconds, for example 1.0 waits 1000 ms. AllViaServer routes
                // the call through the server to this client too, so its bombs arrive in the same
                // order as everyone else's.
                Observable.Timer(TimeSpan.FromMilliseconds(doAddBomSend_Latetime * 1000)).Subscribe(_ =>
                {
                    photonView.RPC("AddBoms", RpcTarget.AllViaServer, addBomPoses_Ar);
                }).AddTo(this);
            }).AddTo(this);
        }
    }
}
