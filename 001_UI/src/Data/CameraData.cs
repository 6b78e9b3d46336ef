using System.Collections.Generic;
using UnityEngine;

namespace Data
{
  /// <summary>
  /// Designer-edited camera sizes, one per stage position a sidekick can stand at; the camera
  /// widens to fit the farthest sidekick bought.
  /// </summary>
  public class CameraData : ScriptableObject
  {
    /// <summary>
    /// Orthographic size for each SidekickData.cameraPosition, indexed by that position.
    /// </summary>
    public List<float> cameraSizes = new List<float>();

    public float GetCameraSize(int cameraPosition)
    {
      return cameraSizes[cameraPosition];
    }
  }
}
