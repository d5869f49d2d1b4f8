// Stand-in for spine-unity (namespace Spine.Unity): the components that hold a Spine skeleton and its animation
// state on a GameObject. SkeletonAnimation's Update advances its AnimationState by Time.deltaTime each frame;
// BoneFollower moves its object to a bone of a skeleton. Nothing is drawn; the MeshRenderer a skeleton requires is
// only there for the client's enabled and sorting settings.
using System;
using UnityEngine;

namespace Spine.Unity {
	[AttributeUsage(AttributeTargets.Field)]
	public class SpineAnimationAttribute : Attribute {
	}

	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonRenderer : MonoBehaviour {
		private Skeleton _skeleton;

		/// <summary>Made on first use, so it exists whatever order the components wake in.</summary>
		public Skeleton Skeleton {
			get {
				if (_skeleton == null) _skeleton = new Skeleton(new SkeletonData());
				return _skeleton;
			}
		}

		public Skeleton skeleton { get { return Skeleton; } }
	}

	public class SkeletonAnimation : SkeletonRenderer {
		private AnimationState _state;
		/// <summary>Whether the starting animation loops (no starting animation is defined here).</summary>
		public bool loop;
		public float timeScale = 1;
		/// <summary>While set, Update leaves the animation state where it is.</summary>
		public bool dontRunUpdate;

		public AnimationState state {
			get {
				if (_state == null) _state = new AnimationState(new AnimationStateData(Skeleton.Data));
				return _state;
			}
		}

		private void Update() {
			if (dontRunUpdate) return;
			state.Update(Time.deltaTime * timeScale);
		}
	}

	public class BoneFollower : MonoBehaviour {
		public SkeletonRenderer SkeletonRenderer;
		public string boneName;
		public bool followBoneRotation;

		private void LateUpdate() {
			if (SkeletonRenderer == null || string.IsNullOrEmpty(boneName)) return;
			Bone bone = SkeletonRenderer.Skeleton.FindBone(boneName);
			Transform skeletonTransform = SkeletonRenderer.transform;
			transform.position = skeletonTransform.position + new Vector3(bone.WorldX, bone.WorldY) * skeletonTransform.localScale.x;
			if (followBoneRotation) transform.rotation = Quaternion.Euler(0, 0, bone.Rotation);
		}
	}
}
