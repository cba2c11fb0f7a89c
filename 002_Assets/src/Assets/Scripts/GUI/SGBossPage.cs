using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The boss collection: every boss of the modes, the beaten ones shown, the others as silhouettes.
    /// Clicking one selects it and enters the BossSelect mode, where StageStaging shows it big.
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
        }

        private void OnBossClicked(BossStageDatas boss, Transform bossItem)
        {
            _currentSelectedBoss = boss;
            MainProcess.instance.SetMode((int)CoreMode.BossSelect);
        }
    }
}
