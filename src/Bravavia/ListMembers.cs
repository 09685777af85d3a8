/*
 * Shows one faction member row with a name and level, plus a leader icon that can be set or
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class ListMembers : MonoBehaviour
    {


        GameObject _PrincipalScript;
        public int posi;
        public Text Member_Name, Member_Level;
        [SerializeField]
        public Image Line, Fondo_Img;
        [SerializeField]
        private Image Lider_Icon;

        // Use this for initialization
        void Start()
        {
            // GameObject.Find returns only an active object named Script, and null otherwise.
            _PrincipalScript = GameObject.Find("Script");
            Line.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
            Fondo_Img.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
            // Alpha 0 keeps the background sprite assigned but invisible.
            Fondo_Img.color = new Color(255, 255, 255, 0);
        }

        public void activar_liderIcon()
        {
            Lider_Icon.sprite = Utils.AssetBundles.PointIcon;
        }

        public void desactivar_liderIcon()
        {
            Lider_Icon.GetComponent<Image>().gameObject.SetActive(false);
        }

    }
}
