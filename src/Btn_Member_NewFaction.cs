/*
 * Drives one member row in the faction member list. On start it styles the row as a transparent
 * inactive bar and sets the leader mark sprite. Tapping another member's row highlights it, passes
 * pos to the parent MyFaction's desactivarButtonNewFaction and then calls PopUpLiderOptionsClick.
 * The leader mark can be switched to the ListIndicator sprite or hidden.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Bravavia;

public class Btn_Member_NewFaction : SFSEventListener
{
    public Text NameMember;
    public Text LevelMember;
    public string PhotoName;
    public int pos;
    GameObject _ScriptPrincipal;
    [SerializeField]
    private Image linea;
    [SerializeField]
    private Image Img_Back;
    [SerializeField]
    private Image Lider_Mark;
    private UserManager user;
    public bool lider = false;
    void Start()
    {
        user = UserManager.Instance;
        _ScriptPrincipal = GameObject.Find("Script");
        linea.sprite =
           AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
        Img_Back.sprite =
           AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
        Img_Back.color = new Color(255, 255, 255, 0);

        Lider_Mark.sprite =
            Utils.AssetBundles.PointIcon;
    }

    public void activarDesactivarBtn()
    {
        Debug.Log(NameMember.text + "NOMBRE SELECCIONADO");
        // The nickname is uppercased before it is compared with the row text, so tapping the
        // player's own row does nothing.
        if (user.Nickname.ToUpper() != NameMember.text)
        {
            activar_btn();
            GetComponentInParent<MyFaction>().desactivarButtonNewFaction(pos);
            GetComponentInParent<MyFaction>().PopUpLiderOptionsClick();
        }
    }

    /// <summary>
    /// Depends on Start having found a GameObject named Script, which must carry a Factions
    /// component.
    /// </summary>
    public void closeAll()
    {
        _ScriptPrincipal.GetComponent<Factions>().mousedown();
    }

    /// <summary>
    /// The highlight sprite is shown at full alpha, as activeBtn in AvatarListPrefab does.
    /// </summary>
    public void activar_btn()
    {
        Img_Back.sprite =
            AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HighlightBar");
        Img_Back.color = new Color(255, 255, 255, 255);
    }

    public void desactivar_btn()
    {
        Img_Back.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
        Img_Back.color = new Color(255, 255, 255, 0);
    }

    public void activar_liderMark()
    {
        Lider_Mark.sprite =
            AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ListIndicator");
    }

    /// <summary>
    /// Hiding disables the Image component; activar_liderMark only swaps the sprite and leaves the
    /// enabled state as it is.
    /// </summary>
    public void desactivar_liderMark()
    {
        Lider_Mark.GetComponent<Image>().enabled = false;
    }
}
