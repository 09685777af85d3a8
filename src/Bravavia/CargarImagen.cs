/*
 * Loads photos into three UI images: PhotoFaction, PhotoHacker and PhotoHackerBannTrans.
 * BajarImagen and BajarImagenHacker use bundled sprites when no photo name is given. Otherwise
 * they set the shared band field and start ImageDown, which downloads from the faction or hacker
 * image base URL. UpdateImage applies a texture that is already loaded, using band as it is at
 * call time. up uploads a local file to the HTTP upload address with a faction context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;
using System.Net;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Net.NetworkInformation;
using System.Text;
using System.Net.Sockets;
using Sfs2X.Core;
using Sfs2X.Requests;

namespace Bravavia
{
    public class CargarImagen : SFSEventListener
    {
        [SerializeField]
        private Image PhotoFaction;
        [SerializeField]
        private Image PhotoHacker;
        [SerializeField]
        private Image PhotoHackerBannTrans;

        private string nombreFac;
        /// <summary>
        /// band selects the target image for the next download: 1 = PhotoHacker, 2 = PhotoFaction,
        /// 3 = PhotoHackerBannTrans. Each download records the value when it starts.
        /// </summary>
        private int band;
        Texture2D texture;
        public string output = string.Empty;
        public string stack = string.Empty;

        string urlphoto = Bravavia.SFSManager.factionImagesUrl;
        string urlhackerphoto = Bravavia.SFSManager.hackerImagesUrl;
        string deviceUrlPhoto = "C://temporal/frog.jpg";
        string tempPhotoName = "png";

        /////////////////////////////////////////IMAGENES

        void Start()
        {

        }

        /// <summary>
        /// ban and band use different codes: ban 2 targets PhotoHacker (band 1) and ban 1 targets
        /// PhotoHackerBannTrans (band 3). Any other ban value shows nothing for an empty name. For
        /// a non-empty name it leaves band as the previous call set it, so the download lands in
        /// that earlier target.
        /// </summary>
        public void BajarImagenHacker(string photoname, int ban)
        {
            Debug.Log("BAJARIMAGENHACKER");
            if (string.IsNullOrEmpty(photoname))
            {
                if (ban == 2)
                {
                    Debug.Log("NOTIENEIMAGENEEEEEE");
                    PhotoHacker.sprite =
                        AssetBundlesManager.GetAsset<Sprite>("general/sprites", "IconStrikerA");
                    PhotoHacker.GetComponent<Image>().gameObject.SetActive(true);
                }
                if (ban == 1)
                {
                    Debug.Log("NOTIENEIMAGENEEEEEE");
                    PhotoHackerBannTrans.sprite =
                        AssetBundlesManager.GetAsset<Sprite>("general/sprites", "IconStrikerA");
                    PhotoHackerBannTrans.GetComponent<Image>().gameObject.SetActive(true);
                }

            }
            else
            {
                if (ban == 2)
                {
                    band = 1;
                }
                if (ban == 1)
                {
                    band = 3;
                }
                Debug.Log("IMAGEN HACKER");
                StartCoroutine(ImageDown(urlhackerphoto + photoname));
            }
        }

        public void BajarImagen(string faccion)
        {
            // band is set to 2 before the empty check, so it changes even when no download starts;
            // a later UpdateImage call will then write to PhotoFaction.
            band = 2;
            Debug.Log(faccion + "NOMBRE IMAGEN FAC");
            if (string.IsNullOrEmpty(faccion))
            {
                Debug.Log("NOTIENEIMAGENLAFACCCION");
                PhotoFaction.sprite =
                    AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ButtonLocation");

                PhotoFaction.GetComponent<Image>().gameObject.SetActive(true);
            }
            else
            {
                nombreFac = faccion;
                StartCoroutine(ImageDown(urlphoto + faccion));
            }
        }

        /// <summary>
        /// Starts an asynchronous upload of the file at imgPath to Connection.HttpUploadURI with
        /// &amp;__context=faction appended. Yielding the WebClient only resumes the coroutine on
        /// the next frame, so the result arrives only through UploadFileCallback.
        /// </summary>
        IEnumerator up(string imgPath)
        {
            WebClient wc = new WebClient();
            wc.UploadFileCompleted += new UploadFileCompletedEventHandler(UploadFileCallback);
            Uri alo = new Uri(Connection.HttpUploadURI + "&__context=faction");
            Debug.Log(alo + "ALO");
            wc.UploadFileAsync(alo, imgPath);
            yield return wc;
            Debug.Log(wc);
        }

        /// <summary>
        /// Unlike ImageDown, this reads band at call time and does not activate the image's
        /// GameObject.
        /// </summary>
        public  void UpdateImage(Texture2D tex, string imgPath)
        {
             if (band == 3)
             {
                 PhotoHackerBannTrans.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
             }
              if (band == 2)
             {
                 PhotoFaction.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
             }
             if (band == 1)
             {
                 PhotoHacker.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
             }
        }

        private void UploadFileCallback(object sender, UploadFileCompletedEventArgs e)
        {
            // e.Result holds the server's reply bytes, which are decoded as UTF-8 and written to
            // the console. If the upload failed, reading Result throws.
            string reply = Encoding.UTF8.GetString(e.Result);
            Console.WriteLine(reply);
        }

        /////////////////IMAGENES
        IEnumerator ImageDown(string url)
        {
            Debug.Log(url + "URL");
            // band is copied before the yield because a BajarImagen or BajarImagenHacker call made
            // while this request is pending would overwrite it.
            int target = band;
            WWW www = new WWW(url);
            yield return www;
            try
            {
                // On an error, or with a target outside 1 to 3, no image changes. Exceptions
                // raised while building the sprite are caught and only their stack trace is
                // logged.
                if (string.IsNullOrEmpty(www.error))
                {
                    // Results are routed by the band value when the request was made.
                    if (target == 3)
                    {
                        Debug.Log("ENTREACAACACA HACKER PHOTO POP UP BANNTRANS");
                        PhotoHackerBannTrans.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                        PhotoHackerBannTrans.gameObject.SetActive(true);
                    }
                    if (target == 2)
                    {
                        Debug.Log("ENTREACAACACA FACTION PHOTO");
                        PhotoFaction.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                        PhotoFaction.gameObject.SetActive(true);
                    }
                    if (target == 1)
                    {
                        Debug.Log("ENTREACAACACA HACKER PHOTO POPUP LIDER OPTIONS");
                        PhotoHacker.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
                        PhotoHacker.gameObject.SetActive(true);
                    }

                }
                else
                {
                    Debug.Log(www.error + "ERROR");
                    Debug.Log("CONTROL -------------------------------------------404");
                }
            }
            catch (Exception e)
            {

                Debug.Log(e.StackTrace);
            }


        }


    }
}
