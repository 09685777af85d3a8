using System;
using UnityEngine;
using Bravavia.Serializable;
using Newtonsoft.Json;

namespace Bravavia.Serializable
{
    /// <summary>
    /// Named body color that stores its channels as ints and exposes them as an opaque Color32.
    /// </summary>
    public class BodyColor
    {
        public int id;
        public string name;

        public int r;
        public int g;
        public int b;

        public Color32 RGBAColor
        {
            get
            {
                // Each byte cast keeps only the low 8 bits, e.g. r = 300 becomes 44; alpha is
                // always 255.
                return new Color32((byte)r, (byte)g, (byte)b, 255);
            }
        }
    }
}
