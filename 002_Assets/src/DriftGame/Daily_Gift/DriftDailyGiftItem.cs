/*
 * Extends the shared daily gift row. After the base setup it tints the day bullet with the today
 * colour on the current day. For a secret gift reward it shows the secret-ball object in place of
 * the currency text.
 */
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class DriftDailyGiftItem : DailyGiftItem
{
    [SerializeField] private Image _dayBulletBackground;
    [SerializeField] private GameObject _secretBallz;
    [SerializeField] private Color _todayColor = Color.green;
    
    public override void SetParameters(int day, DailyGiftReward reward, bool isToday)
    {
        base.SetParameters(day, reward, isToday);
        if (isToday)
        {
            _dayBulletBackground.color = _todayColor;
        }

        var secretGiftReward = reward as SGSecretGiftReward;
        if (secretGiftReward != null)
        {
            _secretBallz.SetActive(true);
            _currencyText.gameObject.SetActive(false);
        }
    }
}
