/*
 * Carries the level number, its full definition and status, and the boosters chosen before play
 * into scene setup.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneDex.Bubble.Level;
using SolneDex.Bubble.Data;

namespace SolneDex.Bubble
{
    public class GamPlaySettings : SceneSettings
    {
        public int m_levelName;
        public LevelItemFullDefinition m_levelDefinition;

        public LevelItemStatus m_levelStatus;

        public List<SaleItemInfo.Item> m_preGameBooster = new List<SaleItemInfo.Item>();
    }
}
