/*
 * Drives one row of the avatar shop list. On start it fills the row's name, small icon and divider
 * line from the store data and asset bundles. When touched, it highlights the row and asks the
 * ShopAvatar component on ScreenShopAvatars to show that avatar's details. The active flag stops
 * repeated touches on an already highlighted row from refreshing again.
 */
using Bravavia;
using UnityEngine;
using UnityEngine.UI;

public class AvatarListPrefab : MonoBehaviour {

    [SerializeField]
    private Image img_Btn;
    [SerializeField]
    private Text text_Name;
    [SerializeField]
    private Image img_Line;
    [SerializeField]
    private Image avatarIcon;
    public AvatarType type;
    private bool active;
    private ShopAvatar mainScripts;


    void Start () {
        mainScripts = GameObject.Find("ScreenShopAvatars").GetComponent<ShopAvatar>();

        // The Striker row gets the highlight sprite, but active stays false, so its first touch
        // still runs activeBtn.
        if (type == AvatarType.Striker) {
            img_Btn.sprite = 
                AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HighlightBar");
        } else {
            inactiveBtn();
        }

        img_Line.sprite =
            AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");

        avatarIcon.sprite = 
            AssetBundlesManager.GetAsset<Sprite>("menu/sprites",
                "Icon" + Bravavia.Serializable.JsonAssets.GetStoreAvatar((int) type).name + "Small");

        text_Name.text = Bravavia.Serializable.JsonAssets.GetStoreAvatar((int)type).name.ToUpper();

    }

    public void inactiveBtn()
    {
        img_Btn.sprite =
            AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
        img_Btn.color = new Color(255, 255, 255, 0);
        active = false;
    }

    public void activeBtn()
    {
        img_Btn.sprite =
            AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HighlightBar");
        img_Btn.color = new Color(255, 255, 255, 255);
        active = true;
        // mainScripts is set in Start, so this call needs Start to have run first.
        mainScripts.refreshDetailAvatarScreen(type);
    }

    public void TouchBtn()
    {
        if (!active)
        {
            activeBtn();
        }
    }
}
