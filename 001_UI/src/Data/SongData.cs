/*
 * Stores a song clip with its name and id, plus tags that each mark a second into the song and a
 * key-change count.
 */
using UnityEngine;

namespace Data
{
  public class SongData : ScriptableObject
  {
    [Tooltip("Name of song")]
    public string songName;

    [Tooltip("Song identification number")]
    public int songId;

    [Tooltip("Song .wav")]
    public AudioClip song;


    public Tag[] tags;

    [System.Serializable]
    public struct Tag
    {
      [Tooltip("Amount of time into song that pitch changse, in seconds")]
      public int seconds;

      [Tooltip("Number of key changes from the lowest key")]
      public int pitchChange;
    }
  }
}
