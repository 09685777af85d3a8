/*
 * Spawns, tracks and removes the local avatar and the remote players of an arena match, and routes
 * server events such as damage, skills, animations, drone actions and checkpoint or turret state
 * to the matching components. Remote players live in recipients, keyed by server user id. Turrets
 * and checkpoints are addressed by 1-based ids into turretChck, and live turrets are also kept in
 * recipientsTurrets. The local avatar field is set by SpawnPlayer and cleared by KillMy, and many
 * handlers and targeting queries read it, so they need a live avatar. Targeting queries scan these
 * maps around the avatar and return server ids, or null when nothing matches.
 */
using Bravavia.Arena;
using Bravavia.Serializable;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.Cameras;

namespace Bravavia.Arena
{

    public class PlayersManager : MonoBehaviour
    {
        /// <summary>
        /// Awake sets this and OnDestroy clears it, so Instance is null before the first Awake and
        /// after destruction.
        /// </summary>
        private static PlayersManager instance;

        private AvatarArena avatar;

        /// <summary>
        /// Only KillNetPLayer changes this, adding one each time the reported killer id equals the
        /// local id; totalKiller exposes it read-only.
        /// </summary>
        private int mymurders = 0;

        public int totalKiller
        {
            get
            {
                return mymurders;
            }
        }

        /// <summary>
        /// KillMy increments this once per local death.
        /// </summary>
        public int deathCount = 0;

        [SerializeField]
        private CheckpoinManager checkpointsManager;
        [SerializeField]
        private GameObject[] turrets;
        [SerializeField]
        private GameObject[] controlTurrets;

        /// <summary>
        /// Indexed by a 1-based id minus one, so id 1 is element 0; an id of 0, or one above the
        /// array length, throws IndexOutOfRangeException.
        /// </summary>
        [SerializeField]
        private CheckpointTurret[] turretChck;

        [SerializeField]
        private MouseMovement toucControl;
        [SerializeField]
        private FreeLookCam cameraFollow;

        [SerializeField]
        private GameObject strikerNetPlayer;
        [SerializeField]
        private GameObject fixerNetPlayer;
        [SerializeField]
        private GameObject gunnerNetPlayer;

        /// <summary>
        /// -1 until assigned through Pelvilio; checkpoint and turret ownership compare against it.
        /// </summary>
        long pelvilio = -1;

        private List<BattleInfoItem> playersList = new List<BattleInfoItem>();
        /// <summary>
        /// Maps a server user id to the receiver on that remote player's spawned object.
        /// SpawnNetsPlayers adds entries and KillNetPLayer and DestroyEnemy remove them, so dead
        /// players drop out of every targeting query at once.
        /// </summary>
        private Dictionary<int, NetworkTransformReceiver> recipients = new Dictionary<int, NetworkTransformReceiver>();
        /// <summary>
        /// Maps a turret id to its transform. SpawnTurrets fills it and DeathTurret removes
        /// entries; CloseToMeTurrets and ClosestMeConeVT read it.
        /// </summary>
        private Dictionary<int, Transform> recipientsTurrets = new Dictionary<int, Transform>();

        /// <summary>
        /// Maps a key to a callback that RemoveFX invokes when it removes that key.
        /// </summary>
        private Dictionary<string, UnityAction> recipientFX = new Dictionary<string, UnityAction>();

        /// <summary>
        /// KillNetPLayer adds one entry per call, so an id can appear more than once; IsADeserter
        /// removes one occurrence at a time.
        /// </summary>
        private List<int> deadList = new List<int>();

        /// <summary>
        /// Holds one faction id per checkpoint, for five checkpoints. Slots start at 0, and the int
        /// UpdateCheckpoint writes a slot only when a capture completes.
        /// </summary>
        int[] CheckPoints = new int[5];

        /// <summary>
        /// Search radius used by SerachNear; SearchNearThePoint takes its own radius parameter of
        /// the same name, which hides this field.
        /// </summary>
        float close = 2.25f;

        /// <summary>
        /// Logs every key and the count before answering, so its log output grows with the number
        /// of remote players.
        /// </summary>
        public bool IsContaintID(int id)
        {
            foreach (int a in recipients.Keys)
                Debug.Log("key: " + a);
            Debug.Log("count? " + recipients.Count);
            return recipients.ContainsKey(id);
        }

        public static PlayersManager Instance { get { return instance; } }

        public AvatarArena Avatar
        {
            get
            {
                return this.avatar;
            }
        }
        public long Pelvilio { get => pelvilio; set => pelvilio = value; }

        /// <summary>
        /// If a second instance wakes, it replaces the first as Instance.
        /// </summary>
        void Awake()
        {
            instance = this;


        }

        /// <summary>
        /// Clears the static reference without checking which instance it holds.
        /// </summary>
        void OnDestroy()
        {
            instance = null;
        }

