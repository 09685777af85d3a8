using System.Collections;
using System.Collections.Generic;
using Bravavia;
using UnityEngine;
using UnityEngine.UI;

namespace Bravavia
{
    public class Slot : MonoBehaviour
    {
        // Images
        [Header("Images")]
        [SerializeField] private Image Background;
        [SerializeField] private Image LevelBackground;
        [SerializeField] private Image NameBackground;
        [SerializeField] public Image Image;

        // Texts
        [Header("Texts")]
        [SerializeField] public Text LevelText;
        [SerializeField] public Text NameText;
        [SerializeField] public Text SearchingText;

        // Variables
        public bool Filled { get; private set; }
        public int UserId { get; private set; }

        /// <summary>
        /// Initialisation de l'objet "Slot"
        /// </summary>
        private void Awake()
        {
            // Awake runs before any Fill, so a new seat starts as searching with no portrait.
            Image.enabled = false;

            SearchingText.enabled = true;
        }

        /// <summary>
        /// Lors du démarrage du script, on applique les elements 'JOUEUR'
        /// </summary>
        private void Start()
        {
            // Orange
            Background.sprite = Utils.AssetBundles.Panel01;
            // Sliced mode keeps the panel's borders intact when the seat is resized.
            Background.type = Image.Type.Sliced;

            // Mauve
            LevelBackground.sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ContainerICVerySmall");

            // Noir
            NameBackground.sprite = Utils.AssetBundles.Panel03;
            NameBackground.type = Image.Type.Sliced;
        }

        /// <summary>
        /// Remplis l'emplacement de slot de l'utilisateur
        /// </summary>
        /// <param name="user">User.</param>
        public void Fill(Sfs2X.Entities.User user)
        {
            // Si l'emplacement a bien été rempli
            Filled = true;
            // UserId is -1 while the seat is empty, so callers should check Filled rather than
            // compare ids.
            UserId = user.Id;

            // Si l'utilisateur est nous, alors on va montrer toutes ses informations personnelles
            if (user.IsItMe)
            {
                NameText.text = user.Name;
                NameBackground.gameObject.SetActive(true);
                NameText.gameObject.SetActive(true);
            }
            else
            {
                NameBackground.gameObject.SetActive(false);
                NameText.gameObject.SetActive(false);
            }

            // Texte du niveau du joueur
            LevelText.text = user.GetVariable("avatarLevel").GetIntValue().ToString();

            // On charge l'image de sa personnalité
            Sprite sprite = null;
            // Only types 1 to 4 have a portrait; type 4 loads from the general/sprites bundle, not
            // menu/sprites.
            switch (user.GetVariable("avatarType").GetIntValue())
            {
                case 1:
                    sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "PortraitStriker");
                    break;
                case 2:
                    sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "PortraitFixer");
                    break;
                case 3:
                    sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "PortraitGunner");
                    break;
                case 4:
                    sprite = AssetBundlesManager.GetAsset<Sprite>("general/sprites", "IconGuardianA");
                    break;

                default:
                    break;
            }

            // An unmatched avatarType leaves sprite null, so the portrait is enabled with no
            // sprite, yet the seat still stops showing the searching text.
            FillImage(sprite);
        }
        
        /// <summary>
        /// Efface le joueur du slot
        /// </summary>
        public void Clear()
        {
            // Clear puts the seat back in the state Awake sets up: portrait hidden, searching text
            // shown.
            NameText.text = null;
            LevelText.text = null;
            Image.sprite = null;
            Image.enabled = false;
            SearchingText.enabled = true;
            UserId = -1;
            Filled = false;
        }

        private IEnumerator downloadImage(string image)
        {
            Debug.Log("Retrieve image from " + SFSManager.hackerImagesUrl + image);
            WWW www = new WWW(SFSManager.hackerImagesUrl + image);
            yield return www;

            // When the download gives no texture, the built-in Image_Hacker sprite is used
            // instead, so the seat still leaves the searching state.
            if (www.texture != null)
            {
                FillImage(Sprite.Create(www.texture,
                                         new Rect(0, 0, www.texture.width, www.texture.height),
                                         new Vector2(0.5f, 0.5f)));
            }
            else
            {
                FillImage(AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "Image_Hacker"));
            }
        }

        /// <summary>
        /// Permet de changer l'image du joueur
        /// </summary>
        /// <param name="texture">Texture.</param>
        private void FillImage(Sprite texture)
        {
            Image.enabled = true;
            Image.sprite = texture;

            // The searching text and the portrait are never visible together; whatever fills the
            // image hides the text.
            SearchingText.enabled = false;
        }

        /// <summary>
        /// Défini la couleur du fond du slot
        /// </summary>
        /// <param name="r">The red component.</param>
        /// <param name="g">The green component.</param>
        /// <param name="b">The blue component.</param>
        /// <param name="a">The alpha component.</param>
        public void PaintSlot(byte r, byte g, byte b, byte a = 255)
        {
            // Alpha defaults to 255, so a call with only r, g and b gives a fully opaque
            // background.
            Background.color = new Color32(r, g, b, a);
        }
    }

}
