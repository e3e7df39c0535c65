/*
 * Asset holding one stage's word pool and its ordered sentences.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StageData", menuName = "GameData/StageData")]
public class StageData : ScriptableObject
{
    public List<WordData> words;
    public List<SentenceData> sentences;
}
