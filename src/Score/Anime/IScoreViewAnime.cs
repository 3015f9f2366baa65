/*
 * One-method contract, so a caller can start the final score showing without knowing how it is
 * animated.
 */
namespace Score.Anime
{
    //終了時にスコアボードを全員分見せる
    public interface IScoreViewAnime
    {
        void DoAllView();
    }
}
