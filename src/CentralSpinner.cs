/*
 * Spins a hub around its z axis, places a ring of starting satellites on its collider radius and
 * captures player balls that touch it. Each frame it advances the angle by Speed, cycles through
 * an optional speed schedule and draws a line from each linked satellite to the hub. Captured
 * balls are reparented to the hub so they rotate with it, and each capture is reported to
 * Game.PinAttached. Reset rebuilds everything from the public fields, so it must run after they
 * change.
 */
using UnityEngine;
using System.Collections.Generic;

public class CentralSpinner : MonoBehaviour {

    public int NumOfSatellites;
    public float Speed = 90f;

    public SphereCollider MainCollider;

    /// <summary>
    /// Holds both the starting satellites and captured balls; Reset destroys all of them.
    /// </summary>
    List<GameObject> LinkedSattelites = new List<GameObject>();

    float Angle = 0f;

    public int[] Speeds;
    public float[] TimeIntervals;
    
    int SpeedIntervalIndex =0;
    int SpeedIntervalsCount =0;
    float SpeedSwitchTimer;
    
    public void Reset()
    {
        foreach (GameObject go in LinkedSattelites)
        {
            GameObject.Destroy(go);
        }
        LinkedSattelites.Clear();

        for (int i = 0; i < NumOfSatellites; i++)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Satellite"));
            // Spaces satellites evenly: with 4 satellites the angles are 0, π/2, π and 3π/2
            // radians.
            float angle = (float) i / NumOfSatellites * Mathf.PI * 2;
            go.transform.SetParent(this.transform);
            go.transform.localPosition = new Vector3(Mathf.Cos(angle) * MainCollider.radius, Mathf.Sin(angle) * MainCollider.radius, 0);
            LinkedSattelites.Add(go);
        }
        
        SpeedIntervalsCount = 0;
        // The schedule is used only when both arrays are non-empty and equal in length; otherwise
        // Speed keeps its current value.
        if (TimeIntervals != null && TimeIntervals.Length>0 && Speeds != null && Speeds.Length >0 && Speeds.Length == TimeIntervals.Length)
        {
	        SpeedIntervalsCount = Speeds.Length;
	        Speed = Speeds[0];
	        SpeedSwitchTimer = TimeIntervals[0];
	        SpeedIntervalIndex = 0;
        }
    }
    

    public void OnVictory()
    {
	        Speed = 0f;
	        //move satellites away
	        foreach (GameObject go in LinkedSattelites)
	        {
	        	go.GetComponent<Satellite>().OnVictory();
	        	// Pushes each satellite outward to eleven times its current offset over 3 seconds.
	        	iTween.MoveBy(go, iTween.Hash ("amount", go.transform.localPosition * 10, "time", 3));
	        }
    }

    // Use this for initialization
    void Start () {

        Reset();   
    }

    // Update is called once per frame
    void Update () {

	    if (!Game.Instance().IsGameOver())
	    {
            // Speed is in degrees per second: 90 makes a quarter turn each second, and a negative
            // value spins the other way.
            Angle += Speed * Time.deltaTime;
	        transform.localRotation = Quaternion.Euler(0f, 0f, Angle);	        
            SpeedSwitchTimer -= Time.deltaTime;
            if (SpeedIntervalsCount >0 && SpeedSwitchTimer <=0)
            {
                // Wraps around the schedule: with two entries the index goes 0, 1, 0, 1.
                SpeedIntervalIndex = (SpeedIntervalIndex +1) % SpeedIntervalsCount ;
                Speed = Speeds[SpeedIntervalIndex];
	        	SpeedSwitchTimer = TimeIntervals[SpeedIntervalIndex];
            }
	    }
        foreach (GameObject go in LinkedSattelites)
        {
            LineRenderer lr = go.GetComponent<LineRenderer>();
            if (lr != null)
            {
	            lr.SetPosition ( 0, go.transform.position);
	            lr.SetPosition ( 1, this.transform.position);
        	}
        }
    }
    
    
    public void FoldDown()
    {
        foreach (GameObject go in LinkedSattelites)
        {
        	go.GetComponent<Satellite>().OnGameOver();
        	
            iTween.MoveTo(go, iTween.Hash ("position", this.transform.position + new Vector3(0,-15,0), "time", 1));
        }
    	
    }

    void OnTriggerEnter(Collider collider)
    {
	    if (Game.Instance().IsGameOver())
	    {
	    	return;
	    }
        // Speed is 0 after OnVictory, so late hits are ignored.
        if (Speed == 0)
        {
            return;
        }
        Satellite child = collider.gameObject.GetComponent<Satellite>();
        // The Contains check stops a ball that re-enters the trigger from being counted twice.
        if (!LinkedSattelites.Contains(collider.gameObject) && child != null)
        {
            LinkedSattelites.Add(collider.gameObject);
            collider.gameObject.transform.SetParent(this.transform);
            //stick direction
                        
            child.OnAttached();
            Game.Instance().PinAttached();
        }        
    }

}
