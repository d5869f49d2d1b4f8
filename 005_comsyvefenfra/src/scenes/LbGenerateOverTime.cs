/*
 * Supports the ranking list with three pieces: a data holder for cached ranking results, a pair of
 * reusable details panels handed out in turn, and a helper that spawns list rows one per frame
 * before passing the source data to a completion callback.
 */
using com.syvefen.fra.ui;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.scenes
{
	public class CachedRankingResult
	{
		public DateTime ReceivedAt;
		public GameObject ListElement;
		public object RankedData;
		public object RankedDetailsData;
		public MonoBehaviour Element;
	}

	public class ReusableDetails
	{
		private bool _useA;
		private RankedDetails _detailsA;
		private RankedDetails _detailsB;
		public GameObject PrefabToUse;

		/// <summary>
		/// Alternates between two lazily created instances, starting with B, so successive calls
		/// return B, A, B, A.
		/// </summary>
		public RankedDetails GetNextDetails()
		{
			RankedDetails returnDetails;
			if (_useA)
			{
				if (_detailsA == null)
				{
					_detailsA = UnityEngine.Object.Instantiate(PrefabToUse).GetComponent<RankedDetails>();
				}
				returnDetails = _detailsA;
			}
			else
			{
				if (_detailsB == null)
				{
					_detailsB = UnityEngine.Object.Instantiate(PrefabToUse).GetComponent<RankedDetails>();
				}
				returnDetails = _detailsB;
			}
			_useA = !_useA;

			return returnDetails;
		}
	}

	class GenerateListOverTime
	{
		private int FrameCounter;
		private int FramesBetweenSpawn = 1;
		/// <summary>
		/// Fixed number of rows to spawn. With FramesBetweenSpawn at 1, one row appears per Update,
		/// so fifty rows take fifty frames.
		/// </summary>
		private int ToGenerateTopPlayers = 50;
		bool Started = false;
		bool Done = false;
		public GameObject ElementPrefab;
		public IList ToPopulateFrom;
		public Transform ToPopulateTo;
		public Action<IList, Transform> OnComplete;
		public Image LoadingIcon;

		public void GenerateElementsThenSetRankedData()
		{
			Started = true;
			Done = false;
		}

		public bool NeedsToUpdate()
		{
			return Started && !Done;
		}

		public void Update()
		{

			if (ToGenerateTopPlayers > 0)
			{
				FrameCounter++;
				if (FrameCounter >= FramesBetweenSpawn)
				{
					FrameCounter = 0;

					ToGenerateTopPlayers--;
					var go = GameObject.Instantiate(ElementPrefab);
					// SetParent keeps world scale by default, so the local scale is reset to one
					// below.
					go.transform.SetParent(ToPopulateTo);

					Vector3 tempScale = go.transform.localScale;
					tempScale.x = 1f;
					tempScale.y = 1f;
					tempScale.z = 1f;
					go.transform.localScale = tempScale;
				}
				LoadingIcon.enabled = true;
				LoadingIcon.transform.Rotate(VectorUtils.SawbladeLoadingIconRotateDir * Time.deltaTime * -125);
			}
			else
			{
				// Completion waits until source data is assigned, then fires OnComplete once,
				// marks Done and hides the spinner.
				if (ToPopulateFrom != null)
				{
					OnComplete(ToPopulateFrom, ToPopulateTo);
					Done = true;
					LoadingIcon.enabled = false;
				}
			}
		}

		internal bool StartedGenerateHiddenElements()
		{
			return Started;
		}
	}
}
