/*
 * Drives the death visuals of a Spine character. It swaps which attachments are shown for
 * head-loss, headshot and body deaths, copies another skeleton's pose, and queues lightning
 * animations on track 0. It works through the SkeletonAnimation and SpineSetupController on the
 * same GameObject, which are cached in Awake, so both must be present before any other method
 * runs. Lightning deaths hook animation events to toggle an x-ray look, with the skeleton painted
 * black and white bone sprites on top. They also hook the last queued entry's End to the caller's
 * callback. Starting an animation clears dontRunUpdate, and a lightning death given a callback
 * sets it again when it ends.
 */
namespace com.syvefen.fra.spine {
	using com.syvefen.fra.gamePlay;
	using com.syvefen.fra.model;
	using Spine;
	using Spine.Unity;
	using UnityEngine;
	using AnimationState = Spine.AnimationState;
	using Event = Spine.Event;

	public class SpineDeathAnimationHandler : MonoBehaviour {
		private SkeletonAnimation _skeletonAnimation;
		private SpineSetupController _spineSetup;

		private void Awake() {
			// Both lookups assume the components share this GameObject, and later methods use the
			// fields without null checks.
			_skeletonAnimation = GetComponent<SkeletonAnimation>();
			_spineSetup = GetComponent<SpineSetupController>();
		}

		private void Start() {
		}
		
		
		
		public void SetSkeletonColor(Color color) {
			// Tints every slot. ShowBones and HideBones use this as the base colour before they
			// touch the bone slots.
			foreach (Slot slot in _skeletonAnimation.Skeleton.Slots) {
				slot.SetColor(color);
			}
		}

		private void SetSlotColor(string slot, Color color) {
			_skeletonAnimation.Skeleton.FindSlot(slot).SetColor(color);
		}

		private void ShowBones() {
			// Black goes on first so the white set below survives on the eight bone slots. The
			// colours and the shared bone attachments are set in two separate passes.
			SetSkeletonColor(Color.black);
			_skeletonAnimation.Skeleton.FindSlot("bones_head").SetColor(Color.white);
			_skeletonAnimation.Skeleton.FindSlot("bones_arm_r_upper").SetColor(Color.white);
			_skeletonAnimation.Skeleton.FindSlot("bones_torso").SetColor(Color.white);
			_skeletonAnimation.Skeleton.FindSlot("bones_arm_l_upper").SetColor(Color.white);
			_skeletonAnimation.Skeleton.FindSlot("bones_arm_l_lower").SetColor(Color.white);
			_skeletonAnimation.Skeleton.FindSlot("bones_arm_r_lower").SetColor(Color.white);
			_skeletonAnimation.Skeleton.FindSlot("bones_foot_r").SetColor(Color.white);
			_skeletonAnimation.Skeleton.FindSlot("bones_foot_l").SetColor(Color.white);
			
			_skeletonAnimation.Skeleton.SetAttachment("bones_head", "shared/bones_head");
			_skeletonAnimation.Skeleton.SetAttachment("bones_arm_r_upper", "shared/bones_arm_r_upper");
			_skeletonAnimation.Skeleton.SetAttachment("bones_torso", "shared/bones_torso");
			_skeletonAnimation.Skeleton.SetAttachment("bones_arm_l_upper", "shared/bones_arm_l_upper");
			_skeletonAnimation.Skeleton.SetAttachment("bones_arm_l_lower", "shared/bones_arm_l_lower");
			_skeletonAnimation.Skeleton.SetAttachment("bones_arm_r_lower", "shared/bones_arm_r_lower");
			_skeletonAnimation.Skeleton.SetAttachment("bones_foot_r", "shared/bones_foot_r");
			_skeletonAnimation.Skeleton.SetAttachment("bones_foot_l", "shared/bones_foot_l");
		}

		private void HideBones() {
			// Undoes ShowBones: every slot goes back to white and the eight bone slots are
			// emptied.
			SetSkeletonColor(Color.white);
			_skeletonAnimation.Skeleton.SetAttachment("bones_head", null);
			_skeletonAnimation.Skeleton.SetAttachment("bones_arm_r_upper", null);
			_skeletonAnimation.Skeleton.SetAttachment("bones_torso", null);
			_skeletonAnimation.Skeleton.SetAttachment("bones_arm_l_upper", null);
			_skeletonAnimation.Skeleton.SetAttachment("bones_arm_l_lower", null);
			_skeletonAnimation.Skeleton.SetAttachment("bones_arm_r_lower", null);
			_skeletonAnimation.Skeleton.SetAttachment("bones_foot_r", null);
			_skeletonAnimation.Skeleton.SetAttachment("bones_foot_l", null);
		}

		private void ShowHeadBeartrap() {
			_spineSetup.ShowHead();
			_skeletonAnimation.Skeleton.SetAttachment("eyes", "eyes_dead");
			_skeletonAnimation.Skeleton.SetAttachment("death_spine", "shared/death_spine");
		}


		private void ShowHeadSniper() {
			_spineSetup.ShowHead();
			_spineSetup.SetAccessory(AccessoriesIndecies.Hat, 0, -1);
			_skeletonAnimation.Skeleton.SetAttachment("eyes", "eyes_dead");

			_skeletonAnimation.Skeleton.SetAttachment("death_hole", "shared/death_head_hole");
		}

