/*
 * Loads every data table by reflection when the GameData component wakes, and persists the player
 * profile whenever it changes. Awake walks the public generic fields and loads each row type's
 * table once, sharing it between the dictionary field and any list field of that row type.
 * LateUpdate then serializes the profile dictionary every frame and writes it to PlayerPrefs only
 * when the JSON differs from the last saved text. GunBloodGameData holds the current run's
 * selections and actors; the remaining classes are row shapes whose public fields System.Text.Json
 * fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;
using ZendaRa;
using ZendaRa.StrategyGameKit;

/// <summary>
/// The data tables. Each Dictionary&lt;string, T&gt; field is read from Resources/Data/T.json (a
/// JSON object keyed by id); each List&lt;T&gt; field holds that table's rows in file order. The
/// profile (Data/Profile.json is the new save) is kept in PlayerPrefs under "Profile" and saved
/// on any frame where it changed.
/// </summary>
public class GameData : MonoBehaviour
{
    public static GameData Instance;
    private const string ProfileKey = "Profile";
    /// <summary>
    /// IncludeFields is needed because the row classes use public fields, not properties. The enum
    /// converter lets enums such as GunType appear by name in the JSON.
    /// </summary>
    private static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
    /// <summary>
    /// Last profile JSON loaded or written; comparing against it is what stops LateUpdate from
    /// saving every frame.
    /// </summary>
    private string savedProfile;

    public List<Profile> profileList;
    public Dictionary<string, Profile> profileDictionary;
    public Dictionary<string, GlobalData> globalDataDictionary;
    public Dictionary<string, StageData> stageDataDictionary;
    public List<WeaponData> weaponDataList;
    public Dictionary<string, WeaponData> weaponDataDictionary;
    public List<EquipData> equipDataList;
    public Dictionary<string, EquipData> equipDataDictionary;
    public Dictionary<string, IapProductData> iapProductDictionary;
    public List<RechargeData> rechargeDataList;
    public List<SignInData> signInDataList;
    public Dictionary<string, MonsterData> monsterDataDictionary;
    public Dictionary<string, NPCData> nPCDataDictionary;
    public Dictionary<string, AIData> aIDataDictionary;
    public Dictionary<string, AttackData> attackDataDictionary;
    public Dictionary<string, BuffData> buffDataDictionary;

    void Awake()
    {
        Instance = this;
        Dictionary<Type, IDictionary> tables = new Dictionary<Type, IDictionary>();
        foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Only generic fields are tables; the static Instance is already excluded by the
            // binding flags.
            if (!field.FieldType.IsGenericType)
            {
                continue;
            }
            Type[] args = field.FieldType.GetGenericArguments();
            // The last generic argument is the row type for both field shapes: Dictionary<string,
            // WeaponData> and List<WeaponData> both give WeaponData.
            Type row = args[args.Length - 1];
            // Caching by row type means weaponDataList and weaponDataDictionary come from one load
            // and hold the same row objects.
            if (!tables.ContainsKey(row))
            {
                tables[row] = LoadTable(row);
            }
            if (args.Length == 2)
            {
                // Dictionary fields get the loaded table itself, so profileDictionary is the very
                // object LateUpdate serializes.
                field.SetValue(this, tables[row]);
            }
            else
            {
                IList list = (IList)Activator.CreateInstance(field.FieldType);
                // The list shares row objects with the dictionary but not membership: adding a row
                // to one does not add it to the other.
                foreach (object value in tables[row].Values)
                {
                    list.Add(value);
                }
                field.SetValue(this, list);
            }
        }
        // Seeding savedProfile with the loaded state means LateUpdate saves nothing until
        // something changes after Awake.
        savedProfile = JsonSerializer.Serialize(profileDictionary, options);
    }

    private IDictionary LoadTable(Type row)
    {
        Type tableType = typeof(Dictionary<,>).MakeGenericType(typeof(string), row);
        // A profile saved in PlayerPrefs replaces Profile.json entirely, so the file is read only
        // when no save exists.
        if (row == typeof(Profile) && PlayerPrefs.HasKey(ProfileKey))
        {
            return (IDictionary)JsonSerializer.Deserialize(PlayerPrefs.GetString(ProfileKey, ""), tableType, options);
        }
        TextAsset text = Resources.Load<TextAsset>("Data/" + row.Name);
        if (text == null)
        {
            // A missing JSON file gives an empty table rather than null, so lookups simply miss.
            return (IDictionary)Activator.CreateInstance(tableType);
        }
        return (IDictionary)JsonSerializer.Deserialize(text.text, tableType, options);
    }

    void LateUpdate()
    {
        // Serializing the whole profile is the change test, so an edit to any public profile
        // field, even one element of WeaponId, counts as a change.
        string profile = JsonSerializer.Serialize(profileDictionary, options);
        if (profile != savedProfile)
        {
            savedProfile = profile;
            PlayerPrefs.SetString(ProfileKey, profile);
            PlayerPrefs.Save();
        }
    }
}

/// <summary>
/// The run's state: current chapter, stage, mode, noise and actors.
/// </summary>
public class GunBloodGameData : MonoBehaviour
{
    public static GunBloodGameData Instance;
    public GameObject[] BGPrefab;
    public string currentChapterId = "0";
    /// <summary>
    /// Until game code changes them, the run starts at chapter "0", stage "1001", in main mission
    /// mode.
    /// </summary>
    public string currentStageId = "1001";
    public GameMode currentGameMode = GameMode.MainMission;
    public float noise;
    public int EndlessTotalFuck;
    public PlayerNew MainPlayerNew;
    public MonsterNew policeman;
    public MonsterDog policeDog;
    public MonsterTeam playerTeam;
    public Player MainPlayer;

    void Awake()
    {
        Instance = this;
    }
}

public static class iEndlessMode
{
    public const GameMode Play = GameMode.Endless;
}

public class Profile
{
    public int Gold;
    public int AdsCount;
    public string MainMissionProgress;
    public string[] WeaponId;
    public string[] EquipId;
}

public class StageData
{
    public string map;
    public string nextStageId;
    public int Time;
    public int Progress;
    public float Distance;
    public float Noise;
    public float NoiseRateRise;
    public float NoiseDecreaseRise;
    public int goldAward;
}

public class GlobalData
{
    public float value;
}

public class WeaponData
{
    public string Id;
    public string gunName;
    public GunType Type;
}

public class EquipData
{
    public EquipPartType position;
    public string[] iconName;
    public string name;
    public bool Own;
}

public class RechargeData
{
    public string rechargeId;
    public int diamondCount;
}

public class SignInData
{
    public int goldCount;
    public string icon;
}

namespace ZendaRa
{
    public class IapProductData
    {
        public string Id;
        public string price;
    }
}
