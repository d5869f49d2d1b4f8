// Stand-in for the Spine runtime (namespace Spine): a skeleton as a state holder of skins, slots, bones and
// attachments by name. No skeleton data files exist here, so a slot, bone or attachment that is asked for by name
// is made on first use, and an animation that nothing defines lasts DefaultDuration seconds. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine {
	public class SkeletonData {
		public const float DefaultDuration = 1f;
		public List<Animation> Animations = new List<Animation>();

		public Animation FindAnimation(string name) {
			Animation found = Animations.Find(a => a.Name == name);
			if (found == null) {
				found = new Animation(name, DefaultDuration);
				Animations.Add(found);
			}
			return found;
		}
	}

	public class Animation {
		public string Name;
		public float Duration;

		public Animation(string name, float duration) {
			Name = name;
			Duration = duration;
		}
	}

	public class BoneData {
		public string name;
	}

	public class Bone {
		public BoneData Data;
		public float X, Y, Rotation, ScaleX = 1, ScaleY = 1;

		public Bone(string name) {
			Data = new BoneData { name = name };
		}

		// Bones made by name have no parent, so their world position is their local one.
		public float WorldX { get { return X; } }
		public float WorldY { get { return Y; } }
	}

	public class SlotData {
		public string name;
	}

	public class Attachment {
		public string Name { get; private set; }

		public Attachment(string name) {
			Name = name;
		}
	}

	public class Slot {
		public SlotData Data;
		public Bone Bone;
		public Attachment Attachment;

		public Slot(string name, Bone bone) {
			Data = new SlotData { name = name };
			Bone = bone;
		}

		/// <summary>The slot's tint is drawing state; nothing is drawn here.</summary>
		public void SetColor(Color color) {
		}
	}

	public class Skin {
	}

	public class Skeleton {
		public SkeletonData Data { get; private set; }
		public List<Slot> slots = new List<Slot>();
		private readonly List<Bone> _bones = new List<Bone>();
		private readonly Dictionary<string, Attachment> _attachments = new Dictionary<string, Attachment>();
		public Skin Skin { get; private set; }
		public float R = 1, G = 1, B = 1, A = 1;

		public Skeleton(SkeletonData data) {
			Data = data;
		}

		public List<Slot> Slots { get { return slots; } }
		public List<Bone> Bones { get { return _bones; } }

		public Bone FindBone(string boneName) {
			Bone bone = _bones.Find(b => b.Data.name == boneName);
			if (bone == null) {
				bone = new Bone(boneName);
				_bones.Add(bone);
			}
			return bone;
		}

		public Slot FindSlot(string slotName) {
			Slot slot = slots.Find(s => s.Data.name == slotName);
			if (slot == null) {
				slot = new Slot(slotName, FindBone(slotName));
				slots.Add(slot);
			}
			return slot;
		}

		/// <summary>The attachment of that name for the slot (one instance per slot and name).</summary>
		public Attachment GetAttachment(string slotName, string attachmentName) {
			if (attachmentName == null) throw new System.ArgumentNullException("attachmentName");
			string key = FindSlot(slotName).Data.name + "/" + attachmentName;
			Attachment attachment;
			if (!_attachments.TryGetValue(key, out attachment)) {
				attachment = new Attachment(attachmentName);
				_attachments.Add(key, attachment);
			}
			return attachment;
		}

		/// <summary>A null name empties the slot.</summary>
		public void SetAttachment(string slotName, string attachmentName) {
			FindSlot(slotName).Attachment = attachmentName == null ? null : GetAttachment(slotName, attachmentName);
		}

		public void SetSkin(string skinName) {
			if (skinName == null) throw new System.ArgumentNullException("skinName");
			Skin = new Skin();
		}

		public void SetToSetupPose() {
			foreach (Bone bone in _bones) {
				bone.X = bone.Y = bone.Rotation = 0;
				bone.ScaleX = bone.ScaleY = 1;
			}
			foreach (Slot slot in slots) {
				slot.Attachment = null;
			}
		}

		public Color GetColor() {
			return new Color(R, G, B, A);
		}

		public void SetColor(Color color) {
			R = color.r;
			G = color.g;
			B = color.b;
			A = color.a;
		}
	}
}
