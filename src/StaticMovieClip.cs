/*
 * Sets up a sprite-based actor once, either from Start or from an earlier direct call to
 * InitStaticMovieClip. It finds the main child's SpriteRenderer, can set its sorting layer and a
 * rising sorting order, hides it when flagged, and gives a present collider a new physics material
 * when usePhysicsData is set.
 */
using UnityEngine;

public class StaticMovieClip : BaseActor
{
    public bool isInvisible = false;
    public bool useAutomaticOrder = true;
    protected Transform _childOfSprite;
    protected Collider2D _collider;
    protected Rigidbody2D _rigidBody;
	
	/// <summary>
	/// Shared by every instance and never reset here, so clips using automatic order that
	/// initialise later sort above earlier ones.
	/// </summary>
	public static int orderStatic = 0;
    
	public StaticMovieClip() {}

    protected SpriteRenderer spriteRenderer { get; set; }
	
	private bool _isInited=false;
	
	/// <summary>
	/// Skips setup if InitStaticMovieClip already ran, so the shared counter is not bumped twice.
	/// </summary>
	void Start () {
		if (!_isInited)
		{
			InitStaticMovieClip(true);
		}
	}

    public void InitStaticMovieClip(bool __withShiftOut = true)
    {
		_isInited = true;
        MovieClipProp propMC = GetComponent<MovieClipProp>();

        InitMainChild();
        spriteRenderer = __mainChild.GetComponent<SpriteRenderer>();
		
		if (useAutomaticOrder)
		{
			spriteRenderer.sortingLayerName = propMC.sortingLayerMovieClip.ToString();
        	spriteRenderer.sortingOrder = orderStatic + spriteRenderer.sortingOrder;
			
			orderStatic++;
		}

        if (isInvisible) spriteRenderer.enabled = false;

        _collider = GetComponent<Collider2D>();
        _rigidBody = GetComponent<Rigidbody2D>();
        RestoreIsKinematicOption(_rigidBody);

        if (_collider && usePhysicsData)
        {
            PhysicsMaterial2D mat = new PhysicsMaterial2D();
            mat.friction = friction;
            mat.bounciness = bounciness;
            _collider.sharedMaterial = mat;
        }

        ReattachSpriteForObject scriptReatach = __mainChild.GetComponent<ReattachSpriteForObject>();
        if (scriptReatach)
        {
            scriptReatach.Init();
        }
    }
}
