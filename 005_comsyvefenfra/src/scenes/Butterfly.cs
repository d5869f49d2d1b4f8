/*
 * Steers a butterfly with a 2D rigidbody toward ButterflyArea targets. Update either counts down a
 * landing or picks the next target, then flaps, scales the sprite, turns it to face its velocity,
 * and alternates gliding with flapping. _glideTime above zero means gliding and below zero means
 * flapping; _landTimer above zero means landed.
 */
using UnityEngine;

namespace com.syvefen.fra.scenes
{
	public class Butterfly : MonoBehaviour
	{
		#region SETTINGS
		float _pulseForce = 3f;
		float _pulseSpeed = 30f;
		float _glideTime = 1f;
		#endregion 

		#region PRIVATE
		Vector3 _target;
		ButterflyArea _targetArea;
		Vector3 _targetAreaOffset;
		float _pulseTimer;
		Vector3 _scale;
		float _maxPulseSpeed;
		Rigidbody2D _body;
		float _glideTimeMax;
		float _landTimer = 0;
		#endregion 

		#region PRIVATE PROPERTIES
		/// <summary>
		/// Follows the target area if one is set, recomputing its centre plus offset; otherwise
		/// returns the last stored point.
		/// </summary>
		Vector3 Target
		{
			get
			{
				if (_targetArea)
				{
					_target = _targetArea.gameObject.transform.position + _targetAreaOffset;
				}
				return _target;
			}
		}
		bool Gliding
		{
			get
			{
				return (_glideTime > 0);
			}
		}
		bool Landed
		{
			get
			{
				return (_landTimer > 0);
			}
		}
		#endregion

		#region Unity Methods
		void Start()
		{
			_scale = transform.localScale;
			_maxPulseSpeed = _pulseSpeed;
			_pulseSpeed = Random.Range(_maxPulseSpeed * 0.5f, _maxPulseSpeed);
			_target = transform.position;
			_body = GetComponent<Rigidbody2D>();
			_glideTimeMax = _glideTime;
		}

		void Update()
		{
			if (Landed)
			{
				UpdateLanded();
			}else{
				UpdateTarget();
			}
			UpdatePulse();
			UpdateAnimation();
			UpdateRotation();
			UpdateDebug();
			UpdateGliding();
		}
		/// <summary>
		/// Halves velocity every frame while landed and snaps onto Target once speed squared drops
		/// below 0.00001. When the timer runs out, the normal flap speed is restored and the area
		/// is cleared.
		/// </summary>
		void UpdateLanded()
		{
			_landTimer -= Time.deltaTime;
			if (_landTimer <= 0)
			{
				_pulseSpeed = Random.Range(_maxPulseSpeed * 0.5f, _maxPulseSpeed);
				_targetArea = null;
			}
			if (_body)
			{
				_body.velocity *= 0.5f;
				if (_body.velocity.sqrMagnitude < 0.00001f)
				{
					transform.position = Target;
				}
			}
		}
		void UpdateTarget()
		{
			Vector2 delta = Target - transform.position;
			// Arrival distance is 0.01 for a landing area, the area's radius for other areas, and
			// 1 with no area.
			float radiusTest = _targetArea ? _targetArea.Land ? 0.01f : _targetArea.Radius: 1;
      		if (delta.sqrMagnitude < radiusTest * radiusTest && !Gliding)
			{
				if (_targetArea && _targetArea.Land)
				{
					_landTimer = Random.Range(1, 10f);
					_pulseSpeed = Random.Range(1f, 3f);
				}else{
					ButterflyArea nextArea = ButterflyArea.FindArea(transform.position, 10);
					if (nextArea)
					{
		      			_targetAreaOffset = Random.insideUnitSphere * nextArea.Radius;
		      			_targetAreaOffset.z = 0;
						_targetArea = nextArea;
					}else{
						_targetArea = null;
					}
				}
			}
		}
		/// <summary>
		/// A glide of up to _glideTimeMax (1 s) is followed by a flap of up to the same length. A
		/// new glide after a flap is capped at 20% of that unless the butterfly is landed.
		/// </summary>
		void UpdateGliding()
		{
			if (_glideTime > 0)
			{
				_glideTime -= Time.deltaTime;
				if (_glideTime <= 0)
				{
					_glideTime = -Random.Range(0, _glideTimeMax);
				}
			}
			if (_glideTime < 0)
			{
				_glideTime += Time.deltaTime;
				if (_glideTime >= 0)
				{
					_glideTime = Random.Range(0, _glideTimeMax);
					if (!Landed)
					{
						_glideTime = Random.Range(0, _glideTimeMax * 0.2f);
					}
				}
			}
		}
		void UpdatePulse()
		{
			if (!Gliding)
			{   
				_pulseTimer -= (Time.deltaTime * _pulseSpeed);
				if (_pulseTimer <= 0)
				{
					_pulseTimer = Mathf.PI;
				}
				if (!Landed && _body)
				{
					Vector3 delta = Target - transform.position;
					_body.AddForce(delta.normalized * _pulseForce);
				}
			}
		}
		void UpdateAnimation()
		{
			float x = _pulseTimer;
			float thinness = _scale.x * 0.25f;
			Vector3 scale = transform.localScale;
			// Width is half the start width plus the sine of the pulse timer times half of it. The
			// timer stays in (0, PI], so the width swings between half and full.
			scale.x = thinness*2+Mathf.Sin(x) * _scale.x * 0.5f;
			transform.localScale = scale;
		}
		void UpdateRotation()
		{
			if (_body)
			{
				if (_body.velocity.sqrMagnitude > 0.05f)
				{
					transform.up = _body.velocity.normalized;
				}
			}
		}
		void UpdateDebug()
		{
			Debug.DrawLine(transform.position, Target, Color.cyan);
		}
		void OnDrawGizmos()
		{
		}
		#endregion 

	}

}
