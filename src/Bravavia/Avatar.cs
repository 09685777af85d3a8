/*
 * Models one playable character: its type, level, equipment ids, owned items and abilities, and
 * the stats derived from them. Most stats are computed on each read from Type and Level, so they
 * change as soon as Level does. Strenght, Endurance, Penetration and AI each gain 10% while a
 * matching consumable is active. Consumable times are Unix seconds and Timestamp is Unix
 * milliseconds. Reading Consumables prunes used-up stacks, so every stat that reads it prunes too.
 * Only active abilities raise AbilityStatusChanged when their status changes.
 */
using UnityEngine;
using System;
using System.Reflection.Emit;
using System.Linq;
using static Bravavia.Utils;

namespace Bravavia {
    public class Avatar {
        /// <summary>
        /// Stored health. The Health getter uses it as the lower bound of the regenerated value.
        /// </summary>
        private float health;

        /// <summary>
        /// One entry of Abilities or PassiveAbilities. Its numbers are computed from its owner's
        /// type, level and stats.
        /// </summary>
        public class Ability {
            private Avatar owner;
            public Ability(Avatar owner) {
                this.owner = owner;
            }

            public int Id { get; set; }

            public Avatar Owner {
                get {
                    return owner;
                }
            }

            /// <summary>
            /// Decides which owner list IsAbilityActivated searches: Active means Abilities,
            /// anything else means PassiveAbilities.
            /// </summary>
            public AbilityType Type { get; set; }

            public bool IsActivated { get; set; }

            /// <summary>
            /// Cooldown is 6 plus 0.1 per owner level for all three playable types, for example 7
            /// at level 10, and 0 for any other type.
            /// </summary>
            public float Cooldown {
                get {
                    switch(owner.Type)
                    {
                        case AvatarType.Striker:
                            
                            return 6 + 0.1f*owner.Level;
                        case AvatarType.Fixer:
                            
                            return 6 + 0.1f*owner.Level;
                        case AvatarType.Gunner:
                            
                            return 6 + 0.1f*owner.Level;
                        default:
                            return 0f;
                    }
                }
            }

            public float Damage {
                get {
                    var level = 1;
                    if(Id == 9)
                        level = 3;
                    // Half of the owner's Strenght, so a strength consumable raises ability damage
                    // as well. For example, a level 10 Striker has 18.6 Strenght, giving 9.3.
                    return owner.Strenght / 2;
                }
            }
        }

        /// <summary>
        /// One owned armor piece, identified by its armor id and piece id.
        /// </summary>
        public class ArmorPiece {
            public int ArmorId { get; set; } 
            public int PieceId { get; set; }
        }

        public class Weapon {
            public int Id { get; set; } 
        }

