// Stand-in for DOTween (namespace DG.Tweening): the game names the namespace in using lines only and
// makes no DOTween call; its tweens are LeanTween's.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
