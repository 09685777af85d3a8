/*
 * Returns the app to the "Splash" scene when this manager starts before it has been initialized.
 */
using SmartFoxServer;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

public class FactionsNetworking : SmartFoxServerManager
{
    private void Start()
    {
        if(!isInitialized)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("Splash");
        }
    }
}
