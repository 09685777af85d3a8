using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    /// <summary>
    /// The tutorial's guide character with its two speech bubbles. It hides itself on waking, and
    /// callers show it through Instance.
    /// </summary>
    public class Condor_01 : MonoBehaviour
    {
        public static Condor_01 Instance { get; private set; }

        [SerializeField] private GameObject bubble;
        [SerializeField] private Text message;
        [SerializeField] private GameObject bubble1;
        [SerializeField] private Text message1;

        void Awake()
        {
            Instance = this;
            gameObject.SetActive(false);
        }

        public void SetMessage(string text)
        {
            bubble.SetActive(true);
            bubble1.SetActive(false);
            message.text = text;
        }

        public void SetMessage1(string text)
        {
            bubble.SetActive(false);
            bubble1.SetActive(true);
            message1.text = text;
        }
    }
}
