/*
 * Makes an object tip over once a tank touches it. Start spawns a fall animation rig under the
 * object's parent and hangs the object from the rig's control bone. Update then polls every half
 * second. On the first player in Player.map whose tank overlaps the object, it turns the rig to
 * face along the line from that player to the object, starts the fall clip and plays any attached
 * sound. After that it never checks again.
 */
using UnityEngine;

public class CollapseObject : MonoBehaviour
{
	private const float checkInterval = 0.5f;

	private Animation mAnimation;

	private bool mCollapsed;

	private float mTimer;

	private void Start()
	{
		GameObject gameObject = Object.Instantiate(Resources.Load("Animation/Object/TreeFall@fall")) as GameObject;
		gameObject.transform.localPosition = base.transform.localPosition;
		gameObject.transform.parent = base.transform.parent;
		base.transform.parent = gameObject.transform.Find("Dummy_Animation_Tree/Dummy_Control_Tree");
		base.transform.localPosition = Vector3.zero;
		mAnimation = gameObject.GetComponent<Animation>();
		mAnimation["fall"].enabled = false;
	}

	private void Update()
	{
		if (mCollapsed)
		{
			return;
		}
		mTimer += Time.deltaTime;
		if (mTimer > checkInterval)
		{
			mTimer = 0f;
			foreach (Player player in Player.map.Values)
			{
				if (player.tank.OverlapTest(base.transform.position))
				{
					Vector3 forward = base.transform.position - player.transform.position;
					float angle = MathU.Angle.AroundAxis(Vector3.forward, forward, Vector3.up);
					Quaternion quaternion = Quaternion.AngleAxis(angle, Vector3.up);
					mAnimation.transform.localRotation = quaternion;
					// Counter-rotating by the rig's new yaw keeps the object's world orientation;
					// only the direction of the fall changes.
					base.transform.localRotation *= Quaternion.Inverse(quaternion);
					mAnimation["fall"].enabled = true;
					mCollapsed = true;
					AudioSource component = GetComponent<AudioSource>();
					if (component)
					{
						component.Play();
					}
					break;
				}
			}
		}
	}
}
