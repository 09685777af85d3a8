/*
 * Map pin for one server. SetData keeps the SFSObject and tints the rim color of every child
 * renderer based on the "sp" flag, the status and whether the owner is the player's faction or the
 * player. SetTutorial fills Data with fixed values for the tutorial pin. A click or touch passes
 * Data to NewMenu.Instance.ShowServerInfo only on the ConquestMap screen, and not between the
 * first battle and the end of the map tutorial.
 */
using UnityEngine;
using UnityEngine.Events;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using Sfs2X.Core;
using UnityEngine.UI.Extensions;
using Bravavia;
using Sfs2X;
using UnityEngine.Analytics;

public class InfoPin : MonoBehaviour
{
    public SFSObject Data { get; private set; }
    private GameObject statusCanvas;
    /// <summary>
    /// Holds the "sid" value from the latest SetData, or 0 after SetTutorial.
    /// </summary>
    public int Id = 0;
    private string serverName;
    private int status;
    [SerializeField] GameObject attackEffect;

    private Bravavia.NewMenu controller;

    public void SetData(Bravavia.NewMenu controller, SFSObject data)
    {
        this.controller = controller;

        Data = data;

        Id = data.GetInt("sid");
        serverName = data.GetUtfString("sn");
        status = data.GetInt("st");
        
        string ownerType = data.GetUtfString("ot");
        string ownerName = data.GetUtfString("on");

        // An owner type of "faction" is compared with the player's faction name, and "hacker" with
        // the nickname. Any other type counts as not the player's side.
        bool isMySideServer = ("faction".Equals(ownerType) && ownerName.Equals(UserManager.Instance.FactionName))||
            ("hacker".Equals(ownerType) && ownerName.Equals(UserManager.Instance.Nickname));
        bool premium = data.GetBool("sp");

        // Reset on each call, so reused pins lose a stale attack effect. Only SERVER_ATTACKED
        // turns it on again.
        attackEffect.SetActive(false);
        // The premium tint takes priority over status, so a premium pin never shows the attack
        // effect.
        if (premium)
        {
            // POSEE PREMIUM
            foreach (Renderer mat in this.GetComponentsInChildren<Renderer>())
            {
                // Renderer.material gives each renderer its own material instance, so tinting one
                // pin does not recolor other pins that share the material.
                mat.material.SetColor("_RimColor", new Color32(255, 180, 2, 255));
            }
        }
        else
        {
            switch (status)
            {
                case Constants.SERVER_ATTACKED:
                    foreach (Renderer mat in this.GetComponentsInChildren<Renderer>())
                    {
                        mat.material.SetColor("_RimColor", new Color32(219, 2, 2, 255));
                    }
                    attackEffect.SetActive(true);
                    break;
                case Constants.SERVER_OWN:
                    if (isMySideServer)
                    {
                        // Pinto de Azul.
                        foreach (Renderer mat in this.GetComponentsInChildren<Renderer>())
                        {
                            mat.material.SetColor("_RimColor", new Color32(11, 98, 185, 255));
                        }
                    }
                    else
                    {
                        // Pinto Rojo. Color de servidor conquistado por el enemigo.
                        foreach (Renderer mat in this.GetComponentsInChildren<Renderer>())
                        {
                            mat.material.SetColor("_RimColor", new Color32(219, 2, 2, 255));
                        }
                    }
                    break;
                case Constants.SERVER_FREE:
                    foreach (Renderer mat in this.GetComponentsInChildren<Renderer>())
                    {
                        mat.material.SetColor("_RimColor", new Color32(255, 255, 255, 255));
                        Debug.Log("SERVER_FREE");
                    }
                    break;
                // Other status values leave the rim color as it was.
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Builds a fixed red enemy pin for the tutorial without calling SetData, so attackEffect and
    /// Id are left untouched.
    /// </summary>
    public void SetTutorial(Bravavia.NewMenu controller)
    {
        this.controller = controller;
        Data = new SFSObject();
        Data.PutInt("sid", 0);
        Data.PutUtfString("sn", "ORION NEST");
        serverName = "ORION NEST";
        status = 2;
        Data.PutInt("st", 2);
        Data.PutUtfString("ot", "Faction");
        Data.PutUtfString("on", "BLACK OUT");
        Data.PutUtfString("si", "NONE");
        Data.PutInt("sbl", 10);
        Data.PutInt("stl", 10);
        Data.PutInt("mp", 3);
        Data.PutLong("scp", 50);
        Data.PutLong("svcph", 6000);

        foreach (Renderer mat in this.GetComponentsInChildren<Renderer>())
        {
            mat.material.SetColor("_RimColor", new Color32(219, 2, 2, 255));
        }
    }

    void Start()
    {
        statusCanvas = GameObject.Find("go_canvasinfo");
    }

    void OnMouseUp()
    {
        Debug.Log("Click Serverrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrrr");

        // When FontManager reports a button press, the click is left to that button and no info
        // panel opens.
        if (FontManager.Instance.IsPressAButton)
            return;

        if (ScreenManager.Instance.CurrentScreen.Id != ScreenId.ConquestMap)
        {
            return;
        }
        // During the map tutorial pins stay inert, so the deploy step cannot be skipped by opening
        // server info.
        if (UserManager.Instance.firstBattleDone && !UserManager.Instance.firstMapDone)
        {
            return;
        }
        Bravavia.NewMenu.Instance.ShowServerInfo(Data);
    }

    /// <summary>
    /// Does the same checks as OnMouseUp except the button-press check, so a UI hook can call it
    /// directly.
    /// </summary>
    public void InfoPinTouch()
    {
        Debug.Log("infoooooooooooooooooo");
        if (ScreenManager.Instance.CurrentScreen.Id != ScreenId.ConquestMap)
        {
            return;
        }

        if (UserManager.Instance.firstBattleDone && !UserManager.Instance.firstMapDone)
        {
            return;
        }
        Bravavia.NewMenu.Instance.ShowServerInfo(Data);
    }
}
