/*
 * Lets the player change the account password from a Unity UI screen. Start skins the panel and
 * button with asset-bundle sprites, sets localized labels and masks the three input fields.
 * changePassOK checks the input locally and, only if every check passes, sends both passwords as
 * MD5 hashes in a "change_password" extension request. OnExtensionResponse handles the reply, and
 * on success stores the hash of whatever newPassIF holds at that moment. The new-password field
 * must therefore keep the sent text until the reply arrives.
 */
using System;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.UI;
using static Bravavia.Utils;

namespace Bravavia
{
    public class ChangePasswordScreen : Screen
    {
        [SerializeField]
        private Text oldPass, newPass, repeatNewPass, TitleAccount, btnCreateText;

        [SerializeField]
        private InputField oldPassIF, newPassIF, repeateNewPassIF;

        [SerializeField]
        private Image Container, TriangleTitle;

        [SerializeField]
        private GameObject createBtn;

        private void Start()
        {
            Container.sprite = Utils.AssetBundles.Panel01;
            // Sliced keeps the panel sprite's borders intact while its centre stretches to the
            // container's size.
            Container.type = Image.Type.Sliced;

            TriangleTitle.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Indicator");

            createBtn.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            createBtn.GetComponent<Image>().type = Image.Type.Sliced;

            TitleAccount.gameObject.SetActive(false);

            oldPass.text = MLManager.GetString("oldPass");
            newPass.text = MLManager.GetString("pass");
            repeatNewPass.text = MLManager.GetString("confirmar");
            btnCreateText.text = MLManager.GetString("create");

            // Password content type makes each field show masked characters instead of the typed
            // text.
            oldPassIF.contentType = InputField.ContentType.Password;
            newPassIF.contentType = InputField.ContentType.Password;
            repeateNewPassIF.contentType = InputField.ContentType.Password;
        }

        public void changePassOK()
        {
            SoundGUIManager.Instance.playButtonAudio();
            // The checks run in order and only the first failing one shows its popup. For example,
            // an empty repeat field gives the "camponull" message even when the old password is
            // also wrong.
            if (oldPassIF.text.Equals(string.Empty)
                              || newPassIF.text.Equals(string.Empty)
                              || repeateNewPassIF.text.Equals(string.Empty))
            {
                GameObject popUp1 = new PopUp.Builder(PopUpType.OneButton, "PopUp")
                    .SetMessage(MLManager.GetString("camponull"))
                    .SetButton(MLManager.GetString("accept"), null)
                    .SetDismissible()
                    .Build();
                // Every failure branch clears all three fields, so the player has to type
                // everything again.
                this.oldPassIF.text = string.Empty;
                this.newPassIF.text = string.Empty;
                this.repeateNewPassIF.text = string.Empty;
            }
            else if (!this.newPassIF.text.Equals(this.repeateNewPassIF.text))
            {
                GameObject popUp1 = new PopUp.Builder(PopUpType.OneButton, "PopUp")
                    .SetMessage(MLManager.GetString("passwordnoigual"))
                    .SetButton(MLManager.GetString("accept"), null)
                    .SetDismissible()
                    .Build();
                this.oldPassIF.text = string.Empty;
                this.newPassIF.text = string.Empty;
                this.repeateNewPassIF.text = string.Empty;
            }
            else if (!PasswordUtil.MD5Password(this.oldPassIF.text).Equals(Utils.Settings.password))
            {
                GameObject popUp1 = new PopUp.Builder(PopUpType.OneButton, "PopUp")
                    .SetMessage(MLManager.GetString("passwordnoigual"))
                    .SetButton(MLManager.GetString("accept"), null)
                    .SetDismissible()
                    .Build();
                this.oldPassIF.text = string.Empty;
                this.newPassIF.text = string.Empty;
                this.repeateNewPassIF.text = string.Empty;
            }
            else
            {
                // The request is tied to the room looked up by the name "Menu".
                var room = Connection.GetRoomByName("Menu");

                ISFSObject sfsObject = new SFSObject();
                // Only MD5 hashes go into the request, never the typed text itself.
                sfsObject.PutUtfString("np", PasswordUtil.MD5Password(newPassIF.text));
                sfsObject.PutUtfString("cp", PasswordUtil.MD5Password(oldPassIF.text));

                var request = new ExtensionRequest("change_password", sfsObject, room);
                Connection.Send(request);
            }
        }

        public override void OnExtensionResponse(BaseEvent evt)
        {
            try
            {
                // The base handler runs first for every response, whatever its command.
                base.OnExtensionResponse(evt);

                // These casts throw if the keys are missing or hold other types. Such an exception
                // is caught below.
                string cmd = (string)evt.Params["cmd"];
                SFSObject data = (SFSObject)evt.Params["params"];

                if (cmd.Equals("change_password"))
                {
                    int err = data.GetInt("er");

                    bool resp = data.GetBool("resp");

                    if (resp)
                    {
                        // Re-hashes the current field text rather than the value that was sent.
                        // Saving it makes later old-password checks in changePassOK compare
                        // against the new hash.
                        Utils.Settings.password = PasswordUtil.MD5Password(this.newPassIF.text);
                        Utils.Settings.Save();
                        this.oldPassIF.text = string.Empty;
                        this.newPassIF.text = string.Empty;
                        this.repeateNewPassIF.text = string.Empty;


                        GameObject popUp1 = new PopUp.Builder(PopUpType.OneButton, "PopUp")
                            .SetMessage(MLManager.GetString("PassOK"))
                            .SetButton(MLManager.GetString("accept"), null)
                            .SetDismissible()
                            .Build();

                        // Navigates back right after the success popup is built.
                        BackButton.BackImmediately();
                    }
                    else
                    {
                        GameObject popUp1 = new PopUp.Builder(PopUpType.OneButton, "PopUp")
                            .SetMessage(MLManager.GetString("ErrorCambioPass"))
                            .SetButton(MLManager.GetString("accept"), null)
                            .SetDismissible()
                            .Build();
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged here and not rethrown, so a malformed reply leaves the
                // screen open.
                Debug.Log("Exception handling response: " + e.Message + " >>> " + e.StackTrace);
            }
        }
    }
}
