/*
 * Defines an RPC that turns a player ID and byte tap coordinates into a two-element array and
 * compares it with each array in initialPos.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using Photon.Pun.UtilityScripts;
using System.Linq;
namespace Realtime{
public class StartSet : MonoBehaviour
{
    [PunRPC]
    void FireProjectile(byte ID, byte x, byte y)
    {
        var tapPos = new int[]{x, y};
        

        
        foreach (var chara in initialPos.Values)
        {
            bool flag = tapPos.SequenceEqual(chara);
        }
    }

    private Dictionary<byte,int[]> initialPos = new Dictionary<byte,int[]>();
}
}
