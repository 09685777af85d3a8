/*
 * Displays server totals in a Unity UI panel. On Start it registers listeners, gives the container
 * a sliced panel sprite, fills the label texts with localized strings, then copies counts, hourly
 * earnings and GHz totals from the MyServers component above it into the value texts. close hides
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class InfoGralServers : SFSEventListener
    {
        [SerializeField] private GameObject infoGralContainer;
        [SerializeField] private GameObject closeButton;
        [SerializeField] private Text totalServers;
        [SerializeField] private Text valorServers;
        [SerializeField] private Text earnedServers;
        [SerializeField] private Text valorTotalEarned;

        [SerializeField] private Text personalEarned;
        [SerializeField] private Text valorTotalPersonal;

        [SerializeField] private Text totalPCText;
        [SerializeField] private Text totalPCPersonal;

        [SerializeField] private Text totalPC;
        [SerializeField] private Text personalPC;
        
        Text servers;
        Text totalVC;
        Text personalVC;
   
        
        UserManager user;
        void Awake()
        {
            
            user = UserManager.Instance;
           
        }
        
        void Start()
        {
            AddListeners();
            // Sliced mode keeps the sprite's borders unstretched when the panel is resized.
            infoGralContainer.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
            infoGralContainer.GetComponent<Image>().type = Image.Type.Sliced;
            totalServers.text = MLManager.GetString("totalServers");
            earnedServers.text = MLManager.GetString("totalVCSevers");
            personalEarned.text = MLManager.GetString("totalVCYou");
            totalPCText.text = MLManager.GetString("totalPC");
            totalPCPersonal.text = MLManager.GetString("totalPCYou");
            // Unity runs Start once per component, so reactivating the panel after close does not
            // refresh these values.
            ChargeData();
        }
        private void ChargeData()
        {
            // Each line repeats the search for MyServers on this object or its parents, and each
            // one needs that component to exist.
            valorServers.text = GetComponentInParent<MyServers>().quantityServers.ToString();
            valorTotalEarned.text = GetComponentInParent<MyServers>().totalearned.ToString() + " " + MLManager.GetString("PerHour");
            totalPC.text = GetComponentInParent<MyServers>().totalPC.ToString() + " Ghz";
            valorTotalPersonal.text = GetComponentInParent<MyServers>().totalearnedU.ToString() + " " + MLManager.GetString("PerHour");
            personalPC.text = GetComponentInParent<MyServers>().totalPCU + " Ghz";
        }
        /// <summary>
        /// Only this GameObject is deactivated, and its children go hidden with it.
        /// </summary>
        public void close()
        {
            gameObject.SetActive(false);
        }

    
    }

}
