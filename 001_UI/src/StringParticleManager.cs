/*
 * Turns damage, bonus-gold and coin events into text particles fired by the sibling
 * StringParticleAnimator, with an effect index per kind: 0 or 1 for normal or critical damage, 3
 * for bonus gold, 2 or 4 for untouched or touched coins. Damage and coin positions are first moved
 * into the UI camera's world space; bonus gold uses its stored position as it is.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Gameplay.Views;
using HfxLocalization.UI;

[RequireComponent(typeof(StringParticleAnimator))]
public class StringParticleManager : MonoBehaviour 
{
    [System.NonSerialized]
    private StringParticleAnimator m_StringParticleAnim;

    [FormerlySerializedAs("m_DamageParticleSpawnLocation")]
    [Tooltip("Spawn location in screen relative space (left = 0, right = 1)")]
    public Vector2 damageParticleSpawnLocation;

    [Tooltip("Random spread in pixel space.")]
    public Vector2 damageParticleRandomSpread = new Vector2(20, 20);

    public string bonusGoldLocString;

    public Vector2 bonusGoldLocation;

    public Camera sceneCamera;

    public Camera uiCamera;

    public void Start()
    {
        // RequireComponent keeps the animator present on this object, and it is looked up once
        // here.
        m_StringParticleAnim = GetComponent<StringParticleAnimator>();
    }

    public void FireDamageParticle(double damage, bool isCrit)
    {
        int effectIndex = isCrit ? 1 : 0;

        // The pixel spread is turned into viewport units (the screen runs from 0 to 1) by the UI
        // camera's pixel size, e.g. 20 pixels on a 1080 pixel wide screen becomes about 0.0185.
        float spreadXHalf = damageParticleRandomSpread.x / uiCamera.pixelWidth;
        float spreadYHalf = damageParticleRandomSpread.y / uiCamera.pixelHeight;

        // The jitter goes both ways around the configured viewport point, so a spread of 20 pixels
        // gives an offset of up to 20 pixels either side.
        Vector2 spawnPoint = damageParticleSpawnLocation + new Vector2(UnityEngine.Random.Range(-spreadXHalf, spreadXHalf), UnityEngine.Random.Range(-spreadYHalf, spreadYHalf));

        Vector2 worldPoint = uiCamera.ViewportToWorldPoint(spawnPoint);
        m_StringParticleAnim.FireParticle(NumberStringGenerator.GetString(damage), worldPoint, effectIndex);
    }

    public void FireBonusGoldParticle()
    {
        m_StringParticleAnim.FireParticle(TextLocalizationHelper.ExpandLocPlaceholders(bonusGoldLocString), bonusGoldLocation, 3);
    }

    public void FireCoinParticle(string value, Vector2 coinPosition, bool wasTouched)
    {
        // The coin's world position goes to screen pixels through the scene camera and back to
        // world space through the UI camera, so the text lands over the coin on the UI side.
        Vector2 screenPoint = sceneCamera.WorldToScreenPoint(coinPosition);
        Vector2 worldPoint  = uiCamera.ScreenToWorldPoint(screenPoint);
        int type = wasTouched ? 4 : 2;
        m_StringParticleAnim.FireParticle(value, worldPoint, type);
    }
}
