using UnityEngine;

// this script is for destroying brick walls in pool item
public class BrickWallPoolController : MonoBehaviour {

    // destroying wall controllers
    private DestroyingBrickWallController[] _walls;
    private bool _exposed;
    private bool wasSounded;
	
    // assignment of destroying wall controllers by script's children
	void Start ()
    {
        // quantity of destroying walls is equal to quantity of children in this object
        _walls = new DestroyingBrickWallController[transform.childCount];
        for (int i = 0; i < _walls.Length; i++) {
            _walls[i] = transform.GetChild(i).GetComponent<DestroyingBrickWallController>();
            // Only the first wall may play a sound, so a blast that breaks the whole pool sounds
            // once.
            _walls[i].canSound = !wasSounded;
            wasSounded = true;
        }
	}

    // explodes all walls of the pool when one of them is destroyed
    public void OneWallWasDestroyed (GameObject __explosion)
    {
        // to prevent recalling of function by several destroyingbrick walls
        if (_exposed)
            return;

        _exposed = true;
        // explode each destroying wall controller
        for (int i = 0; i < _walls.Length; i++)
        {
            // Walls already removed are skipped; each remaining one is exploded with the same
            // explosion.
            if(_walls[i] != null)
            _walls[i].Explode(__explosion);
        }
    }
}
