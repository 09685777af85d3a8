/*
 * Runs the arena tutorial's on-screen guides: a hand guide spawned under the net player's canvas,
 * an ability hand that is shown or hidden, and a text that shows localized strings from MLManager.
 * Other code reaches it through the static Instance, which is set in Awake and cleared in
 * OnDestroy. SetHandTutorialToNetPlayer must run before SelectAvatar or SelectCheckpoint, because
 * those destroy the hand it creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia.Arena {
    /// <summary>
    /// Manages data and structure of the tutorial in arenas, do not add game logic here
    /// </summary>
    public class ArenaTutorialManager : MonoBehaviour {
        [SerializeField] GameObject handTutorialGuide;
        [SerializeField] GameObject abilityHand;
        [SerializeField] Text smithText;

        private static ArenaTutorialManager instance;
        public static ArenaTutorialManager Instance { get { return instance; } }

        private GameObject hand;

        private void Awake() {
            instance = this;
        }

        private void OnDestroy() {
            instance = null;
        }

        public void SetHandTutorialToNetPlayer(Transform canvasNetPlayer) {
            // Each call spawns a new copy and overwrites hand, so SelectAvatar and
            // SelectCheckpoint can only destroy the latest copy.
            hand = Instantiate(handTutorialGuide);
            hand.transform.parent = canvasNetPlayer;
            hand.transform.localPosition = Vector3.down * 1.6f;
        }

        public void DeselectAbilityHand() {
            abilityHand.SetActive(false);
        }

        public void SelectAvatar() {
            StartCoroutine(DestroyNetHand());
        }

        public void SelectCheckpoint() {
            Destroy(hand);
        }

        private IEnumerator DestroyNetHand() {
            // Hand is copied into a local before the wait, so after 1.5 seconds this copy is
            // destroyed even if hand has been replaced in the meantime.
            GameObject handT = hand;
            yield return new WaitForSeconds(1.5f);
            Destroy(handT);
            abilityHand.SetActive(true);
            smithText.text = MLManager.GetString("tutorial03");
        }

        public void SetFocusNetPlayer() {
            smithText.text = MLManager.GetString("tutorial02");
        }

        public void SetFocusCheckpoint() {
            smithText.text = MLManager.GetString("tutorial04");
        }

        public void SetVictoryMsm() {
            smithText.text = MLManager.GetString("condorVictory");
        }
    }
}
