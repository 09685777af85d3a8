/*
 * Unity popup component that, when Start runs, replaces the sprites of its OK button, its Cancel
 * button and its background image with sprites fetched by name from asset bundles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia{
public class PopUpGeneral : MonoBehaviour
{
    [Header("Botones")]
    [SerializeField]
    private GameObject BtnOk;

    [SerializeField]
    private GameObject BtnCancel;

    [SerializeField]
    private GameObject BtnGral;

    [Header("Imagenes")]
    [SerializeField]
    private Image BackPopUp;

    [Header("Texto")]
    [SerializeField]
    private Text BodyPopUp;

    void Start()
    {
        // Both buttons get the same inactive small-button sprite, while the background is loaded
        // from a different bundle path.
        BtnOk.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonASmallInactive");
        BtnCancel.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonASmallInactive");
        BackPopUp.sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "Panel3");
    }


    public void CancelBtn(){

    }


}
}
