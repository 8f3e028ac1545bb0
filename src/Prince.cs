/*
 * Drives the player character hopping between planets. Start spawns the selected animal sprite and
 * its tail particle effect as children, and TouchJump launches the player off the current planet.
 * Update then moves it each frame until UpdateCollision finds a planet and LandedPlanet parents
 * the player to it. The private _state field steers everything: 0 is standing on a planet, 1
 * flying, 2 dying in flight and 4 dashing, and outside calls such as Falling, Dash, Die and
 * Rebirth switch it. Growth doubles the scale and the contact radius used by both collision and
 * landing.
 */
using UnityEngine;

public class Prince : MonoBehaviour {
	public float power;
	public GameObject prefabFootEffect;
	public GameObject guideLine;
	public GameObject shieldBarrier;
	public Transform footstepPoint;
	public GameObject[] prefabAnimals;
	public GameObject prefabEffDead;

	int _state;
	public int state { get { return _state; } }
	public static class STATE { public const int idle = 0, landing = 1; }
	int jumpCount;
	float velX;
	float velY;
	float doubleJumpPower;
	bool isBlink;
	float blinkTime;
	float eatingAniTime;

	bool boostGuideLine;
	bool isGrowth;
	bool _pause;
	/// <summary>
	/// Setting Pause freezes the sprite animation, and also the tail particles while flying (state
	/// 1); Update returns early, so no movement, collision or blinking runs.
	/// </summary>
	public bool Pause { 
		get { return _pause; } 
		set {
			_pause = value;
			if( _pause ) {
				if( state == 1 ) tailEffect.Pause();
				GetComponentInChildren<exSpriteAnimation> ().Pause ();
			}
			else {
				if( state == 1 ) tailEffect.Play();
				exSpriteAnimation exSpriteAni = GetComponentInChildren<exSpriteAnimation>();
				if( exSpriteAni ) exSpriteAni.Resume ();
			}
		}
	}

	int animalId;
	ParticleSystem tailEffect;

	exSpriteAnimation playerAnim;
	exSprite playerSprite;

	MainGame mainGame;

	Vector3 oldPosition;
	int deadEffectType;

	GameObject effDead;

	void Start () {
		mainGame = MainGame.GetInstance ();
		_state = 0;
		jumpCount = 0;
		velX = 0;
		velY = 0;
		// The second jump uses 70% of the first jump's power: power 10 gives 7.
		doubleJumpPower = power / 10 * 7;
		Pause = false;
		isGrowth = false;

		animalId = UserProfile.Instance ().SelectedAnimal;

		// animalId indexes prefabAnimals, so the profile's selection must lie within that array.
		GameObject player = Instantiate(prefabAnimals[animalId]) as GameObject;
		player.transform.parent = transform;
		player.transform.localPosition = new Vector3(0,0,0);

		playerSprite = player.GetComponent<exSprite> ();
		playerAnim = player.GetComponent<exSpriteAnimation> ();

		// Ids 0, 1, 3, 6 and 7 share the rabbit tail effect; 2, 4 and 5 each load their own.
		switch (animalId) {
		case 0 :
		case 1 :
			player = Instantiate(Resources.Load("Rabbit_TailEffect")) as GameObject;
			break;
		case 2 :
			player = Instantiate(Resources.Load("Pig_TailEffect")) as GameObject;
			break;
		case 3 :
			player = Instantiate(Resources.Load("Rabbit_TailEffect")) as GameObject;
			break;
		case 4 :
			player = Instantiate(Resources.Load("Panda_TailEffect")) as GameObject;
			break;
		case 5 :
			player = Instantiate(Resources.Load("Chicken_TailEffect")) as GameObject;
			break;
		case 6 :
			player = Instantiate(Resources.Load("Rabbit_TailEffect")) as GameObject;
			break;
		case 7 :
			player = Instantiate(Resources.Load("Rabbit_TailEffect")) as GameObject;
			break;
		}

		player.transform.parent = transform;
		player.transform.localPosition = Vector3.zero;
		tailEffect = player.GetComponent<ParticleSystem> ();
		// The tail effect runs only while airborne: TouchJump and Falling start it, and landing
		// stops it.
		tailEffect.Stop ();
	}

	void Awake () {
	}
	
