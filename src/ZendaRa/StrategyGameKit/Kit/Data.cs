/*
 * Holds the data rows that the kit deserializes from JSON, the enums for animations, teams, input
 * and layers, and a set of static helpers. GameDataUtil turns a Resources/Data text asset named
 * after a row type into a dictionary from string key to a list of rows. Each stage lookup calls
 * Load again, and nothing is cached, so every call re-reads and re-parses the whole asset.
 * ExtensionMethods adds reflection, hierarchy and hit lookups that other code calls on Unity
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace ZendaRa.StrategyGameKit
{
    /// <summary>
    /// Also animation names. Player clips are "idle"/"walk"/"back" + attack id, ids "0".."9".
    /// </summary>
    public enum AnimationState
    {
        IDLE0, IDLE1, HIT0, HIT1, FLY0, ATTACK0, melee1, die0, die1, run0, climb0, fall1, born, before_rolling,
        idle0, idle1, idle2, idle3, idle4, idle5, idle6, idle7, idle8, idle9,
        walk0, walk1, walk2, walk3, walk4, walk5, walk6, walk7, walk8, walk9,
        back0, back1, back2, back3, back4, back5, back6, back7, back8, back9
    }

    /// <summary>
    /// The members are distinct bits, so a value can combine both kinds: 1 | 2 gives 3.
    /// </summary>
    [Flags]
    public enum AnimationType
    {
        SkeletonAnimation_Spine = 1,
        Animator_Built_in = 2
    }

    [Flags]
    public enum MyRaycastType
    {
    }

    public enum TeamType
    {
        Player,
        Opponent
    }

    public enum ButtonState
    {
        NONE,
        DOWN,
        HELD,
        UP
    }

    public static class Layer
    {
        /// <summary>
        /// These are Unity layer indices, not masks; Attacks_Player shifts Player into a mask with
        /// ~(1 &lt;&lt; 8), which clears only bit 256.
        /// </summary>
        public const int Player = 8;
        public const int Enemy = 9;
    }

    /// <summary>
    /// MonsterData2CharacterData fills only the shared fields, so level, attack, defence, hp and
    /// bornGap stay 0 and npcData stays null for monsters.
    /// </summary>
    public class CharacterData
    {
        public string Id;
        public string name;
        public string resourceFileName;
        public CharacterType selfType;
        public int level;
        public string[] deathTone;
        public string DeathSpecialEffect;
        public float speedback;
        public float attackValue;
        public float defenceValue;
        public float hpValue;
        public float bornGap;
        public NPCData npcData;
        public MonsterData monsterData;
    }

    public class MonsterData
    {
        public string Id;
        public string name;
        public string resourceFileName;
        /// <summary>
        /// The JSON deserializer creates rows through the default constructor, so a row that leaves
        /// out selfType keeps Ground.
        /// </summary>
        public CharacterType selfType = CharacterType.Ground;
        public string[] deathTone;
        public DeathType deathType;
        public string DeathSpecialEffect;
        public float speedback;
        public float speedwalk;
        public float speedwarning;
        public float speedforward;
        public int count;
    }

    public class NPCData
    {
        public string Id;
        public string characterId;
        /// <summary>
        /// A row without aiId keeps "-1" for the same reason.
        /// </summary>
        public string aiId = "-1";
        public string skinName;
        public float attack;
        public float defence;
        public float hp;
    }

    public class AIData
    {
        public float dodgeDistancemin;
        public float dodgeDistancemax;
        public bool forward;
        public float warningRange = 6f;
        public float attackRange = 1.5f;
        public float thinkTime = 1f;
    }

    public class AttackData
    {
        public string Id;
        /// <summary>
        /// RunCD counts cd down in seconds of Time.deltaTime. Attacks_Player uses ammo as the full
        /// magazine, and AmmoMovement waits reloadTime seconds.
        /// </summary>
        public float cd = 0.3f;
        public int ammo = 10;
        public float reloadTime = 1f;
        public float attack;
        public float duration;
        /// <summary>
        /// This is created with the row, so a row without damageBoxData still gives Strike a box to
        /// copy.
        /// </summary>
        public DamageBoxData damageBoxData = new DamageBoxData();
    }

    /// <summary>
    /// Pairs a shared AttackData row with this slot's own cool-down, which GainingControl sets to
    /// cd and RunCD counts down to 0.
    /// </summary>
    public class AttackUnit
    {
        public AttackData attackData;
        public float CurrentCD { get; set; }
    }

    public class BuffData
    {
        public BuffType buffType;
        public float duration;
        public float value = 1f;
        public string effectResourcePath;
    }

    public class BuffInfo
    {
        /// <summary>
        /// Copies the row's own value; a null buffData throws NullReferenceException while the
        /// argument is read, before either body runs.
        /// </summary>
        public BuffInfo(BuffData buffData) : this(buffData, buffData.value)
        {
        }

        /// <summary>
        /// Lets the applied value differ from buffData.value without changing the shared row.
        /// </summary>
        public BuffInfo(BuffData buffData, float value)
        {
            BuffData = buffData;
            Value = value;
        }

        public BuffData BuffData { get; set; }
        public float Value { get; set; }
    }

    public class BornConfig
    {
        public BornConfig(Vector3 bornPosition)
        {
            BornPosition = bornPosition;
        }

        public Vector3 BornPosition { get; set; }
    }

    public class CharacterUnit
    {
        public string Id;
        public BornConfig bornConfig;
        public float nextGap;
    }

    public class MulticharacterUnit
    {
        public List<string> Id;
    }

    public class CharacterPosition
    {
    }

    /// <summary>
    /// Stage opponents: Resources/Data/MulticharacterUnit.json and CharacterUnit.json, keyed by stage id;
    /// endless stages are the CharacterUnit keys longer than four characters.
    /// </summary>
    public static class GameDataUtil
    {
        /// <summary>
        /// IncludeFields is needed because every row type stores its data in public fields, which
        /// System.Text.Json skips by default; the string enum converter reads enum names such as
        /// "Ground".
        /// </summary>
        private static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

        private static Dictionary<string, List<T>> Load<T>()
        {
            // The asset path comes from the type name, so Load<CharacterUnit>() reads
            // Data/CharacterUnit. Resources.Load gives null for a missing asset, and reading .text
            // then throws.
            return JsonSerializer.Deserialize<Dictionary<string, List<T>>>(Resources.Load<TextAsset>("Data/" + typeof(T).Name).text, options);
        }

        /// <summary>
        /// Converts degrees to radians and returns a unit vector: 0 gives (1, 0), and 90 gives
        /// about (0, 1).
        /// </summary>
        public static Vector2 DegreeToDirection(float degree)
        {
            return new Vector2(Mathf.Cos(degree * Mathf.PI / 180f), Mathf.Sin(degree * Mathf.PI / 180f));
        }

        public static List<MulticharacterUnit> GetOpponentUnitList_Pre(string stageId)
        {
            List<MulticharacterUnit> list;
            // An unknown stage id gives a new empty list, not null, so callers can always iterate.
            return Load<MulticharacterUnit>().TryGetValue(stageId, out list) ? list : new List<MulticharacterUnit>();
        }

        public static List<CharacterUnit> GetOpponentUnitList_Loop(string stageId)
        {
            List<CharacterUnit> list;
            return Load<CharacterUnit>().TryGetValue(stageId, out list) ? list : new List<CharacterUnit>();
        }

        /// <summary>
        /// deathTone is the same array object, not a copy, and monsterData is kept for the walk,
        /// warning and forward speeds that CharacterData has no fields for.
        /// </summary>
        public static CharacterData MonsterData2CharacterData(MonsterData monsterData)
        {
            return new CharacterData
            {
                Id = monsterData.Id,
                name = monsterData.name,
                resourceFileName = monsterData.resourceFileName,
                selfType = monsterData.selfType,
                deathTone = monsterData.deathTone,
                DeathSpecialEffect = monsterData.DeathSpecialEffect,
                speedback = monsterData.speedback,
                monsterData = monsterData
            };
        }

        public static string RandomAEndlessStage()
        {
            List<string> ids = new List<string>();
            // Keeps only keys longer than four characters: "1001" is skipped and "10011" is taken.
            foreach (string id in Load<CharacterUnit>().Keys)
            {
                if (id.Length > 4)
                {
                    ids.Add(id);
                }
            }
            // The int Random.Range leaves out its maximum, so the index stays in range. With no
            // matching key the call is Range(0, 0), which gives 0, and ids[0] throws
            // ArgumentOutOfRangeException.
            return ids[UnityEngine.Random.Range(0, ids.Count)];
        }
    }

    public static class ExtensionMethods
    {
        public static bool HasComponent<T>(this Transform transform) where T : Component
        {
            // This uses Unity's overloaded != on Component, so a destroyed component also counts
            // as absent.
            return transform.GetComponent<T>() != null;
        }

        public static object GetPrivateField(this object instance, string fieldName)
        {
            // Type.GetField does not return private fields declared on a base class, so each type
            // up the chain is asked in turn.
            for (Type t = instance.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return field.GetValue(instance);
                }
            }
            // A missing field and a field holding null both give null here.
            return null;
        }

        public static Character GetCharacter(this RaycastHit2D hit)
        {
            // No hit leaves collider null. Otherwise the Character is searched on the collider's
            // object and then on its parents.
            return hit.collider == null ? null : hit.collider.GetComponentInParent<Character>();
        }

        public static Vector3 OverturnAxis(this Vector3 v, Axis axis)
        {
            // Negates only the chosen component: (1, 2, 3) with Axis.X gives (-1, 2, 3).
            return new Vector3(axis == Axis.X ? -v.x : v.x, axis == Axis.Y ? -v.y : v.y, axis == Axis.Z ? -v.z : v.z);
        }

        public static Transform FindDeepChild(this Transform parent, string name)
        {
            // Searches depth-first: a child's whole subtree comes before its next sibling. The
            // first match wins, and parent itself is never compared.
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                Transform found = child.name == name ? child : child.FindDeepChild(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public static float GetRandomValue(Vector2 range)
        {
            // range.x is the minimum and range.y the maximum of the float result.
            return UnityEngine.Random.Range(range.x, range.y);
        }
    }

    public class StageSaveHeap : MonoBehaviour
    {
        /// <summary>
        /// Stage ids are appended in call order, and repeats are kept.
        /// </summary>
        private List<string> heap = new List<string>();

        public void SaveInHeap(string stageId)
        {
            heap.Add(stageId);
        }
    }
}

public static class DeadCause
{
    public const int ByExecute = 1;
}

public static class StageTrigger
{
    public static void DestroyAllTrigger()
    {
    }
}

public static class SceneInfomation
{
    public static void Apply()
    {
    }
}
