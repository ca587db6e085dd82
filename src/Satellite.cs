using UnityEngine;

/// <summary>
/// The numbered ball: it flies from the cannon until it sticks to the hub, and a ball in flight that
/// touches another ball ends the game.
/// </summary>
public class Satellite : MonoBehaviour {

	public TextMesh textMesh;

	Vector3 Velocity;
	bool IsFlying = false;

	public void FireTo (Vector3 velocity)
	{
		Velocity = velocity;
		IsFlying = true;
	}

	// Update is called once per frame
	void Update () {
		if (IsFlying)
		{
			transform.position += Velocity * Time.deltaTime;
		}
	}

	/// <summary>
	/// The hub has made the ball its child, so from now on it turns with the hub.
	/// </summary>
	public void OnAttached ()
	{
		IsFlying = false;
	}

	public void OnVictory ()
	{
		IsFlying = false;
	}

	public void OnGameOver ()
	{
		IsFlying = false;
	}

	void OnTriggerEnter (Collider collider)
	{
		// The hub's own collider is no ball.
		if (IsFlying && collider.gameObject.GetComponent<Satellite>() != null)
		{
			IsFlying = false;
			Game.Instance().OnGameOver();
		}
	}
}
