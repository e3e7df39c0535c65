/*
 * Word asset with a type and a clip; its object name is the text that buttons and sentences
 * display.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "Word", menuName="GameData/Word")]
public class WordData : ScriptableObject
{
    public WordType type;
    public AudioClip sound;
}
