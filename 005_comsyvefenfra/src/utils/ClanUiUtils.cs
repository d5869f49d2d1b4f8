/*
 * Static helpers for clan UI that fill league-category count labels and format a rate as a short
 * decimal string.
 */
namespace com.syvefen.fra.utils
{
	using System;
	using System.Collections.Generic;
	using com.syvefen.fra.model;
	using UnityEngine;
	using UnityEngine.UI;

	public class ClanUiUtils
	{
		public ClanUiUtils ()
		{
		}

        public static void UpdateLeagueDistributionLabels(Text[] labels, Dictionary<League, int> leagueDistribution)
        {
            var leagueCategories = LeagueModel.GetLeagueCategoryDistribution(leagueDistribution);

            for (int index = 0; index < labels.Length; index++)
            {
                // The label index is cast to LeagueCategory, so labels must be ordered like that
                // enum; categories missing from the distribution show 0 in grey, and each label's
                // parent must carry an Image.
                var leagueCategory = (LeagueCategory) index;

                if (leagueCategories.ContainsKey(leagueCategory))
                {
                    var count = leagueCategories[leagueCategory];
                    labels[index].text = count.ToString();
                    labels[index].color = Color.white;
                    labels[index].transform.parent.GetComponent<Image>().color = Color.white;
                }
                else
                {
                    labels[index].text = "0";
                    labels[index].color = Color.grey;
                    labels[index].transform.parent.GetComponent<Image>().color = Color.grey;
                }
            }
        }

	    public static string GetPercentageString(float baseRate) {
	        String newBaseRateOutput;

	        if (baseRate >= 1) {
	            newBaseRateOutput = baseRate.ToString("#.##");
	        }
	        else if(baseRate > 0) {
	            // The #.## format drops the leading zero below 1, so one is prepended: 0.68
	            // becomes ".68" and then "0.68"; zero and negative rates give "0".
	            newBaseRateOutput = "0" + baseRate.ToString("#.##");
	        }
	        else {
	            newBaseRateOutput = "0";
	        }

	        return newBaseRateOutput; // example "1.2", "0.68", "0" and "0.05"
        }
	}
}
