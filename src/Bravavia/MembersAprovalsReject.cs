/*
 * Shows one pending faction join request with accept and reject buttons. Start skins the frame and
 * buttons, and it wires both buttons to the parent PopUp_AprovalsReject with this entry's
 * posicion. BajarFoto shows a default icon, or it downloads the photo named by PhotoNameHacker and
 * shows it when the download succeeds. posicion, idUs, nameMem, level and PhotoNameHacker are
 * public and are not assigned in this class.
 */
using Bravavia;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace Bravavia
{
    public class MembersAprovalsReject : MonoBehaviour
    {
        public int posicion;
        public int idUs;
        [SerializeField] private Image Photoframe;
        [SerializeField] private Image PhotoHackerAprovals;
        [SerializeField] private Image LineaDivisoria;
        [SerializeField] private Image nameContainer;
        public Text nameMem;
        public string PhotoNameHacker;
        public Text level;
        [SerializeField] public Text confirmtext_btn;
        [SerializeField] private Text rejecttext_btn;
        [SerializeField] private GameObject RejectButton;
        [SerializeField] private GameObject ConfirmButton;
        /// <summary>
        /// Read once when the component is constructed, so a later change to the shared value does
        /// not reach existing entries.
        /// </summary>
        string urlhackerphoto = SFSManager.hackerImagesUrl;



        private void Start()
        {
            Photoframe.sprite = Utils.AssetBundles.Panel03;
            nameContainer.sprite = Utils.AssetBundles.Panel03;

            LineaDivisoria.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Line");

            confirmtext_btn.text = MLManager.GetString("accept", false);
            rejecttext_btn.text = MLManager.GetString("reject", false);
            RejectButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            ConfirmButton.GetComponent<Image>().sprite = Utils.AssetBundles.Button01;
            // The parent popup is looked up and posicion is read on each click, not at Start, so
            // changes made to posicion after Start are used.
            ConfirmButton.GetComponent<Button>().onClick.AddListener(() => GetComponentInParent<PopUp_AprovalsReject>().Accept_Join_MyFaction(posicion));
            RejectButton.GetComponent<Button>().onClick.AddListener(() => GetComponentInParent<PopUp_AprovalsReject>().Reject_Join_MyFaction(posicion));
        }



        public void BajarFoto()
        {
            // A null or empty name shows the default icon without any request.
            if (string.IsNullOrEmpty(PhotoNameHacker))
            {
                PhotoHackerAprovals.sprite = Utils.AssetBundles.HackerIcon;
                PhotoHackerAprovals.GetComponent<Image>().gameObject.SetActive(true);
            }
            else
            {
                // The URL is plain concatenation; no separator is added between the base and the
                // file name.
                StartCoroutine(ImageDown(urlhackerphoto + PhotoNameHacker));
            }


        }
        IEnumerator ImageDown(string url)
        {
            WWW www = new WWW(url);
            yield return www;
            try
            {
                // On a download error nothing is changed, so the image keeps its earlier sprite
                // and visibility; exceptions while building the sprite are logged and not
                // rethrown.
                if (www.error == null || www.error.Equals(string.Empty))
                {
                    PhotoHackerAprovals.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                    PhotoHackerAprovals.gameObject.SetActive(true);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.StackTrace);
            }
        }



    }
}
