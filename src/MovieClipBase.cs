using UnityEngine;

/// <summary>
/// Общий интерфейс для всего, что движется и дышит
/// Унаследован от BaseActor
/// </summary>
public class MovieClipBase : BaseActor
{
	/// <summary>
	/// Описывает, как будет со скоростью по рисуемой анимации
	/// </summary>
	public float delayBetweenFrames = 0.03f;

	/// <summary>
	/// Контроллер анимации
	/// </summary>
	public AnimationMovieClipController _animation;
	
	/// <summary>
	/// Коллайдер предмета
	/// </summary>
	protected Collider2D _collider;
	
	/// <summary>
	/// Ссылка на физическое тело
	/// </summary>
	public Rigidbody2D _rigidBody;

	/// <summary>
	/// Проинициализирована ли база
	/// </summary>
	private bool _isBaseInited;

	// самоинициализация
	private void Start()
	{
		// Covers objects that never call InitMovieClipBase themselves; subclasses with their own
		// Start hide this one.
		if(!_isBaseInited)
			InitMovieClipBase();
	}

	/// <summary>
	/// Инициализация анимации и физики объекта
	/// </summary>
	/// <param name="__order">Глубина</param>
	public void InitMovieClipBase(int __order = 0, bool force = false)
	{
		// Without force, a second call does nothing; force lets an owner re-init with its own sort
		// order.
		if(_isBaseInited && force == false) return;
		_isBaseInited = true;
		
		InitMainChild();
		
		AnimationsStorage.InitAnimations(__mainChild.name);
		
		_animation = __mainChild.GetComponent<AnimationMovieClipController>();
		_animation.Init(__order, force);
		
		// Коллайдер и динамика
		_collider = GetComponent<Collider2D>();
		_rigidBody = GetComponent<Rigidbody2D>();
		// Runs after _rigidBody is read, so it may receive null when the object has no body.
		RestoreIsKinematicOption(_rigidBody);

		// физический материал
		if(_collider && usePhysicsData)
		{
			// A new material is made for each object, so its friction and bounciness are not
			// shared with others.
			var material = new PhysicsMaterial2D();
			material.friction = friction;
			material.bounciness = bounciness;
			_collider.sharedMaterial = material;
		}
	}
	
	/// <summary>
	/// Возвращает контроллер анимации
	/// </summary>
	/// <returns>controller</returns>
	public AnimationMovieClipController GetAnimationOfMovieClip()
	{
		return _animation;
	}
}
