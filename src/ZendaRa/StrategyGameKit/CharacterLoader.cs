/*
 * Spawns and tracks the characters of a fight. Init resets the team lists, reads the spawn Y
 * ranges from global data, and then either loads the stage's opponent lists and builds object
 * pools (Single) or prepares the first endless round (Endless). Reset repeats the list clearing
 * and endless setup without rebuilding pools. GenerateOneUnit is the spawn path every generator
 * here uses: it places a pooled or newly instantiated prefab, sets its layer, facing and team
 * list, initializes it as a Player or Monster, and gives it a running instance id. CallOpponent is
 * a coroutine that, in Endless mode, spawns the loop list twice per round, advances the round and
 * restarts itself until the game ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
	public class CharacterLoader : MonoBehaviour
	{

		/// <summary>
		/// 地面最外层角色层级
		/// </summary>
		[Header("地面最外层角色层级")]
		public int GroundSortingOrderMax = 4000;
		/// <summary>
		/// 地面最内层角色层级
		/// </summary>
		[Header("地面最内层角色层级")]
		public int GroundSortingOrderMin = 1000;
		/// <summary>
		/// 天空最外层角色层级
		/// </summary>
		[Header("天空最外层角色层级")]
		public int SkySortingOrderMax = 3500;
		/// <summary>
		/// 天空最内层角色层级
		/// </summary>
		[Header("天空最内层角色层级")]
		public int SkySortingOrderMin = 1500;

		/// <summary>
		/// Each range holds (min, max) Y for spawns that have no born config, chosen by the
		/// character's selfType.
		/// </summary>
		public Vector2 groundYRange;
		public Vector2 skyYRange;
		public Vector2 ceilingYRange;

		/// <summary>
		/// 角色位置列表
		/// </summary>
		public List<CharacterPosition> characterPositionList = new List<CharacterPosition>();

		/// <summary>
		/// 出战的敌人组
		/// </summary>
		public List<MulticharacterUnit> OpponentContainer_Pre { get; protected set; }
		/// <summary>
		/// 循环出战的敌人容器
		/// </summary>
		public List<CharacterUnit> OpponentContainer_Loop { get; protected set; }

		/// <summary>
		/// 队友列表
		/// </summary>
		public List<string> TeammateContainer { get; protected set; }


		/// <summary>
		/// Counts units spawned since Init; Reset does not clear it. Names use totalCount + 1, and
		/// then the incremented value becomes the InstanceId.
		/// </summary>
		private int totalCount;
		/// <summary>
		/// Set in Awake and nulled in OnDestroy, so it points at the most recently awakened loader.
		/// </summary>
		public static CharacterLoader Instance;

		/// <summary>
		/// Bounds of the random delay between teammate spawns in CallTeammate.
		/// </summary>
		private float bornGap_Min;
		private float bornGap_Max;
		/// <summary>
		/// Distinct character ids of the Pre opponents, rebuilt by CreateAllCharacterPool.
		/// </summary>
		HashSet<string> actors;

		#region 无尽模式相关

		public List<Character> OpponentTeamList { get; protected set; }
		public List<Character> PlayerTeamList { get; protected set; }

		/// <summary>
		/// Starts at -1, so the first InstallEnemy makes it 0. It is added to loop unit ids to pick
		/// each round's NPC entry.
		/// </summary>
		public int Endless_Round { get; set; }

		/// <summary>
		/// 无尽模式最大轮次
		/// </summary>
		private int Endlless_MaxLevel;
		/// <summary>
		/// Passes through the loop list in the current round. CallOpponent stops after two, and
		/// InstallEnemy resets it to 0.
		/// </summary>
		private int EndlessRepeatTimes;
		#endregion

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Other game modes only get the cleared lists and Y ranges. Global entries "100" to "105"
		/// supply the ground, sky and ceiling ranges.
		/// </summary>
		public void Init(string stageId)
		{
			this.stageId = stageId;
			PlayerTeamList = new List<Character>();
			OpponentTeamList = new List<Character>();
			TeammateContainer = new List<string>();
			totalCount = 0;

			var globalData = GameData.Instance.globalDataDictionary;

			groundYRange = new Vector2(globalData["100"].value, globalData["101"].value);
			skyYRange = new Vector2(globalData["102"].value, globalData["103"].value);
			ceilingYRange = new Vector2(globalData["104"].value, globalData["105"].value);
			monsterDataDictionary = GameData.Instance.monsterDataDictionary;
			npcDataDictionary = GameData.Instance.nPCDataDictionary;
			stageSaveHeap = GetComponent<StageSaveHeap>();

			// Single mode pools every character that the Pre list names before any spawn.
			if (GunBloodGameData.Instance.currentGameMode == GameMode.Single)
			{
				OpponentContainer_Pre = GameDataUtil.GetOpponentUnitList_Pre(stageId);
				OpponentContainer_Loop = GameDataUtil.GetOpponentUnitList_Loop(stageId);
				CreateAllCharacterPool();
			}

			if (GunBloodGameData.Instance.currentGameMode == GameMode.Endless)
			{
				Endless_Round = -1;
				// The cap is the global value minus one, so a value of 5 lets rounds run 0 to 4
				// and then stay at 4.
				Endlless_MaxLevel = (int)GameData.Instance.globalDataDictionary["111"].value - 1;
				InstallEnemy();
			}
		}

		/// <summary>
		/// Init must run first, since this clears lists that Init creates. The Y ranges and pools
		/// keep their earlier values.
		/// </summary>
		public void Reset(string stageId)
		{
			this.stageId = stageId;
			PlayerTeamList.Clear();
			OpponentTeamList.Clear();
			TeammateContainer.Clear();
			if (GunBloodGameData.Instance.currentGameMode == GameMode.Endless)
			{
				Endless_Round = -1;
				Endlless_MaxLevel = (int)GameData.Instance.globalDataDictionary["111"].value - 1;
				InstallEnemy();
			}
		}

		/// <summary>
		/// The id "Player" makes GenerateOneUnit instantiate from Resources instead of taking a
		/// pooled object.
		/// </summary>
		public Character GeneratePlayer(Vector3 position)
		{
			var cd = new CharacterData
			{
				Id = "Player",
				resourceFileName = "Player",
				selfType = CharacterType.Ground
			};
			return GenerateOneUnit(cd, TeamType.Player, new BornConfig(position));
		}

		private void ChangeSkin(GameObject obj, CharacterData characterData)
		{
			if (characterData == null)
			{
				Debugx.LogError("characterData = null, 换装失败");
				return;
			}

			var skeletonAnimations = obj.GetComponentsInChildren<SkeletonAnimation>();
			// The "999" branch touches only the first SkeletonAnimation and needs at least one.
			// With level above 0, an id of "Base" returns on the first iteration, so no skeleton
			// is reset. Otherwise "Base" keeps its skin but still has its pose reset.
			if (characterData.Id.Equals("999"))
			{
				skeletonAnimations[0].Skeleton.SetSkin("default");
				skeletonAnimations[0].Skeleton.SetSlotsToSetupPose();
				skeletonAnimations[0].AnimationState.Apply(skeletonAnimations[0].Skeleton);
			}
			else if (characterData.level > 0)
			{
				for (int i = 0; i < skeletonAnimations.Length; i++)
				{
					if (characterData.Id.Equals("Base"))
						return;
					skeletonAnimations[i].Skeleton.SetSkin("1");
					skeletonAnimations[i].Skeleton.SetSlotsToSetupPose();
					skeletonAnimations[i].AnimationState.Apply(skeletonAnimations[i].Skeleton);
				}
			}
			else
			{
				for (int i = 0; i < skeletonAnimations.Length; i++)
				{
					if (!characterData.Id.Equals("Base"))
						skeletonAnimations[i].Skeleton.SetSkin("1");
					skeletonAnimations[i].Skeleton.SetSlotsToSetupPose();
					skeletonAnimations[i].AnimationState.Apply(skeletonAnimations[i].Skeleton);
				}
			}
		}

		private void ChangeSkin(GameObject prefab, NPCData npcData)
		{
			if (npcData == null)
			{
				Debugx.LogError("npcData = null, 换装失败");
				return;
			}

			// Substring(0, 3) throws for ids shorter than three characters. A "999" prefix sets
			// only the first child's initial skin name instead of switching skins.
			if (npcData.Id.Substring(0, 3).Equals("999"))
			{
				prefab.GetComponentInChildren<SkeletonAnimation>().initialSkinName = "default";
			}
			else
			{
				var skeletonAnimations = prefab.GetComponentsInChildren<SkeletonAnimation>();
				for (int i = 0; i < skeletonAnimations.Length; i++)
				{
					skeletonAnimations[i].Skeleton.SetSkin(npcData.skinName);
					skeletonAnimations[i].Skeleton.SetSlotsToSetupPose();
					skeletonAnimations[i].AnimationState.Apply(skeletonAnimations[i].Skeleton);
				}
			}
		}

		private void ChangeSkinForPlayer(GameObject player)
		{
			// Takes the first equip id of profile "0" and uses that equip's first icon name as the
			// skin. The player must have a child named "Skeleton".
			var equipId = GameData.Instance.profileDictionary["0"].EquipId[0];
			var skeletonAnimation = player.transform.FindDeepChild("Skeleton").GetComponent<SkeletonAnimation>();
			skeletonAnimation.Skeleton.SetSkin(GameData.Instance.equipDataDictionary[equipId].iconName[0]);
			skeletonAnimation.Skeleton.SetSlotsToSetupPose();
			skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
		}

		public Character GenerateOneUnit(CharacterData characterData, TeamType teamType, BornConfig bornConfig = null)
		{
			GameObject prefab;
			// Pooled objects are requested with the Character type; the player is instantiated
			// fresh each time.
			if (!characterData.Id.Equals("Player"))
			{
				prefab = ResourceManager.Instance.GetObjectFromPool("Prefab/Character/" + characterData.resourceFileName, true, 4, typeof(Character), false);
			}
			else
			{
				prefab = Instantiate<GameObject>(Resources.Load("Prefab/Character/" + characterData.resourceFileName) as GameObject);
			}
			prefab.SetActive(true);
			Character current = prefab.GetComponent<Character>();
			// The player team spawns at TeammateBornPositionX on the Player layer, facing right.
			// Opponents spawn at EnemyBornPositionX on the Enemy layer. In both, a born config
			// position replaces the random Y from the range for selfType.
			if (teamType == TeamType.Player)
			{
				switch (characterData.selfType)
				{
					case CharacterType.Ground:
						if (bornConfig != null)
						{
							prefab.transform.position = bornConfig.BornPosition;
						}
						else
						{
							prefab.transform.position = new Vector3(FightSceneManager.Instance.PointConfig.TeammateBornPositionX, ExtensionMethods.GetRandomValue(groundYRange));
						}
						prefab.name = "Player" + characterData.name + " - No." + (totalCount + 1);
						break;
					case CharacterType.Sky:

						if (bornConfig != null)
						{
							prefab.transform.position = bornConfig.BornPosition;
						}
						else
						{
							prefab.transform.position = new Vector3(FightSceneManager.Instance.PointConfig.TeammateBornPositionX, ExtensionMethods.GetRandomValue(skyYRange));
						}
						prefab.name = "Player" + characterData.name + " - No." + (totalCount + 1);
						break;
					case CharacterType.Ceiling:

						if (bornConfig != null)
						{
							prefab.transform.position = bornConfig.BornPosition;
						}
						else
						{
							prefab.transform.position = new Vector3(FightSceneManager.Instance.PointConfig.TeammateBornPositionX, ExtensionMethods.GetRandomValue(ceilingYRange));
						}
						prefab.name = "Player" + characterData.name + " - No." + (totalCount + 1);
						break;
				}
				prefab.layer = Layer.Player;
				current.FacingDirection = 1;
			}
			else
			{
				// Every opponent prefab must carry a DismembermentController.
				prefab.GetComponent<DismembermentController>().ResetSquirtBlood();
				switch (characterData.selfType)
				{
					case CharacterType.Ground:

						if (bornConfig != null)
						{
							prefab.transform.position = bornConfig.BornPosition;
						}
						else
						{
							prefab.transform.position = new Vector3(FightSceneManager.Instance.PointConfig.EnemyBornPositionX, ExtensionMethods.GetRandomValue(groundYRange));
						}
						prefab.name = "Enemy" + characterData.name + " - No." + (totalCount + 1);
						break;
					case CharacterType.Sky:

						if (bornConfig != null)
						{
							prefab.transform.position = bornConfig.BornPosition;
						}
						else
						{
							prefab.transform.position = new Vector3(FightSceneManager.Instance.PointConfig.EnemyBornPositionX, ExtensionMethods.GetRandomValue(skyYRange));
						}
						prefab.name = "Enemy" + characterData.name + " - No." + (totalCount + 1);
						break;
					case CharacterType.Ceiling:

						if (bornConfig != null)
						{
							prefab.transform.position = bornConfig.BornPosition;

						}
						else
						{
							prefab.transform.position = new Vector3(FightSceneManager.Instance.PointConfig.EnemyBornPositionX, ExtensionMethods.GetRandomValue(ceilingYRange));
						}
						prefab.name = "Enemy" + characterData.name + " - No." + (totalCount + 1);
						break;
				}
				prefab.layer = Layer.Enemy;

				// Opponents at x of 16 or less face right (+1); beyond that they face left, so x =
				// 20 gives -1.
				if (prefab.transform.position.x <= 16)
				{
					current.FacingDirection = 1;
				}
				else
				{
					current.FacingDirection = -1;
				}
			}
			// Records the final placed position, whether it came from the config or the random
			// range.
			current.BornPosition = prefab.transform.position;
			// Only Player and Opponent team types are added to a team list.
			if (teamType == TeamType.Player)
				PlayerTeamList.Add(current);
			if (teamType == TeamType.Opponent)
				OpponentTeamList.Add(current);

			// Players get Init without a standing line. Any other unit is cast to Monster.
			if (current is Player)
			{
				((Player)current).Init(teamType, characterData);
			}
			else
			{
				// The standing line is chosen by exact float match on the born Y, so spawn configs
				// must use these literal values; any other Y matches none of the five and the Init
				// call is skipped. A unit spawned without a born config stands on the Ground line.
				if (bornConfig == null || bornConfig.BornPosition.y == -1.96f)
				{
					((Monster)current).Init(teamType, characterData, StandInGroundLine.Ground);
				}
				else if (bornConfig.BornPosition.y == -1.76f)
				{
					((Monster)current).Init(teamType, characterData, StandInGroundLine.Ground2);
				}
				else if (bornConfig.BornPosition.y == -1.56f)
				{
					((Monster)current).Init(teamType, characterData, StandInGroundLine.Ground1);
				}
				else if (bornConfig.BornPosition.y == -2.16f)
				{
					((Monster)current).Init(teamType, characterData, StandInGroundLine.Ground3);
				}
				else if (bornConfig.BornPosition.y == -2.36f)
				{
					((Monster)current).Init(teamType, characterData, StandInGroundLine.Ground4);
				}
			}
			// The pre-increment makes the first unit's id 1, which matches "No.1" in its name.
			current.InstanceId = totalCount += 1;
			// Called last, after Init and the id assignment.
			current.OnBorn();
			return current;
		}

		/// <summary>
		/// Spawns monsterData.count units, with bornGap after each one, including the last. A count
		/// of 3 and a gap of 0.5 spawn at 0, 0.5 and 1.0 seconds and finish at 1.5.
		/// </summary>
		public IEnumerator GenerateUnits(CharacterData characterData, TeamType teamType, NPCData npcData = null)
		{
			for (int i = 0; i < characterData.monsterData.count; i++)
			{
				GenerateOneUnit(characterData, teamType);
				yield return Yielders.GetWaitForSeconds(characterData.bornGap);
			}
		}

		/// <summary>
		/// 依次生成队友
		/// </summary>
		/// <returns></returns>
		IEnumerator CallTeammate()
		{
			// Spawns each TeammateContainer monster id in order on the player team, with a random
			// delay between spawns.
			int i = 0;
			while (i < TeammateContainer.Count)
			{
				var prefab = GenerateOneUnit(GameDataUtil.MonsterData2CharacterData(GameData.Instance.monsterDataDictionary[TeammateContainer[i]]), TeamType.Player);
				yield return Yielders.GetWaitForSeconds(UnityEngine.Random.Range(bornGap_Min, bornGap_Max));
				i++;
			}
		}

		/// <summary>
		/// 本关开始敌人的准备的循序
		/// </summary>
		/// <returns></returns>
		public IEnumerator CallOpponent()
		{
			// The short wait runs before MainPlayer is read.
			yield return Yielders.GetWaitForSeconds(0.2f);

			mainPlayer = GunBloodGameData.Instance.MainPlayer;
			// Single mode clears the position list and starts OpponentMove, which ends on its
			// first step.
			if (GunBloodGameData.Instance.currentGameMode == GameMode.Single)
			{
				characterPositionList.Clear();
				StartCoroutine(OpponentMove());
			}

			else if (GunBloodGameData.Instance.currentGameMode == GameMode.Endless)
			{
				if (OpponentContainer_Loop.Count > 0)
				{
					while (EndlessRepeatTimes < 2)
					{
						for (int i = 0; i < OpponentContainer_Loop.Count; i++)
						{
							// While the main player struggles, i-- and continue retry the same
							// index after one second, so no unit is skipped.
							if (mainPlayer.CurrentMovement == mainPlayer.StruggleMovement)
							{
								i--;
								yield return Yielders.GetWaitForSeconds(1);
								continue;
							}
							// The NPC key is the loop unit's id plus Endless_Round, so id 3001 in
							// round 2 gives "3003". Its characterId selects the monster data, and
							// the NPC data is attached to the shared cd.
							cd = GameDataUtil.MonsterData2CharacterData(
								monsterDataDictionary[npcDataDictionary[(int.Parse(OpponentContainer_Loop[i].Id) + Endless_Round) + string.Empty].characterId]);
							cd.npcData = npcDataDictionary[(int.Parse(OpponentContainer_Loop[i].Id) + Endless_Round) + string.Empty];
							GenerateOneUnit(cd, TeamType.Opponent, OpponentContainer_Loop[i].bornConfig);
							yield return Yielders.GetWaitForSeconds(OpponentContainer_Loop[i].nextGap);
						}
						EndlessRepeatTimes++;
					}
				}
				// After two passes, or at once if the list is empty, the next round is installed.
				// A new CallOpponent then starts unless GameEnd is set, and it waits 0.2 seconds
				// before spawning.
				InstallEnemy();
				StopCoroutine(CallOpponent());
				if (!FightSceneManager.Instance.GameEnd)
				{
					StartCoroutine(CallOpponent());
				}
			}
		}

		BornConfig bc;
		CharacterData cd;
		Player mainPlayer;
		private string stageId;
		private StageSaveHeap stageSaveHeap;
		private Dictionary<string, MonsterData> monsterDataDictionary;
		private Dictionary<string, NPCData> npcDataDictionary;

		private IEnumerator OpponentMove()
		{
			while (true)
			{
				yield break;
			}
		}

		/// <summary>
		/// 末日和无尽 安装敌人
		/// </summary>
		void InstallEnemy()
		{
			// Raises the round up to the cap, then picks a random endless stage and replaces the
			// loop list from it. This writes GunBloodGameData's currentStageId, not this loader's
			// stageId.
			EndlessRepeatTimes = 0;
			if (Endless_Round < Endlless_MaxLevel)
			{
				Endless_Round++;
			}
			GunBloodGameData.Instance.currentStageId = GameDataUtil.RandomAEndlessStage();
			OpponentContainer_Loop = GameDataUtil.GetOpponentUnitList_Loop(GunBloodGameData.Instance.currentStageId);
		}

		private void OnEnable()
		{
		}

		private void OnDisable()
		{
		}

		/// <summary>
		/// 构造obj池子，优化性能
		/// </summary>
		void CreateAllCharacterPool()
		{
			// The HashSet keeps one entry per character id, so two NPCs sharing a character get
			// one pool. Each pool starts at 5 with INCREMENT inflation.
			if (actors != null)
			{
				actors.Clear();
			}
			else
			{
				actors = new HashSet<string>();
			}
			for (int i = 0; i < OpponentContainer_Pre.Count; i++)
			{
				for (int j = 0; j < OpponentContainer_Pre[i].Id.Count; j++)
				{
					if (!actors.Contains(npcDataDictionary[OpponentContainer_Pre[i].Id[j]].characterId))
					{
						actors.Add(npcDataDictionary[OpponentContainer_Pre[i].Id[j]].characterId);
					}
				}
			}

			foreach (var item in actors)
			{
				ResourceManager.Instance.InitPool(
					"Prefab/Character/" + monsterDataDictionary[item].resourceFileName, 5, PoolInflationType.INCREMENT, typeof(Character), false);
			}
		}

		/// <summary>
		/// Clears the static Instance so no reference to the destroyed loader remains.
		/// </summary>
		private void OnDestroy()
		{
			StopCoroutine(CallOpponent());
			Instance = null;
		}
	}
}
