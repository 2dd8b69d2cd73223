/*
 * Replaces the camera image with a composite of bloom and depth-of-field passes. For bloom, the
 * source is clamped into a half-size target, blurred down through quarter and eighth sizes, then
 * ping-ponged at eighth size. Separately, the depth camera renders depth_shader into a half-float
 * target, and the source is tone-mapped with toneRamp and blurred three times by depth, with
 * optional noise added. A final postmat pass draws the bloom buffer to the destination with the
 * depth and blurred textures bound. Each temporary target is released before the method returns,
 * and SFPostSettings writes most of the public values.
 */
using UnityEngine;

public class SFPostProccessing : MonoBehaviour
{
	[Header("Materials")]
	public Material postmat ;
	public Material blurmat ;
	public Material noisemat ;
	public Material tonemat ;
	public Material bloommat ;
	public Material bloomclampmat ;

	[Header("Tonemapping")]
	public Texture toneRamp ;

	[Header("Bloom")]
	public float bloom_intensity;
	public float bloom_blur;

	[Header("Depth Of Field")]
	public Shader depth_shader;
	public float min_depth;
	public float max_depth;
	public float blur_amount;
	public float noise_amount;


	[Header("Cameras")]
	public Camera cam;		
	public Camera depthcam;

	void OnRenderImage(RenderTexture source,RenderTexture destination) {

		// Clears the blur texture first; it is bound again to the fresh blurred image before the
		// final draw.
		postmat.SetTexture("_BlurTex" , null) ; 

		bloommat.SetFloat("_Blur" , bloom_blur);
		// Sizes use integer division: a 1920x1080 source gives 960x540, 480x270 and 240x135.
		RenderTexture downsample1 = RenderTexture.GetTemporary(source.width/2, source.height/2, 0);
		Graphics.Blit(source,downsample1 , bloomclampmat);
		
		RenderTexture downsample2 = RenderTexture.GetTemporary(source.width/4, source.height/4, 0);
		Graphics.Blit(downsample1,downsample2 , bloommat);

		RenderTexture downsample4 = RenderTexture.GetTemporary(source.width/8, source.height/8, 0);
		Graphics.Blit(downsample2,downsample4 , bloommat);

		RenderTexture downsample34 = RenderTexture.GetTemporary(source.width/8, source.height/8, 0);
		Graphics.Blit(downsample4,downsample34 , bloommat);
		
		// The two extra passes bounce between the eighth-size buffers and leave the result in
		// downsample34, after four blur passes at that size.
		Graphics.Blit(downsample34,downsample4 , bloommat);
		Graphics.Blit(downsample4,downsample34 , bloommat);
		
		// Full-size, single-channel half-float depth target. With the "Depth" replacement tag,
		// only objects whose shaders have a matching tag are drawn.
		RenderTexture depth1 = RenderTexture.GetTemporary(source.width , source.height, 1, RenderTextureFormat.RHalf);
		depthcam.targetTexture = depth1 ;
		depthcam.RenderWithShader(depth_shader,"Depth");

		// HDR format keeps tone-mapped values above 1 for the blur passes.
		RenderTexture main = RenderTexture.GetTemporary(source.width , source.height, 0, RenderTextureFormat.DefaultHDR);
		tonemat.SetTexture("_Ramp" , toneRamp) ;
		Graphics.Blit(source , main , tonemat) ;

		blurmat.SetFloat("_BlurMax",max_depth);
		blurmat.SetFloat("_BlurMin",min_depth);
		blurmat.SetFloat("_Blur",blur_amount);
		blurmat.SetTexture("_BTex",depth1);

		RenderTexture dofdown = RenderTexture.GetTemporary(source.width , source.height, 0);

		// Three depth-based blurs alternate between the buffers, main to dofdown to dofdown2 and
		// back to dofdown, so the result ends in dofdown.
		Graphics.Blit(main , dofdown , blurmat);
		RenderTexture dofdown2 = RenderTexture.GetTemporary(source.width , source.height, 0);
		Graphics.Blit(dofdown , dofdown2 , blurmat);

		Graphics.Blit(dofdown2 , dofdown , blurmat);
		
		if(noise_amount>0)
		{
			noisemat.SetTexture("_BTex",depth1);
			// The noise is written to the other buffer, then the two swap, so dofdown holds it.
			Graphics.Blit(dofdown,dofdown2,noisemat);
			RenderTexture noised = dofdown2;
			dofdown2 = dofdown;
			dofdown = noised;
		}

		postmat.SetFloat("_Bloom" , bloom_intensity) ;
		postmat.SetTexture("_DepthTex" , depth1) ;
		postmat.SetTexture("_BlurTex" , dofdown) ;
		// The bloom buffer is the pass input, and the tone-mapped image reaches postmat only
		// through _BlurTex; the raw source is not bound.
		Graphics.Blit(downsample34,destination , postmat) ;
		
		
		// Eight temporaries are released. The noise swap only exchanges references, so both blur
		// buffers are still released.
		RenderTexture.ReleaseTemporary(dofdown);
		RenderTexture.ReleaseTemporary(dofdown2);
		RenderTexture.ReleaseTemporary(depth1);
		RenderTexture.ReleaseTemporary(main);
		RenderTexture.ReleaseTemporary(downsample1);
        RenderTexture.ReleaseTemporary(downsample2);

        RenderTexture.ReleaseTemporary(downsample4);

        RenderTexture.ReleaseTemporary(downsample34);
    }
}
