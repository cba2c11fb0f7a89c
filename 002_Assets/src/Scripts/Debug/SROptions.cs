/*
 * Exposes debug actions and one settable property, grouped by Category attributes, that mostly
 * call into singleton game managers to reset saves, grant currency or achievements, toggle
 * subscription and boss state, schedule test notifications, switch the static bullet collision
 * mode or hide scene objects. A single instance is created when the class loads and is reached
 * through Current, which is also where PropertyChanged subscribers attach. The nested attribute
 * classes only store the values passed to their constructors and enforce nothing here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SROptions
{
    /// <summary>
    /// Created once when the class is initialised and never replaced, so every caller of Current
    /// shares this object and its PropertyChanged subscribers.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    [Category("Ads")]
    public void IronSourceMediationTest()
    {
        IronSource.Agent.validateIntegration();
    }
    
    [Category("Debug")]
    public void DeleteSave()
    {
        // The order matters: progression JSON is cleared, then all PlayerPrefs are wiped, then the
        // app quits, so the next launch reads empty saved data instead of continuing with values
        // still held in memory. Application.Quit does nothing in the editor.
        ProgressionManager.instance.ClearJSON();
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }
    
    [Category("Debug")]
    public TORDATRA.TelbetorStarterKit.InApp.SimulationMode iapSimulationMode
    {
        // Reads and writes the static IapManager.simulationMode directly, so nothing is stored on
        // this object and the change affects the whole process.
        get { return TORDATRA.TelbetorStarterKit.InApp.IapManager.simulationMode; }
        set { TORDATRA.TelbetorStarterKit.InApp.IapManager.simulationMode = value; }
    }

    [Category("Debug")]
    public void SetShrinkingFortuneWheelAvailable()
    {
    }

    [Category("Debug")]
    public void SetMultipliableFortuneWheelAvailableNextBoss()
    {
    }

    [Category("Debug")]
    public void BossEveryStage()
    {
    }

    [Category("Debug")]
    public void OnlySecretBosses()
    {
    }

    [Category("Debug")]
    public void UnlockAllSkins()
    {
        SkinManager.instance.UnlockAll();
    }

    [Category("Debug")]
    public void Add100Xp()
    {
    }

    [Category("Debug")]
    public void Add1000Xp()
    {
    }

    [Category("Debug")]
    public void Add10Xp()
    {
    }

    [Category("Debug")]
    public void UnlimitedCurrency()
    {
        // Adds a fixed 999999 on each call; calling it twice adds it twice.
        StatsManager.instance.AddCurrency(999999, false);
    }

    [Category("Debug")]
    public void SetHighScoreTo8000()
    {
        // UpdateBestScore runs last so it sees the 8000 just set as the current score; the
        // achievement is given the same value.
        StatsManager.instance.SetScore(8000);
        ProgressionManager.instance.SetAchievementProgression("Highscore",8000);
        StatsManager.instance.UpdateBestScore();
    }

    [Category("Debug")]
    public void SetLastConnectionSubscriptionToYesterday()
    {
        // The date is stored as day-of-year plus year; on day 150 this writes 149 together with
        // the current year.
        PlayerPrefs.SetInt("last_subscription_reward", DateTime.Now.DayOfYear - 1);
        PlayerPrefs.SetInt("year_subscription_reward", DateTime.Now.Year);
    }
    

    
    [Category("Debug")]
    public void SetDayOffsetMission()
    {
    }


    [Category("Debug")]
    public void IncrementAllAchievements()
    {
        // Walks every entry in the achievement array and increments each one by 999999.
        for (int i = 0; i < ProgressionManager.instance.Data.Achievements.Length; i++)
        {
            ProgressionManager.instance.IncrementAchievement(ProgressionManager.instance.Data.Achievements[i], 999999);
        }
    }

    
    [Category("Debug")]
    public void SetBossesAsFought()
    {
        // Passing true marks all bosses as beaten; SetBossesAsNotFought passes false to reverse
        // it.
        BossManager.instance.DEBUG_SetAllBossesAsBeaten(true);
    }

    [Category("Debug")]
    public void SetBossesAsNotFought()
    {
        BossManager.instance.DEBUG_SetAllBossesAsBeaten(false);
    }

    [Category("Debug")]
    public void SubscribePlayer()
    {
        // Calls the subscription item's check handler directly with true; UnsubscribePlayer uses
        // the same entry point with false.
        ShopManager.instance.Debug_GetSubscriptionItem().OnCheckSubscription(true);
    }

    [Category("Debug")]
    public void UnsubscribePlayer()
    {
        ShopManager.instance.Debug_GetSubscriptionItem().OnCheckSubscription(false);
    }

    [Category("Notification")]
    public void ScheduleSimple()
    {
        // Schedules a notification 5 seconds from now and logs the id that Send returns.
        var id = NotificationManager.Send(
            TimeSpan.FromSeconds(5),
            "Simple notification",
            "Customize icon and color",
            new Color(1, 0.3f, 0.15f),
            false,
            new List<int>());

        Debug.Log(id);
    }

    [Category("Notification")]
    public void ScheduleNormal()
    {
        // Same call as ScheduleSimple except for the colour and the boolean argument, which is
        // true here.
        var id = NotificationManager.Send(
            TimeSpan.FromSeconds(5),
            "Notification",
            "Notification with app icon",
            new Color(0, 0.6f, 1),
            true,
            new List<int>());

        Debug.Log(id);
    }

    [Category("Notification")]
    public void ScheduleCustom()
    {
        // The id is drawn from 0 up to int.MaxValue - 1, because the integer Random.Range excludes
        // its upper bound.
        var notificationParams = new NotificationParams
        {
            Id = UnityEngine.Random.Range(0, int.MaxValue),
            Delay = TimeSpan.FromSeconds(5),
            Title = "Custom notification",
            Message = "Message",
            Ticker = "Ticker",
            Sound = true,
            Vibrate = true,
            Light = true,
            SmallIconColor = new Color(0, 0.5f, 0),
            LargeIcon = "app_icon"
        };

        var id = NotificationManager.SendCustom(notificationParams);

        Debug.Log(id);
    }

    [Category("Notification")]
    public void CancelAll()
    {
        NotificationManager.CancelAllNotifications();
    }

    [Category("Bullet")]
    public void SetBulletBasicStuck()
    {
        // SetCollisionType is static on Bullet, so each of these four actions switches the mode
        // for all bullets, not just one.
        Bullet.SetCollisionType(Bullet.CollisionType.BASIC);
    }

    [Category("Bullet")]
    public void SetBulletBounce()
    {
        Bullet.SetCollisionType(Bullet.CollisionType.BOUNCING);
    }

    [Category("Bullet")]
    public void SetBulletCenterOfTarget()
    {
        Bullet.SetCollisionType(Bullet.CollisionType.CENTER);
    }

    [Category("Bullet")]
    public void SetBulletRotationToCenter()
    {
        Bullet.SetCollisionType(Bullet.CollisionType.ROTATION);
    }

    [Category("Tests")]
    public void RemoveAllAnimators()
    {
        // FindObjectsOfType returns only active objects, and the animators are disabled rather
        // than removed, so re-enabling them restores them.
        var animators = UnityEngine.Object.FindObjectsOfType<Animator>();
        foreach (var animator in animators)
        {
            animator.enabled = false;
        }
    }

    [Category("Tests")]
    public void RemoveUI()
    {
        // GameObject.Find matches only active objects, so after the first call hides the object,
        // later calls find nothing and the null check makes them no-ops. The Remove methods below
        // follow the same pattern.
        var go = GameObject.Find("ViewController");
        if(go != null)
        go.SetActive(false);
    }

    [Category("Tests")]
    public void RemoveFever()
    {
        var go = GameObject.Find("FeverBlade3");
        if(go != null)
        go.SetActive(false);
    }

    [Category("Tests")]
    public void RemoveCamera1()
    {
        var go = GameObject.Find("BackgroundCamera");
        if(go != null)
        go.SetActive(false);
    }

    [Category("Tests")]
    public void RemoveCamera2()
    {
        var go = GameObject.Find("GunCamera");
        if(go != null)
        go.SetActive(false);
    }

    [Category("Tests")]
    public void RemoveCamera3()
    {
        var go = GameObject.Find("MainCamera");
        if(go != null)
        go.SetActive(false);
    }

    [Category("Tests")]
    public void RemoveCamera4()
    {
        var go = GameObject.Find("ViewCamera");
        if(go != null)
        go.SetActive(false);
    }



    /// <summary>
    /// Only records the min and max passed in; nothing in this class checks a property against
    /// them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    /// <summary>
    /// Unlike the two attributes above, this one and DisplayNameAttribute may be placed on methods
    /// as well as properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    public static SROptions Current
    {
        get { return _current; }
    }
    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged with this instance and the property name; with no subscribers, the
    /// null check turns the call into a no-op.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }
}