		public void ShowBody() {
			_spineSetup.ShowBody();
			_skeletonAnimation.Skeleton.SetAttachment("death_torso", "shared/death_torso");
		}

		public void MirrorPose(Skeleton skeleton) {
			foreach (Bone bone in skeleton.Bones) {
				// Copies local X, Y and Rotation by bone name, so every bone of the source
				// skeleton is expected to exist under the same name here. Scale and other bone
				// properties are not copied.
				_skeletonAnimation.Skeleton.FindBone(bone.Data.name).X = bone.X;
				_skeletonAnimation.Skeleton.FindBone(bone.Data.name).Y = bone.Y;
				_skeletonAnimation.Skeleton.FindBone(bone.Data.name).Rotation = bone.Rotation;
			}
		}

		public void SetDeathLoseHead() {
			// Hiding comes first, because doing it after ShowHeadBeartrap would clear the
			// attachments just set. The same order holds in SetDeathBody and SetDeathHeadshot.
			_spineSetup.HideAllAttachments();
			ShowHeadBeartrap();
		}

		public void SetDeathBody() {
			_spineSetup.HideAllAttachments();
			ShowBody();
		}

		public void SetDeathHeadshot() {
			_spineSetup.HideAllAttachments();
			ShowHeadSniper();
		}



		public void PlayAnimation(string s) {
			// Clearing dontRunUpdate resumes skeleton updates, which a finished lightning death
			// may have stopped. SetAnimation then replaces whatever runs on track 0 and plays it
			// once.
			_skeletonAnimation.dontRunUpdate = false;
			_skeletonAnimation.state.SetAnimation(0, s, false);

		}

		public void SetDeathByLightning(AnimationState.StartEndDelegate onEnd) {
			_skeletonAnimation.dontRunUpdate = false;
			// Two non-looping passes queue back to back on track 0 with no delay, and only the
			// second carries the end handlers.
			TrackEntry lightning = _skeletonAnimation.state.AddAnimation(0, "pu_lightning", false, 0f);
			TrackEntry endTrack = _skeletonAnimation.state.AddAnimation(0, "pu_lightning", false, 0f);

			if (onEnd != null)
				endTrack.End += onEnd;

			// When onEnd is null, neither the callback nor the hide-and-freeze step is attached,
			// so the skeleton keeps updating after the animation.
			if (onEnd != null) {
				endTrack.End += delegate(AnimationState state, int trackIndex) {
					_spineSetup.HideAllAttachments();
					_skeletonAnimation.dontRunUpdate = true;
				};
			}

			// Each delegate filters by event name, so both can be attached to every entry. The
			// animation's own events decide when the x-ray look turns on and off.
			AnimationState.EventDelegate xRayIn = delegate(AnimationState state, int index, Event e) {
				if (e.Data.Name == "pu_lightning_xray")
					ShowBones();
			};

			AnimationState.EventDelegate xRayOut = delegate(AnimationState state, int index, Event e) {
				if (e.Data.Name == "pu_lightning_normal")
					HideBones();
			};

			lightning.Event += xRayIn;
			lightning.Event += xRayOut;
			endTrack.Event += xRayIn;
			endTrack.Event += xRayOut;
		}

		public void SetDeathByLightningTrap(AnimationState.StartEndDelegate onEnd, float maxtime, Player p) {
			float time = 0;
			_skeletonAnimation.dontRunUpdate = false;

			System.Collections.Generic.List<TrackEntry> trackEntrys = new System.Collections.Generic.List<TrackEntry>();
			
			// Queues passes until their summed EndTime reaches maxtime, with a cap of 1000
			// entries. For example, EndTime 0.5 with maxtime 1.2 gives sums 0.5, 1.0 and 1.5, so
			// three entries are queued and the third gets the end handlers. A maxtime of zero or
			// less queues nothing and attaches no handler.
			for(int i=0; time < maxtime && i<1000; i++) { 
				trackEntrys.Add(_skeletonAnimation.state.AddAnimation(0, "pu_lightning", false, 0f));
				// Indexing by i works because exactly one entry is added per iteration.
				time += trackEntrys[i].EndTime;
            
				if(time >= maxtime) {
					if (onEnd != null)
						trackEntrys[i].End += onEnd;
        
					if (onEnd != null) {
						trackEntrys[i].End += delegate(AnimationState state, int trackIndex) {
							_spineSetup.HideAllAttachments();
							_skeletonAnimation.dontRunUpdate = true;
						};
					}
				}
			}

			AnimationState.EventDelegate xRayIn = delegate (AnimationState state, int index, Event e) {
				if (e.Data.Name == "pu_lightning_xray") {
					ShowBones();
				}
			};

			AnimationState.EventDelegate xRayOut = delegate (AnimationState state, int index, Event e) {
				if (e.Data.Name == "pu_lightning_normal") {
					HideBones();
				}
			};

			// Every queued entry gets both x-ray handlers, not only the last one.
			for(int i = 0; i < trackEntrys.Count; i++) { 
				trackEntrys[i].Event += xRayIn;
				trackEntrys[i].Event += xRayOut;
			}
		}
	}
}
