/*
 * Represents one selectable faction entry under a SearchFaction parent. Touching it highlights the
 * entry, passes its position to the parent's desactivarButtonsList and asks the parent for
 * members.
 */
using UnityEngine;
using UnityEngine.UI;

public class List_Factions : MonoBehaviour
{

    public int position;
    GameObject _ScriptPrincipal;
    [SerializeField]
    public Image Image_Line, Fondo;
    Bravavia.SearchFaction mScript;
    [SerializeField]
    public Text Txt_SelectFaction;


    // Use this for initialization
    void Awake()
    {
        Image_Line.sprite = Bravavia.AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
        Fondo.sprite = Bravavia.AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
        // Alpha 0 hides the background until the entry is selected.
        Fondo.color = new Color(255, 255, 255, 0);
    }

    public void touchbtn()
    {
        // activar runs before the parent call, so the highlight is set before the parent handles
        // this position.
        activar();
        GetComponentInParent<Bravavia.SearchFaction>().desactivarButtonsList(position);
        GetComponentInParent<Bravavia.SearchFaction>().AskForMembers(true);
    }

    public void desactivar()
    {
        Fondo.sprite = Bravavia.AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonListInactive");
        Fondo.color = new Color(255, 255, 255, 0);
    }

    public void activar()
    {
        Fondo.sprite = Bravavia.AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "HighlightBar");
        // Full alpha makes HighlightBar visible, and desactivar returns to the inactive,
        // transparent look.
        Fondo.color = new Color(255, 255, 255, 255);
    }


}
