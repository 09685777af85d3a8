/*
 * Shows one purchased server as a toggle row. Initialize keeps the server data and writes an
 * upper-cased label made of the tier name, the capacity in brackets and the localized people text.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Bravavia
{
    public class PurchasedServerItem : MonoBehaviour
    {
        [SerializeField]
        private Text text;

        public SFSObject Data { get; private set; }

        private MyServerMap controller;

        /// <summary>
        /// The Toggle's graphic must be an Image; its sprite is replaced with the highlight bar.
        /// </summary>
        void Start() {

            (GetComponent<Toggle>().graphic as Image).sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HighlightBar");

        }

        public void Initialize(MyServerMap controller, SFSObject data)
        {
            this.controller = controller;
            Data = data;

            // With stid 2 and pss 10, the label reads the localized tier2 string, then (10), then
            // the psp value looked up as a localization key.
            int serverTier = Data.GetInt("stid");
            string serverTierKey = "tier" + serverTier;
            int serverCapacity = Data.GetInt("pss");
            string serverPeople = Data.GetUtfString("psp");

            text.text = string.Format("{0} ({1}) {2}", MLManager.GetString(serverTierKey), serverCapacity, MLManager.GetString(serverPeople)).ToUpper();
        }
    }
}
