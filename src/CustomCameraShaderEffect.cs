/*
 * Runs a full-screen post-process on the attached camera. Awake writes fixed parameters and the
 * heat settings into the material once, and every rendered frame is then blitted through that
 * material.
 */
using UnityEngine;

public class CustomCameraShaderEffect : MonoBehaviour
{
	public Material usedShader;
	public Shader shader;
	public float heatValue = 0.4f;
	public float minHeat = 0.005f;
	public float maxHeat = 0.995f;
	
	private RenderTexture tempTexture;
	private Camera myCamera;
	
	void Start()
	{
	}

	void Awake() {
		
		usedShader.SetVector("_Rnd", new Vector4(0.2f, 0.2f, 0, 0));
		usedShader.SetVector("_Dimensions", new Vector4(1.2f, 1.2f, 0, 0));
		// The heat fields are read only here, so changing them after Awake does not reach the
		// material.
		usedShader.SetFloat("_HotLight", heatValue);
		usedShader.SetVector("_HeatRange", new Vector4(minHeat, maxHeat, 0, 0));
		usedShader.SetFloat("_BlurAmount", 0.2f);
		shader = Shader.Find("Thermal Vision");
		Shader.SetGlobalFloat("_HotLight", 1);
		myCamera = GetComponent<Camera>();
	}
	
	void Update()
	{
		
	}

	void OnRenderImage (RenderTexture src, RenderTexture dest)
	{
		// Pass 0 selects the material's first shader pass.
		Graphics.Blit(src, dest, usedShader, 0);
	} 
}