	void Update () {
		if (Pause)
			return;

		UpdateCollision ();

		// Die with a type other than 0 sets this, making the death effect drift upward at one unit
		// per second.
		if (deadEffectType == 2) {
			effDead.transform.Translate(new Vector3(0, 1 * Time.deltaTime, 0));
		}
		// State 2 (dying in flight) keeps the ballistic motion going, so the body goes on falling.
		if (_state == 1 || _state == 2) {
			UpdateJump ();
		}
		UpdateBlink ();
	}

	void UpdateCollision() {
		int planet_count = 0;
		float radiusDelta;
		// radiusDelta is the player's own contact radius, added to each target's collider radius;
		// it doubles when grown.
		if( isGrowth )
			radiusDelta = 0.6f;
		else 
			radiusDelta = 0.3f;

		float collisionRad = 0;
		// Animal 7 gets an extra attraction range scaled by its level ability, e.g. ability 50
		// with radiusDelta 0.3 gives 0.15.
		if (animalId == 7) {
			collisionRad = radiusDelta * GlobalData.GetAbilityValue(animalId, UserProfile.Instance().AnimalLevel[animalId]) / 100f;
		}

		// While dashing, only stars are collected, and the return limits pickup to one per frame.
		if( state == 4 ) {
			float gravityRad;

			foreach(Planet planet in mainGame.GetPlanetList()) {
				gravityRad = (planet.collider as SphereCollider).radius;
				
				// The scan stops at the first planet whose left edge lies past the player's reach,
				// so it relies on the planet list being ordered by x.
				if(planet.transform.position.x - gravityRad > transform.position.x + radiusDelta ) {
					break;
				}
				foreach(Star star in planet.GetStarList()) {
					gravityRad = (star.collider as SphereCollider).radius;
					gravityRad += radiusDelta;
					if( (star.transform.position - transform.position).magnitude < gravityRad ) {
						star.PlayGettingEffect();
						
						mainGame.RemoveStar( star );
						return;
					}
				}
				planet_count++;
			}
		}

		if( state == 1 ) {
			float radius;

			// Option items are skipped during fever.
			if( !mainGame.isFever ) {
				foreach(Star star in mainGame.GetOptionItemList()) {
					radius = (star.collider as SphereCollider).radius;
					radius += radiusDelta;
					if( (star.transform.position - transform.position).magnitude < radius ) {
						star.PlayGettingEffect();
						
						mainGame.RemoveStar( star );
						// The eating animation restarts only if it isn't already playing;
						// UpdateJump switches back to jump after 0.3 s.
						if(eatingAniTime == 0) playerAnim.Play("eating");
						eatingAniTime = 0.3f;
						return;
					}
				}
			}

			foreach( Planet planet in mainGame.GetPlanetList() ) {
				radius = (planet.collider as SphereCollider).radius;

				if(planet.transform.position.x - radius > transform.position.x + radiusDelta ) {
					break;
				}
				radius += radiusDelta;
				// Landing wins over star pickup on the same planet, and the method returns after
				// the first hit.
				if( (planet.transform.position - transform.position).magnitude < radius ) {
					LandedPlanet( planet.gameObject );
					// An empty planet starts dropping once it is landed on.
					if(planet.state == Planet.STATE.empty) {
						planet.StartDropping();
					}
					CreateFootStepEffect();
					return;
				}

				foreach(Star star in planet.GetStarList()) {
					radius = (star.collider as SphereCollider).radius;
					radius += radiusDelta;
					
					// For animal 7, a star inside the wider attraction range starts flying to the
					// player; setting its state keeps the coroutine from starting again.
					if(animalId == 7 && star.State != Star.STATE.MoveToPlyaer){
						if((star.transform.position-transform.position).magnitude < radius + collisionRad){
							StartCoroutine(star.MoveToPlayer(transform));
							star.State = Star.STATE.MoveToPlyaer;
						}
					}

					if( (star.transform.position - transform.position).magnitude < radius ) {
						star.PlayGettingEffect();

						mainGame.RemoveStar( star );
						if(eatingAniTime == 0) playerAnim.Play("eating");
						eatingAniTime = 0.3f;
						return;
					}
				}
				planet_count++;
			}
		}
	}
	
