/*
 * Declares one query that returns a float width for a Substring.
 */
using UnityEngine;

namespace PrivoDex.Support
{
  internal interface ITextWidth
  {
    float GetStringWidth(Substring ss);
  }
}