        /// <summary>
        /// A stack of one consumable kind. LastUse holds the Unix time in seconds until which its
        /// effect lasts.
        /// </summary>
        public class Consumable {
            public int Id { get; set; }
            public int Amount { get; set; }
            public long LastUse { get; set; }
            /// <summary>
            /// Active while LastUse lies in the future, compared with the current UTC Unix time in
            /// seconds.
            /// </summary>
            public bool IsActive {
                get {
                    TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                    return LastUse > t.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// ActivateAbility and DeactivateAbility raise this once per matching entry; the passive
        /// ability methods never raise it.
        /// </summary>
        public event EventHandler AbilityStatusChanged;

        public int Id { get; set; }
        public AvatarType Type { get; set; }
        public int Level { get; set; } 
        public bool IsCurrent { get; set; }
        public float Health { 
            get {
                // The current local time is rebuilt field by field and converted to milliseconds
                // since the Unix epoch, so it can be compared with Timestamp.
                DateTime date = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second, System.DateTime.Now.Millisecond);
                long t = StaticBar.DateTimeHelpers.ToMillisecondsSinceUnixEpoch(date);
                int minHealth = (int)((t - Timestamp) / 60000);
                
                // Regeneration is 300 per whole minute since Timestamp, kept between the stored
                // health and MaxHealth. For example, 5 minutes with stored 1000 and MaxHealth 2500
                // gives 1500; after 2 minutes, 600 is below 1000, so 1000 is returned.
                int healthAvatar = 300 * minHealth;
                
                return Mathf.Clamp(healthAvatar, health, MaxHealth);
            } 
            set {
                // Sets only the stored floor, so a later read can still return more through
                // regeneration.
                health = value;
            } 
        }
        //Shield Health
        public float Shield { get; set; }
        public int HeadArmorId { get; set; }
        public int TorsoArmorId { get; set; }
        public int ArmArmorId { get; set; }
        public int FeetArmorId { get; set; }
        public string Name { get; set; }
        public int WeaponId { get; set; }
        public int WeaponColorId { get; set; }
        public int BodyColorId { get; set; }
        public System.Collections.Generic.List<Ability> Abilities { get; set; }
        public System.Collections.Generic.List<Ability> PassiveAbilities { get; set; }
        public int SkillsLevel { get; set; }
        /// <summary>
        /// Milliseconds since the Unix epoch; Health counts regeneration minutes from this point.
        /// </summary>
        public long Timestamp { get; set; }
        public long Xp { get; set; } 
        /// <summary>
        /// AddItem sets these flags to its isNewItem argument, so adding a non-new item of that
        /// kind clears them.
        /// </summary>
        public bool HasNewConsumable { get; set; }
        public bool HasNewArmorOrWeapon { get; set; }

        /// <summary>
        /// Backing lists created empty by the parameterless constructor and exposed read-only
        /// below.
        /// </summary>
        private System.Collections.Generic.List<Consumable> consumables;
        private System.Collections.Generic.List<ArmorPiece> armor;
        private System.Collections.Generic.List<Weapon> weapons;

        public System.Collections.ObjectModel.ReadOnlyCollection<ArmorPiece> ArmorPieces
        {
            get {
                return armor.AsReadOnly();
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Weapon> Weapons {
            get {
                return weapons.AsReadOnly();
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<Consumable> Consumables {
            get {
                TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                int now = (int)t.TotalSeconds;
                // Reading this rewrites the backing list. It keeps stacks with items left, plus
                // empty stacks whose effect is still running. An empty stack whose LastUse is an
                // hour ahead stays, while an empty stack whose LastUse has passed, or any negative
                // amount, is dropped.
                consumables = consumables.Where(cons => cons.Amount > 0 || (cons.Amount == 0 && cons.LastUse > now)).ToList();
                return consumables.AsReadOnly();
            }
        }

        /// <summary>
        /// Strength is k + m·Level, using the type's base and growth, and is multiplied by 1.1
        /// while consumable 2 is active. A level 10 Striker has 14.6 + 4 = 18.6, or 20.46 when
        /// boosted. An unlisted type gets plain Level, because the defaults are k 0 and m 1.
        /// </summary>
        public float Strenght {
            get {
                float k = 0;
                float m = 1;
                switch(Type)
                {
                    case AvatarType.Striker:
                        k = 14.6f;
                        m = 0.4f;
                        break;
                    case AvatarType.Fixer:
                        k = 9.7f;
                        m = 0.3f;
                        break;
                    case AvatarType.Gunner:
                        k = 9.7f;
                        m = 0.3f;
                        break;
                    default:
                    break;
                }
                TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                return (k + m * Level)*(Consumables.Where(x => x.Id == 2 && x.LastUse > t.TotalSeconds).FirstOrDefault() != null ? 1.1f : 1 );
            }
        }
        /// <summary>
        /// Fixed speed per type; level does not change it.
        /// </summary>
        public float Speed {
            get {
                switch(Type)
                    {
                        case AvatarType.Striker:
                            
                            return 1.7f;
                        case AvatarType.Fixer:
                            
                              return 1.85f;
                        case AvatarType.Gunner:
                            
                              return 2f;
                        default:
                            return 0f;
                    }
            }
        }
        /// <summary>
        /// Same formula as Strenght, with consumable 4 as the boost.
        /// </summary>
        public float Endurance {
            get {
                float k = 0;
                float m = 1;
                switch(Type)
                {
                    case AvatarType.Striker:
                        k = 14.6f;
                        m = 0.4f;
                        break;
                    case AvatarType.Fixer:
                        k = 9.7f;
                        m = 0.3f;
                        break;
                    case AvatarType.Gunner:
                        k = 9.7f;
                        m = 0.3f;
                        break;
                    default:
                    break;
                }
                TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                return (k + m * Level)*(Consumables.Where(x => x.Id == 4 && x.LastUse > t.TotalSeconds).FirstOrDefault() != null ? 1.1f : 1 );
            }
        }
        /// <summary>
        /// Same formula, but here Gunner has the larger base and growth, and consumable 5 is the
        /// boost.
        /// </summary>
        public float Penetration {
            get {
                float k = 0;
                float m = 1;
                switch(Type)
                {
                    case AvatarType.Striker:
                         k = 9.7f;
                        m = 0.3f;
                        break;
                    case AvatarType.Fixer:
                        k = 9.7f;
                        m = 0.3f;
                        break;
                    case AvatarType.Gunner:
                        k = 14.6f;
                        m = 0.4f;
                        break;
                    default:
                    break;
                }
                TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                return (k + m * Level)*(Consumables.Where(x => x.Id == 5 && x.LastUse > t.TotalSeconds).FirstOrDefault() != null ? 1.1f : 1 );
            }
        }
        /// <summary>
        /// Fixer has the larger base and growth here, and consumable 6 is the boost.
        /// </summary>
        public float AI {
            get {
                float k = 0;
                float m = 1;
                switch(Type)
                {
                    case AvatarType.Striker:
                    case AvatarType.Gunner:
                        k = 9.7f;
                        m = 0.3f;
                        break;
                    case AvatarType.Fixer:
                        k = 14.6f;
                        m = 0.4f;
                        break;
                    default:
                    break;
                }
                TimeSpan t = (DateTime.UtcNow - new DateTime(1970, 1, 1));
                return (k + m * Level)*(Consumables.Where(x => x.Id == 6 && x.LastUse > t.TotalSeconds).FirstOrDefault() != null ? 1.1f : 1 );
            }
        }

        /// <summary>
        /// Grows by 50, 30 or 40 per level depending on type. A level 10 Fixer has 1470 + 300 =
        /// 1770.
        /// </summary>
        public float MaxHealth {
            get {
                switch(Type)
                {
                    case AvatarType.Striker:
                        
                        return 2450 + 50*Level;
                    case AvatarType.Fixer:
                        
                        return 1470 + 30*Level;
                    case AvatarType.Gunner:
                        
                        return 1960 + 40*Level;
                    default:
                        return 0f;
                }
            }
        }

        /// <summary>
        /// Static form of MaxHealth for a numeric type: 1, 2 and 3 use the Striker, Fixer and
        /// Gunner formulas, and any other number gives 0.
        /// </summary>
        public static float MaxHEalthT(int tipe, int level) {
            switch(tipe)
                {
                    case 1:
                        
                        return 2450 + 50 * level;
                    case 2:
                        
                        return 1470 + 30 * level;
                    case 3:
                        
                        return 1960 + 40 * level;
                    default:
                        return 0f;
                }
        }

        /// <summary>
        /// Static form of MaxShield with the same numbering: 1 uses the Striker formula, 2 the
        /// Fixer formula and 3 the Gunner formula.
        /// </summary>
        public static float MaxShieldT(int tipe, int level) {
            switch(tipe)
                {
                    case 1:
                        
                        return 1470 + 30 * level;
                    case 2:
                        
                        return 2450 + 50 * level;
                    case 3:
                        
                        return 1960 + 40 * level;
                    default:
                        return 0f;
                }
        }

        /// <summary>
        /// Swaps the Striker and Fixer formulas used by MaxHealth, so a Fixer has the largest
        /// shield. Gunner uses 1960 + 40·Level for both health and shield.
        /// </summary>
        public float MaxShield {
            get {
                switch(Type)
                {
                    case AvatarType.Striker:
                        
                        return 1470 + 30*Level;
                    case AvatarType.Fixer:
                        
                        return 2450 + 50*Level;
                    case AvatarType.Gunner:
                        
                        return 1960 + 40*Level;
                    default:
                        return 0f;
                }
            }
        }
        /// <summary>
        /// Base attack damage rises by 2 per level, from 118 for a Striker and from 88 for a Fixer
        /// or a Gunner.
        /// </summary>
        public float Damage {
            get {
                switch(Type)
                {
                    case AvatarType.Striker:
                        
                        return 118 + 2*Level;
                    case AvatarType.Fixer:
                        
                        return 88 + 2*Level;
                    case AvatarType.Gunner:
                        
                        return 88 + 2*Level;
                    default:
                        return 0f;
                }
            }
        }
        /// <summary>
        /// Fixed attack range per type, independent of level.
        /// </summary>
        public float Range {
            get {
                switch(Type)
                    {
                        case AvatarType.Striker:
                            
                            return 6f;
                        case AvatarType.Fixer:
                            
                              return 8f;
                        case AvatarType.Gunner:
                            
                              return 10f;
                        default:
                            return 0f;
                    }
            }
        }
        //7.5 - 10
        public float CriticPossibility {
            get {
                switch(Type)
                    {
                        case AvatarType.Striker:
                            
                            return 0.075f;
                        case AvatarType.Fixer:
                            
                              return 0.075f;
                        case AvatarType.Gunner:
                            
                              return 0.1f;
                        default:
                            return 0f;
                    }
            }
        }
        /// <summary>
        /// Striker and Gunner start with 2 slots and gain one at levels 7, 15, 25 and 40, up to 6.
        /// Fixer starts with 3 and reaches 6 at level 25. A level 20 Striker has 4 slots and a
        /// level 20 Fixer has 5.
        /// </summary>
        public int AbilitySlots {
            get {
                switch(Type)
                {
                    case AvatarType.Striker:
                    case AvatarType.Gunner:
                        if(Level < 7) {
                            return 2;
                        }
                        else if (Level < 15) {
                            return 3;
                        }
                        else if (Level < 25) {
                            return 4;
                        }
                        else if (Level < 40) {
                            return 5;
                        }
                        else {
                            return 6;
                        }
                    case AvatarType.Fixer:
                        if(Level < 7) {
                            return 3;
                        }
                        else if (Level < 15) {
                            return 4;
                        }
                        else if (Level < 25) {
                            return 5;
                        }
                        else if (Level < 40) {
                            return 6;
                        }
                        else {
                            return 6;
                        }
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// Matches AbilitySlots below level 7 for Striker, Gunner and Fixer. Guardian and Tactic
        /// get 4, and any other type gets 0.
        /// </summary>
        public int MinAbilitySlots {
            get {
                var minAbilitySlots = 0;
                switch(Type)
                {
                    case AvatarType.Striker:
                        minAbilitySlots = 2;
                        break;
                    case AvatarType.Gunner:
                        minAbilitySlots = 2;
                        break;
                    case AvatarType.Fixer:
                        minAbilitySlots = 3;
                        break;
                    case AvatarType.Guardian:
                    case AvatarType.Tactic:
                        minAbilitySlots = 4;
                        break;
                }

                return minAbilitySlots;
            }
        }

        public int MaxAbilitySlots {
            get {
                return 6; 
            }
        }
        /// <summary>
        /// Subtracts the activated entries of both ability lists from AbilitySlots. For example, 4
        /// slots with 2 active and 1 passive activated leaves 1. Both lists must be set first,
        /// because neither constructor creates them.
        /// </summary>
        public int FreeAbilitySlots { 
            get {
                return AbilitySlots - (Abilities.Where(x => x.IsActivated).Count() 
                    + PassiveAbilities.Where(x => x.IsActivated).Count());
            }
        }
        
        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot leave it null.
        /// </summary>
        protected virtual void OnAbilityStatusChanged() {
            EventHandler handler = AbilityStatusChanged;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }
        public void ActivateAbility(int id) {
            // Every entry with the id is changed and the event fires once per match. With no
            // match, nothing changes and no event fires.
            Abilities.ForEach(x => { if (x.Id == id) { x.IsActivated = true; OnAbilityStatusChanged(); } });
        }
        public void DeactivateAbility(int id) {
            Abilities.ForEach(x => { if (x.Id == id) { x.IsActivated = false; OnAbilityStatusChanged(); } });
        }
        public void ActivatePassiveAbility(int id) {
            // Passive abilities change without raising AbilityStatusChanged.
            PassiveAbilities.ForEach(x => { if (x.Id == id) { x.IsActivated = true; } });
        }
        public void DeactivatePassiveAbility(int id) {
            PassiveAbilities.ForEach(x => { if (x.Id == id) { x.IsActivated = false; } });
        }
        /// <summary>
        /// Dispatches on the runtime type of item. A consumable merges into an existing stack with
        /// the same Id by adding its Amount and keeping that stack's LastUse; otherwise it is added
        /// as a new stack. Armor pieces and weapons are appended, duplicates included. Any other
        /// type is only logged.
        /// </summary>
        public void AddItem(object item, bool isNewItem = false) {
            TypeSwitch.On(item).Case<Consumable>(c => {
                var cons = consumables.Where(x => x.Id == c.Id).FirstOrDefault();

                if(cons != null) {
                    cons.Amount += c.Amount;
                } else {
                    consumables.Add(c);
                }
                HasNewConsumable = isNewItem;
            }).Case<ArmorPiece>(a => {
                armor.Add(a);
                HasNewArmorOrWeapon = isNewItem;
            }).Case<Weapon>(w => {
                weapons.Add(w);
                HasNewArmorOrWeapon = isNewItem;
            }).Default(() => {
                Debug.Log("Invalid item: " + item.GetType());
            });
        }
        public void RemoveItem(object item) {
            throw new NotImplementedException("Never used.");
        }
        /// <summary>
        /// Searches Abilities when the given ability is Active and PassiveAbilities otherwise. The
        /// first entry with the same Id decides, and an id that is not found counts as not
        /// activated.
        /// </summary>
        public bool IsAbilityActivated(Ability ability) {
            bool value = false;
            if(ability.Type == AbilityType.Active) {
                foreach(var item in Abilities) {
                    if(item.Id == ability.Id) {
                        value = item.IsActivated;
                        break;
                    }
                }
            }
            else {
                foreach(var item in PassiveAbilities) {
                    if(item.Id == ability.Id) {
                        value = item.IsActivated;
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Only the item lists are created here; Abilities and PassiveAbilities stay null until
        /// assigned.
        /// </summary>
        public Avatar() { 
            consumables = new System.Collections.Generic.List<Consumable>();
            armor = new System.Collections.Generic.List<ArmorPiece>();
            weapons = new System.Collections.Generic.List<Weapon>();
        }
        
        public Avatar(AvatarType type) : this() {
            Type = type;
            Level = 1;
            IsCurrent = false;
            // Sets the stored floor to 1, so Health still regenerates from Timestamp.
            Health = 1;
            Shield = 1;
            Name = "Enter Name...";
            HeadArmorId = 0;
            TorsoArmorId = 0;
            ArmArmorId = 0;
            FeetArmorId = 0;
            // Takes the id of the first weapon marked default for this type, so JsonAssets.Weapons
            // must contain one.
            WeaponId = Serializable.JsonAssets.Weapons.Where(x => x.avatarType == (int)type && x.isDefault).FirstOrDefault().id;
            WeaponColorId = 1;
            BodyColorId = 1;
        }
    }
}