	public void TouchJump() {
		if( jumpCount == 0 ) {
			// The launch follows the player's own up axis: at z rotation 0 all power goes to velY,
			// and at 90 degrees it all goes to negative velX.
			velX = power * -Mathf.Sin(transform.eulerAngles.z * Mathf.Deg2Rad );
			velY = power * Mathf.Cos(transform.eulerAngles.z * Mathf.Deg2Rad );
			transform.parent = null;
			jumpCount = 1;
			_state = 1;
			playerAnim.Play("jump");
			eatingAniTime = 0;
			if(boostGuideLine) guideLine.SetActive(false);
			tailEffect.Play();

			// oldPosition records the take-off point that GetJumpDelta measures from.
			oldPosition = transform.position;
			MainGameSound.PlaySoundJump();
		}
		else if( jumpCount == 1 ) {
			// The double jump ignores orientation and uses a fixed 325 degree angle: about 0.57 of
			// doubleJumpPower to the right and 0.82 upward.
			velX = doubleJumpPower * -Mathf.Sin(325 * Mathf.Deg2Rad );
			velY = doubleJumpPower * Mathf.Cos(325 * Mathf.Deg2Rad );
			jumpCount = 2;
			MainGameSound.PlaySoundJump();
		}
	}
	public float GetJumpDelta() {
		// Returns the y midway between take-off and now: take-off 2 and current 6 give 4.
		float height = transform.position.y - oldPosition.y;
		return oldPosition.y + (height / 2f);
	}

	void UpdateJump () {
		if(eatingAniTime > 0) {
			eatingAniTime -= Time.deltaTime;
			if(eatingAniTime <= 0) {
				eatingAniTime = 0;
				playerAnim.Play("jump");
			}
		}

		float dt = Time.deltaTime;
		// A simple Euler step under a constant gravity of 10.88 units per second squared; the
		// sprite is kept upright while airborne.
		transform.position += new Vector3 (velX * dt, velY * dt, 0);
		velY -= 10.88f * dt;
		transform.up = new Vector3 (0,1,0).normalized;
	}
	
	public void LandedPlanet (GameObject planet) {
		// dir points from the player to the planet centre, so its negation makes the player stand
		// facing outward.
		Vector3 dir = planet.transform.position - transform.position;
		float rad = (planet.collider as SphereCollider).radius;
		if( isGrowth )
			rad += 0.6f;
		else
			rad += 0.3f;

		transform.parent = planet.transform;
		_state = 0;
		jumpCount = 0;
		velX = 0;
		velY = 0;
		playerAnim.Play ("stand");
		if( boostGuideLine )
			guideLine.SetActive (true);
		tailEffect.Stop();

		transform.up = dir * -1;
		// Only the z part of the local rotation is kept, so the player turns in the screen plane
		// alone.
		transform.localRotation = new Quaternion (0,0,transform.localRotation.z,transform.localRotation.w);
		float r = transform.localRotation.eulerAngles.z * Mathf.Deg2Rad;
		// Places the player on a circle of radius rad at local angle r: r 0 gives (0, rad) and r
		// 90 degrees gives (-rad, 0); z -0.1 draws it in front of the planet.
		transform.localPosition = new Vector3 (rad * -Mathf.Sin(r), rad * Mathf.Cos(r), -0.1f);
	}
	
	void CreateFootStepEffect () {
		GameObject footEffect = Instantiate (prefabFootEffect) as GameObject;
		footEffect.transform.position = new Vector3 (footstepPoint.position.x, footstepPoint.position.y, -0.1f);
		footEffect.transform.up = transform.up;
		MainGameSound.PlaySoundLanding();
	}

	public bool IsBlink { get { return isBlink; } }

	public void SetBlink (float t) {
		isBlink = true;
		blinkTime = t;
	}

	void UpdateBlink () {
		if (isBlink) {
			blinkTime -= Time.deltaTime;
			// Alternates every 100 ms, half transparent while the millisecond remainder mod 200 is
			// below 100; e.g. blinkTime 1.25 gives 50, so half alpha.
			if((blinkTime*1000)%200 < 100) {
				playerSprite.color = new Color(1,1,1,0.5f);
			}
			else {
				playerSprite.color = new Color(1,1,1,1);
			}
			if(blinkTime <= 0) {
				playerSprite.color = new Color(1,1,1,1);
				isBlink = false;
			}
		}
	}

