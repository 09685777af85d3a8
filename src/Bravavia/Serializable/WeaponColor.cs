/*
 * Minimal named color record made of an id and a name.
 */
using System;
using UnityEngine;
using Bravavia.Serializable;
using Newtonsoft.Json;

namespace Bravavia.Serializable
{
    public class WeaponColor
    {
        public int id;
        public string name;
    }
}
