using Photon.Pun;
using UnityEngine;

/// <summary>
/// シーンに一つだけ置くコンポーネントの基底。I は Awake で入るので、どの Start からも読める。
/// シーンを読み直すと新しいインスタンスの Awake で置き換わる。
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T I { get; private set; }

    protected virtual void Awake()
    {
        I = this as T;
    }
}

/// <summary>
/// Singleton の Photon コールバック版。
/// </summary>
public class Singleton_PunCallBacks<T> : MonoBehaviourPunCallbacks where T : MonoBehaviourPunCallbacks
{
    public static T I { get; private set; }

    protected virtual void Awake()
    {
        I = this as T;
    }
}
