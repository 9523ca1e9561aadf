/*
 * Physics pieces that fade out: InitPiece sets random timings, colour, a rising sorting order and
 * collision mode, LivePiece schedules the fade, and Update lowers alpha each frame until the clip
 * is destroyed.
 */
using System;
using UnityEngine;

public class PieceController : StaticMovieClip {	
	/// <summary>
	/// Shared by all pieces and incremented in InitPiece, so each new piece draws above earlier
	/// ones.
	/// </summary>
	public static int order = 0;
	
	private const float _minDelayForDisappear = 3f;
	private const float _maxDelayForDisappear = 6f;

	private const float _minTimeForDisappear = 1f;
	private const float _maxTimeForDisappear = 2f;
	
	private float _delayForDisappear;
	private float _timeForDisappear;
	private float _deltaForDisappear;
	
	public Renderer _rendererPiece;
	public Rigidbody2D rb;
	
	public Vector2 preBakedVectorOfForce;	
	public float prebakedTorque;
	public Vector3 prebakedDeltaPosition;
	
	private bool _initialized;
	
	private bool _isDisappearing;
	private Color _colorPiece;
	
	public void InitPiece() {
		InitStaticMovieClip(true);
					
		_rendererPiece = spriteRenderer;
		
		_delayForDisappear = UnityEngine.Random.Range(_minDelayForDisappear, _maxDelayForDisappear);
		_timeForDisappear = UnityEngine.Random.Range(_minTimeForDisappear, _maxTimeForDisappear);
		// Alpha drops by this amount every frame, not per second; at 0.02 an opaque piece vanishes
		// after 50 frames.
		_deltaForDisappear = UnityEngine.Random.Range(0.01f, 0.05f);
		
		_colorPiece = spriteRenderer.color;	
		
		order++;		
		spriteRenderer.sortingOrder = order;
				
		rb = GetComponent<Rigidbody2D>();
		
		if (!GameManager.Instance.isLowDevice) {
			
			rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
		}
		else {			
			rb.collisionDetectionMode = CollisionDetectionMode2D.Discrete;	
		}
	}
	
	public void LivePiece() {		
		// Uses the delay set in InitPiece, so InitPiece must run first.
		Invoke("_StartDisappear", _delayForDisappear);
	}
	
	private void _StartDisappear() {
		_isDisappearing = true;
	}
	
	private void Update() {
		if (_isDisappearing) {
			_colorPiece.a -= _deltaForDisappear;			
			spriteRenderer.color = _colorPiece;
			
			if (_colorPiece.a <= 0f) {				
				DestroyMovieClip();
			}
		}
	}
}
