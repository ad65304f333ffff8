/*
 * Test harness that puts the JumpPlayer back at initial and calls TestJump when J is pressed or
 * when angle or strength changes in the Inspector. Start seeds the cached values, so nothing fires
 * on the first frame.
 */
using UnityEngine;

public class TestLongJump : MonoBehaviour
{
	/// <summary>
	/// Long-jump test angles are allowed from 1 through 70.
	/// </summary>
	[RangeAttribute(1f, 70f)]
	[SerializeField] protected float angle = 45;
	[SerializeField] protected float strength = 500;
	[SerializeField] protected JumpPlayer player;
	[SerializeField] protected Vector3 initial;

	// Use this for initialization
	void Start()
	{
		lastAngle = angle;
		lastStrength = strength;
		player.Initialize();
	}

	private float lastAngle;
	private float lastStrength;

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.J))
		{
			PlayerJump();
		}

		if (lastAngle != angle)
		{
			lastAngle = angle;
			PlayerJump();
		}

		if (lastStrength != strength)
		{
			lastStrength = strength;
			PlayerJump();
		}
	}

	private void PlayerJump()
	{
		player.transform.position = initial;
		player.TestJump(angle, strength);
	}
}
