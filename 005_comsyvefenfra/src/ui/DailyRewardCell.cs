/*
 * Shows the daily login reward cell. DailyCell supplies a default never-ready state and a debug
 * string. On Awake, DailyRewardCell reads the player account to decide whether today's reward is
 * claimed. It then sets the countdown, the claimed look and the reward icon.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using com.syvefen.fra.model;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.ui
{
public class DailyCell : MonoBehaviour
{
    public long CellTime;
    
    public virtual bool IsReadyToClaim()
    {
        return false;
    }

    public virtual float GetProgress()
    {
        return 0;
    }

    public override string ToString()
    {
        return String.Format("C: {0}, P: {1}, T: {2}", IsReadyToClaim(), GetProgress(), CellTime);
    }
}

public class DailyRewardCell : DailyCell {

    public Sprite CoinsSprite;
    public Sprite SpinsSprite;
    
    public Text Header;
    public Text OpenDescription;
    public Text ClosedDescription;

    public TimerText TimerText;
    public GameObject ClaimButton;

    public Image ChallengeIcon;

    public Color OpenTextColor;
    public Color ClosedTextColor;
    
    int _day;
    bool _claimed;
    bool _expanded;
    
    void Awake()
    {
        CheckClaimed();
    }

    /// <summary>
    /// A pending login with Claimed equal to 0 leaves the cell open on the current streak day.
    /// Anything else, including a missing login record, counts as claimed and resets the day to 1.
    /// </summary>
    void CheckClaimed()
    {
        var playerAccount = Storage.Instance.PlayerAccount;

        var consecLogin = playerAccount.CurrentConsecutiveLogin;
        if(consecLogin != null && consecLogin.Claimed == 0)
        {
            _claimed = false;
            _day = playerAccount.ConsecutiveLoginCount;
        }
        else
        {
            _claimed = true;
            _day = 1;
        }
        
        if(_claimed)
        {
            // Seconds from now until the next unlock, truncated to a whole number; a past unlock
            // time gives a negative value.
            SetTime((long)(playerAccount.NextConsecutiveLoginUnlockAt - System.DateTime.UtcNow).TotalSeconds);
            DisplayAsClaimed();
        }
        
        UpdateIcon();
    }

    public override bool IsReadyToClaim()
    {
       return !_claimed;
    }

    public void SetTime(long time)
    {
        CellTime = time;
        TimerText.SetSecondsRemaining(time);
    }

    private void UpdateIcon()
    {
        // Days 5 and beyond show the spins icon, so day 4 shows coins and day 5 shows spins.
        if(_day >= 5)
        {
            ChallengeIcon.sprite = SpinsSprite;
        }
        else
        {
            ChallengeIcon.sprite = CoinsSprite;
        }
    }

    /// <summary>
    /// Hides the claim button and open text, then shows the closed text with the header in the
    /// closed color.
    /// </summary>
    private void DisplayAsClaimed()
    {
        ClaimButton.SetActive(false);
        OpenDescription.gameObject.SetActive(false);

        Header.color = ClosedTextColor;
        ClosedDescription.gameObject.SetActive(true);
    }
}
}
