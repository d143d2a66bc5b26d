/*
 * Animates guide markers every frame while active, in the mode set by setActive. One shared step
 * counter wraps in each mode: kMove adds 2 up to 200, lifting lbGuid from 0 to 1.98 units. kScale
 * moves the two guides apart diagonally by up to 0.98 units. kRotate moves them apart sideways by
 * up to 0.49. The counter is not reset when the mode changes.
 */
using UnityEngine;
using DG.Tweening;

public enum GuidType
{
    kNone,
    kMove,
    kScale,
    kRotate
}

public class TransformGuid : MonoBehaviour {

	public GuidType guidType;

	public GameObject lbGuid;

	public GameObject rtGuid;

	public GameObject guidLayer;

	private int step;

	private bool active;

	private Vector3 lbOriPos=Vector3.zero;

	private Vector3 rtOriPos = Vector3.zero;


	// Use this for initialization
	void Start () {
		rtGuid.SetActive (false);
		lbGuid.SetActive (false);

		lbOriPos = lbGuid.transform.position;
		rtOriPos = rtGuid.transform.position;
	}

	/// <summary>
	/// Shows or hides both guides at once. The Update cases then choose which guides stay visible.
	/// </summary>
	public void setActive(bool pActive,GuidType type=GuidType.kNone)
	{
		lbGuid.SetActive (pActive);
		rtGuid.SetActive (pActive);

		active = pActive;

		guidType = type;
	}

	public bool getActive()
	{
		return active;
	}

	void Update()
	{
		if (!active)
			return;

		switch (guidType) {
		case GuidType.kNone:
			{
				break;
			}
		case GuidType.kMove:
			{
				rtGuid.SetActive (false);
				lbGuid.SetActive (true);

				step += 2;
				step %= 200;

				lbGuid.transform.position = lbOriPos + new Vector3 (0, step / 100.0f, 0);
				break;
			}
		case GuidType.kScale:
			{
				rtGuid.SetActive (true);
				lbGuid.SetActive (true);

				step += 2;
				step %= 100;
				lbGuid.transform.position = lbOriPos - new Vector3 (step / 100.0f, step / 100.0f, 0);
				rtGuid.transform.position = rtOriPos + new Vector3 (step / 100.0f, step / 100.0f, 0);
					
				break;
			}
		case GuidType.kRotate:
			{
				rtGuid.SetActive (true);
				lbGuid.SetActive (true);

				step++;
				step %= 50;
				lbGuid.transform.position = lbOriPos - new Vector3 (step / 100.0f, 0, 0);
				rtGuid.transform.position = rtOriPos + new Vector3 (step / 100.0f, 0, 0);
				break;
			}
		default:
			break;
		}
	}
}
