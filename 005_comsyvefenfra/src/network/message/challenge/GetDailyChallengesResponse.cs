/*
 * Stores the server's daily challenges and the seconds until the next unlock. These are the same
 * three updates that the claim and toss daily challenge responses make.
 */
using System;
using com.syvefen.core.network.json;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.network.message.challenge
{
	public class GetDailyChallengesResponse : Response
	{
		[JsonProperty("a")]
		public DailyChallenges DailyChallenges;
		
		[JsonProperty("b")]
		public long SecondsToNextDailyChallengeUnlock;
		
		public GetDailyChallengesResponse() : base()
		{
			//  De-serialised
		}

		public override void Execute()
		{
			Storage.Instance.DailyChallengeState.DailyChallenges = DailyChallenges;
			// Recording UtcNow here anchors the countdown to the moment this response was applied.
			Storage.Instance.DailyChallengeState.UnlockTimeSampledAt = DateTime.UtcNow;
			Storage.Instance.DailyChallengeState.SecondsUntilNextUnlock = SecondsToNextDailyChallengeUnlock;
		}
	}
}
