/*
 * Data types for captured moments: Moment holds a screenshot, its coolness, type, time and the
 * gibs visible in it, and Gib describes one body piece with a caption built from its owner's name.
 * TrimDownNumberOfGibs drops gibs without a caption, then thins out gibs whose fixed-size boxes
 * around DeltaPosition overlap until none overlap.
 */
namespace com.syvefen.fra.utils
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using com.syvefen.fra.globals;
	using com.syvefen.fra.gamePlay;
	using UnityEngine.UI;

	class Moment 
	{
		public float Coolness;
		public RenderTexture Screenshot;
		public MomentType Type;
		public DateTime Timestamp;
		public List<Gib> GibsInScreenshot;

		//NOTE: If to many gibs are descriped, we experience laggy screentransitions into postgame screen, therefore we remove
		//this redundant information. That way the first death animation description in a large stack, will describe the stack.
		public void TrimDownNumberOfGibs(int maxNumberOfGibs) {
			if (GibsInScreenshot != null) {
				for (int i = GibsInScreenshot.Count - 1; i >= 0; i--) {
					if (string.IsNullOrEmpty(GibsInScreenshot[i].GetDescription()))
						GibsInScreenshot.RemoveAt(i);
				}
				if (GibsInScreenshot.Count <= 1)
					return;
				// Each gib is treated as a 3.4 by 1.4 box centred on DeltaPosition, so two gibs
				// overlap when their centres are closer than 3.4 horizontally and 1.4 vertically.
				Vector2 interSize = new Vector2(3.4f, 1.4f);
				// Overlap lists are rebuilt from scratch on each call and come out symmetric,
				// since every ordered pair is tested.
				for (int i=0; i<GibsInScreenshot.Count; i++)
					GibsInScreenshot[i].IntersectingRectangles = new List<Gib>();
				for (int i=0; i<GibsInScreenshot.Count; i++) {
					Gib g = GibsInScreenshot[i];
					Rect g_rect = new Rect(g.DeltaPosition - 0.5f * interSize, interSize);
					for (int j=0; j<GibsInScreenshot.Count; j++) {
						if (i == j) {
							continue;
						}
						Gib gg = GibsInScreenshot[j];
						Rect gg_rect = new Rect(gg.DeltaPosition - 0.5f * interSize, interSize);
						if (g_rect.Overlaps(gg_rect)) {
							g.IntersectingRectangles.Add(gg);
						}
					}
				}

				// Repeatedly removes the first overlapping neighbour of the first gib that has one
				// and rescans until no overlaps remain; e.g. with A–B and B–C overlapping, A
				// removes B, leaving A and C.
				bool keepRemoving = true;
				while (keepRemoving) {
					keepRemoving = false;
					for (int i=0; i<GibsInScreenshot.Count; i++) {
						Gib g = GibsInScreenshot[i];
						if (g.IntersectingRectangles.Count > 0) {
							keepRemoving = true;

							Gib toRemove = g.IntersectingRectangles[0];
							RemoveGibReference(toRemove);

							break;
						}
					}
				}
			}
		}

		//remove all references of a gib.
		private void RemoveGibReference(Gib toRemove) {
			// Removes the gib itself and drops it from every other gib's overlap list, so the
			// counts checked in the loop above stay consistent.
			for (int i = GibsInScreenshot.Count - 1; i >= 0; i--) {
				Gib gib = GibsInScreenshot[i];
				if (gib == toRemove) {
					GibsInScreenshot.RemoveAt(i); //remove actual entry
				} else {
					gib.IntersectingRectangles.Remove(toRemove); //remove cross reference of entry.
				}
			}
		}
	}

	class Gib 
	{
		public long Id;
		public DeathAnimation? Type;
		public SharedTextures? Texture; 
		public Player Owner;
		public GameObject GibObject;

		public Vector2 DeltaPosition;
		public List<Gib> IntersectingRectangles;

		public string GetDescription() {
			// Gibs without an owner get no caption; death-animation text takes precedence over
			// organ text, and an empty result marks the gib for removal when trimming.
			if (Owner != null) {
				if (Type != null) {
					if (DeathAnimationToString().Length > 0) {
						return DeathAnimationToString();
					}
				}
				if (Texture != null) {
					if (SharedTextureToString().Length > 0) {
						return SharedTextureToString();
					}
				}
			}
			return string.Empty;
		}

		private string DeathAnimationToString() {
			if (Type == DeathAnimation.SPLIT) {
				return "Half of " + Owner.PlayerName;
			}
			if (Type == DeathAnimation.ELECTRECUTE) {
				return Owner.PlayerName + "'s Ashes";
			}
			if (Type == DeathAnimation.EXPLODE) {
				return Owner.PlayerName + "'s Ghost";
			}
			if (Type == DeathAnimation.ANVIL) {
				return "Here lies " + Owner.PlayerName;
			}
			return string.Empty;
		}

		private string SharedTextureToString() {
			// Matches the enum value's name by substring, so any texture whose name contains one
			// of these organ words gets the "Part of" caption.
			string groupName = Texture.ToString();
			if (groupName.Contains("Bone")) {
				return "Part of " + Owner.PlayerName;
			}
			if (groupName.Contains("Heart")) {
				return "Part of " + Owner.PlayerName;
			}
			if (groupName.Contains("Brain")) {
				return "Part of " + Owner.PlayerName;
			}
			if (groupName.Contains("Eye")) {
				return "Part of " + Owner.PlayerName;
			}
			if (groupName.Contains("Kidney")) {
				return "Part of " + Owner.PlayerName;
			}
			if (groupName.Contains("Liver")) {
				return "Part of " + Owner.PlayerName;
			}
			if (groupName.Contains("Lung")) {
				return "Part of " + Owner.PlayerName;
			}
			if (groupName.Contains("Stomach")) {
				return "Part of " + Owner.PlayerName;
			}
			return string.Empty;
		}
	}
}
