/*
 * Starts loading the "Menu" scene in the background when the object starts, and copies its
 * progress into a radial image's fill every tenth of a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RadialLoadingBar : MonoBehaviour
{
    [SerializeField]
    Image RadialprogresBar;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Loading());
    }

    IEnumerator Loading()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync("Menu");

        while (!async.isDone)
        {
            yield return new WaitForSeconds(0.1f);
            // Progress and fillAmount both run from 0 to 1.
            RadialprogresBar.fillAmount = async.progress;
        }

    }


}
