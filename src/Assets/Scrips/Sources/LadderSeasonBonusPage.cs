/*
 * Declares a LadderPage subtype that adds no members of its own.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using Dark;
using Parameters;

public class LadderSeasonBonusPage : LadderPage
{
}
