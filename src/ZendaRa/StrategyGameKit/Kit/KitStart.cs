using System;
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// FightScene_Test's start of the kit: once FightSceneManager.Start has made the framework, the
    /// loader takes the stage and makes the main player; each stage entered (Init, Reset) spawns the
    /// stage's opponents from its unit list (endless rounds come from CharacterLoader.CallOpponent).
    /// </summary>
    public class KitStart : MonoBehaviour
    {
        void Start()
        {
            CharacterLoader.Instance.Init(GunBloodGameData.Instance.currentStageId);
            CharacterLoader.Instance.GeneratePlayer(FightSceneManager.Instance.PointConfig.MainPlayerPosition);
            FightSceneManager.Instance.StageEnter += CallOpponent;
        }

        void CallOpponent(object sender, EventArgs e)
        {
            if (GunBloodGameData.Instance.currentGameMode == GameMode.Endless)
            {
                return;
            }
            foreach (CharacterUnit unit in GameDataUtil.GetOpponentUnitList_Loop(GunBloodGameData.Instance.currentStageId))
            {
                CharacterData cd = GameDataUtil.MonsterData2CharacterData(GameData.Instance.monsterDataDictionary[GameData.Instance.nPCDataDictionary[unit.Id].characterId]);
                cd.npcData = GameData.Instance.nPCDataDictionary[unit.Id];
                CharacterLoader.Instance.GenerateOneUnit(cd, TeamType.Opponent, unit.bornConfig);
            }
        }
    }
}
