/*
 * Drives one pooled pickup in the runner. Create picks a sprite, scale, hit area and attached
 * effects for the requested TYPE and shows the object. PlayGettingEffect spawns the pickup effect
 * where it stands. Setting State to Dead hides the object and destroys its attached effect. Awake
 * must run before Create, because Create restores the effect and collider values saved there.
 * Other code moves the object through the STATE values; only Dead has side effects here.
 * MoveToPlayer is a coroutine that pulls the object toward a given transform.
 */
using UnityEngine;
using System.Collections;

public class Star : MonoBehaviour {

	public enum STATE {
		Initializing, Spawning, WaitingToMove, Moving, MoveToPlyaer, Hitting, Attacking, Dying, Dead
	};
	
	public enum TYPE {
		normal, coin, goldTicket, shield, bigCandy, smallCandy, bearTicket, obstacle, magnet, bearjelly, rainbow, goldjelly
	};

	public GameObject gettingEffect = null;

	/// <summary>
	/// _state starts at Initializing, the enum's first value, so a fresh object counts as
	/// Initializing until State is assigned.
	/// </summary>
	STATE _state;
	int _index;
	public TYPE _type;
	/// <summary>
	/// Set only for rainbow pickups, to the 0–6 index into MainGame.feverAtlasName that chose the
	/// sprite; other types leave the previous value in place.
	/// </summary>
	public int rainbowIndex;

	/// <summary>
	/// The effect object parented under this pickup by AddEffect. Setting State to Dead destroys
	/// it, so it does not survive into the next reuse.
	/// </summary>
	GameObject addedEffect;
	private float _moveTime;

	// The prefab's pickup effect and hit area, which obstacles and magnets replace.
	GameObject normalEffect;
	float normalRadius;
	Vector3 normalCenter;

	void Awake() {
		normalEffect = gettingEffect;
		// The collider is cast to SphereCollider, so these reads need a sphere collider; with any
		// other collider the cast gives null and the access throws.
		normalRadius = (collider as SphereCollider).radius;
		normalCenter = (collider as SphereCollider).center;
	}
	
	public void Initialize() {
		// The setter only acts when the value changes, so this detour makes the Dead step always
		// fire. On a fresh object Initializing is already current and is skipped, then Dead runs.
		// On a reused Dead object the switch to Initializing is a change, and Dead then runs again
		// to hide it and drop its effect.
		State = STATE.Initializing;
		State = STATE.Dead;
	}
	
