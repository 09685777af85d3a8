/*
 * Serializable weapon record with identity, group, avatar type, default flag, sound, texture and
 * an optional hex color.
 */
using System;
using UnityEngine;
using Bravavia.Serializable;
using Newtonsoft.Json;

namespace Bravavia.Serializable
{
    public class Weapon
    {
        //common
        public int id;
        public string name;
        public int groupId;
        public string groupName;
        public int avatarType;
        public bool isDefault;
        public int sound;
        public int texture;
        public string color;

        /// <summary>
        /// Nullable, so an absent color stays distinct from any parsed value.
        /// </summary>
        public Color32? RGBAColor
        {
            get
            {
                // A null or empty string returns null without parsing; otherwise e.g. "#00FF00"
                // yields green, and the parse result is not checked.
                if (!String.IsNullOrEmpty(this.color)) 
                {
                    Color col = new Color();
                    ColorUtility.TryParseHtmlString(this.color, out col);
                    return col;
                }

                return null;
            }
        }
    }
}
