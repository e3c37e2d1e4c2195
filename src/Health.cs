/*
 * Keeps a networked object's health, takes damage from its DamageableController, regenerates and
 * heals over time, and raises events on change, death and respawn. Init must run first: before it,
 * damage is not heard and nothing is synced. Only the Photon owner lowers health and runs regen.
 * Other clients get the value through OnPhotonSerializeView. On a killing blow the owner raises
 * Died, tells every client through an RPC and pauses regen until ResetHealth. Every hit that
 * changes health also sends an RPC to the attacker so the damage is shown.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(DamageableController))]
public class Health : Photon.MonoBehaviour, IPunObservable {
	[SerializeField]
	private DamageableController _damageable;
	[SerializeField]
	private float _currentHealth = 100f;
	[SerializeField]
	private float _maxHealth = 100f;
	[SerializeField]
	private float _healthRegenRate = 5f;
	[SerializeField]
	private Sprite _deathIcon;
	/// <summary>
	/// Seconds that regen stays paused after a hit that does not kill.
	/// </summary>
	[SerializeField]
	private float _healthRegenDelay;
	[SerializeField]
	private HealthBarController _healthBar;
	private HitIndicationManager _hitIndicator;
	/// <summary>
	/// Read each frame by the regen loop. It is set by Regen and StopRegen, by the delay coroutine,
	/// on death and by ResetHealth.
	/// </summary>
	private bool _healthRegenPaused;
	private IEnumerator _healthRegenCoroutine;
	private IEnumerator _hotCoroutine;
	/// <summary>
	/// Non-null while a delay runs. Later hits see this and do not start a second delay.
	/// </summary>
	private IEnumerator _healthRegenDelayCoroutine;
	/// <summary>
	/// Set only by Init. Until then OnPhotonSerializeView neither writes nor reads.
	/// </summary>
	private bool _isInitialized;

	public bool IsAtMaxHealth {
		get {
			return _currentHealth >= _maxHealth;
		}
	}

	public bool IsDead {
		get {
			return _currentHealth <= 0f;
		}
	}

	private event System.Action<Health> _healthChanged;
	public event System.Action<Health> HealthChanged {
		add {
			_healthChanged += value;
		}
		remove {
			_healthChanged -= value;
		}
	}

	private event System.Action<DamageInfo> _died;
	public event System.Action<DamageInfo> Died {
		add {
			_died += value;
		}
		remove {
			_died -= value;
		}
	}

	private event System.Action<Health> _respawned;
	public event System.Action<Health> Respawned {
		add {
			_respawned += value;
		}
		remove {
			_respawned -= value;
		}
	}

	private void Update() {
		// Pushes health to the bar every frame, so values received from the network are shown too.
		_healthBar.Health = _currentHealth;
	}

	private void OnDestroy() {
		DisableListeners();
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (!_isInitialized) { return; }
		if (stream.isWriting) {
			stream.SendNext(_currentHealth);
		} else {
			// ReceiveNext returns an object, which is unboxed to the float the owner sent.
			_currentHealth = (float) stream.ReceiveNext();
		}
	}

	/// <summary>
	/// Subscribes to damage before the bar and hit indicator are set up. The regen loop it starts
	/// exits at once on non-owners.
	/// </summary>
	public void Init(Color teamColor) {
		_isInitialized = true;
		EnableListeners();
		SetupHealthBar(teamColor);
		SetupHitIndicator();
		StartCoroutine(HealthRegenCoroutine());
	}

	/// <summary>
	/// Only clears the flag. A running DelayHealthRegen will still clear it again later.
	/// </summary>
	public void Regen() {
		_healthRegenPaused = false;
	}

	public void StopRegen() {
		_healthRegenPaused = true;
	}

	/// <summary>
	/// Later Update calls write to the UI bar instead of the object's own bar.
	/// </summary>
	public void SwitchToUIHealthBar() {
		_healthBar = Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.LocalHealthBar;
	}

	/// <summary>
	/// Refills health and re-inits the bar without raising HealthChanged.
	/// </summary>
	public void LoadProfile(WeaponProfile profile) {
		_maxHealth = profile.MaxHealth;
		_currentHealth = _maxHealth;
		_healthBar.Init(_maxHealth);
		_healthRegenRate = profile.HealthRegenRate;
		_healthRegenDelay = profile.HealthRegenDelay;
	}

	/// <summary>
	/// With health at 0 of 100, health becomes 100 and HealthChanged and then Respawned are raised.
	/// At full health nothing happens, and the regen flag is left as it was.
	/// </summary>
	public void ResetHealth() {
		var oldAmount = _currentHealth;
		var newAmount = _maxHealth;
		if (newAmount != _currentHealth) {
			_currentHealth = newAmount;
			if (_healthChanged != null) { _healthChanged(this); }
			if (oldAmount <= 0f) {
				if (_respawned != null) { _respawned(this); }
			}
			_healthRegenPaused = false;
		}
	}

	/// <summary>
	/// The amount is added and capped at _maxHealth, and HealthChanged fires only if the value
	/// moved. For example, 90 of 100 healed by 25 gives 100.
	/// </summary>
	public void InstantaneousHeal(float amount) {
		float newAmount = _currentHealth + amount;
		if (newAmount > _maxHealth) { newAmount = _maxHealth; }
		if (newAmount != _currentHealth) {
			_currentHealth = newAmount;
			if (_healthChanged != null) { _healthChanged(this); }
		}
	}

	/// <summary>
	/// A second call while one is running starts another coroutine. The field then holds only the
	/// newest one, which is the one stopped on death.
	/// </summary>
	public void HealOverTime(float amount, float rate) {
		_hotCoroutine = HealOverTimeCoroutine(amount, rate);
		StartCoroutine(_hotCoroutine);
	}

	/// <summary>
	/// Deals damage equal to current health as if the owner itself attacked, so the attacker RPC
	/// also goes to the owner.
	/// </summary>
	public void ForceKill() {
		if (photonView.isMine) {
			OnDamaged(_currentHealth, photonView.owner, transform.position);
		}
	}

	private void EnableListeners() {
		_damageable.Damaged += OnDamaged;
	}

	private void DisableListeners() {
		if (_damageable != null) {
			_damageable.Damaged -= OnDamaged;
		}
	}

	private void SetupHealthBar(Color teamColor) {
		_healthBar.Init(_maxHealth);
		_healthBar.HealthBarColor = teamColor;
	}

	private void SetupHitIndicator() {
		if (photonView.isMine || !PhotonNetwork.inRoom) {
			_hitIndicator = Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.HitIndicator;
		}
	}

	/// <summary>
	/// Each frame adds rate × deltaTime toward amount, even at full health, so healing above the
	/// cap is lost. For example, amount 20 at rate 10 ends after about 2 seconds. HealthChanged is
	/// not raised.
	/// </summary>
	private IEnumerator HealOverTimeCoroutine(float amount, float rate) {
		float healed = 0f;
		while (healed < amount) {
			float healAmount = rate * Time.deltaTime;
			healed += healAmount;
			if (_currentHealth < _maxHealth) {
				_currentHealth += healAmount;
				if (_currentHealth > _maxHealth) {
					_currentHealth = _maxHealth;
				}
			}
			yield return null;
		}
		_hotCoroutine = null;
	}

	private IEnumerator HealthRegenCoroutine() {
		// Non-owners, and a rate of 0 or less, end the loop at once. Otherwise it runs every frame
		// for the object's life.
		if (!photonView.isMine || _healthRegenRate <= 0f) {
			yield break;
		}
		while (true) {
			if (!_healthRegenPaused && _currentHealth < _maxHealth) {
				// A rate of 5 at 60 frames per second adds about 0.083 per frame.
				_currentHealth += _healthRegenRate * Time.deltaTime;
				if (_currentHealth > _maxHealth) {
					_currentHealth = _maxHealth;
				}
			}
			yield return null;
		}
	}

	private IEnumerator DelayHealthRegen() {
		_healthRegenPaused = true;
		yield return new WaitForSeconds(_healthRegenDelay);
		_healthRegenPaused = false;
		_healthRegenDelayCoroutine = null;
	}

	private void OnDamaged(float damage, PhotonPlayer damager, Vector3 hitPoint) {
		// Caps damage at remaining health, so the amount reported is what was lost. A hit of 50 on
		// 30 health reports 30.
		if (damage > _currentHealth) { damage = _currentHealth; }

		string damagingItem = string.Empty;
		// Finds the attacker's weapon id for the kill message. If any link in the chain is
		// missing, it uses an empty string and logs a warning.
		IPlayer damagingPlayer = IdManager.GetPlayer(damager);
		if (damagingPlayer != null && damagingPlayer.Weapon != null && damagingPlayer.Weapon.Profile != null) {
			damagingItem = damagingPlayer.Weapon.Profile.GameItemId;
		} else {
			Debug.LogWarning("Unable to get damaging item from OnDamaged");
		}
		var info = new DamageInfo {
			Attacker = damager,
			Victim = photonView.owner,
			DamageAmount = damage,
			TypeOfDamage = Enums.DamageType.ByWeapon,
			DamagingGameItemLabel = damagingItem,
			IsKillingBlow = false,
			Position = transform.position
		};

		// Non-owners build info but change nothing, raise nothing and send nothing.
		if (photonView.isMine) {
			float newAmount = _currentHealth - damage;
			// The upper cap matters only when damage is negative.
			if (newAmount > _maxHealth) { newAmount = _maxHealth; }
			if (newAmount < 0f) { newAmount = 0f; }
			// When nothing changes, for example a hit on an object already at 0, no events or RPCs
			// happen.
			if (newAmount != _currentHealth) {
				_currentHealth = newAmount;
				if (_healthChanged != null) { _healthChanged(this); }
				if (_currentHealth <= 0f) {
					info.IsKillingBlow = true;
					if (_died != null) { _died(info); }
					// Sends the fields separately. Receivers rebuild DamageInfo without
					// DamageAmount or IsKillingBlow.
					photonView.RPC("SendPlayerKilledRPC", PhotonTargets.All, info.Attacker, info.Victim, info.TypeOfDamage, info.DamagingGameItemLabel);
					EmoteBroadcaster.BroadcastEmote(Constants.Emote.Death);
					// Regen stays paused until ResetHealth or Regen clears the flag.
					_healthRegenPaused = true;
					if (_healthRegenDelayCoroutine != null) {
						StopCoroutine(_healthRegenDelayCoroutine);
						_healthRegenDelayCoroutine = null;
					}
					if (_hotCoroutine != null) {
						StopCoroutine(_hotCoroutine);
					}
				} else {
					// Only the first hit of a burst starts the delay, so the pause counts from
					// that hit, not from the latest one.
					if (_healthRegenDelayCoroutine == null) {
						_healthRegenDelayCoroutine = DelayHealthRegen();
						StartCoroutine(_healthRegenDelayCoroutine);
					}
				}
				MatchInfoSyncer.RecordHit(info);
				DisplayDamageToMe(damage, hitPoint);
				// Sent only to the attacker's client, using the capped damage.
				photonView.RPC("DisplayDamageByDamager", info.Attacker, info.DamageAmount, hitPoint, info.IsKillingBlow);
			}
		}
	}

	[PunRPC]
	private void SendPlayerKilledRPC(PhotonPlayer attacker, PhotonPlayer victim, Enums.DamageType damageType, string damagingItem) {
		var info = new DamageInfo {
			Attacker = attacker,
			Victim = victim,
			TypeOfDamage = damageType,
			DamagingGameItemLabel = damagingItem,
			Position = transform.position
		};

		Utils.MonoBehaviourSingleton<Snails.GameManager>.Instance.RaisePlayerKilled(info);
	}

	[PunRPC]
	private void DisplayDamageByDamager(float damage, Vector3 hitPoint, bool isKillingBlow) {
		string damageStr = string.Format("-{0}", Mathf.FloorToInt(damage));

		if (!isKillingBlow) {
			Utils.MonoBehaviourSingleton<FloatingTextManager>.Instance.DisplayFloatingText(damageStr, Color.red, hitPoint, FloatingTextManager.FloatSpace.Worldspace, true);
		} else {
			Utils.MonoBehaviourSingleton<FloatingTextManager>.Instance.DisplayFloatingText(damageStr, Color.red, _deathIcon, hitPoint, FloatingTextManager.FloatSpace.Worldspace, true);
			EmoteBroadcaster.BroadcastEmote(Constants.Emote.Bleh);
		}

		PlayerInfoManager.Instance.RecordHit(PhotonNetwork.player.NickName);
		PlayerInfoManager.Instance.RecordDamage(PhotonNetwork.player.NickName, Mathf.FloorToInt(damage));
	}

	/// <summary>
	/// Shows the damage in screen space, flashes the screen and points _hitIndicator at the hit.
	/// SetupHitIndicator assigns that field only for the owner or when not in a room.
	/// </summary>
	private void DisplayDamageToMe(float damage, Vector3 hitPoint) {
		string damageStr = string.Format("-{0}", Mathf.FloorToInt(damage));
		Utils.MonoBehaviourSingleton<FloatingTextManager>.Instance.DisplayFloatingText(damageStr, Color.red, Utils.MonoBehaviourSingleton<GameModeUIManager>.Instance.SelfDamageTextStartPos, FloatingTextManager.FloatSpace.Screenspace, true);
		Utils.MonoBehaviourSingleton<ScreenFlasher>.Instance.FlashScreen(Color.red);
		_hitIndicator.IndicateHit(hitPoint, transform);
	}
}
