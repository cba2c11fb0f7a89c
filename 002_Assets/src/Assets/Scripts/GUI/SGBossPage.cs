using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The boss collection: every boss of the modes, the beaten ones shown, the others as silhouettes.
    /// Clicking one selects it and enters the BossSelect mode, where StageStaging shows it big. The page itself is in
    /// that mode (its modeId): focusing it shows the boss selected before, or the first one.
    /// </summary>
    public class SGBossPage : Page
    {
        public static BossStageDatas _currentSelectedBoss;

        [SerializeField] private SGSimpleBossDisplayer _bossItemPrefab;
        [SerializeField] private Transform _bossItemsContainer;

        private List<SGSimpleBossDisplayer> _bossItems = new List<SGSimpleBossDisplayer>();

        protected override void OnFocused()
        {
            List<BossStageDatas> bosses = BossManager.instance.GetListBossesAfterAnalyseBeaten();

            for (int i = _bossItems.Count; i < bosses.Count; i++)
            {
                _bossItems.Add(Instantiate(_bossItemPrefab, _bossItemsContainer));
            }

            for (int i = 0; i < bosses.Count; i++)
            {
                _bossItems[i].SetBoss(bosses[i], OnBossClicked);
            }

            // The page's mode shows the selected boss: the one chosen before (with its data of now), else the first.
            BossStageDatas selected = _currentSelectedBoss;
            _currentSelectedBoss = bosses.Find(boss => selected != null && boss.stageBoss == selected.stageBoss);
            if (_currentSelectedBoss == null && bosses.Count > 0)
            {
                _currentSelectedBoss = bosses[0];
            }
        }

        private void OnBossClicked(BossStageDatas boss, Transform bossItem)
        {
            _currentSelectedBoss = boss;
            MainProcess.instance.SetMode((int)CoreMode.BossSelect);
        }
    }
}
