/*
 * Frames the player under the aim, read each frame from AimingController.onPlayer. The turret's
 * viewport point is mapped to FixedScreen coordinates centred on the screen. The frame shrinks
 * with depth and shrinks further while zoomed. Colour is recomputed only when the aimed player
 * changes.
 */
using UnityEngine;
using static MathU;

public class AimHighlight : MonoBehaviour 
{
	public UIWidget widget;
	public int maxWidth;
	public int maxHeight;
	public float near;
	public float far;
	public float minScale;
	public float scopeScale;

	public Color col0;
	public Color col1;

	Player mOnPlayer;
	
	Camera mCam;

	void Start()
	{
		widget.gameObject.SetActive(false);
	}

	void Update()
	{
		if(mCam == null) mCam = Camera.main;

		bool show = false;
		Player player = AimingController.onPlayer;
		if(player != null && mCam != null)
		{
			Vector3 viewport = mCam.WorldToViewportPoint(player.tank.turret.position);
			Vector3 position = new Vector3(FixedScreen.width * viewport.x - FixedScreen.width * 0.5f, FixedScreen.height * viewport.y - FixedScreen.height * 0.5f, 0f);
			if(viewport.z > 1f) 
			{
				show = true;

				widget.transform.localPosition = position;

				// Depth is mapped so near gives full size and far gives minScale; e.g. near 10,
				// far 110, depth 60 gives 0.5, and Lerp with minScale 0.2 then gives 0.6.
				float calc = 1f - Mathf.Clamp01((viewport.z - near)/(far - near));
				calc = Mathf.Lerp(minScale, 1f, calc);

				if(CameraController.zoomed) calc *= scopeScale;

				widget.width = (int)(calc * maxWidth);
				widget.height = (int)(calc * maxHeight);
			}
		}
		widget.gameObject.SetActive(show);
		
		if(mOnPlayer != player && player != null)
		{	
			bool enemy = (player.generalInfo.mTeam != Player.controlled.generalInfo.mTeam);
			// col1 marks a player on another team than the controlled player, col0 one on the same
			// team.
			widget.color = enemy ? col1 : col0;
		}
		mOnPlayer = player;
	}
}
