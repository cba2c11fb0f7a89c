/*
 * Shows the player's level, the XP gained within that level, and a fill ratio, all computed from
 * one total XP through ProgressionManager's level thresholds. Display is the only method that
 * writes the widgets. It also stores the last total shown, so XpIncrementedCoroutine can animate
 * from that total to a new one, and the level changes as the total crosses each threshold.
 * LevelUpCoroutine does nothing while that animation runs and leaves the level change to it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    // The player's level and the XP gained in it.
    public class PlayerXPBar : MonoBehaviour
    {
        [SerializeField] private Image _fill;
        [SerializeField] private Text _levelText;
        [SerializeField] private Text _xpText;

        private int _displayedXp;
        private bool _isXpIncrementedCoroutineActive;

        private void Start()
        {
            Refresh();
        }

        public void Refresh()
        {
            Display(ProgressionManager.instance.GetXP());
        }

        public bool isXpincrementedCoroutineActive()
        {
            return _isXpIncrementedCoroutineActive;
        }

        // Fills the bar up to newXp, passing the levels on the way.
        public IEnumerator XpIncrementedCoroutine(float duration, int newXp)
        {
            _isXpIncrementedCoroutineActive = true;
            int startXp = _displayedXp;

            // Each frame t grows by that frame's share of duration, so the loop ends after about
            // duration seconds and Display(newXp) lands exactly on the target.
            for (float t = 0f; t < 1f; t += Time.deltaTime / duration)
            {
                Display((int)Mathf.Lerp(startXp, newXp, t));
                yield return null;
            }

            Display(newXp);
            _isXpIncrementedCoroutineActive = false;
        }

        // Shows the level after previousLevel, xpInLevel into it; a running XP animation shows the level up itself.
        public IEnumerator LevelUpCoroutine(int xpInLevel, int previousLevel)
        {
            if (_isXpIncrementedCoroutineActive)
            {
                yield break;
            }

            Display(ProgressionManager.instance.GetXpForLevel(previousLevel + 1) + xpInLevel);
        }

        private void Display(int xp)
        {
            _displayedXp = xp;

            int level = ProgressionManager.instance.GetLevelFromXp(xp);
            int levelXp = ProgressionManager.instance.GetXpForLevel(level);
            int nextLevelXp = ProgressionManager.instance.GetXpForLevel(level + 1);

            _levelText.text = level.ToString();
            _xpText.text = string.Format("{0}/{1}", xp - levelXp, nextLevelXp - levelXp);
            // Example: with thresholds of 100 and 250 and a total of 160, the text reads 60/150
            // and the fill is 0.4.
            _fill.fillAmount = (float)(xp - levelXp) / (nextLevelXp - levelXp);
        }
    }
}
