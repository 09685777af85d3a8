/*
 * Holds the player's profile in one lazily created shared instance: currency, faction data,
 * tutorial flags and a list of avatars, one of them marked current. The setters for virtcoins,
 * faction name, image and current avatar each raise a matching event so listeners can refresh. The
 * current avatar is cached and, on first read, found by scanning the list for IsCurrent. Changing
 * it moves the ability-status subscription from the old avatar to the new one. Clear drops the
 * instance, so the next access builds a fresh, empty one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bravavia
{
    public class UserManager
    {
        /// <summary>
        /// Created on the first read of Instance and set back to null by Clear.
        /// </summary>
        private static UserManager instance = null;

        private List<Avatar> avatars;
        /// <summary>
        /// Null means it has not been looked up yet, and the getter then searches avatars.
        /// </summary>
        private Avatar currentAvatar;
        public event EventHandler CurrentAvatarChanged;
        public event EventHandler CurrentAvatarAbilitiesChanged;

        private long virtcoins;
        public event EventHandler VirtcoinsChanged;

        private string image;

        private string factionName;
        public event EventHandler FactionNameChanged;

        private long factionXP;
        
        public bool firstBattleDone;
        public bool firstMarketDone;
        public bool firstMapDone;
        public bool firstAvatarsDone;

        public Guide activeGuide;

        private int factionLevel;

        /// <summary>
        /// Private, so instances come only from Instance.
        /// </summary>
        private UserManager()
        {
            this.avatars = new List<Avatar>();
        }

        public static UserManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserManager();
                }
                return instance;
            }
        }

        public string Nickname { get; set; }

        public string FactionName
        {
            get
            {
                return this.factionName;
            }
            set
            {
                this.factionName = value;
                this.OnFactionNameChanged();
            }
        }

        public long FacctionXP
        {
            get
            {
                return this.factionXP;
            }
            set
            {
                this.factionXP = value;
            }
        }

        public int FacctionLevel
        {
            get
            {
				return this.factionLevel;
            }
            set
            {
                this.factionLevel = value;
            }
        }

        public string Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
                this.OnImageChanged();
            }
        }

        public int Level
        {
            get;
            set;
        }

        public int MinLevel
        {
            get;
            set;
        }

        public int ComputingPower
        {
            get;
            set;
        }

        public double TournamenPoints
        {
            get;
            set;
        }

        public int RemainingComputingPower
        {
            get
            {
                // Each activated ability, active or passive, costs the current avatar's level.
                // With ComputingPower 20, two active and one passive ability activated and level
                // 3, the result is 20 - 3*3 = 11. Nothing clamps it, so it can go negative, and it
                // throws if there is no current avatar.
                return ComputingPower - ((CurrentAvatar.Abilities.Where(x => x.IsActivated).Count() + CurrentAvatar.PassiveAbilities.Where(x => x.IsActivated).Count()) * CurrentAvatar.Level);
            }
        }

        public long Virtcoins
        {
            get
            {
                return this.virtcoins;
            }
            set
            {
                this.virtcoins = value;
                this.OnVirtcoinsChanged();
            }
        }

        public ReadOnlyCollection<Avatar> Avatars
        {
            get
            {
                // Wraps the live list, so later AddAvatar and RemoveAvatar calls show through, but
                // callers cannot change it.
                return this.avatars.AsReadOnly();
            }
        }

        public Avatar CurrentAvatar
        {
            get
            {
                // Looks up only while the cache is empty; the first avatar flagged IsCurrent wins,
                // or null if there is none.
                if (this.currentAvatar == null)
                {
                    this.currentAvatar = this.Avatars.Where(avatar => avatar.IsCurrent).FirstOrDefault();
                }
                return this.currentAvatar;
            }
            set
            {
                // Reads the property rather than the field, so a current avatar that is not cached
                // yet is still found and cleared.
                if (this.CurrentAvatar != null)
                {
                    this.currentAvatar.IsCurrent = false;
                    this.currentAvatar.AbilityStatusChanged -= this.OnCurrentAvatarAbilitiesChanged;
                }
                // The value must not be null, because it is dereferenced next. Setting the same
                // avatar again unsubscribes and resubscribes, leaving one subscription, and still
                // raises CurrentAvatarChanged.
                this.currentAvatar = value;
                this.currentAvatar.IsCurrent = true;
                this.currentAvatar.AbilityStatusChanged += this.OnCurrentAvatarAbilitiesChanged;
                this.OnCurrentAvatarChanged();
            }
        }

        public bool IsLastAvatar
        {
            get
            {
                // An empty list counts as being at the last avatar.
                if (this.Avatars.Count > 0)
                {

                    // AddAvatar appends, so this is true when the current avatar is the most
                    // recently added one.
                    return this.CurrentAvatar == this.Avatars[this.Avatars.Count - 1];
                }
                return true;
            }
        }

        protected virtual void OnCurrentAvatarChanged()
        {
            // Copying to a local keeps an unsubscribe between the check and the call from making
            // the invocation hit null.
            EventHandler handler = this.CurrentAvatarChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCurrentAvatarAbilitiesChanged()
        {
            EventHandler handler = this.CurrentAvatarAbilitiesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnVirtcoinsChanged()
        {
            EventHandler handler = this.VirtcoinsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnFactionNameChanged()
        {
            EventHandler handler = this.FactionNameChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnImageChanged()
        {
            EventHandler handler = this.ImageChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler ImageChanged;

        /// <summary>
        /// Has the (sender, args) shape needed to attach to AbilityStatusChanged and forwards to
        /// the parameterless raiser.
        /// </summary>
        protected virtual void OnCurrentAvatarAbilitiesChanged(object sender, EventArgs e)
        {
            OnCurrentAvatarAbilitiesChanged();
        }

        public void AddAvatar(Avatar avatar)
        {
            this.avatars.Add(avatar);
            // Only an avatar already flagged current is hooked up here; others get hooked up when
            // assigned through CurrentAvatar.
            if (avatar.IsCurrent)
            {
                avatar.AbilityStatusChanged += this.OnCurrentAvatarAbilitiesChanged;
            }
        }

        public void RemoveAvatar(Avatar avatar)
        {
            this.avatars.Remove(avatar);
            // Emptying the cache makes the next CurrentAvatar read rescan the remaining avatars.
            if (this.currentAvatar == avatar)
            {
                this.currentAvatar = null;
            }
            // Done unconditionally, since removing a handler that was never attached does nothing.
            avatar.AbilityStatusChanged -= this.OnCurrentAvatarAbilitiesChanged;
        }

        public static void Clear()
        {
            // Handlers attached to the old instance stay with that object and are not moved to the
            // new one.
            instance = null;
        }
    }
}
