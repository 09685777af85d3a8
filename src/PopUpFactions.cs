/*
 * Popup message box: Start looks up the object named "Script" and localizes the accept label, and
 * the cancel button can be hidden or shown on demand.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpFactions : MonoBehaviour {

    GameObject _ScriptFactions;

    //Cosas de popup
    public Text PopUp_text;
    [SerializeField] Text btn_ok;
    [SerializeField] Text btn_cancel;

    [SerializeField] GameObject ok_btn;
    [SerializeField] GameObject cancel_btn;

    [SerializeField] Image Back_PopUp;

    void Start()
    {
        this._ScriptFactions = GameObject.Find("Script");

        this.btn_ok.text = MLManager.GetString("accept");
    }

    public void desactivar_btnCancel()
    {
        this.cancel_btn.SetActive(false);
    }

    public void activar_btnCancel()
    {
        // The cancel label is localized each time the button is shown, not once in Start.
        this.btn_cancel.text = MLManager.GetString("cancel");
        this.cancel_btn.SetActive(true);
    }
}
