using UnityEngine;
using UniRx;

public class UsingUICheckManager : Singleton<UsingUICheckManager>
{
    public bool UIUsingNow { get; private set; }

    // Start is called before the first frame update
    void Start()
    {
        
    }


    /// <summary>
    /// The flag stays true until the next frame. Input handled in the same frame can then tell that
    /// the touch went to a button.
    /// </summary>
    public void OnUsingButtons()
    {
        UIUsingNow = true;

        Observable.TimerFrame(1).Subscribe(_ =>
        {
            UIUsingNow = false;
        });
    } 

}