        /// <summary>
        /// Spawns and configures the local avatar. tipoAvatar must be 1, 2 or 3, because
        /// InatanceAvatar returns null for any other value and the GetComponent call below then
        /// throws. Example: rango 10, rateAttack 2 and velocidad 2 give maximumRangeNormalAttack 5,
        /// range 10, attackRate 0.5 and speed 5.5.
        /// </summary>
        public void SpawnPlayer(int tipoAvatar, NetworkTransform ntransform, int nivelAvatar, string name, float rango, float velocidad, float rateAttack, int dr, int armo_id_cabeza, int armo_id_torso, int armo_id_brazos, int armo_id_pies, int weap_id, int weco_id, int boco_id, float iA)
        {
            GameObject player = InatanceAvatar(tipoAvatar);

            // Cleared first so that input from the touch control works again after an earlier
            // KillMy or EndBatle set it.
            toucControl.isDead = false;

            avatar = player.GetComponent<AvatarArena>();
                // Places the avatar 0.1 units above the networked position and uses the networked
                // angles as its local rotation.
                avatar.transform.position = ntransform.Position + Vector3.up * 0.1f;
                avatar.transform.localEulerAngles = ntransform.AngleRotationFPS;


            UIManager.Instance.SetName(name, nivelAvatar);
            UIManager.Instance.AvatarLevel = nivelAvatar;



            // Unity's SendMessage with default options logs an error when no component on the
            // object has the named method.
            avatar.SendMessage("StartSendTransform");
            avatar.tag = "Player";
            avatar.maximumRangeNormalAttack = rango / 2;
            avatar.range = rango;
            // attackRate holds the reciprocal of the server rate: rate 4 gives 0.25. A rate of 0
            // gives float infinity rather than an exception.
            avatar.attackRate = 1.0f / rateAttack;
            avatar.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled=true;
            avatar.level = nivelAvatar;

            avatar.speed = velocidad * 2.75f;


            // GetComponent returns null when the spawned prefab has no StrikerSkills, and the next
            // call then throws. This lookup is the same for all three avatar types.
            StrikerSkills strikerSkills = avatar.GetComponent<StrikerSkills>();

            strikerSkills.SetNamePlayer(name);
            strikerSkills.SetLevel(nivelAvatar, tipoAvatar);

            // Must run after avatar is assigned, because SetWeaponSound reads the field rather
            // than taking a parameter.
            SetWeaponSound(tipoAvatar, weap_id);

            UIManager.Instance.SpawMy(avatar.transform);
            avatar.SendMessage("SpawnDrone", dr);

            cameraFollow.SetTarget(this.avatar.transform);

            // Applies head, body, arms, legs, weapon and body colour, in that order, through the
            // IAvatar component.
            IAvatar iavatar = avatar.GetComponent<IAvatar>();
            iavatar.ChangeHead(armo_id_cabeza);
            iavatar.ChangeBody(armo_id_torso);
            iavatar.ChangeArms(armo_id_brazos);
            iavatar.ChangeLegs(armo_id_pies);
            iavatar.ChangeWeapon(weap_id);
            iavatar.ChangeBodyColor(boco_id);
        }