	public void SetSmash () {
		velX = velX / 2;
	}

	public void SetBarrier(bool barrier) {
		shieldBarrier.SetActive (barrier);
	}

	public void SetGuideLineGrade(int g) {
		exSprite sprite = guideLine.GetComponent<exSprite> ();
		// Grade g maps to alpha (g+1)/13, so 12 is fully opaque and 0 gives about 0.08.
		sprite.color = new Color(1,1,1,(g+1)/13f);
	}

	public void SetGuideLineBoost(bool b) {
		boostGuideLine = b;
		guideLine.SetActive (boostGuideLine);
	}

	/// <summary>
	/// Knocks the player off into a slow drift with no jumps left (jumpCount 2) and two seconds of
	/// blinking.
	/// </summary>
	public void Falling() {
		velX = 1f;
		velY = 0f;
		jumpCount = 2;
		_state = 1;
		transform.parent = null;
		playerAnim.Play ("jump");
		if( boostGuideLine )
			guideLine.SetActive (false);
		tailEffect.Play ();

		oldPosition = transform.position;

		SetBlink (2f);
	}
	
	/// <summary>
	/// Resetting the planet's rotation, together with the identity local rotation below, puts the
	/// player at the planet's top at (0, rad); any death effect and the tail particles are cleared
	/// too.
	/// </summary>
	public void Rebirth(Planet other) {
		other.transform.localRotation = Quaternion.identity;
		Vector3 dir = other.transform.position - transform.position;
		float rad = (other.collider as SphereCollider).radius;
		if (isGrowth)
			rad += 0.6f;
		else
			rad += 0.3f;
		
		transform.parent = other.transform;
		_state = 0;
		jumpCount = 0;
		velX = 0;
		velY = 0;
		playerAnim.Play ("stand");
		if( boostGuideLine )
			guideLine.SetActive (true);
		
		transform.up = dir.normalized * -1;
		transform.localRotation = Quaternion.identity;
		float r = transform.localRotation.eulerAngles.z * Mathf.Deg2Rad;
		transform.localPosition = new Vector3 (rad * -Mathf.Sin(r), rad * Mathf.Cos(r), -0.1f);

		if( effDead ) {
			Destroy(effDead);
			effDead = null;
		}
		deadEffectType = 0;

		StopTailEffect ();
	}
	
	public void Die(int type) {
		SetBarrier (false);
		playerAnim.Play ("dead");
		guideLine.SetActive (false);

		effDead = Instantiate (prefabEffDead) as GameObject;
		effDead.transform.position = transform.position;
		// Type 0 leaves the body in place with the effect raised by 0.25; any other type keeps the
		// body falling through state 2 while the effect rises in Update.
		if (type == 0) {
			deadEffectType = 1;
			effDead.transform.Translate (new Vector3 (0, 0.25f, -0.1f));
		}
		else {
			deadEffectType = 2;
			_state = 2;
		}
	}

	public void RemoveDeadEffect () {
		if( effDead ) {
			Destroy( effDead );
			effDead = null;
		}
		deadEffectType = 0;
	}

	public void StopTailEffect() {
		tailEffect.Stop ();
	}

	/// <summary>
	/// In state 4, UpdateCollision only collects stars, and Update does not run UpdateJump.
	/// </summary>
	public void Dash() {
		_state = 4;
		transform.parent = null;
		playerAnim.Play ("eating");
	}

	/// <summary>
	/// When grown on a planet, the player is placed back on the surface with the larger 0.6 offset
	/// so the doubled sprite does not sink into it.
	/// </summary>
	public void Growth(bool b) {
		isGrowth = b;

		if (isGrowth) {
			transform.localScale = new Vector3(2,2,2);

			if (transform.parent != null) {
				float rad = (transform.parent.collider as SphereCollider).radius;

				rad += isGrowth ? 0.6f : 0.3f;
				float r = transform.localRotation.eulerAngles.z * Mathf.Deg2Rad;
				transform.localPosition = new Vector3 (rad * -Mathf.Sin(r), rad * Mathf.Cos(r), -0.1f);
			}
		} else {
			transform.localScale = new Vector3(1,1,1);
		}
	}

	public bool IsGrowth { get { return isGrowth; } }

	void OnGUI () {
	}
}
