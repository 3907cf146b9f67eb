/*
 * Client-side record of a user. SetSettings fills the profile and the balance from a server
 * settings frame, and the ad methods add or remove one rewarded bonus on top of that balance.
 * SaveTrialUserScore keeps a guest's last game id and score.
 */
using System;

[Serializable]
public class User
{
    public string username;
    public bool isTrialUser;

    public string firstName;
    public string lastName;
    public string email;
    public string phoneNumber;
    /// <summary>
    /// A float here, while Settings.balance is an int that SetSettings converts on assignment.
    /// </summary>
    public float startingBalance;

    public bool phoneConfirmed;
    public bool emailConfirmed;
    public bool facebookConnected;
    public double hoursTillEmailResend;

    public bool firstNameFromFacebook;
    public bool lastNameFromFacebook;
    public bool emailFromFacebook;

    // The last round a guest played, carried over when the guest registers.
    public int trialUserLastGameId;
    public float trialUserLastScore;

    /// <summary>
    /// True while Config.rewardedAdBalance is counted in startingBalance; it keeps the bonus from
    /// being added or removed twice.
    /// </summary>
    private bool hasBalanceForAd;

    public User(string username, bool isTrialUser)
    {
        this.username = username;
        this.isTrialUser = isTrialUser;
    }

    /// <summary>
    /// The server's balance replaces the starting balance, so any ad bonus has to be added again.
    /// </summary>
    public void SetSettings(Settings settings)
    {
        this.firstName = settings.fname;
        this.lastName = settings.lname;
        this.email = settings.email;
        this.phoneNumber = settings.phone;
        this.startingBalance = settings.balance;
        // The flag must be cleared here as well, or RemoveBalanceForAd would later subtract a
        // bonus that the new balance never contained.
        this.hasBalanceForAd = false;
        this.phoneConfirmed = settings.phone_confirmed;
        this.emailConfirmed = settings.email_confirmed;
        this.facebookConnected = settings.fb_connected;
        this.hoursTillEmailResend = settings.hours_till_email_resend;
        this.firstNameFromFacebook = settings.fname_fb;
        this.lastNameFromFacebook = settings.lname_fb;
        this.emailFromFacebook = settings.email_fb;
    }

    public void AddBalanceForAd()
    {
        // Repeated calls add the bonus only once: with a balance of 10000 and a bonus of, say,
        // 500, two calls give 10500, not 11000.
        if (!this.hasBalanceForAd)
        {
            this.startingBalance += Config.rewardedAdBalance;
            this.hasBalanceForAd = true;
        }
    }

    public void RemoveBalanceForAd()
    {
        if (this.hasBalanceForAd)
        {
            this.startingBalance -= Config.rewardedAdBalance;
            this.hasBalanceForAd = false;
        }
    }

    public bool IsAllDataFilled()
    {
        // Only null or empty strings count as missing; a value made only of spaces passes.
        return !string.IsNullOrEmpty(this.firstName) && !string.IsNullOrEmpty(this.lastName)
            && !string.IsNullOrEmpty(this.email) && !string.IsNullOrEmpty(this.phoneNumber);
    }

    public void SaveTrialUserScore(int gameId, float score)
    {
        this.trialUserLastGameId = gameId;
        this.trialUserLastScore = score;
    }
}