        /// <summary>
        /// Type 1 sets the impact sound on StrikerFXSound and type 2 on FixerFXSound, each from the
        /// weapon's JSON entry. Type 3 and any other value leave the sound unchanged.
        /// </summary>
        private void SetWeaponSound(int tipeA, int wp)
        {
            switch (tipeA)
            {
                case 1:
                    avatar.GetComponent<StrikerFXSound>().InpacTipe = JsonAssets.GetWeapon(wp).sound;
                    break;
                case 2:
                    avatar.GetComponent<FixerFXSound>().TmpactTipe = JsonAssets.GetWeapon(wp).sound;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Calls Dead through the Avatar property before the field is cleared. After this,
        /// ConfiMyPower, ComeHere, MyStateAlt, MyDronActions and the targeting queries dereference
        /// a null avatar until the next SpawnPlayer.
        /// </summary>
        public void KillMy(int skill)
        {
            UIManager.Instance.DestroyMy();
            Avatar.Dead(skill);
            avatar = null;

            toucControl.isDead = true;

            deathCount++;
            // The respawn prompt is skipped while ArenaNetManager reports IsConquest2.
            if (!ArenaNetManager.Instance.IsConquest2)
                UIManager.Instance.ShowRespawnMessage();
        }

        /// <summary>
        /// Creates and registers a remote player. A repeated id returns at once, so the first spawn
        /// for an id wins and later calls change nothing. An unknown tipeAvatar makes
        /// InatanceNetAvatar return null, and the next line throws.
        /// </summary>
        public void SpawnNetsPlayers(int id, int tipeAvatar, NetworkTransform ntransform, int nivelAvatar, string name, int faccion, int dr, int armo_id_cabeza, int armo_id_torso, int armo_id_brazos, int armo_id_pies, int weap_id, int weco_id, int boco_id, float iA, float range)
        {
            if (recipients.ContainsKey(id))
            {
                return;
            }

            GameObject player = InatanceNetAvatar(tipeAvatar);
            player.transform.position = ntransform.Position;
            player.transform.localEulerAngles = ntransform.AngleRotationFPS;

            NetPlayers netAvatar = player.GetComponent<NetPlayers>();

            netAvatar.iD = id;


            netAvatar.Name(name);
            netAvatar.SetLevel(nivelAvatar, tipeAvatar);

            // Registered before the faction branch, so the player is already findable through
            // GetRecipient while the UI and tags are set.
            recipients[id] = player.GetComponent<NetworkTransformReceiver>();

            // Converts world position (x, y, z) into minimap coordinates (-z, x, 0). For example,
            // (3, 0, 8) becomes (-8, 3, 0).
            Vector3 mapPosition = new Vector3(-player.transform.position.z, player.transform.position.x, 0f);

            // A player counts as an ally only when the factions match and the local faction is
            // non-zero, so with myFaction 0 every remote player takes the enemy branch.
            if (faccion == ArenaNetManager.Instance.myFaction && ArenaNetManager.Instance.myFaction != 0)
            {

                UIManager.Instance.ShowFeedbackMessage("An Ally entered the arena: " + name);
                UIManager.Instance.SpawAllied(mapPosition, id);

                netAvatar.isAlied = true;
                player.tag = "Allied";
                player.layer = LayerMask.NameToLayer("Players");
                netAvatar.IsAllied();
                player.GetComponent<UnityEngine.AI.NavMeshObstacle>().radius = 0.4f;

                // The ally's capsule collider depends on the local avatar's type: for a Fixer it
                // stays on with radius 0.95, and for every other type it is disabled.
                if (UserManager.Instance.CurrentAvatar.Type == AvatarType.Fixer)
                {
                    player.GetComponent<CapsuleCollider>().radius = 0.95f;
                }
                else
                {
                    player.GetComponent<CapsuleCollider>().enabled = false;
                }
            }
            else
            {
                // Enemies get the same obstacle radius as allies, but their NavMeshObstacle is
                // then disabled.
                player.GetComponent<UnityEngine.AI.NavMeshObstacle>().radius = 0.4f;
                player.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;

                UIManager.Instance.ShowFeedbackMessage("An Enemy entered the arena: " + name);
                UIManager.Instance.SpawOthers(mapPosition, id);

                player.tag = "Enemy";
                player.layer = LayerMask.NameToLayer("EPlayers");

                netAvatar.isAlied = false;
                netAvatar.ISEnemy();
            }

            // Only Striker remote players get a weapon impact sound here; unlike SetWeaponSound,
            // the Fixer sound is not set.
            if (tipeAvatar == 1)
            {
                player.GetComponent<StrikerFXSound>().InpacTipe = JsonAssets.GetWeapon(weap_id).sound;
            }

            IAvatar iavatar = player.GetComponent<IAvatar>();
            iavatar.ChangeHead(armo_id_cabeza);
            iavatar.ChangeBody(armo_id_torso);
            iavatar.ChangeArms(armo_id_brazos);
            iavatar.ChangeLegs(armo_id_pies);
            iavatar.ChangeWeapon(weap_id);
            iavatar.ChangeBodyColor(boco_id);

            // AllAndMyGreatNova and AllGreatNova later read the faction back from this data's
            // bravavia field.
            netAvatar.thisAvatar = new MyAvatarData.CustomizationData(tipeAvatar, faccion, nivelAvatar, name, dr, armo_id_cabeza, armo_id_torso, armo_id_brazos, armo_id_pies, weap_id, weco_id, boco_id, range);
            netAvatar.ThisRange = range;

            // Spawn and SpawnDrone are sent last, after tag, layer, cosmetics and range are all in
            // place.
            player.SendMessage("Spawn");
            player.SendMessage("SpawnDrone", dr);
        }

        /// <summary>
        /// Records the id in deadList before the lookup, so an id that is not registered is still
        /// recorded. The player leaves recipients at once, but its object stays 4.5 seconds so the
        /// death animation can play.
        /// </summary>
        public void KillNetPLayer(int id, int skill, int KillEnemy)
        {
            deadList.Add(id);

            var t = GetRecipient(id);
            if (t == null) return;
            recipients.Remove(id);
            t.GetComponent<CapsuleCollider>().enabled = false;
            t.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
            // Moving the object to the 3DUI layer and clearing its tag, collider and obstacle
            // takes it out of tag- and layer-based checks while the corpse remains.
            t.gameObject.layer = LayerMask.NameToLayer("3DUI");

            if (t.GetComponent<NetPlayers>().isAlied)
            {
                UIManager.Instance.ShowFeedbackMessage("Ally Killed: " + t.GetComponent<NetPlayers>().GetName());
            }
            else
            {
                UIManager.Instance.ShowFeedbackMessage("Enemy Killed: " + t.GetComponent<NetPlayers>().GetName());
            }

            var sendTo=t.gameObject;
            sendTo.tag = "Untagged";

            sendTo.GetComponent<Animator>().SetFloat(HashIDs.Instance._speed, 0f);
            sendTo.GetComponent<Animator>().SetTrigger(HashIDs.Instance._dead);

            
            // Counts only kills credited to the local id. The message uses the running total for
            // the match, not a timed streak.
            if (KillEnemy == ArenaNetManager.Instance.myID)
            {

                mymurders++;
                UIManager.Instance.ShowFeedbackMessage(KillEnemyMessage(mymurders));
            }

            Destroy(t.gameObject, 4.5f);
        }

        /// <summary>
        /// Sends sk unchanged, while the Start variants prepend "Start". For example,
        /// StartNetPlayersSkill("Dash", id) calls StartDash, but EndNetPlayersSkill("Dash", id)
        /// calls Dash.
        /// </summary>
        internal void EndNetPlayersSkill(string sk, int id)
        {
            var t = GetRecipient(id);
            if (t != null)
            {
                t.SendMessage(sk);
            }
        }

        internal void StartMySkill(string sk)
        {
            if (avatar != null)
            {
                avatar.SendMessage("Start" + sk);
            }
        }

        internal void StartNetPlayersSkill(string sk, int id)
        {
            var t = GetRecipient(id);
            if (t != null)
            {
                t.SendMessage("Start" + sk);
            }
        }

        /// <summary>
        /// idC is 1-based, as in ShootTurret.
        /// </summary>
        internal void ShootCheckpoint(int idC, int id)
        {

            turretChck[idC - 1].Shoot(id);
        }


        internal void EndMySkill(string sk)
        {
            if (avatar != null)
            {
                avatar.SendMessage(sk);
            }
        }

        /// <summary>
        /// ifIsMe is true when the damage source id equals the local id, and both the health and
        /// shield updates receive it.
        /// </summary>
        public void LifeNetPlayer(int id, float heald, float shield, int playerBullying)
        {

            var t = GetRecipient(id);
            if (t == null) return;


            bool ifIsMe = playerBullying == ArenaNetManager.Instance.myID;
            NetPlayers presenter = t.GetComponent<NetPlayers>();
            presenter.LifeNet(heald, ifIsMe);
            presenter.SheldNet(shield, ifIsMe);
        }

        public void SyncAnimation(int id, int msg, int layer)
        {
            var t = GetRecipient(id);
            if (t == null)
                return;
            t.GetComponent<NetPlayers>().AnimSinc(msg, layer);
        }

        public void SangrarNet(int id)
        {
            NetworkTransformReceiver t = GetRecipient(id);
            if (t == null) return;
            t.SendMessage("Spark");
        }
        /// <summary>
        /// Always passes false as the third argument to CoolDownShow.
        /// </summary>
        public void CoolDown(float cooldown, int skill)
        {
            UIManager.Instance.CoolDownShow(skill, cooldown, false);
        }

        /// <summary>
        /// The method name is built from the skill number, so skill 2 calls ConfiPower2 with di as
        /// its argument. Unknown ids are ignored.
        /// </summary>
        public void ConfiPowerNet(int id, int skill, float di)
        {
            NetworkTransformReceiver playerBullying = GetRecipient(id);
            if (playerBullying == null) return;
            playerBullying.SendMessage("ConfiPower" + skill, di);
        }

        /// <summary>
        /// Needs a live local avatar; after KillMy this throws.
        /// </summary>
        public void ConfiMyPower(int skill, float du)
        {
            avatar.SendMessage("ConfiPower" + skill, du);
        }

        /// <summary>
        /// Needs a live local avatar; the parameters are not passed on.
        /// </summary>
        public void ComeHere(int oId, float du)
        {
            avatar.ComeHere();
        }

        /// <summary>
        /// Only ef 1 has an effect, stunning the avatar for du; any other value does nothing.
        /// </summary>
        public void MyStateAlt(int ef, float du)
        {
            if (ef == 1)
            {
                avatar.Stun(du);
            }
        }

        public void SyncAnimationskills(int id, int skill)
        {
            NetworkTransformReceiver t = GetRecipient(id);

            if (t == null)
                return;

            // Skill 3, for example, calls AnimateSkill3 on the remote player's object.
            t.gameObject.SendMessage("AnimateSkill" + skill);
        }

        /// <summary>
        /// Spawns the LastHit effect at the target's position: the local avatar when oid is the
        /// local id, otherwise the remote player. The effect uses the source player's rotation and
        /// is destroyed after 2.5 seconds. userId must be registered, because src is used without a
        /// null check.
        /// </summary>
        public void HologramEnemi(int userId, int oid)
        {
            NetworkTransformReceiver src = GetRecipient(userId);

            Vector3 sum;
            if (oid == ArenaNetManager.Instance.myID)
                sum = avatar.transform.position;
            else
            {
                NetworkTransformReceiver dest = GetRecipient(oid);
                if (dest == null) return;

                sum = dest.transform.position;
            }

            GameObject prfb = Instantiate(Resources.Load<GameObject>("Avatar/Striker/FX/LastHit"), sum, src.transform.rotation);
            Destroy(prfb, 2.5f);
        }

        /// <summary>
        /// Side is decided by comparing the server faction with pelvilio, which stays -1 until
        /// assigned; turretID is 1-based.
        /// </summary>
        public void SpawnTurrets(int fhaction, int turretID, float vida, float escudo)
        {
            // Registering the transform in recipientsTurrets is what makes this turret visible to
            // CloseToMeTurrets and ClosestMeConeVT.
            CheckpointTurret checkpoint = turretChck[turretID - 1];
            checkpoint.gameObject.SetActive(true);
            checkpoint.ID = turretID;
            recipientsTurrets[turretID] = checkpoint.transform;
            if (fhaction != pelvilio)
            {
                checkpoint.IsAllied(false, 1);
                checkpoint.tag = "EnemyT";
            }
            else
            {
                checkpoint.tag = "AlliedT";
                checkpoint.IsAllied(true, 1);
            }
            checkpoint.Spawn();
            checkpoint.HealthManager(vida, escudo);
        }

        /// <summary>
        /// idTurrets is 1-based.
        /// </summary>
        public void ShootTurret(int idTurrets, int id)
        {
            turretChck[idTurrets - 1].Shoot(id);
        }


        /// <summary>
        /// idTurret is 1-based.
        /// </summary>
        public void HealthTexture(int idTurret, float health, float shield)
        {
            turretChck[idTurret - 1].HealthManager(health, shield);
        }

        /// <summary>
        /// Chooses the message from IsAlly before TurretsDeath runs, then removes the turret from
        /// recipientsTurrets so targeting queries stop returning it.
        /// </summary>
        public void DeathTurret(int idTurret,int turretsMurdererID)
        {
            int realid = idTurret - 1;
            if (turretChck[realid].IsAlly)
                UIManager.Instance.ShowFeedbackMessage("Ally Turret Destroyed");
            else
                UIManager.Instance.ShowFeedbackMessage("Enemy Turret Destroyed");


            turretChck[realid].TurretsDeath();
            recipientsTurrets.Remove(idTurret);
        }
        /// <summary>
        /// Only PassiveSkills 3 does anything. For the local id it sends RageHP and ConfiPower4 to
        /// the avatar and shows a message; for a registered remote id it sends ConfiPower4 and
        /// AnimateSkill4. Any other value does nothing.
        /// </summary>
        public void HabilidadPasiva(int id, int PassiveSkills, float du)
        {

            if (id == ArenaNetManager.Instance.myID)
            {
                if (PassiveSkills == 3)
                {
                    avatar.SendMessage("RageHP");
                    avatar.SendMessage("ConfiPower" + 4, du);
                    UIManager.Instance.ShowFeedbackMessage("Kiling Rage!");
                    return;
                }
            }
            else
            {
                NetworkTransformReceiver receiver = GetRecipient(id);
                if (receiver == null) return;
                Transform recipient = receiver.transform;
                if (PassiveSkills == 3)
                {
                    recipient.SendMessage("ConfiPower" + 4, du);
                    recipient.gameObject.SendMessage("AnimateSkill" + 4);
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike SpawnTurrets, this takes the ally flag directly, passes st through to IsAllied,
        /// and does not add the checkpoint to recipientsTurrets. sT is stored only for allied
        /// checkpoints.
        /// </summary>
        public void SpawnCheckpoint(int id, bool fhaction, float heal, float shield, int st)
        {
            CheckpointTurret checkpoint = turretChck[id - 1];
            checkpoint.gameObject.SetActive(true);

            checkpoint.ID = id;
            checkpoint.IsAllied(fhaction, st);
            checkpoint.Spawn();

            checkpoint.HealthManager(heal, shield);

            if (fhaction)
                checkpoint.sT = st;
        }


        /// <summary>
        /// pc counts as a completed capture when Mathf.Approximately matches it to 1. Only a
        /// completed capture writes the faction into CheckPoints. Example: with pelvilio 2, the
        /// call (3, 2, 1.0, st) writes 2 into slot 2 and takes the local-faction branch.
        /// </summary>
        public void UpdateCheckpoint(int id, int fhaction, float pc, int st)
        {
            bool c_pelvilio = false;
            if (fhaction == pelvilio)
                c_pelvilio = true;

            if (c_pelvilio)
            {
                if (Mathf.Approximately(pc, 1f))
                {
                    CheckPoints[id - 1] = fhaction;
                    int myCount = 0;
                    // Counts the checkpoints held by the local faction, e.g. slots {2,2,1,2,2}
                    // with pelvilio 2 give myCount 4.
                    for (int i = 0; i < 5; i++)
                        if (CheckPoints[i] == pelvilio)
                            myCount++;

                    // theBest is the largest number of checkpoints held by any one faction,
                    // skipping empty slots of 0. For example, {3,3,3,3,2} gives 4.
                    int theBest = 0;
                    for (int i = 0; i < 5; i++)
                    {
                        int fh = CheckPoints[i];
                        if (fh == 0)
                            continue;
                        int theC = 0;
                        for (int x = 0; x < 5; x++)
                            if (fh == CheckPoints[x])
                                theC++;
                        if (theBest < theC) theBest = theC;
                    }

                    // The action soundtrack turns on when any faction holds four or more
                    // checkpoints and turns off otherwise; theBest already includes the local
                    // faction's count.
                    if (myCount > 3 || theBest > 3)
                        ArenaSoundTrack.Instance.ActionSoundtrackOn();
                    else
                        ArenaSoundTrack.Instance.ActionSoundtrackOf();

                    if (myCount == 5)
                        UIManager.Instance.ShowFeedbackMessage("Your Team Controls Every Checkpoints");
                    else
                        UIManager.Instance.ShowFeedbackMessage("Your Team Controls " + myCount + " out of 5 Checkpoints");
                }

            }

            // Marks the checkpoint as being taken on every update, then clears that mark once the
            // capture completes.
            UIManager.Instance.TakeCheckpoint(id, true);

            //Ganada
            if (Mathf.Approximately(pc, 1f))
            {
                UIManager.Instance.TakeCheckpoint(id, false);

            }

            // A completed enemy capture records that faction and counts its own slots. For
            // example, faction 3 holding {3,3,0,2,3} gives 3 out of 5.
            if (!c_pelvilio && Mathf.Approximately(pc, 1f))
            {

                CheckPoints[id - 1] = fhaction;
                int myCount = 0;
                for (int i = 0; i < 5; i++)
                    if (CheckPoints[i] == fhaction)
                        myCount++;

                if (myCount == 5)
                    UIManager.Instance.ShowFeedbackMessage("Team " + fhaction + " Controls Every Checkpoint");
                else
                    UIManager.Instance.ShowFeedbackMessage("Checkpoint Hacked by the enemy" + "\nTeam " + fhaction + " now Control " + myCount + " out of 5 Checkpoints");


            }

            // checkpointsManager takes a 0-based index, and is called on every update whether or
            // not the capture has completed.
            checkpointsManager.UpdateCheckpoint(id - 1, c_pelvilio, pc);

        }

        public void DronActions(int id, int otherID)
        {
            if (!recipients.ContainsKey(id)) return;

            // The ContainsKey guard above ensures this lookup is not null.
            NetworkTransformReceiver presenter = GetRecipient(id);
            presenter.SendMessage("DroneAction", otherID);
        }

        public void MyDronActions(int otherID)
        {
            avatar.SendMessage("DroneAction", otherID);
        }

        public void SkillsNetPlayer(int userId, int skill, ISFSObject dt)
        {
            NetworkTransformReceiver t = GetRecipient(userId);
            if (t == null) return;
            t.GetComponent<NetPlayers>().SetSkillAnimation(skill, dt);
        }

        /// <summary>
        /// Returns the first non-allied remote player within 5 units in dictionary enumeration
        /// order, which is not necessarily the nearest one. Returns null when none is in range.
        /// </summary>
        public Transform ClosestMe()
        {
            foreach (NetworkTransformReceiver trans2 in recipients.Values)
            {
                if (Vector3.Distance(trans2.transform.position, Avatar.transform.position) < 5.0f)
                {
                    if (trans2.GetComponent<NetPlayers>().isAlied)
                        continue;
                    return trans2.transform;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects up to howMany enemy ids within distancia, in dictionary enumeration order, and
        /// returns an exact-length copy, or null when none match. Example: howMany 3 with two
        /// enemies in range returns two ids. With howMany 0, the first enemy in range ends the loop
        /// and the result is null.
        /// </summary>
        public int[] ClosestMeA(int howMany, float distancia)
        {
            int[] ids = new int[howMany];
            int idPosition = 0;
            foreach (NetworkTransformReceiver trans2 in recipients.Values)
            {



                if (Vector3.Distance(trans2.transform.position, avatar.transform.position) < distancia)
                {
                    if (trans2.GetComponent<NetPlayers>().isAlied)
                        continue;

                    if (idPosition >= howMany) break;

                    ids[idPosition] = trans2.GetComponent<NetPlayers>().iD;
                    idPosition++;
                }
            }

            if (idPosition == 0) return null;

            int[] idsPretty = new int[idPosition];

            for (idPosition = 0; idPosition < idsPretty.Length; idPosition++)
            {
                idsPretty[idPosition] = ids[idPosition];
            }
            return idsPretty;
        }
        /// <summary>
        /// Unlike the player queries, this returns the full array of length howMany, and unused
        /// slots stay 0. Example: howMany 3 with only turret 2 in range returns {2,0,0}.
        /// GetComponentInParent starts its search at the stored transform and walks up.
        /// </summary>
        public int[] CloseToMeTurrets(int howMany, float distancia)
        {
            int idPosition = 0;
            int[] ids = new int[howMany];

            foreach (Transform trans2 in recipientsTurrets.Values)
            {

                if (Vector3.Distance(trans2.transform.position, avatar.transform.position) < distancia)
                {
                    if (trans2.GetComponentInParent<CheckpointTurret>().IsAlly)
                        continue;

                    if (idPosition >= howMany) break;

                    ids[idPosition] = trans2.GetComponentInParent<CheckpointTurret>().ID;
                    idPosition++;
                }
            }

            if (idPosition == 0) return null;

            return ids;
        }

        /// <summary>
        /// Vector3.Angle returns 0 to 180 degrees, so anglemax acts as a half-angle: 45 selects a
        /// 90-degree cone around the avatar's forward. The -1 prefill never reaches the caller,
        /// because the result is trimmed to the ids actually found.
        /// </summary>
        public int[] ClosestMeConeV(int howMany, float distancia, float anglemax)
        {
            int[] ids = new int[howMany];

            int idPosition = 0;

            for (idPosition = 0; idPosition < howMany; idPosition++)
            {
                ids[idPosition] = -1;
            }

            idPosition = 0;

            foreach (NetworkTransformReceiver trans2 in recipients.Values)
            {
                Vector3 toTarget = trans2.transform.position - avatar.transform.position;

                if (Vector3.Angle(toTarget, avatar.transform.forward) < anglemax && Vector3.Distance(trans2.transform.position, avatar.transform.position) < distancia)
                {
                    if (trans2.GetComponent<NetPlayers>().isAlied)
                        continue;

                    if (idPosition >= howMany)
                        break;

                    ids[idPosition] = trans2.GetComponent<NetPlayers>().iD;
                    idPosition++;
                }
            }

            if (idPosition == 0) return null;

            int[] idsPretty = new int[idPosition];

            for (idPosition = 0; idPosition < idsPretty.Length; idPosition++)
            {
                idsPretty[idPosition] = ids[idPosition];
            }
            return idsPretty;
        }

        /// <summary>
        /// Returns null at once when the serialized turrets array is empty, although the scan
        /// itself walks recipientsTurrets.
        /// </summary>
        public int[] ClosestMeConeVT(int howMany, float distancia, float anglemax)
        {
            int[] ids = new int[howMany];
            int idPosition = 0;

            if (turrets.Length == 0) return null;

            foreach (Transform trans2 in recipientsTurrets.Values)
            {
                Vector3 toTarget = trans2.transform.position - avatar.transform.position;

                if (Vector3.Angle(toTarget, avatar.transform.forward) < anglemax && Vector3.Distance(trans2.transform.position, avatar.transform.position) < distancia)
                {
                    if (trans2.GetComponentInParent<CheckpointTurret>().IsAlly)
                        continue;

                    if (idPosition >= howMany) break;

                    ids[idPosition] = trans2.GetComponentInParent<CheckpointTurret>().ID;
                    idPosition++;
                }
            }

            if (idPosition == 0) return null;

            int[] idsPretty = new int[idPosition];

            for (idPosition = 0; idPosition < idsPretty.Length; idPosition++)
            {
                idsPretty[idPosition] = ids[idPosition];
            }
            return idsPretty;
        }



        /// <summary>
        /// Returns the nearest non-allied player strictly within close of hit, or null when none is
        /// found. theNear starts at close + 1, so the first candidate under close is always
        /// accepted.
        /// </summary>
        public Transform SearchNearThePoint(Vector3 hit, bool isAlly, float close)
        {
            float theNear = close + 1;
            int myId = -1;
            bool nR = false;
            foreach (NetworkTransformReceiver trans2 in recipients.Values)
            {

                float dist = Vector3.Distance(trans2.transform.position, hit);
                if (dist < close && dist < theNear)
                {
                    if (trans2.GetComponent<NetPlayers>().isAlied)
                        continue;
                    theNear = dist;
                    myId = trans2.GetComponent<NetPlayers>().iD;
                    nR = true;
                }
            }

            if (!nR)
                return null;

            return GetRecipient(myId).transform;
        }

        /// <summary>
        /// Same nearest-player search as SearchNearThePoint, but with the 2.25 field radius, and
        /// allies are included.
        /// </summary>
        public Transform SerachNear(Vector3 hit)
        {
            float theNear = close + 1;
            int myId = -1;
            bool nR = false;
            foreach (NetworkTransformReceiver trans2 in recipients.Values)
            {

                float dist = Vector3.Distance(trans2.transform.position, hit);
                if (dist < close && dist < theNear)
                {
                    theNear = dist;
                    myId = trans2.GetComponent<NetPlayers>().iD;
                    nR = true;
                }
            }

            if (!nR)
                return null;

            return GetRecipient(myId).transform;
        }

        /// <summary>
        /// Takes the caster's faction from its stored customization, so userId must be registered
        /// or the lookup throws. Each remote player receives AllyGreatNova or EnemyGreatNova
        /// relative to the caster, and the live local avatar is compared through myFaction.
        /// </summary>
        public void AllAndMyGreatNova(int userId)
        {
            int faccion = GetRecipient(userId).GetComponent<NetPlayers>().thisAvatar.bravavia;

            foreach (NetworkTransformReceiver trans2 in recipients.Values)
            {
                if (trans2.GetComponent<NetPlayers>().thisAvatar.bravavia == faccion)
                    trans2.SendMessage("AllyGreatNova");
                else
                    trans2.SendMessage("EnemyGreatNova");

            }

            if (avatar != null)
            {
                if (ArenaNetManager.Instance.myFaction == GetRecipient(userId).GetComponent<NetPlayers>().thisAvatar.bravavia)
                    avatar.SendMessage("AllyGreatNova");
                else
                    avatar.SendMessage("EnemyGreatNova");
            }

        }

        /// <summary>
        /// Here the side is relative to the local faction, and the local avatar gets no message.
        /// </summary>
        public void AllGreatNova()
        {
            foreach (NetworkTransformReceiver trans2 in recipients.Values)
            {

                if (trans2.GetComponent<NetPlayers>().thisAvatar.bravavia == ArenaNetManager.Instance.myFaction)
                    trans2.SendMessage("AllyGreatNova");
                else
                    trans2.SendMessage("EnemyGreatNova");

            }
        }

        /// <summary>
        /// Updates a turret's health, side and state from its 1-based id, and stores sT only when
        /// it is allied. When st is 1, it counts turrets whose sT is 1; the else binds to the inner
        /// if, so each such turret counts once, as ally or enemy. More than two on either side
        /// turns the action soundtrack on.
        /// </summary>
        public void UpdateCheckpoint(int idCheckpoint, bool bravavia, float health, float shield, int st)
        {
            int id = idCheckpoint - 1;
            turretChck[id].HealthManager(health, shield);
            turretChck[id].IsAllied(bravavia, st);
            turretChck[id].SetEstate(st);

            if (turretChck[id].IsAlly)
                turretChck[id].sT = st;

            if (st == 1)
            {
                int myTurretsInAction = 0;
                int enemyTurretsInAction = 0;
                for (int i = 0; i < turretChck.Length; i++)
                {
                    if (turretChck[i].sT == 1)
                        if (turretChck[i].IsAlly)
                            myTurretsInAction++;
                        else
                            enemyTurretsInAction++;
                }
                if (myTurretsInAction > 2 || enemyTurretsInAction > 2)
                    ArenaSoundTrack.Instance.ActionSoundtrackOn();
                else
                    ArenaSoundTrack.Instance.ActionSoundtrackOf();
            }
            }



        /// <summary>
        /// Only blocks input; players and the avatar stay in the scene until DestroyAll.
        /// </summary>
        public void EndBatle()
        {
            toucControl.isDead = true;
        }

        /// <summary>
        /// Returns null for unknown ids, and most handlers use that null as a guard against events
        /// for players that are not spawned or already dead.
        /// </summary>
        public NetworkTransformReceiver GetRecipient(int id)
        {
            if (recipients.ContainsKey(id))
                return recipients[id];
            return null;
        }

        /// <summary>
        /// idTurrets is 1-based.
        /// </summary>
        public GameObject GetTurretsObget(int idTurrets)
        {
            return turretChck[idTurrets-1].gameObject;
        }

        public CheckpointTurret GetTurretsControl(int idTurrets)
        {
            return turretChck[idTurrets-1];
        }

        /// <summary>
        /// If the id was killed through KillNetPLayer, one record is consumed; otherwise
        /// IsContaintID only logs, and its result is discarded.
        /// </summary>
        public void IsADeserter(int id)
        {
            if (deadList.Contains(id))
            {
                deadList.Remove(id);
                return;
            }
            else
            {
                IsContaintID(id);
                return;
            }
        }

        /// <summary>
        /// Unlike KillNetPLayer, this removes the player at once, with no death animation and no
        /// deadList entry, and also removes its UI entry. Unknown ids are ignored.
        /// </summary>
        public void DestroyEnemy(int id)
        {
            NetworkTransformReceiver presenter = GetRecipient(id);
            if (presenter == null)
                return;

            recipients.Remove(id);

            Destroy(presenter.gameObject);
            UIManager.Instance.KillNetPlayer(id);
        }

        public void DestroyAll()
        {
            foreach (NetworkTransformReceiver trans2 in recipients.Values)
            {
                // Unity's overloaded != treats already destroyed objects as null, so those are
                // skipped.
                if (trans2.gameObject != null)
                    Destroy(trans2.gameObject);

            }
            toucControl.isDead = true;
            if (avatar == null) return;
            Destroy(avatar.gameObject);
        }

        /// <summary>
        /// isAly selects allies when true and enemies when false. The howMany check runs before the
        /// side check, so once the array is full, the next player in range ends the loop. The
        /// result is an exact-length copy, or null when nothing matches.
        /// </summary>
        public int[] PingPongSelection(int howMany, float distancia, bool isAly = false)
        {
            int[] ids = new int[howMany];
            int idPosition = 0;
            foreach (NetworkTransformReceiver nt2 in recipients.Values)
            {
                float d = Vector3.Distance(avatar.transform.position, nt2.transform.position);
                if (d < distancia)
                {
                    if (idPosition >= howMany) break;

                    if (!isAly)
                        if (!nt2.GetComponent<NetPlayers>().isAlied)
                        {
                            ids[idPosition] =nt2.GetComponent<NetPlayers>().iD;
                            idPosition++;
                        }               
                    if (isAly)
                        if (nt2.GetComponent<NetPlayers>().isAlied)
                        {
                            ids[idPosition] = nt2.GetComponent<NetPlayers>().iD;
                            idPosition++;
                        }

                }
            }

            if (idPosition == 0)
                return null;

            int[] idsPretty = new int[idPosition];
            for (int x = 0; x < idPosition; x++)
                idsPretty[x] = ids[x];

            return idsPretty;

        }

        /// <summary>
        /// A callback already stored under the key is dropped without being invoked; only RemoveFX
        /// invokes callbacks.
        /// </summary>
        public void AddFX(string key, UnityAction fx)
        {
            if (recipientFX.ContainsKey(key))
            {
                UnityAction t = recipientFX[key];
                recipientFX.Remove(key);
            }

            recipientFX.Add(key, fx);
        }

        /// <summary>
        /// Removes the entry before invoking its callback, so the callback can add the same key
        /// again. An unknown key does nothing.
        /// </summary>
        public void RemoveFX(string key)
        {
            if (recipientFX.ContainsKey(key))
            {
                UnityAction t = recipientFX[key];
                recipientFX.Remove(key);
                if (t != null)
                    t();
            }
        }

        /// <summary>
        /// The local id resolves to the local avatar, or null while it is dead; any other id
        /// resolves to a registered remote player, or null.
        /// </summary>
        public Transform GetAvatar(int id)
        {
            if (ArenaNetManager.Instance.myID == id)
            {
                if (Instance.Avatar != null)
                    return Instance.Avatar.transform;
                else
                    return null;
            }

            if (Instance.GetRecipient(id) != null)
                return Instance.GetRecipient(id).transform;
            return null;
        }

        /// <summary>
        /// Counts 1 to 5 have their own messages, every count above 5 shares one, and 0 or a
        /// negative count gives an empty string.
        /// </summary>
        string KillEnemyMessage(int fewExtermine)
        {
            switch (fewExtermine)
            {
                case 1:
                    return "You killed an enemy";
                case 2:
                    return "Double kill";
                case 3:
                    return "Triple kill";
                case 4:
                    return "Software Hitman";
                case 5:
                    return "Hardware Assassin";
                default:
                    if (fewExtermine > 5)
                        return "Hacker king";
                    return string.Empty;
            }
        }

        /// <summary>
        /// Loads the prefab from Resources and instantiates it on every call; any type other than 1
        /// to 3 gives null.
        /// </summary>
        GameObject InatanceAvatar(int tipeAvatar)
        {
            switch (tipeAvatar)
            {
                case 1:
                    return Instantiate(Resources.Load<GameObject>("Avatar/Striker/StrikerPlayer")) as GameObject;
                case 2:
                    return Instantiate(Resources.Load<GameObject>("Avatar/Fixer/FixerPlayer")) as GameObject;
                case 3:
                    return Instantiate(Resources.Load<GameObject>("Avatar/Gunner/Gunner Player")) as GameObject;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Clones the serialized template for the type and activates the clone, so it is active
        /// whether or not the template is. Any type other than 1 to 3 gives null.
        /// </summary>
        GameObject InatanceNetAvatar(int tipeAvatar)
        {
            switch (tipeAvatar)
            {
                case 1:
                    GameObject go = Instantiate(strikerNetPlayer) as GameObject;
                    go.SetActive(true);
                    return go;
                case 2:
                    GameObject go1 = Instantiate(fixerNetPlayer) as GameObject;
                    go1.SetActive(true);
                    return go1;
                case 3:
                    GameObject go2 = Instantiate(gunnerNetPlayer) as GameObject;
                    go2.SetActive(true);
                    return go2;
                default:
                    return null;
            }
        }
    }

}
