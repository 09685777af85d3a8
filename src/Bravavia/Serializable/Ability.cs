using System;
using Bravavia.Serializable;

namespace Bravavia.Serializable
{
    /// <summary>
    /// One active or passive ability as the abilities data lists it; ids are unique across the
    /// classes.
    /// </summary>
    public class Ability
    {
        public int id;
        public string name;
    }
}
