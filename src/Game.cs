/*
 * Drives one level: it stacks player balls in a clip at the cannon, fires the top ball toward the
 * spinner on a touch or the E key, and counts captures to decide victory. LoadLastLevel derives
 * spinner settings, the ball count and the tutorial text from the stored level. Restart reads
 * these to build the balls, so LoadLastLevel must run first. Victory advances the stored level
 * after a delay, and game over animates the scene away. Both paths then return to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Game : MonoBehaviour {
    private static Game __Instance = null;

	public GameObject ACentralSpinner;
	public GameObject APlayerSatellite;

	public int PlayerSatellitesCount;

	public GameObject Clip;


	float GameTime =0f;

    public TextMesh LevelNumberMesh;
    
	public AudioClip[] PinAttachedSounds;
	
	int AttachedPinsCount;
	
    List<GameObject> APlayerSatellites = new List<GameObject>();
    List<GameObject> AllSpawnedSatellites = new List<GameObject>();

    public static Game Instance()
    {
        return __Instance;
    }

    private Game()
    {
        // The instance is recorded when Unity constructs the component.
        __Instance = this;
    }

	public Transform CannonPosition;

    // Use this for initialization
    void Start () {
        Restart();
        // Update does nothing until Restart clears this flag again.
        _IsGameOver = true;
    }

	/// <summary>
	/// A touch fires only after all fingers have lifted and 0.5 s of game time has passed, so the
	/// touch that started the level does not shoot.
	/// </summary>
	bool _waitForTouches=false;

    string TutorialText;
    public Text TutorialText_Mesh;

	float lastShootTime = 0f;
	Vector3 lastShootPlayerBallPosition;
	
	// Update is called once per frame
    void Update () {
        if (_IsGameOver)
            return;

	GameTime += Time.deltaTime;
	float timeElapsed = Time.time - lastShootTime;
	// Over 0.1 s after a shot the clip slides from the next ball's old spot to the cannon; at 0.05
	// s it is halfway. Once the last ball is fired the empty clip stays where it is.
	float t = timeElapsed / 0.1f;
	
	if (APlayerSatellites.Count > 0 && t < 1.0f && lastShootTime > 0)
	{
		var v0 = lastShootPlayerBallPosition;
		var v2 = CannonPosition.position;		
		var v = v2 * t + v0 * (1f-t);
		// Translating by this difference moves the whole clip, so the current ball lands on v.
		Clip.transform.Translate (v - APlayerSatellite.transform.position);
	}else if (APlayerSatellites.Count > 0)
	{
	Clip.transform.Translate (CannonPosition.position - APlayerSatellite.transform.position);
	}
	
	_waitForTouches = _waitForTouches ||(Input.touchCount == 0 && !_waitForTouches && GameTime > 0.5f);
	
	if ((Input.GetKeyDown (KeyCode.E) && APlayerSatellites.Count > 0) || 
		(Input.touchCount > 0 && _waitForTouches && APlayerSatellites.Count > 0)
		) 
	{
      _waitForTouches =false;
	  // The shot aims straight at the spinner's centre at BallsVelocity units per second.
	  APlayerSatellite.GetComponent<Satellite>().FireTo((ACentralSpinner.transform.position - APlayerSatellite.transform.position).normalized * BallsVelocity);
	  // Reparenting detaches the ball from the clip; GameOverAnimIn uses parent == this to find
	  // balls still in flight.
	  APlayerSatellite.transform.parent = this.transform;
	  lastShootTime = Time.time;
      APlayerSatellites.Remove(APlayerSatellite);
      if (APlayerSatellites.Count > 0)
      {
          // The last list entry is the topmost ball and carries the highest number, so balls fire
          // from the highest number down.
          APlayerSatellite = APlayerSatellites[APlayerSatellites.Count - 1];
	      lastShootPlayerBallPosition = APlayerSatellite.transform.position;
	  }
 	}
    }
    
    bool _IsGameOver;

    public void Restart ()
    {
        // The stored level is zero-based; the display adds 1.
        int level = PlayerPrefs.GetInt("LEVEL_KEY", 0)+1;
        if (LevelNumberMesh != null)
        {
	        LevelNumberMesh.text = level.ToString();
        }
        foreach (GameObject go in AllSpawnedSatellites)
        {
        	GameObject.DestroyObject(go);
        }
        
        TutorialText_Mesh.text = TutorialText;
		
        APlayerSatellites.Clear();
	AllSpawnedSatellites.Clear();

 	_IsGameOver = false;
        AttachedPinsCount =0;
        GameTime =0;
        
        _waitForTouches = false;
        //create satellites
        float y = 0;
        float offset = 1f;
        for (int i = 0; i < PlayerSatellitesCount; i++)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("Satellite"));
            
            Satellite satellite = go.GetComponent<Satellite>();
            satellite.textMesh.text = (i+1).ToString();
            SphereCollider goCollider = go.GetComponent<SphereCollider>();
            
            go.transform.SetParent(Clip.transform);
            // Each ball takes 2·radius + offset: with radius 0.5 and offset 1, the centres sit at
            // y = 0.5, 2.5 and 4.5.
            y += goCollider.radius;
            satellite.transform.localPosition = new Vector3(0, y, 0);
            y += goCollider.radius;
			y+=offset;
            APlayerSatellites.Add(go);
            AllSpawnedSatellites.Add (go);
        }

        APlayerSatellite = APlayerSatellites[APlayerSatellites.Count - 1];
        //move clip to the cannon
        Vector3 move = CannonPosition.position - APlayerSatellite.transform.position;
        // Moves the clip so the topmost ball sits on the cannon.
        Clip.transform.position += move;

	}

    IEnumerator GameOverAnimIn(float t)
    {
        MenuNavigation.Instance().OnGameOver();
        yield return new WaitForSeconds(t);

        foreach (GameObject go in AllSpawnedSatellites)
        {
            // Only unattached fired balls drop; captured ones fall through
            // CentralSpinner.FoldDown.
            if (go.transform.parent == this.transform)
            {
	            iTween.MoveBy(go, iTween.Hash ("amount", new Vector3(0f, -10f, 0f), "time", 2));
            }
        }

        ACentralSpinner.GetComponent<CentralSpinner>().FoldDown();
        iTween.MoveBy(Clip, iTween.Hash ("amount", new Vector3(0f, -10f, 0f), "time", 2));

        yield return new WaitForSeconds (0.5f);
        MenuNavigation.Instance().ToMainMenu();
    }

    public void OnGameOver()
    {
        // Guards against repeated calls so the animation and coroutine start once.
        if (_IsGameOver)
            return;
        _IsGameOver = true;
        //animate swing cannon
        Animator animator = this.GetComponent <Animator>();
        if (animator != null)
        {
	        animator.Play("FailureAnimation",0, 0f);
	    }

        StartCoroutine(GameOverAnimIn(.5f));
    }
    
    public bool IsGameOver()
    {
        return this._IsGameOver;
    }

    public void AdvanceToNextLevel()
    {
        int level = PlayerPrefs.GetInt("LEVEL_KEY", 0)+1;
        PlayerPrefs.SetInt("LEVEL_KEY", level);
        // LastScore is set to the new level before the social score report.
        PlayerPrefs.SetInt("LastScore", level);
        PlayerPrefs.Save();
        
        SocialComponent.Instance().ReportLastScore();
        
    }
    
    public float BallsVelocity = 5.0f;

    public void LoadLastLevel()
    {
        // Example for level 6: speed 93 becomes -93 (even), and the schedule is [-93, -37] with
        // intervals [3, 1]. The count is 0 + 4 + 1 = 5 and balls are 4 + 2 + 3 = 9. Level 0 gives
        // speed -90, no satellites and 4 balls.
        int level = PlayerPrefs.GetInt("LEVEL_KEY", 0);

        float speed = 90f;
        int count = 0;
        int satellitesCount = 4;
        int[] Speeds = null;
        float[] TimeIntervals = null;
        
        if (level < 5)
        {
            speed = 90 + (level % 2) * 10;
            count = level;
            satellitesCount = 4 + level / 3;
            if ((level % 3) == 0)
            {
                speed = speed * -1;
            }
        } else
        {
            speed = 90 + (level %5) * 3;
            count = Mathf.FloorToInt(level * 7f/ 9f);
            satellitesCount = 4 + level / 3;
            if ((level % 2) == 0)
            {
                speed = speed * -1;
            }
            if ((level%3) == 0)
            {
                Speeds = new int[2];
                Speeds[0] = (int)speed;
                Speeds[1] = (int)(speed * 0.4f);
                TimeIntervals = new float[2];
                TimeIntervals[0] = 3;
                TimeIntervals[1] = (level/3)%2 == 0 ? 1 : 2;
                // Example for level 9: Speeds is [102, 40] and the second interval is 2. Since 9/3
                // = 3 and 3 % 3 = 0, the second speed becomes floor(40 × -0.8) = -32, reversing
                // direction.
                if ((level / 3) % 3 == 0)
                {
                    Speeds[1] = Mathf.FloorToInt(Speeds[1] * -0.8f);
                }
            }
            
            // This value is the count the spinner finally receives for levels of 5 and above.
            count = (level % 3) + 4 + level / 5;
            satellitesCount += level / 2;
        }
        
        if (level == 0)
        {
            TutorialText = "tap screen\nto shoot a ball";
        } else if (level == 1)
        {
            TutorialText = "try to avoid\nother balls";
        } else 
        {
            TutorialText = string.Empty;
        }
        
	    TutorialText_Mesh.text = TutorialText;
	    
        CentralSpinner spinner = ACentralSpinner.GetComponent<CentralSpinner>();
        spinner.NumOfSatellites = count;
        spinner.Speed = speed;
        
        spinner.TimeIntervals = TimeIntervals;
        spinner.Speeds = Speeds;
        // Reset applies the new settings and respawns the spinner's satellites.
        spinner.Reset();
        PlayerSatellitesCount = satellitesCount;
    }
    
    IEnumerator ShowNextLevelMenu(float delay)
    {
    	yield return new WaitForSeconds (delay);

        AdvanceToNextLevel();
        
        MenuNavigation.Instance().ToMainMenu();
	}
	
	public void PinAttached()
	{
        if (PinAttachedSounds != null && PinAttachedSounds.Length > 0)
		{
	        AudioClip clip = PinAttachedSounds[Random.Range(0, PinAttachedSounds.Length)];
			SoundManager.Instance().PlaySFX (clip);
		}
		AttachedPinsCount++;
		// The level ends when captures equal the number of balls spawned by Restart, that is,
		// every player ball has stuck.
		if (AttachedPinsCount == AllSpawnedSatellites.Count)
		{				
			OnLevelDone();
		}
	}

    private void OnLevelDone()
    {
        // Prevents victory from running after a game over has already started.
        if (IsGameOver())
            return;
        
		MenuNavigation.Instance().OnVictory();

	//animate swing cannon
        Animator animator = this.GetComponent<Animator>();
        if (animator != null)
        {
	        animator.Play("SuccessAnimation", 0, 0f);
	    }
	    ACentralSpinner.GetComponent<CentralSpinner>().OnVictory();
        StartCoroutine(ShowNextLevelMenu(1f));
    }
}
