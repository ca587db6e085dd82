// Replacement of the iTween library, which is not here: MoveBy and MoveTo, each moving its object
// evenly over "time" seconds as the player loop runs.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 amount;
	bool world;
	float time, done;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Moves the object's local position by "amount".</summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		Move(target, (Vector3)args["amount"], false, args);
	}

	/// <summary>Moves the object to the world "position".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Move(target, (Vector3)args["position"] - target.transform.position, true, args);
	}

	static void Move(GameObject target, Vector3 amount, bool world, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.amount = amount;
		tween.world = world;
		tween.time = Convert.ToSingle(args["time"]);
	}

	void Update()
	{
		float before = done;
		done = Mathf.Min(done + Time.deltaTime / time, 1f);
		if (world)
			transform.position += amount * (done - before);
		else
			transform.localPosition += amount * (done - before);
		if (done >= 1f)
			Destroy(this);
	}
}
