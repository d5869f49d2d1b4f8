/*
 * Holds the player's arena state and classifies the active run through
 * ArenaRunModel.HasRemainingRaces; ToString serializes every public field to compact JSON.
 */
using System.Security.Cryptography;
using com.syvefen.fra.config;
using com.syvefen.fra.model;
using Newtonsoft.Json;

namespace com.syvefen.fra.model
{
    public class ArenaStateData
    {
		public int RemainingFreeRunsThisCycle;

		public ArenaRunModel ActiveArenaRun;

		public long NumberOfArenaRunsStarted;

	    public System.Collections.Generic.List<string> ArenaSet = new System.Collections.Generic.List<string>();

		public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        /// <summary>
        /// A null run counts as neither claimable nor active; otherwise exactly one of this method
        /// and HasActiveArenaRun returns true, so a finished run is claimable.
        /// </summary>
        public bool HasClaimableActiveArenaRun()
        {
	        if (ActiveArenaRun == null)
	        {
		        return false;
	        }
            return !ActiveArenaRun.HasRemainingRaces();
        }

        public bool HasActiveArenaRun()
        {
	        if (ActiveArenaRun == null)
	        {
		        return false;
	        }
	        return ActiveArenaRun.HasRemainingRaces();
        }
    }


}
