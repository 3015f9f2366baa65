/*
 * One-finger touch states; a field of this type defaults to notTap.
 */
namespace TouchManeger
{
    //一本指タッチの状態
    public enum TouchType
    {
        notTap,//なんもしない
        singleStop,//止まって押している
        singleMove,//動いた
    }
}
