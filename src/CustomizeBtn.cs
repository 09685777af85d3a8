/*
 * A button in the avatar customization grid for one item. Initialize stores the ids and finds the
 * CustomizeAvatar component on the object named "Screen_Customize". It picks the asset folder from
 * tiav_id and the subfolder and file prefix from itemType, highlights the button when the current
 * avatar already uses that item, and loads its icon. TouchBtn plays the button sound, calls
 * desActivateAllArmorWeaponBtn, highlights this button and passes itemId to TouchChangeButton.
 * DeselectBtn only hides the highlight.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CustomizeBtn : MonoBehaviour
{
    [SerializeField] private Image btnImg;  //fondo del TAP
    [SerializeField] private Image itemImg; //skin del TAP
    [SerializeField] private Image highLighted;

    public int itemId;
    public int tiav_id;
    public int itemType;
    private string avatar;
    private string subDivision;
    private string itemName;
	
    private Bravavia.CustomizeAvatar customizeAvatar;
    private Bravavia.UserManager user;
	
    public void TouchBtn()
    {
        Bravavia.SoundGUIManager.Instance.playButtonAudio();
        // The highlight is switched on after this call, so whatever the call resets, this button
        // ends up highlighted.
        customizeAvatar.desActivateAllArmorWeaponBtn();
        highLighted.gameObject.SetActive(true);
        customizeAvatar.TouchChangeButton(itemId);
    }

    /// <summary>
    /// TouchBtn relies on customizeAvatar, so Initialize must run before the button is pressed.
    /// </summary>
    public void Initialize(int itemId, int tiav_id, int itemType)
    {
        this.itemId = itemId;
        this.tiav_id = tiav_id;
        this.itemType = itemType;
        user = Bravavia.UserManager.Instance;

        customizeAvatar = GameObject.Find("Screen_Customize").GetComponent<Bravavia.CustomizeAvatar>();

        highLighted.sprite = Bravavia.Utils.AssetBundles.Container01Highlight;

        // tiav_id 1, 2 and 3 pick the striker, fixer and gunner folders. Any other value leaves
        // avatar null, which concatenates as empty in the icon path.
        switch (tiav_id)
        {
            case 1:
                avatar = "striker";
                break;
            case 2:
                avatar = "fixer";
                break;
            case 3:
                avatar = "gunner";
                break;
        }

        // Each case compares itemId with the matching piece of the current avatar (head, torso,
        // arm, feet, body color, weapon) to set the starting highlight. A type outside 1 to 6
        // leaves subDivision, itemName and the highlight untouched.
        switch (itemType)
        {
            case 1:
                subDivision = "/armor";
                itemName = "casco_";

                if (user.CurrentAvatar.HeadArmorId == itemId)
                {
                    initBtnImg(true);
                }
                else
                {
                    initBtnImg(false);
                }
                break;

            case 2:
                subDivision = "/armor";
                itemName = "cuerpo_";

                if (user.CurrentAvatar.TorsoArmorId == itemId)
                {
                    initBtnImg(true);
                }
                else
                {
                    initBtnImg(false);
                }
                break;

            case 3:
                subDivision = "/armor";
                itemName = "brazo_";

                if (user.CurrentAvatar.ArmArmorId == itemId)
                {
                    initBtnImg(true);
                }
                else
                {
                    initBtnImg(false);
                }
                break;

            case 4:
                subDivision = "/armor";
                itemName = "pierna_";

                if (user.CurrentAvatar.FeetArmorId == itemId)
                {
                    initBtnImg(true);
                }
                else
                {
                    initBtnImg(false);
                }
                break;

            case 5:
                subDivision = "/colors";
                itemName = "color_";

                if (user.CurrentAvatar.BodyColorId == itemId)
                {
                    initBtnImg(true);
                }
                else
                {
                    initBtnImg(false);
                }
                break;

            case 6:
                subDivision = "/weapons";
                itemName = "weapon_";

                if (user.CurrentAvatar.WeaponId == itemId)
                {
                    initBtnImg(true);
                }
                else
                {
                    initBtnImg(false);
                }
                break;
            default:
                break;
        }

        // Colors use one "ColorPick" sprite tinted with the body color's RGBA, even for itemId 0.
        // For other types, itemId 0 shows a cancel icon. Otherwise, for example, tiav_id 3,
        // itemType 6 and itemId 4 load "weapon_4" from "general/gunner/weapons".
        if (subDivision == "/colors")
        {
            itemImg.sprite = Bravavia.AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ColorPick");
            itemImg.color = Bravavia.Serializable.JsonAssets.GetBodyColor(itemId).RGBAColor;
        }
        else if (itemId == 0)
        {
            itemImg.sprite = Bravavia.AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "IconCancel");
        }
        else
        {
            itemImg.sprite = Bravavia.AssetBundlesManager.GetAsset<Sprite>("general/" + avatar + subDivision, itemName + itemId);
        }

    }

    private void initBtnImg(bool active)
    {
        highLighted.gameObject.SetActive(active);

    }
    public void DeselectBtn()
    {
        highLighted.gameObject.SetActive(false);
    }
}
