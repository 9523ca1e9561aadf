using UnityEngine;

/// <summary>
/// Мотор на шарнирном соединении двух тел
/// </summary>
public class MotorJointController : MovieClipBase
{
	/// <summary>
	/// Мощность мотора
	/// </summary>
	public float power = 1f;

	/// <summary>
	/// Крутится ли мотор с самого начала
	/// </summary>
	public bool cycled = true;
	
	/// <summary>
	/// Соединяемые тела (если не заданы - ищутся в точке мотора)
	/// </summary>
	public Collider2D firstBody;
	public Collider2D secondBody;
	private float _finalSpeed;
	private bool _isChangingSpeed;
	private bool _isStopped;

	/// <summary>
	/// Созданный шарнир
	/// </summary>
	private HingeJoint2D __jointScript;

	private LoopSoundScript loopControllerScript;

	// загружаем
	private void Start()
	{
		// анимация
		InitMovieClipBase(0, false);
		
		loopControllerScript = GetComponent<LoopSoundScript>();

		// Excludes the SawTrigger layer, so saw triggers are not picked as bodies.
		LayerMask sawTriggers = 1 << LayerMask.NameToLayer("SawTrigger");
		sawTriggers = ~sawTriggers;

		Collider2D[] cols = Physics2D.OverlapPointAll(transform.position, sawTriggers);
		// Auto mode needs exactly two colliders at the point; otherwise both bodies must be
		// assigned, or no joint is made.
		if(cols.Length == 2 || (firstBody != null && secondBody != null))
		{
			// A body found at the point is the one of the two that is not the body already assigned.
			Collider2D first = firstBody != null ? firstBody : (cols[0] != secondBody ? cols[0] : cols[1]);
			Collider2D second = secondBody != null ? secondBody : (cols[1] != first ? cols[1] : cols[0]);
			
			// пытаемся установить риб бади
			if(!first.GetComponent<Rigidbody2D>())
			{
				Rigidbody2D rb = first.gameObject.AddComponent<Rigidbody2D>();
				// Requires a BaseActor on any body that gets a Rigidbody2D added here.
				first.gameObject.GetComponent<BaseActor>().noNeedRestoreKinematicOption = true;
				rb.bodyType = RigidbodyType2D.Kinematic;
			}
			
			if(!second.GetComponent<Rigidbody2D>())
			{
				Rigidbody2D rb = second.gameObject.AddComponent<Rigidbody2D>();
				second.gameObject.GetComponent<BaseActor>().noNeedRestoreKinematicOption = true;
				rb.bodyType = RigidbodyType2D.Kinematic;
				
				// примим возможный вариант, что правильный обжект наоборот?
				if(firstBody == null && secondBody == null)
				{
					first = cols[1];
					second = cols[0];
				}
			}
			
			__jointScript = first.gameObject.AddComponent<HingeJoint2D>(); // создать жоинт объект

			__jointScript.enableCollision = false; // откл коллизий между двумя телами
			__jointScript.connectedBody = second.GetComponent<Rigidbody2D>(); // ставим второе тело
			// Both anchors come from the motor's world point, so the hinge sits exactly under the
			// motor.
			__jointScript.anchor = first.GetComponent<Rigidbody2D>().transform.InverseTransformPoint(transform.position); // первая привязка
			__jointScript.connectedAnchor = second.GetComponent<Rigidbody2D>().transform.InverseTransformPoint(transform.position); // вторая привязка
			// Turned off so Unity does not recalculate the connected anchor set above.
			__jointScript.autoConfigureConnectedAnchor = false;	

			// если мотор изначально не крутится - скорость ноль
			if(!cycled)
			{
				JointMotor2D motorRef = __jointScript.motor; // настройки мотора
				motorRef.motorSpeed = 0f; // установка скорости
				__jointScript.motor = motorRef; // передаем настройки мотора

				_isStopped = true;
			}else
			{
				JointMotor2D motorRef = __jointScript.motor; // настройки мотора
				motorRef.motorSpeed = power; // установка скорости
				__jointScript.motor = motorRef; // передаем настройки мотора
				
				_isStopped = false;
				
				// играем анимацию
				_animation.PlayAnimation("onlyOneAnimation", null, false, true);

				//заупскаем цикл звука
				loopControllerScript.StartLoop();
			}
			
			// присоединим трансформ
			transform.parent = second.transform;
		}
	}

	/// <summary>
	/// Receives the toggle from a button; each call flips between ramping up to power and ramping
	/// down to zero.
	/// </summary>
	private void ButtonPressedMessage()
	{
		_isStopped = !_isStopped;
		
		// играем анимацию
		if(!_isStopped)
		{
			_isChangingSpeed = true; // флаг на изменение
			_finalSpeed = power;
			
			// играем анимацию
			_animation.PlayAnimation("onlyOneAnimation", null, false, true);
			
			//заупскаем цикл звука
			loopControllerScript.StartLoop();
		}
		else
		{
			_isChangingSpeed = true; // флаг на изменение
			_finalSpeed = 0f;	
			
			// цепануть анимацию
			_animation.StopAnimation();

			//стопаем цикл звука
			loopControllerScript.StopLoop();
		}
	}
	
	void Update()
	{
		// Without a joint (no bodies found at the start) there is no motor to change.
		if(_isChangingSpeed && __jointScript)
		{
			JointMotor2D motorRef = __jointScript.motor; // настройки мотора
			// ставим интерполяц. скорость. До тех пор, пока екст скорость не = установлена
			motorRef.motorSpeed = Mathf.Lerp(motorRef.motorSpeed, _finalSpeed, Time.deltaTime * 10f);
			
			// считаем, на сколько мы приблизились к конечной точке установки
			if(_isStopped)
			{
				// The 0.01 margins snap the speed to its target, since an easing step never quite
				// reaches it; this assumes power is positive.
				if(motorRef.motorSpeed - 0.01f < 0f)
				{
					motorRef.motorSpeed = 0f;
					_isChangingSpeed = false;
				}
			}else
			{
				if(motorRef.motorSpeed + 0.01f > power)
				{
					motorRef.motorSpeed = power;
					_isChangingSpeed = false;
				}
			}
			
			__jointScript.motor = motorRef; // передаем настройки мотора
		}
	}
}
