/*
 * Store catalog split into armor, weapons, avatars, consumables and premium items, each held in
 * its own entry list. Entries share id, price and reward fields, although the set of fields
 * differs by type.
 */
using System;
using System.Collections.Generic;

namespace Bravavia.Serializable
{
    public class Store
    {
        public List<StoreArmor> Armor;
        public List<StoreWeapon> Weapons;
        public List<StoreAvatar> Avatars;
        public List<StoreConsumable> Consumables;
        public List<StorePremium> Premium;
    }

    /// <summary>
    /// Armor, weapon and consumable entries carry fixedPrice and order flags, while avatar entries
    /// have neither.
    /// </summary>
    public class StoreArmor
    {
        public int id;
        public string name;
        public int price;
        public bool reward;
        public bool fixedPrice;
        public int order;
    }

    public class StoreWeapon
    {
        public int id;
        public string name;
        public int price;
        public bool reward;
        public bool fixedPrice;
        public int order;
    }

    public class StoreAvatar
    {
        public int id;
        public string name;
        public int price;
        public bool reward;
    }

    /// <summary>
    /// Has no name, unlike the armor, weapon and avatar entries.
    /// </summary>
    public class StoreConsumable
    {
        public int id;
        public int price;
        public bool fixedPrice;
        public bool reward;
        public int order;
    }

    /// <summary>
    /// Holds separate product ids for the app store and Google Play, plus a numeric type and an
    /// active flag, and has no price.
    /// </summary>
    public class StorePremium
    {
        public int id;
        public string appStoreId;
        public string googlePlayId;
        public int type;
        public bool active;
    }
}
