/*
 * Keeps chat history across scene loads. One object, kept alive with DontDestroyOnLoad, holds
 * chatList and logList, which Chat appends to and replays into a new chat panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Entities;

namespace Bravavia
{
    /*
	 * Este es el manejador general del chatroom, es importante el montaje en la escena del prefab de este objeto.
	 */

    public class ChatManager : MonoBehaviour
    {
        public List<ChatItem> chatList = new List<ChatItem>();
        public List<ChatItem> logList = new List<ChatItem>();
        private static bool instantiated = false;
        private static ChatManager instance;
        public static ChatManager Instance
        {
            get { return instance; }
        }

        void Awake()
        {
            // The first instance is kept and persisted. Any later copy destroys its own
            // GameObject, so only one set of lists is used.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                if (instantiated == false)
                {
                    DontDestroyOnLoad(gameObject);
                    instantiated = true;
                    instance = this;
                }
                else
                    Destroy(gameObject);
            }
        }

        void OnDestroy()
        {
            instantiated = false;
        }
    }
}
