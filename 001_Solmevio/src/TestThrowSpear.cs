/*
 * Relaunches the spear from initial when Space is pressed or when angle or strength changes. The
 * cached values start at 0, so the first Update launches once for each field that is nonzero,
 * which means twice with the defaults.
 */
using UnityEngine;

public class TestThrowSpear : MonoBehaviour {

	[SerializeField] protected float angle = 45;
	[SerializeField] protected float strength = 100;
	[SerializeField] protected JavelinObject spear;
	[SerializeField] protected Vector3 initial;

	private float lastAngle;
	private float lastStrength;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Space))
		{
			spear.Launch(initial, strength, angle);
		}

		if (lastAngle != angle)
		{
			lastAngle = angle;
			spear.Launch(initial, strength, angle);
		}

		if (lastStrength != strength)
		{
			lastStrength = strength;
			spear.Launch(initial, strength, angle);
		}
	}
}
