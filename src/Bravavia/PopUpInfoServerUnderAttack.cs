/*
 * Unity popup that, on Awake, positions itself, inserts a dimmed full-screen background button
 * behind its content, finds the skill table and assigns sprites to its containers. Clicking the
 * background destroys the popup directly. close() takes a different path: it finds the object
 * named ScreenServerUnderAttack and asks its ConquestMatchLobby component to close the popup.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Core;
using Sfs2X.Entities;
using Facebook.Unity;

namespace Bravavia{
public class PopUpInfoServerUnderAttack : MonoBehaviour {

    [SerializeField]
    public GameObject skillPrefab;

    [SerializeField]
    public GameObject skillContainer;

    [SerializeField]
    Image generalContainer;

    [SerializeField]
    public Image hackerPhotoContainer;

    [SerializeField]
    public Image hackerNameContainer;

    [SerializeField]
    public Image hackerPhoto;

    [SerializeField]
    public Image avatarPhoto;

    [SerializeField]
    public Text avatarName;

    [SerializeField]
    public Text factionName;

    [SerializeField]
    public Text hackerName;

    public GameObject skillsUIList;

    private Room lobbyRoom;
    public const string GroupId = "lobby";

    void Awake()
    {
        gameObject.transform.position = Camera.main.ScreenToViewportPoint (new Vector3 (UnityEngine.Screen.width / 2, UnityEngine.Screen.width / 2, 0));
		gameObject.transform.localPosition = new Vector3 (0, 0, 0);

        GameObject background = new GameObject("Background");
        background.transform.SetParent(transform, false);
        // Being the first sibling makes the background draw before the popup's other children, so
        // it sits behind them and only receives clicks outside them.
        background.transform.SetAsFirstSibling();
        background.AddComponent<RectTransform>();
        background.AddComponent<Image>();
        Button backgroundButton = background.AddComponent<Button>();
        // An alpha of 130 out of 255 gives a semi-transparent black dimming layer, and sizing it
        // in screen pixels stretches it over the whole screen.
        backgroundButton.image.color = new Color32(0, 0, 0, 130);
        backgroundButton.image.rectTransform.sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);

        backgroundButton.onClick.AddListener(() => 
        {
            Destroy(gameObject);
        });

        // Stores the GameObject of the first TableLayoutGroup found on skillContainer or its
        // children; if there is none, reading gameObject throws.
        this.skillsUIList = this.skillContainer.GetComponentInChildren<TableLayoutGroup> ().gameObject;
        generalContainer.GetComponent<Image>().sprite = Utils.AssetBundles.Panel01;
        generalContainer.GetComponent<Image> ().type = Image.Type.Sliced;
        hackerPhotoContainer.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ContainerImageA");
        hackerNameContainer.GetComponent<Image>().sprite = AssetBundlesManager.GetAsset<Sprite>("menu/sprites", "ContainerFieldB");

    }

    public void close()
    {
        // GameObject.Find only returns active objects, so if this screen is absent or inactive the
        // next line throws.
        GameObject underAttackScreen = GameObject.Find("ScreenServerUnderAttack");
        underAttackScreen.GetComponent<ConquestMatchLobby>().closePopUp();
    }
}
}
