/*
 * Each cached property checks its static field and, while it is null, fills it through Load, which
 * takes the named TextAsset from the "jsons" bundle via AssetBundlesManager and parses its text
 * with Json.NET. The Get methods then scan the cached lists with FirstOrDefault on id, so each
 * lookup is linear in the list's length. Armors, Abilities and PassiveAbilities stay private and
 * are reached only through GetArmor, GetAbility and GetPassiveAbility. Nothing is ever cleared, so
 * a file is read at most once per run unless its parse yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace Bravavia.Serializable
{
    /// <summary>
    /// Serves the json assets of the "jsons" bundle. Each asset is read on first use and kept, so
    /// the bundle must be loaded by then. Getters return null for an id the data does not hold.
    /// </summary>
    public static class JsonAssets
    {
        private static Settings settings;
        private static List<Weapon> weapons;
        private static List<Armor> armors;
        private static List<BodyColor> bodyColors;
        /// <summary>
        /// Both ability sets share the Abilities shape but come from two files, abilities.json and
        /// passiveAbilities.json.
        /// </summary>
        private static Abilities abilities;
        private static Abilities passiveAbilities;
        private static Store store;

        public static Settings Settings
        {
            get
            {
                if (settings == null)
                    settings = Load<Settings>("settings.json");
                return settings;
            }
        }

        public static List<Weapon> Weapons
        {
            get
            {
                if (weapons == null)
                    weapons = Load<List<Weapon>>("weapons.json");
                return weapons;
            }
        }

        public static List<BodyColor> BodyColors
        {
            get
            {
                if (bodyColors == null)
                    bodyColors = Load<List<BodyColor>>("bodyColors.json");
                return bodyColors;
            }
        }

        private static List<Armor> Armors
        {
            get
            {
                if (armors == null)
                    armors = Load<List<Armor>>("armors.json");
                return armors;
            }
        }

        private static Abilities Abilities
        {
            get
            {
                if (abilities == null)
                    abilities = Load<Abilities>("abilities.json");
                return abilities;
            }
        }

        private static Abilities PassiveAbilities
        {
            get
            {
                if (passiveAbilities == null)
                    passiveAbilities = Load<Abilities>("passiveAbilities.json");
                return passiveAbilities;
            }
        }

        public static Store Store
        {
            get
            {
                if (store == null)
                    store = Load<Store>("store.json");
                return store;
            }
        }

        public static Weapon GetWeapon(int id)
        {
            // If two entries share an id, the first one in the file's order is returned.
            return Weapons.FirstOrDefault(x => x.id == id);
        }

        public static Armor GetArmor(int id)
        {
            return Armors.FirstOrDefault(x => x.id == id);
        }

        public static BodyColor GetBodyColor(int id)
        {
            return BodyColors.FirstOrDefault(x => x.id == id);
        }

        public static Ability GetAbility(int id)
        {
            return FindAbility(Abilities, id);
        }

        public static Ability GetPassiveAbility(int id)
        {
            return FindAbility(PassiveAbilities, id);
        }

        public static StoreConsumable GetStoreConsumable(int id)
        {
            // Consumables and avatars both come from the single cached store.json, so whichever of
            // these calls runs first loads it.
            return Store.Consumables.FirstOrDefault(x => x.id == id);
        }

        public static StoreAvatar GetStoreAvatar(int id)
        {
            return Store.Avatars.FirstOrDefault(x => x.id == id);
        }

        /// <summary>
        /// Searches every class list; a class whose key is absent from the data is skipped.
        /// </summary>
        private static Ability FindAbility(Abilities data, int id)
        {
            // Classes are searched in this fixed order, so an id found in two lists resolves to
            // the earlier one: an id present in both fixer and tactic returns the fixer entry.
            return new List<Ability>[] { data.striker, data.fixer, data.gunner, data.guardian, data.tactic }
                .Where(x => x != null)
                .SelectMany(x => x)
                .FirstOrDefault(x => x.id == id);
        }

        private static T Load<T>(string assetName)
        {
            // The asset name is passed with its .json extension, as the bundle lists it.
            return JsonConvert.DeserializeObject<T>(AssetBundlesManager.GetAsset<TextAsset>("jsons", assetName).text);
        }
    }
}
