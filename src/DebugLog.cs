/*
 * When it starts, caches the parent Character, this object's Text and GameData's attack data
 * dictionary, and forces showLog to true. The public counters and character fields keep their
 * inspector values.
 */
using System.Collections.Generic;
using UnityEngine;
using ZendaRa.StrategyGameKit;
using UnityEngine.UI;

public class DebugLog : MonoBehaviour
{
    public bool showLog = true;
    Text text;
    Character character;
    string log;
    public int warningNum;
    public int attack1Num;
    public int attack2Num;
    public Character MinDistanceCharacter1;
    public Character MinDistanceCharacter2;
    public int SkillIndex;
    Dictionary<string, AttackData> attackDataDictionary;
	// Use this for initialization
	void Start ()
	{
        character = GetComponentInParent<Character>();
        text = GetComponent<Text>();
        // This overrides any value of showLog set in the inspector.
        showLog = true;
        attackDataDictionary = GameData.Instance.attackDataDictionary;
    }
}
