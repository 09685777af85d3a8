/*
 * A plugin panel. Start sets localized title, subtitle and button texts and a half-width fill bar.
 * The Activate and Info handlers each flip a private flag to alternate between two visual states.
 */
using UnityEngine;
using UnityEngine.UI;

public class PluginsCanvas : MonoBehaviour
{
    [SerializeField]
    Text PluginsName;

    [SerializeField]
    Text PluginsSubName;

    [SerializeField]
    Button ActivateButton;
    bool ActivateButtonBool;

    [SerializeField]
    Text InfoText;
    bool InfoTextBool;

    [SerializeField]
    Text PcText;

    [SerializeField]
    Image PluginSliceFill;

    [SerializeField]
    int PluginsId;

    void Start()
    {
        ActivateButtonBool = false;
        InfoTextBool = false;
        // Scaling x by 0.5 on the fill's RectTransform draws it half full; nothing else here
        // changes that scale.
        PluginSliceFill.GetComponent<RectTransform>().localScale= new Vector3(0.5f,1,1);

        PluginsName.text = MLManager.GetString("pluginsName00");
        PluginsSubName.text = MLManager.GetString("pluginsSubName00");
        ActivateButton.GetComponentInChildren<Text>().text = MLManager.GetString("activateButton");
    }


    public void Activate()
    {
        if (!ActivateButtonBool)
        {
            // Each channel is divided by 250, giving about (0.8, 1.0, 0.7), a light green tint;
            // the next call restores plain white.
            ActivateButton.image.color = new Color(200f / 250f, 250f / 250f, 175f / 250f, 1);
            ActivateButtonBool = true;
        }
        else
        {
            ActivateButton.image.color =  new Color(1, 1, 1, 1);
            ActivateButtonBool = false;
        }
    }

    public void Info()
    {
        if (!InfoTextBool)
        {
            // Info alternates between two fixed strings, starting with this one on the first call.
            InfoText.text = "Aqui estirar la nueva info desde alguna base de datos secreta para mejor lectura.";
            InfoTextBool = true;
        }
        else
        {
            InfoText.text = "Texto en menor medida lo posible por favor.";
            InfoTextBool = false;
        }
    }
}
