/*
 * Values start at 1, so default(CharacterType), which is 0, matches no member.
 */
using UnityEngine;
public enum CharacterType
{
    Ground = 1,
    Sky,
    Ceiling
}
