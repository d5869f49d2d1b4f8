/*
 * Fills a compact player card from values passed in rather than from the stored account: name,
 * clan, level coloured by prestige, league badge and name, player icon and prestige icon. SetInfo
 * does nothing when nameText is unassigned, and its leagueBadge list parameter is not read.
 */
using System.Collections.Generic;
using com.syvefen.fra.config;
using com.syvefen.fra.utils;
using UnityEngine;
using UnityEngine.UI;

namespace com.syvefen.fra.scenes
{
public class PlayerInfoLiteHandler : MonoBehaviour
{
    //we need a reference to the spreiteMapper from editor
    public SpriteMapper SpriteMapper;

    public Text nameText;
    public Text clanNameText;
    public Text levelText;
    public Text leagueText;
    public Image LeagueBadge;
    public Image Prestige;
    public Image PlayerIcon;

    void Awake()
    {
    }

    public void SetInfo(string name, string clanName, List<int> leagueBadge, int lvl, int league, int icon, int prestige)
    {
        // Only nameText is checked; once it is present, every other referenced field is assumed to
        // be assigned.
        if (!this.nameText)
        {
            return;
        }

        this.nameText.text = name;

        this.clanNameText.text = clanName;

        this.levelText.text = string.Empty + lvl;
        this.levelText.color = this.SpriteMapper.GetPrestigeTextColors(prestige);

        this.LeagueBadge.sprite = this.SpriteMapper.GetLeagueBadge(league);

        // The league's display name comes from the award config entry for that id, coloured like
        // its numeral.
        this.leagueText.text = Config.Instance.AwardConfig.GetLeagueForId(league).Name;
        this.leagueText.color = this.SpriteMapper.GetRomanNumeralColor(league);

        Sprite playerIconSprite = this.SpriteMapper.GetPlayerIcon(icon);
        this.PlayerIcon.sprite = playerIconSprite;

        this.Prestige.sprite = this.SpriteMapper.GetPrestigeIcon(prestige);
    }
}
}
