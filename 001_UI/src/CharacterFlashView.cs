using UnityEngine;
using System.Collections.Generic;
using SVGImporter;

public class CharacterFlashView : MonoBehaviour 
{
	public Shader m_FlashShader; 
	public Color m_FlashColor; 
	public AnimationCurve m_FlashCurve; 
	public float m_Duration; 

    [System.NonSerialized]
    private float m_Timer; 

    [System.NonSerialized]
    private Material m_FlashMaterial; 

    [System.NonSerialized]
    private int m_FlashLevelParameter;

    [System.NonSerialized]
    private int m_FlashColorParameter; 

    [System.NonSerialized]
    private List<SVGRenderer> m_RendererList = new List<SVGRenderer>();

    [System.NonSerialized]
    private List<Material> m_OriginalMaterials = new List<Material>();

    /// <summary>
    /// Restarting the timer from 0 makes Update replay the curve. A flash already in progress
    /// starts over.
    /// </summary>
    public void TriggerFlash()
    {
        m_Timer = 0; 
    }

    void Awake()
    {
        // Property IDs are looked up in Awake because OnEnable, which runs after it, sets these
        // parameters right away.
        m_FlashLevelParameter = Shader.PropertyToID("_Intensity");
        m_FlashColorParameter = Shader.PropertyToID("_AddColor"); 
    }

    void Reset()
    {
        m_FlashColor = Color.white; 
        // The default curve goes from full intensity at 0 to none at 1.
        m_FlashCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
        m_Duration = 0.5f; 
    }

    void OnEnable()
    {
        // An infinite timer keeps Update idle until TriggerFlash is called.
        m_Timer = float.PositiveInfinity; 
        SVGAtlas atlas = SVGAtlas.Instance;
        Material srcMaterial = atlas.opaqueGradient;
        // Each enable builds its own copy of the atlas material. Sharing the atlas material would
        // flash every SVG that uses it.
        m_FlashMaterial = new Material(srcMaterial);
        m_FlashMaterial.hideFlags = HideFlags.DontSave;
        m_FlashMaterial.name = "Character Flash Material";
        m_FlashMaterial.shader = m_FlashShader;
        m_FlashMaterial.SetFloat(m_FlashLevelParameter, 0);
        m_FlashMaterial.SetColor(m_FlashColorParameter, m_FlashColor); 

        // Replace all child svg renderers with our extra flash-effect'd material.
        GetComponentsInChildren<SVGRenderer>(true, m_RendererList); 
        for (int i = 0; i < m_RendererList.Count; ++i)
        {
            // Only renderers present at enable time get the flash material. Children added later
            // keep their own material; the replaced ones are given back on disable.
            m_OriginalMaterials.Add(m_RendererList[i].opaqueMaterial);
            m_RendererList[i].opaqueMaterial = m_FlashMaterial;
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < m_RendererList.Count; ++i)
        {
            m_RendererList[i].opaqueMaterial = m_OriginalMaterials[i];
        }
        m_RendererList.Clear(); 
        m_OriginalMaterials.Clear();
        if (m_FlashMaterial != null)
        {
            // The material was created at runtime, so it is destroyed here to avoid a leak, after
            // the renderers got their own materials back.
            Destroy(m_FlashMaterial);
            m_FlashMaterial = null; 
        }
    }

    void Update()
    {
    	// The timer stops once it passes m_Duration. A duration of 0 or less never flashes.
    	if (m_Timer < m_Duration)
    	{
    		m_Timer += Time.deltaTime; 
    		// For example, with m_Duration 0.5 and a timer of 0.25 the curve is evaluated at 0.5.
    		float clampedLevel = Mathf.Clamp01(m_Timer / m_Duration);
            float result = m_FlashCurve.Evaluate(clampedLevel);
            m_FlashMaterial.SetFloat(m_FlashLevelParameter, result);
            m_FlashMaterial.SetColor(m_FlashColorParameter, m_FlashColor);
        }
    }
}
