using UnityEngine;

namespace Bravavia
{
    /// <summary>
    /// The tutorial screen's slides: the one shown is the player's step, the first battle, then
    /// deploying a server, then the end. Settings' tutorial button opens it as a screen; the map
    /// screens show it over themselves.
    /// </summary>
    public class Tutorial : Screen
    {
        [SerializeField] private GameObject[] slides;

        protected override void CustomInitialize()
        {
            SetActualSlide();
        }

        public void SetActualSlide()
        {
            int actual = (UserManager.Instance.firstBattleDone ? 1 : 0) + (UserManager.Instance.firstMapDone ? 1 : 0);
            for (int i = 0; i < slides.Length; i++)
            {
                slides[i].SetActive(i == Mathf.Min(actual, slides.Length - 1));
            }
        }
    }
}
