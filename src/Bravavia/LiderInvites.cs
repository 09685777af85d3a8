/*
 * Drives one row in an invitations list. It skins the row, loads a photo and forwards its buttons,
 * tagged with posicion, to the PopUp_AprovalsReject found among its parents. NoInvi or YesInvi
 * puts the combined button into send or cancel mode through aux. EstadoRevision and
 * EstadoPendiente hide whichever button set does not apply. The photo is either the built-in
 * hacker icon or a download under SFSManager.hackerImagesUrl, and the public fields must be set
 * before the buttons are used.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Sfs2X.Util;
using Bravavia;


namespace Bravavia
{
    public class LiderInvites : MonoBehaviour
    {
        GameObject _ScriptPrincipal;
        [SerializeField]
        Image CuadroNom2, LineaDivisoria, CuadroFoto2, HackPhoto, mask;
        [SerializeField]
        GameObject Aceptar, Rechazar, Aceptar_Cancelar_Btn;
        [SerializeField]
        private SpriteState state;
        public string photoname;
        public Text Nome2, Lvl2, btn_text_aceptar, btn_text_rechazar, btn_text_AR;
        public int aux, posicion;
        public string ist;
        public int id;
        /// <summary>
        /// The field initializer reads the base URL once, when the component instance is
        /// constructed.
        /// </summary>
        string urlhackerphoto = Bravavia.SFSManager.hackerImagesUrl;

        // Use this for initialization
        void Start()
        {
            mask.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "avPhotoMask");
            CuadroNom2.sprite = Utils.AssetBundles.Panel03;
            CuadroFoto2.sprite = Utils.AssetBundles.Panel03;
            LineaDivisoria.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");
            btn_text_aceptar.text = MLManager.GetString("accept");
            btn_text_rechazar.text = MLManager.GetString("reject");
            Aceptar.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            Rechazar.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            Aceptar_Cancelar_Btn.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            Aceptar_Cancelar_Btn.GetComponent<Image>().type = Image.Type.Sliced;
            // The three buttons share the inspector SpriteState, and because it is a struct each
            // assignment stores its own copy.
            Aceptar.GetComponent<Button>().spriteState = state;
            Rechazar.GetComponent<Button>().spriteState = state;
            Aceptar_Cancelar_Btn.GetComponent<Button>().spriteState = state;
        }

        public void BajarFoto()
        {
            // A null or empty photoname uses the hacker icon and shows it at once, with no network
            // call.
            if (string.IsNullOrEmpty(photoname))
            {
                HackPhoto.sprite = Utils.AssetBundles.HackerIcon;
                HackPhoto.GetComponent<Image>().gameObject.SetActive(true);
            }
            else
            {
                // The file name is appended directly to the base URL, so hackerImagesUrl must
                // already end with the separator the server expects.
                StartCoroutine(ImageDown(urlhackerphoto + photoname));
            }
        }

        IEnumerator ImageDown(string url)
        {
            Debug.Log(url + "URL");
            WWW www = new WWW(url);

            // The coroutine pauses here until the download ends in success or error, and it stops
            // if this row is destroyed first.
            yield return www;

            try
            {
                if (string.IsNullOrEmpty(www.error) || www.error.Equals(string.Empty))
                {
                    Debug.Log("ENTREACAACACA HACKER PHOTO POP UP BANNTRANS");
                    // The sprite covers the whole texture with a centred pivot, e.g. a 128x128
                    // image gives Rect(0,0,128,128) and pivot (0.5,0.5).
                    HackPhoto.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                    HackPhoto.gameObject.SetActive(true);
                }
                else
                {
                    // A failed download is only logged, and HackPhoto keeps whatever sprite and
                    // visibility it already had.
                    Debug.Log(www.error + "ERROR");
                    Debug.Log("CONTROL -------------------------------------------404");
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e.StackTrace);
            }
        }

        public void EstadoRevision()
        {
            Aceptar_Cancelar_Btn.GetComponent<Image>().gameObject.SetActive(false);
            btn_text_AR.GetComponent<Text>().gameObject.SetActive(false);
        }

        public void EstadoPendiente()
        {
            Aceptar.GetComponent<Image>().GetComponent<Image>().gameObject.SetActive(false);
            Rechazar.GetComponent<Image>().GetComponent<Image>().gameObject.SetActive(false);
            btn_text_aceptar.GetComponent<Text>().gameObject.SetActive(false);
            btn_text_rechazar.GetComponent<Text>().gameObject.SetActive(false);
        }

        public void NoInvi()
        {
            btn_text_AR.text = MLManager.GetString("SendInvitation");
            aux = 1;
        }

        public void YesInvi()
        {
            btn_text_AR.text = MLManager.GetString("CancelInvi");
            aux = 2;
        }

        public void btn_LiderInvitation()
        {
            // aux stays 0 until NoInvi or YesInvi runs, and in that state the button does nothing.
            switch (aux)
            {
                case 1:
                    // In send mode the row destroys itself right after the request, while cancel
                    // mode keeps the row.
                    GetComponentInParent<PopUp_AprovalsReject>().LiderInvitationReq(posicion, aux); Destroy(gameObject);
                    break;
                case 2:
                    GetComponentInParent<PopUp_AprovalsReject>().LiderInvitationReq(posicion, aux);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Accept and cancel both need a PopUp_AprovalsReject on a parent, because
        /// GetComponentInParent returns null otherwise and the call throws.
        /// </summary>
        public void AcceptInvitation()
        {
            GetComponentInParent<PopUp_AprovalsReject>().AcceptInvitationLiderReq(posicion);
        }

        public void CancelInvitation()
        {
            GetComponentInParent<PopUp_AprovalsReject>().CancelInvitationLiderReq(posicion);
        }
    }
}
