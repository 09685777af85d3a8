/*
 * Serializable armor record with identity, group, weapon link, texture, color and main flag. Its
 * hex color string is converted on demand into a Unity color.
 */
using System;
using UnityEngine;
using Bravavia.Serializable;
using Newtonsoft.Json;

namespace Bravavia.Serializable
{
    public class Armor
    {
	    public int id;
	    public int avatarType;

        public int groupId;
        public string groupName;

        public int weaponId;

	    public string name;
	    public int texture;

        /// <summary>
        /// Marked obsolete in favor of groupId, as is division below.
        /// </summary>
        [Obsolete("Use the groupId instead.")]
	    public int divisionId;
	
	    public string color;
	
	    public bool main;

	    [Obsolete("Use the groupId instead.")]
	    public ArmorDivision division;

        public Color32 RGBAColor
        {
            get
            {
                Color col = new Color();
                // The html-style string, e.g. "#FF0000", is parsed into Color and then converted
                // implicitly to Color32 (255,0,0,255); the parse result is not checked.
                ColorUtility.TryParseHtmlString(this.color, out col);
                return col;
            }
        }
    }
     public class ArmorDivision
    {
	    public int id;
    }
}
