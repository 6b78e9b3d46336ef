/*
 * Adds nothing to CanvasStringParticleRenderer, so all its behaviour comes from that base class.
 */
using UnityEngine;
using UnityEngine.Rendering;
using PrivoDex;
using PrivoDex.Font;
using PrivoDex.Support;
using PrivoDex.TextMesh;

public class StringParticleRenderer : CanvasStringParticleRenderer {
}