	/// <summary>
	/// Sets up a pooled pickup for reuse. addedEffect, _moveTime, the pickup effect and the hit area
	/// are reset first because the same object may come back from an earlier life.
	/// </summary>
	public void Create(TYPE gtype) {
		_type = gtype;
        addedEffect = null;
        _moveTime = 0;
		gettingEffect = normalEffect;
		(collider as SphereCollider).radius = normalRadius;
		(collider as SphereCollider).center = normalCenter;

		// In fever mode the normal pickup effect is replaced by a loaded prefab; the magnet case
		// below overrides it again.
		if( MainGame.GetInstance().isFever ) {
			gettingEffect = Resources.Load("eff_EatStar_C") as GameObject;	
		}

		gameObject.SetActive(true);

		// With no child sprite the whole visual setup is skipped, but the object is still
		// activated and set to Spawning.
		exSprite sprite = this.GetComponentInChildren<exSprite>();
		if( sprite ) {
			switch (_type) {
				case TYPE.normal:
				{
					// The int overload of Random.Range excludes the max, so r is 0..7 and the
					// sprite name runs from jelly01 to jelly08.
					int r = Random.Range(0,8);
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("jelly0"+(r+1)), false );
					sprite.transform.localScale = new Vector3(0.007f,0.007f,0.007f);
					_type = TYPE.normal;
					break;
				}
				case TYPE.coin:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("item_gold"), false );
					sprite.transform.localScale = new Vector3(0.008f,0.008f,0.008f);						
					// The shine is placed at the pickup's world position before AddEffect parents
					// it, so it keeps that spot as a child.
					GameObject star_shine = Instantiate(Resources.Load("eff_Jelly_Shine")) as GameObject;
					star_shine.transform.position = this.transform.position;
					AddEffect(star_shine);
					break;
				}
				case TYPE.goldTicket:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("item_goldbar"), false );					
					sprite.transform.localScale = new Vector3(0.008f,0.008f,0.008f);						
					GameObject star_shine = Instantiate(Resources.Load("eff_Jelly_Shine")) as GameObject;
					star_shine.transform.position = this.transform.position;
					AddEffect(star_shine);
					break;
				}
				case TYPE.shield:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("item_shield"), false );					
					sprite.transform.localScale = new Vector3(0.008f,0.008f,0.008f);					
					GameObject shield_shine = Instantiate(Resources.Load("eff_shield_item")) as GameObject;
					AddEffect(shield_shine);
					// Set after parenting, so this local offset puts the shield effect just in
					// front of the pickup on z.
					shield_shine.transform.localPosition = new Vector3(0,0,-0.001f);
					break;
				}
				case TYPE.bigCandy:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("item_redbull"), false );
					sprite.transform.localScale = new Vector3(0.008f,0.008f,0.008f);						
					GameObject star_shine = Instantiate(Resources.Load("eff_Jelly_Shine")) as GameObject;
					star_shine.transform.position = this.transform.position;
					AddEffect(star_shine);
					star_shine = Instantiate(Resources.Load("eff_item_light")) as GameObject;
					star_shine.transform.position = this.transform.position;
					// addedEffect was set by AddEffect just above, so the light is parented under
					// the shine and is destroyed together with it.
					star_shine.transform.parent = addedEffect.transform;
					break;
				}
				case TYPE.smallCandy:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("item_yogurt"), false );
					sprite.transform.localScale = new Vector3(0.008f,0.008f,0.008f);						
					GameObject star_shine = Instantiate(Resources.Load("eff_Jelly_Shine")) as GameObject;
					star_shine.transform.position = this.transform.position;
					AddEffect(star_shine);
					break;
				}
				case TYPE.bearTicket:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("item_bear"), false );
					sprite.transform.localScale = new Vector3(0.008f,0.008f,0.008f);						
					GameObject star_shine = Instantiate(Resources.Load("eff_Jelly_Shine")) as GameObject;
					star_shine.transform.position = this.transform.position;
					AddEffect(star_shine);
					break;		
				}
				case TYPE.obstacle:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("item_obstacle"), false );
					sprite.transform.localScale = new Vector3(0.011f,0.011f,0.011f);					
					(sprite.transform.parent.collider as SphereCollider).center = new Vector3(0.02f,-0.02f,0);
					(sprite.transform.parent.collider as SphereCollider).radius = 0.23f;
					break;		
				}
				case TYPE.magnet:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("item_magnet"), false );
					sprite.transform.localScale = new Vector3(0.011f,0.011f,0.011f);					
					(sprite.transform.parent.collider as SphereCollider).radius = 0.23f;
					// The magnet has its own pickup effect, which replaces both the normal and the
					// fever one.
					gettingEffect = Resources.Load("eff_magnet") as GameObject;
					break;		
				}
				case TYPE.bearjelly:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("Bearjelly"), false );
					sprite.transform.localScale = new Vector3(0.008f,0.008f,0.008f);						
					GameObject star_shine = Instantiate(Resources.Load("eff_Jelly_Shine")) as GameObject;
					star_shine.transform.position = this.transform.position;
					AddEffect(star_shine);
					break;		
				}
				case TYPE.rainbow:
				{
					// r is 0..6 and picks one of the fever atlas names; it is stored in
					// rainbowIndex so other code can tell which one was shown.
					int r = Random.Range(0,7);
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName(MainGame.feverAtlasName[r]), false );
					sprite.transform.localScale = new Vector3(0.008f,0.008f,0.008f);						
					rainbowIndex = r;
					break;		
				}
				case TYPE.goldjelly:
				{
					sprite.SetSprite( sprite.atlas, sprite.atlas.GetIndexByName("jelly_gold"), false );
					sprite.transform.localScale = new Vector3(0.007f,0.007f,0.007f);	
					GameObject star_shine = Instantiate(Resources.Load("eff_Jelly_Shine")) as GameObject;
					star_shine.transform.position = this.transform.position;
					AddEffect(star_shine);
					break;		
				}
			}
		}
		// Spawning is set last, after the object is active and its look is set.
		State = STATE.Spawning;		
	}
	
	public void PlayGettingEffect() {
		// Types with no effect (none set on the prefab) spawn nothing.
		if( gettingEffect == null ) return;
		
		// The spawned effect is not parented to the pickup, so it stays when the pickup is set
		// Dead.
		GameObject go = Instantiate(gettingEffect) as GameObject;
		go.transform.position = this.transform.position;
	}
	
	public void AddEffect(GameObject obj) {
		obj.transform.parent = this.transform;	
		// Only the latest object is kept here, and it is the one Dead destroys.
		addedEffect = obj;
	}
	
	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			_index = value;
		}
	}
	
	public TYPE Type
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
		}
	}
	
	public STATE State
	{
		get
		{
			return _state;
		}
		set
		{
			// Assigning the current value again does nothing, which Initialize relies on.
			if (_state != value)
			{
				_state = value;
				
				switch (_state)
				{
				case STATE.Dead:
					// Deactivating also stops coroutines running on this object, such as
					// MoveToPlayer.
					this.gameObject.SetActive(false);
					if( addedEffect != null ) {
                        Destroy( addedEffect );
						addedEffect = null;
					}
					break;
				default:
					break;
				}
			}
		}
	}
	
	public float MoveTime
	{
		get
		{
			return _moveTime;
		}
		set
		{
			_moveTime = value;
		}
	}

	public IEnumerator MoveToPlayer(Transform player) {
		
		// A squared length is never negative, so this loop does not end on its own; it runs until
		// the coroutine is stopped or the object is deactivated.
		while( (transform.position - player.position).sqrMagnitude >= 0 ) {
			// The step re-aims at the player's current position every frame at 10 units per
			// second; at 60 frames per second that is about 0.17 units per frame.
			transform.position += ((player.position - transform.position).normalized * 10f) * Time.deltaTime;
			yield return null;
		}
	}

}
