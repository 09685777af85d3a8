/*
 * A toggle row for one server entry received as an SFSObject. Initialize shows the "sn" string in
 * upper case. It shows the warning icon when "st" maps to ServerStatus.InBattle and the premium
 * icon when "sp" is true, then registers Select. Switching the toggle on hands the stored
 * SFSObject to the MyServers controller. Start loads the row, highlight, icon and line sprites.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class ServerItem : MonoBehaviour
    {
        [SerializeField] private Text serverName;
        [SerializeField] private Image warningIcon;
        [SerializeField] private Image premiumIcon;
        [SerializeField] private Image line;

        private MyServers controller;

        public SFSObject Data { get; set; }

        public void Initialize(MyServers controller, SFSObject data)
        {
            this.controller = controller;
            Data = data;

            serverName.text = data.GetUtfString("sn").ToUpper();
            GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool isOn) { Select(isOn); });

            // "st" is read as an int and cast to the enum; a value with no matching member fails
            // the InBattle test and leaves the warning hidden.
            var status = (ServerInfo.ServerStatus)data.GetInt("st");
            bool isPremium = data.GetBool("sp");

            warningIcon.gameObject.SetActive(status == ServerInfo.ServerStatus.InBattle);
            premiumIcon.gameObject.SetActive(isPremium);
        }

        //Event that fires when Toggle is selected
        public void Select(bool activate)
        {
            // Only the switch to on is forwarded; Data goes to the controller as-is.
            if (activate)
            {
                controller.UpdateServerInfo(this.Data);
            }
        }

        void Start()
        {
            GetComponent<Toggle>().image.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
            GetComponent<Toggle>().image.enabled = false;
            ((Image)GetComponent<Toggle>().graphic).sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HighlightBar");

            warningIcon.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "IconWarning");
            premiumIcon.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconPremiumServer");
            line.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
        }
    }
}
