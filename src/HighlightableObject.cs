/*
 * Outlines an object by giving each enabled mesh under it a hidden duplicate on the highlight
 * layer, drawn with one shared material. Initialize builds the duplicates lazily on the first
 * Update or On call, On sets the material's _Outline colour and shows them, and Off hides them.
 */
using UnityEngine;
using System.Collections.Generic;

public class HighlightableObject : MonoBehaviour {
	bool mInitialized;
	List<Renderer> mRenderers = new List<Renderer>();

	/// <summary>
	/// The helper camera in HighlightingEffect renders only this layer.
	/// </summary>
	public static int Layer = 7;

	Material mMaterial;

	void Update()
	{
		if( !mInitialized )
		{
			Initialize();
		}
	}
	
	void OnDestroy()
	{
		if(mMaterial != null )
			DestroyImmediate(mMaterial);
		
		mMaterial = null;
	}

	public void On(Color color)
	{
		if( !mInitialized )
		{
			Initialize();
		}

		mMaterial.SetColor("_Outline", color);
		foreach( Renderer r in mRenderers )
		{
			r.enabled = true;
		}
	}

	public void Off()
	{
		foreach( Renderer r in mRenderers )
		{
			r.enabled = false;
		}
	}

	void Initialize()
    {
        mInitialized = true;

        // Needs Camera.main to carry a HighlightingEffect that supplies the shader.
        Shader shader = Camera.main.GetComponent<HighlightingEffect>().highlightingShader;
        mMaterial = new Material(shader);
        
        List<MeshRenderer> rendList = new List<MeshRenderer>();
        GameUtility.CollectComponents(transform, rendList);
        foreach (MeshRenderer rend in rendList)
        {
            MeshFilter filt = rend.GetComponent<MeshFilter>();
            // Only meshes enabled and active at initialization get a duplicate; ones whose
            // material name contains Badge are skipped.
            if (filt && rend.enabled && rend.gameObject.activeInHierarchy)
            {
                if(!rend.material.name.Contains("Badge"))
                {
                    GameObject hlObj = new GameObject("_highlight", typeof(MeshFilter), typeof(MeshRenderer));
                    hlObj.transform.localPosition = Vector3.zero;
                    GameUtility.Parent(hlObj.transform, rend.transform);
                    hlObj.layer = Layer;

                    MeshFilter fil = hlObj.GetComponent<MeshFilter>();
                    fil.sharedMesh = filt.sharedMesh;

                    MeshRenderer ren = hlObj.GetComponent<MeshRenderer>();
                    ren.sharedMaterial = mMaterial;
                    mRenderers.Add(ren);
                    // Duplicates start hidden until On is called.
                    ren.enabled = false;
                }
               
            }
        }
	}
}
