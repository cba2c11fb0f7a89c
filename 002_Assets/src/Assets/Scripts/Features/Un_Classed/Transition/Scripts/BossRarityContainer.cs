/*
 * Pairs a boss rarity with the transform that holds that boss.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
    public class BossRarityContainer : MonoBehaviour
    {
        [SerializeField] public SkinRarity bossRarity;
        [SerializeField] public Transform _bossContainer;
    }
}
