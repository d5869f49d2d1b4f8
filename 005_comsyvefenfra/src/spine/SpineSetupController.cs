/*
 * Drives how a Spine skeleton looks at runtime. It picks the avatar skin, shows or hides slot
 * attachments for each equipped accessory, and spawns a particle trail. `_currentOutfit` holds the
 * ids that actually took effect: `SetOutfit` copies a supplied outfit and `RefreshToCurrent`
 * replays every slot from it, while `SetAccessory` changes one slot at a time. Each slot setter
 * treats id 0 as "remove"; for other ids it builds an attachment path from the id and records the
 * id only if the attachment was found. `Awake` must run first to cache the `SkeletonAnimation`,
 * since most methods use it unchecked. Face state, bone positions and sorting order are also
 * exposed here.
 */
using com.syvefen.core;
using com.syvefen.core.log;
using com.syvefen.fra.config;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.model;
using com.syvefen.fra.scenes;
using System;
using System.Text.RegularExpressions;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace com.syvefen.fra.spine
{
    /// <summary>
    /// Must sit on a GameObject that also has a `SkeletonAnimation`. Before any slot setter runs,
    /// `_currentOutfit` must be set through `SetOutfit` or `SetAccessory`.
    /// </summary>
    public class SpineSetupController : MonoBehaviour
    {
        // Skeleton to control
        private SkeletonAnimation _skeletonAnimation;

        // Skin created at runtime.
        private string _currentAvatarSkin = string.Empty;
        /// <summary>
        /// Holds the last skin name applied: either "c&lt;avatar&gt;s&lt;skin&gt;" or the fallback
        /// skin. It stays empty until `SetAvatarSkin` first runs.
        /// </summary>
        public string CurrentAvatarSkin
        {
            get { return _currentAvatarSkin; }
        }

        /// <summary>
        /// Null until `SetOutfit` or `SetAccessory` assigns it. The setters write accepted ids back
        /// into it, so it mirrors what is shown.
        /// </summary>
        private Outfit _currentOutfit;

        /// <summary>
        /// Prefab cloned by `PlayTrail(int)`. If it is unassigned, no trail is ever created.
        /// </summary>
        public ParticleSystem TrailSpawner;

        private ParticleSystem _trail;
        /// <summary>
        /// The requested on/off state for emission. It is kept even when no trail exists, so a
        /// trail spawned later starts in the requested state.
        /// </summary>
        private bool _trailEnabled;

        /// <summary>
        /// True only while a board item is equipped and its attachment was found. Every call to
        /// `SetFeetItem` resets it first.
        /// </summary>
        public bool UsingBoard;

        /// <summary>
        /// Id of the trail currently spawned, or 0 after a trail is destroyed. `SetTrail` compares
        /// against it so the same trail is not spawned twice.
        /// </summary>
        private int _lastTrailId;

        #region Startup

        private void Start()
        {
        }

        private void Awake()
        {
            _skeletonAnimation = GetComponent<SkeletonAnimation>();
            // Clears all four bandage slots so the character starts without bandages.
            ToggleBandage(false);
        }

        private void SetCurrentSkin()
        {
            // Fails if `_currentOutfit` is still null.
            SetAvatarSkin(_currentOutfit.Avatar, _currentOutfit.Skin);
        }

        public void SetAvatarSkin(int avatar, int skin)
        {
            // For example, avatar 3 with skin 2 gives "c3s2".
            string skinString = "c" + avatar + "s" + skin;
            if (skinString.Length > 0)
            {
                try
                {
                    // An unknown skin name raises `ArgumentException`, which is caught below. The
                    // outfit fields are updated only after `SetSkin` succeeds.
                    _skeletonAnimation.Skeleton.SetSkin(skinString);
                    _currentAvatarSkin = skinString;
                    _currentOutfit.Avatar = avatar;
                    _currentOutfit.Skin = skin;
                }
                catch (ArgumentException)
                {
                    // Falls back to a fixed skin but leaves the outfit's Avatar and Skin
                    // unchanged. After this, `CurrentAvatarSkin` and the outfit can disagree.
                    _skeletonAnimation.Skeleton.SetSkin("c1006s0");
                    _currentAvatarSkin = "c1006s0";
                }
            }
        }

        #endregion Startup
        #region Equipables

        /// <summary>
        /// Hat and hair are mutually exclusive. Hair is shown when there is no hat or the hat
        /// attachment is missing, and hidden once a hat is attached. On failure the stored Hat id
        /// keeps its previous value.
        /// </summary>
        private void SetHatItem(int id)
        {
            if (id == 0)
            {
                _skeletonAnimation.Skeleton.SetAttachment("hair", "hair");
                _skeletonAnimation.Skeleton.SetAttachment("acc_hat", null);
                _currentOutfit.Hat = id;
            }
            else
            {
                // For example, id 12 looks up "accessories/hats/12" in slot acc_hat.
                bool hat = SetAttachmentSafeOrNull("acc_hat", "accessories/hats/" + id);
                if (!hat)
                {
                    _skeletonAnimation.Skeleton.SetAttachment("hair", "hair");
                }
                else
                {
                    _skeletonAnimation.Skeleton.SetAttachment("hair", null);
                    _currentOutfit.Hat = id;
                }
            }
        }

        private void SetCurrentHat()
        {
            SetHatItem(_currentOutfit.Hat);
        }

        private void SetNeckItem(int id)
        {
            if (id == 0)
            {
                _skeletonAnimation.Skeleton.SetAttachment("acc_neck", null);
                _currentOutfit.Neck = id;
            }
            else
            {
                // If the attachment is missing, the slot keeps its previous attachment unless the
                // lookup threw. Either way, the stored Neck id does not change.
                if (SetAttachmentSafeOrNull("acc_neck", "accessories/neck/" + id))
                {
                    _currentOutfit.Neck = id;
                }
            }
        }

        private void SetCurrentNeck()
        {
            SetNeckItem(_currentOutfit.Neck);
        }

        private void SetCurrentTrail()
        {
            SetTrail(_currentOutfit.Trail);
        }

        private void SetGlassesItem(int id)
        {
            if (id == 0)
            {
                _skeletonAnimation.Skeleton.SetAttachment("acc_glasses", null);
                _currentOutfit.Glasses = id;
            }
            else
            {
                if (SetAttachmentSafeOrNull("acc_glasses", "accessories/glasses/" + id))
                {
                    _currentOutfit.Glasses = id;
                }
            }
        }

        private void SetCurrentGlasses()
        {
            SetGlassesItem(_currentOutfit.Glasses);
        }

        /// <summary>
        /// Feet come in two layouts: a single board attachment, or a left/right pair. Bare feet are
        /// hidden only when the chosen layout fully loaded; otherwise everything rolls back to bare
        /// feet and the id is not recorded.
        /// </summary>
        private void SetFeetItem(int id)
        {
            UsingBoard = false;
            if (id == 0)
            {
                _skeletonAnimation.Skeleton.SetAttachment("acc_feet_l", null);
                _skeletonAnimation.Skeleton.SetAttachment("acc_feet_r", null);
                _skeletonAnimation.Skeleton.SetAttachment("acc_board", null);
                _skeletonAnimation.Skeleton.SetAttachment("foot_r", "foot_r");
                _skeletonAnimation.Skeleton.SetAttachment("foot_l", "foot_l");
                _currentOutfit.Feet = id;
            }
            else
            {
                // `&=` on bool does not short-circuit, so both halves of a pair are attempted. A
                // single missing half still fails the whole item.
                bool result = true;
                bool isBoard = Config.Instance.StoreConfig.IsBoard(id);
                if (isBoard)
                {
                    UsingBoard = true;
                    _skeletonAnimation.Skeleton.SetAttachment("acc_feet_l", null);
                    _skeletonAnimation.Skeleton.SetAttachment("acc_feet_r", null);
                    result &= SetAttachmentSafeOrNull("acc_board", "accessories/feet/" + id);
                }
                else
                {
                    _skeletonAnimation.Skeleton.SetAttachment("acc_board", null);
                    // For example, id 40 needs "accessories/feet/40_l" and
                    // "accessories/feet/40_r".
                    result &= SetAttachmentSafeOrNull("acc_feet_l", "accessories/feet/" + id + "_l");
                    result &= SetAttachmentSafeOrNull("acc_feet_r", "accessories/feet/" + id + "_r");
                }

                // Rollback: clears all three accessory slots and restores both bare feet. This
                // prevents a half-applied shoe or a board from being left over.
                if (!result)
                {
                    _skeletonAnimation.Skeleton.SetAttachment("acc_feet_l", null);
                    _skeletonAnimation.Skeleton.SetAttachment("acc_feet_r", null);
                    _skeletonAnimation.Skeleton.SetAttachment("acc_board", null);
                    _skeletonAnimation.Skeleton.SetAttachment("foot_r", "foot_r");
                    _skeletonAnimation.Skeleton.SetAttachment("foot_l", "foot_l");
                    UsingBoard = false;
                }
                else
                {
                    // Hides the bare feet so they do not draw under the shoes or board.
                    _skeletonAnimation.Skeleton.SetAttachment("foot_r", null);
                    _skeletonAnimation.Skeleton.SetAttachment("foot_l", null);
                    _currentOutfit.Feet = id;
                }
            }
        }

        private void SetCurrentFeet()
        {
            SetFeetItem(_currentOutfit.Feet);
        }

        private void SetHandheldItem(int id)
        {
            if (id == 0)
            {
                _skeletonAnimation.Skeleton.SetAttachment("acc_handheld", null);
                _currentOutfit.Handheld = id;
            }
            else
            {
                if (SetAttachmentSafeOrNull("acc_handheld", "accessories/handheld/" + id))
                {
                    _currentOutfit.Handheld = id;
                }
            }
        }

        private void SetCurrentHandheld()
        {
            SetHandheldItem(_currentOutfit.Handheld);
        }

        /// <summary>
        /// Trace with trail 5 active: `SetTrail(5)` changes nothing. `SetTrail(7)` destroys trail
        /// 5, resets the id to 0, then spawns 7. `SetTrail(0)` destroys the trail and spawns none.
        /// </summary>
        private void SetTrail(int id)
        {
            // destroy trail if it has changed
            if (_trail)
            {
                // Both the id 0 case and a different id destroy the existing trail; only the same
                // non-zero id keeps it.
                bool changed = id == 0 || id != _lastTrailId;
                if (changed)
                {
                    _lastTrailId = 0;
                    Destroy(_trail.gameObject);
                }
            }

            // Play the new trail
            if (id > 0 && _lastTrailId != id)
            {
                // The id is recorded before `PlayTrail` runs, so it holds the requested id even if
                // no trail ends up spawned.
                _lastTrailId = id;
                PlayTrail(id);
            }
        }

        /// <summary>
        /// Looks the id up as a shop product, then loads "Images/Particles/Trails/&lt;ItemId&gt;"
        /// from Resources. It clones `TrailSpawner` under this object and gives the clone a new
        /// material with that texture. An unknown product does nothing; a missing texture logs an
        /// error.
        /// </summary>
        private void PlayTrail(int id)
        {
            if (!TrailSpawner)
            {
                return;
            }

            ShopProduct trail;
            bool success = Shop.GetProduct(id, out trail, false);
            if (success)
            {
                // Uses the implicit bool conversion: true when a `GameController` instance exists.
                bool isInGame = GameController.Instance;

                var texture = Resources.Load<Texture>("Images/Particles/Trails/" + trail.ItemId);

                if (texture)
                {
                    var ps = Instantiate(TrailSpawner);
                    // The head_mid bone position is set before parenting, but `localPosition` is
                    // overwritten below. The trail ends up one unit above this object's origin, in
                    // local space, at unit local scale.
                    ps.transform.position = GetBonePosition("head_mid");
                    ps.transform.SetParent(gameObject.transform);
                    ps.transform.localScale = Vector3.one;
                    ps.transform.localPosition = Vector3.up;
                    // Each spawn creates its own material, using a shader looked up by name.
                    Material key = new Material(Shader.Find("Mobile/Particles/Alpha Blended"))
                    {
                        mainTexture = texture
                    };

                    _trail = ps;
                    if (_trail)
                    {
                        _trail.GetComponent<Renderer>().material = key;
                        // Outside gameplay, start size, speed and lifetime are set to fixed
                        // values. In game the prefab's own values are kept.
                        if (!isInGame)
                        {
                            _trail.startSize = 1f;
                            _trail.startSpeed = 2f;
                            _trail.startLifetime = 1.2f;
                        }

                        // Applies the last `PlayTrail(bool)` request to the new trail.
                        if (_trailEnabled)
                        {
                            _trail.Play();
                        }
                        else
                        {
                            _trail.Stop();
                        }
                    }
                }
                else
                {
                    Debug.LogError("Trail Effect not found " + id);
                }
            }
        }

        /// <summary>
        /// Turning on calls `Play` only when the trail was off, so an already running trail is not
        /// restarted. Turning off also clears live particles so none linger.
        /// </summary>
        public void PlayTrail(bool b)
        {
            if (b)
            {
                if (_trail && !_trailEnabled)
                {
                    _trail.Play();
                }

                _trailEnabled = true;
            }
            else
            {
                if (_trail)
                {
                    _trail.Stop();
                    _trail.Clear();
                }

                _trailEnabled = false;
            }
        }

        /// <summary>
        /// A chest item has a main piece plus four arm pieces: upper and lower, left and right. For
        /// each piece, a product config value of 0 means it is used; any other value clears that
        /// slot. A null product returns with nothing changed. If any used piece is missing, the id
        /// is not recorded, but the pieces that were found stay shown.
        /// </summary>
        private void SetChestItem(int id)
        {
            if (id == 0)
            {
                _skeletonAnimation.Skeleton.SetAttachment("acc_chest", null);
                _skeletonAnimation.Skeleton.SetAttachment("acc_chest_l_u", null);
                _skeletonAnimation.Skeleton.SetAttachment("acc_chest_r_u", null);
                _skeletonAnimation.Skeleton.SetAttachment("acc_chest_l_l", null);
                _skeletonAnimation.Skeleton.SetAttachment("acc_chest_r_l", null);
                _currentOutfit.Chest = id;
            }
            else
            {
                bool result = true;
                var product = Config.Instance.StoreConfig.GetProduct(id);
                if (product == null)
                {
                    return;
                }

                // Slot suffixes used below: LU maps to _l_u, LL to _l_l, RU to _r_u, RL to _r_l.
                int settingL = product.GetLUConfig();
                int settingLL = product.GetLLConfig();
                int settingR = product.GetRUConfig();
                int settingRL = product.GetRLConfig();

                // For example, chest config 0, LU 0 and the rest 1 sets acc_chest and
                // acc_chest_l_u and clears the other three slots.
                bool fullSubstitute = product.GetChestConfig() == 0;
                if (fullSubstitute)
                {
                    result &= SetAttachmentSafeOrNull("acc_chest", "accessories/chest/" + id);
                }
                else
                {
                    _skeletonAnimation.Skeleton.SetAttachment("acc_chest", null);
                }

                if (settingL == 0)
                {
                    result &= SetAttachmentSafeOrNull("acc_chest_l_u", "accessories/chest/" + id + "_l_u");
                }
                else
                {
                    _skeletonAnimation.Skeleton.SetAttachment("acc_chest_l_u", null);
                }
                if (settingLL == 0)
                {
                    result &= SetAttachmentSafeOrNull("acc_chest_l_l", "accessories/chest/" + id + "_l_l");
                }
                else
                {
                    _skeletonAnimation.Skeleton.SetAttachment("acc_chest_l_l", null);
                }
                if (settingR == 0)
                {
                    result &= SetAttachmentSafeOrNull("acc_chest_r_u", "accessories/chest/" + id + "_r_u");
                }
                else
                {
                    _skeletonAnimation.Skeleton.SetAttachment("acc_chest_r_u", null);
                }
                if (settingRL == 0)
                {
                    result &= SetAttachmentSafeOrNull("acc_chest_r_l", "accessories/chest/" + id + "_r_l");
                }
                else
                {
                    _skeletonAnimation.Skeleton.SetAttachment("acc_chest_r_l", null);
                }

                if (result)
                {
                    _currentOutfit.Chest = id;
                }
            }
        }

        private void SetCurrentChest()
        {
            SetChestItem(_currentOutfit.Chest);
        }

        /// <summary>
        /// Returns true only when the attachment exists and was applied. A null lookup returns
        /// false and leaves the slot untouched. `ArgumentNullException` is logged as an error with
        /// the slot untouched. Any other exception logs a warning and empties the slot.
        /// </summary>
        private bool SetAttachmentSafeOrNull(string slotName, string attachmentName)
        {
            try
            {
                Attachment attachment = _skeletonAnimation.Skeleton.GetAttachment(slotName, attachmentName);
                if (attachment != null)
                {
                    _skeletonAnimation.Skeleton.SetAttachment(slotName, attachmentName);
                    return true;
                }
            }
            catch (ArgumentNullException e)
            {
                Loggers.Player.Error(e.ToString());
            }
            catch (Exception)
            {
                Loggers.Player.Warn("Could not find {0} attachment {1}", slotName, attachmentName);
                _skeletonAnimation.Skeleton.SetAttachment(slotName, null);
            }

            return false;
        }

        #endregion Equipables

        #region Form Setters

        // state is false by default so that we can bandage in .anim files by setting reference to true 
        public void ToggleBandage(bool state,bool headonly = false)
        {

            // Returns silently when the component or its skeleton is not available yet. This lets
            // `Awake` call it safely.
            if(!_skeletonAnimation)
            {
                return;
            }

            if(_skeletonAnimation.Skeleton == null)
            {
                return;
            }

            if (state)
            {
                _skeletonAnimation.Skeleton.SetAttachment("bandage_head_1", "shared/bandage_head_1");
                _skeletonAnimation.Skeleton.SetAttachment("bandage_head_2", "shared/bandage_head_2");
                // With headonly set, only the two head slots change; the arm and torso bandages
                // keep whatever they had.
                if (!headonly)
                {
                    _skeletonAnimation.Skeleton.SetAttachment("bandage_arm", "shared/bandage_arm");
                    _skeletonAnimation.Skeleton.SetAttachment("bandage_torso", "shared/bandage_torso");
                }
            }
            else
            {
                _skeletonAnimation.Skeleton.SetAttachment("bandage_head_1", null);
                _skeletonAnimation.Skeleton.SetAttachment("bandage_head_2", null);
                if(!headonly)
                {
                    _skeletonAnimation.Skeleton.SetAttachment("bandage_arm", null);
                    _skeletonAnimation.Skeleton.SetAttachment("bandage_torso", null);
                }
            }
        }

        /// <summary>
        /// Empties every slot, including base body parts, and stops and clears the trail.
        /// `ShowHead` and `ShowBody` restore them afterwards.
        /// </summary>
        public void HideAllAttachments()
        {
            foreach (var slot in _skeletonAnimation.Skeleton.slots)
            {
                _skeletonAnimation.Skeleton.SetAttachment(slot.Data.name, null);
            }

            PlayTrail(false);
        }

        /// <summary>
        /// Restores the base head parts and the default face, then reapplies hat and glasses from
        /// the outfit. The hat runs after hair is set, so an equipped hat can hide the hair again.
        /// </summary>
        public void ShowHead()
        {
            _skeletonAnimation.Skeleton.SetAttachment("head", "head_base");
            _skeletonAnimation.Skeleton.SetAttachment("head_lower", "head_lower");
            _skeletonAnimation.Skeleton.SetAttachment("hair", "hair");
            _skeletonAnimation.Skeleton.SetAttachment("eyes", "eyes_default");

            SetMood("default");
            SetCurrentHat();
            SetCurrentGlasses();
        }

        /// <summary>
        /// Shows the bare body first, then reapplies outfit accessories. Feet run after the bare
        /// feet are shown, so shoes or a board can hide them again.
        /// </summary>
        public void ShowBody()
        {
            _skeletonAnimation.Skeleton.SetAttachment("torso", "torso");
            _skeletonAnimation.Skeleton.SetAttachment("hip", "hip");
            _skeletonAnimation.Skeleton.SetAttachment("tail", "tail");

            _skeletonAnimation.Skeleton.SetAttachment("arm_l_upper", "arm_l_upper");
            _skeletonAnimation.Skeleton.SetAttachment("arm_l_lower", "arm_l_lower");
            _skeletonAnimation.Skeleton.SetAttachment("arm_r_lower", "arm_r_lower");
            _skeletonAnimation.Skeleton.SetAttachment("arm_r_upper", "arm_r_upper");
            _skeletonAnimation.Skeleton.SetAttachment("foot_r", "foot_r");
            _skeletonAnimation.Skeleton.SetAttachment("foot_l", "foot_l");

            SetCurrentChest();
            SetCurrentFeet();
            SetCurrentHandheld();
            SetCurrentNeck();
        }

        /// <summary>
        /// For example, "happy" sets "eyebrows_happy" and "mouth_happy". If either lookup throws,
        /// both slots fall back to the default attachments.
        /// </summary>
        public void SetMood(string mood)
        {
            try
            {
                _skeletonAnimation.Skeleton.SetAttachment("eyebrows", "eyebrows_" + mood);
                _skeletonAnimation.Skeleton.SetAttachment("mouth", "mouth_" + mood);
            }
            catch (Exception)
            {
                Loggers.Player.Error("Tried to set mood: {0}. No such mood.", mood);

                _skeletonAnimation.Skeleton.SetAttachment("eyebrows", "eyebrows_default");
                _skeletonAnimation.Skeleton.SetAttachment("mouth", "mouth_default");
            }
        }

        public void SetClosedEyes()
        {
            _skeletonAnimation.Skeleton.SetAttachment("eyes", "eyes_closed");
        }

        public void SetOpenEyes()
        {
            _skeletonAnimation.Skeleton.SetAttachment("eyes", "eyes_default");
        }

        public void SetDeadEyes()
        {
            _skeletonAnimation.Skeleton.SetAttachment("eyes", "eyes_dead");
        }

        public string GetAttachment(string slotName)
        {
            // Same result as `GetBaseAttachmentName`.
            return GetBaseAttachmentName(slotName);
        }

        public string GetBaseAttachmentName(string slotName)
        {
            var attachment = _skeletonAnimation.Skeleton.FindSlot(slotName).Attachment;
            if (attachment != null)
            {
                string s = attachment.Name;
                string str = Regex.Replace(s, ".*/", string.Empty);
                return str;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true if this object has been initialized with the spine skeleton
        /// </summary>
        public bool IsInitialized()
        {
            // True once `Awake` has cached the component.
            return _skeletonAnimation != null;
        }

        /// <summary>
        /// Warning, this must be called on the same frame as the setting of the outfit!
        /// </summary>
        public void SetOutfit(Outfit outfit)
        {
            // Ignores the call when `Awake` has not run yet or the outfit is null.
            if (!IsInitialized())
            {
                return;
            }
            if (outfit == null)
            {
                return;
            }

            // Outfits with fewer than nine component entries are replaced by the default outfit.
            // Otherwise, entries are copied index by index into a default outfit, up to the
            // default's list lengths.
            if (outfit.AvatarComponentList.Count < 9)
            {
                Loggers.Player.Error("Supplied outfit that does not define all accessories.");
                _currentOutfit = Outfit.GetDefaultOutfit();
            }
            else
            {
                _currentOutfit = Outfit.GetDefaultOutfit();
                for (int i = 0; i < _currentOutfit.AvatarComponentList.Count; i++)
                {
                    _currentOutfit.AvatarComponentList[i] = outfit.AvatarComponentList[i];
                }

                // Power-up entries are copied the same way, bounded by the default list's count.
                for (int i = 0; i < _currentOutfit.PowerUpsList.Count; i++)
                {
                    _currentOutfit.PowerUpsList[i] = outfit.PowerUpsList[i];
                }
            }

            // Reapplies every slot so the skeleton matches the copied outfit.
            RefreshToCurrent();
        }

        /// <summary>
        /// Creates a default outfit if none exists, then changes one slot. Choosing an Avatar
        /// resets its skin to 0. For Skin, a positive avatar argument overrides the current one;
        /// for example, with current avatar 3, `SetAccessory(Skin, 2)` applies "c3s2".
        /// </summary>
        public void SetAccessory(AccessoriesIndecies index, int itemId, int avatar = -1)
        {
            if (_currentOutfit == null)
            {
                _currentOutfit = Outfit.GetDefaultOutfit();
            }

            switch (index)
            {
                case AccessoriesIndecies.Avatar:
                    SetAvatarSkin(itemId, 0);
                    break;
                case AccessoriesIndecies.Skin:
                    int avatar_final = avatar > 0 ? avatar : _currentOutfit.Avatar;
                    SetAvatarSkin(avatar_final, itemId);
                    break;
                case AccessoriesIndecies.Hat:
                    SetHatItem(itemId);
                    break;
                case AccessoriesIndecies.Glasses:
                    SetGlassesItem(itemId);
                    break;
                case AccessoriesIndecies.Neck:
                    SetNeckItem(itemId);
                    break;
                case AccessoriesIndecies.Trail:
                    SetTrail(itemId);
                    break;
                case AccessoriesIndecies.Feet:
                    SetFeetItem(itemId);
                    break;
                case AccessoriesIndecies.Chest:
                    SetChestItem(itemId);
                    break;
                case AccessoriesIndecies.Handheld:
                    SetHandheldItem(itemId);
                    break;
                default:
                    break;
            }
        }

        public Outfit GetOutfit()
        {
            return _currentOutfit;
        }

        public void RefreshToCurrent()
        {
            // The skin is applied first, so the following attachment lookups search the skin just
            // set.
            SetCurrentSkin();
            SetCurrentChest();
            SetCurrentHat();
            SetCurrentNeck();
            SetCurrentFeet();
            SetCurrentGlasses();
            SetCurrentHandheld();
            SetCurrentTrail();
        }

        public Vector2 GetBonePosition(string boneName)
        {
            // Null or empty returns this object's own position. Otherwise it delegates with 0.
            if (string.IsNullOrEmpty(boneName))
            {
                return transform.position;
            }
            else
            {
                return GetBonePosition(boneName, 0);
            }
        }

        /// <summary>
        /// World position = this transform's position + the bone's world offset × localScale.x.
        /// Only x scale is used. For example, bone (1,2), scale 0.5, position (10,0) gives
        /// (10.5,1). A missing bone logs an error and returns zero.
        /// </summary>
        public Vector2 GetBonePosition(string boneName, float percentageOfLengthFromRoot)
        {
            Bone b = _skeletonAnimation.skeleton.FindBone(boneName);
            if (b == null)
            {
                Loggers.Animation.Error("Could not find bone with name: {0}. Returning Zero Vector. Unknown effect.", boneName);
                return Vector2.zero;
            }
            var v = transform.position + new Vector3(b.WorldX, b.WorldY) * transform.localScale.x;
            return v;
        }

        public Vector2 GetLocalBonePosition(string boneName)
        {
            Bone b = _skeletonAnimation.skeleton.FindBone(boneName);
            if (b == null)
            {
                Loggers.Animation.Error("Could not find bone with name: {0}. Returning Zero Vector. Unknown effect.", boneName);
                return Vector2.zero;
            }

            // Same bone offset scaled by localScale.x, but without adding this object's position.
            return new Vector3(b.WorldX, b.WorldY) * transform.localScale.x;
        }

        public void SetSortingLayer(string layerName)
        {
            // Sets the layer on the `MeshRenderer` beside the skeleton component, which controls
            // its draw order relative to other sprites.
            _skeletonAnimation.GetComponent<MeshRenderer>().sortingLayerName = layerName;
        }

        public void SetOrderInSortingLayer(int index)
        {
            // Order within the current sorting layer; higher values draw on top.
            _skeletonAnimation.GetComponent<MeshRenderer>().sortingOrder = index;
        }

        #endregion Form Setters
    }
}
