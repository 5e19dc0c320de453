/*
 * Runs a bolt-action gun through an integer state machine (gunState) that UpdateGun advances every
 * frame against the Animator's current state. The states are normal, cooldown, bolt cycle, reload
 * start and reload animation. InitializeStats derives fire, reload, accuracy, zoom and clip values
 * from the server weapon definition, upgrade levels and ability bonuses. The reload minigame
 * reports back through ReloadMinigameSuccess or ReloadMinigameFailure, and BoltStuckCheck then
 * either skips the stuck-bolt section of the reload animation or lets it play. Zoom eases the
 * camera field of view toward a level-dependent target, and the two extra cameras copy it.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

[RequireComponent(typeof(AudioSource))]
public class GunMecanim : Gun {

	private enum ReloadingMinigameState {
		NOT_PLAYED,
		SUCCESS,
		FAILURE
	};

	public SkinnedMeshRenderer MeshArms;
	public Animator animator;
	public Animator gunAnimator;
	public Animator talismanAnimator;

	/// <summary>
	/// Result of the current reload minigame. BoltStuckCheck consumes it and resets it to
	/// NOT_PLAYED.
	/// </summary>
	private ReloadingMinigameState minigameState = ReloadingMinigameState.NOT_PLAYED;
	private bool isBoltStuck = false;
	private bool reloadingMinigameSuccess = false;

	public GameObject lens;

	private PlayerHUD playerHUD;

	void Start(){

		if(animator == null){
			animator = GetComponent<Animator>();
		};

		playerHUD = FindObjectOfType<PlayerHUD>();
	}

	public void SetupArmsModel(){
		string modelName = SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Arms].ArmorDefinition.ModelName;
		MeshArms.sharedMesh = Resources.Load< GameObject > ("Prefabs/CharacterParts/" + modelName + "_mesh" ).GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
		MeshArms.gameObject.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/CharacterBodyParts/" + modelName);
	}

	/// <summary>
	/// At upgrade level 1 the base values are used unchanged, because every upgrade term is
	/// multiplied by (level - 1).
	/// </summary>
	public void InitializeStats(UserWeapon equippedWeapon) {
		Weapon weapon = SmartFoxConnection.ServerData.Weapons[equippedWeapon.WeaponId];

		Damage = SmartFoxConnection.LoggedInUser.GetWeaponDamage();

		//Speed
		FireSpeed = weapon.FireSpeed - (equippedWeapon.GetUpgradeLevel(Constants.WeaponUpgrade.FireRate) - 1) * weapon.FireSpeedUpgrade;
		ReloadSpeed = weapon.ReloadSpeed + (equippedWeapon.GetUpgradeLevel(Constants.WeaponUpgrade.FireRate) - 1) * weapon.ReloadSpeedUpgrade;
		KickRecoverySpeed = weapon.KickRecoverySpeed + (equippedWeapon.GetUpgradeLevel(Constants.WeaponUpgrade.FireRate) - 1) * weapon.KickRecoverySpeedUpgrade;
		SafeZoneWidth = weapon.SafeZoneWidth + (equippedWeapon.GetUpgradeLevel(Constants.WeaponUpgrade.FireRate) - 1) * weapon.SafeZoneWidthUpgrade;

		// Ability percentages scale stats by (100 + bonus) / 100. With a 25 bonus the factor is
		// 1.25, so a FireSpeed of 1.0 becomes 0.8, while reload and recovery speeds grow by 25%.
		FireSpeed /= ((100 + SmartFoxConnection.LoggedInUser.GetTotalAbilityValue(Constants.AbilityType.BonusSpeed)) / 100f);
		ReloadSpeed *= ((100 + SmartFoxConnection.LoggedInUser.GetTotalAbilityValue(Constants.AbilityType.BonusSpeed)) / 100f);
		KickRecoverySpeed *= ((100 + SmartFoxConnection.LoggedInUser.GetTotalAbilityValue(Constants.AbilityType.BonusSpeed)) / 100f);

		if(FireSpeed <= 0) FireSpeed = 0;

		//Accuracy
		ZoomNoise = weapon.ZoomNoise - (equippedWeapon.GetUpgradeLevel(Constants.WeaponUpgrade.Accuracy) - 1) * weapon.ZoomNoiseUpgrade;
		ZoomSpeed = weapon.ZoomSpeed + (equippedWeapon.GetUpgradeLevel(Constants.WeaponUpgrade.Accuracy) - 1) * weapon.ZoomSpeedUpgrade;
		KickPower = weapon.KickPower - (equippedWeapon.GetUpgradeLevel(Constants.WeaponUpgrade.Accuracy) - 1) * weapon.KickPowerUpgrade;

		ZoomNoise = Mathf.Max(ZoomNoise, 0.0f);
		KickPower = Mathf.Max(KickPower, 0.0f);

		ZoomNoise /= ((100 + SmartFoxConnection.LoggedInUser.GetTotalAbilityValue(Constants.AbilityType.BonusAccuracy)) / 100f);
		ZoomSpeed *= ((100 + SmartFoxConnection.LoggedInUser.GetTotalAbilityValue(Constants.AbilityType.BonusAccuracy)) / 100f);
		AimSpeed = 1.25f;
		KickPower /= ((100 + SmartFoxConnection.LoggedInUser.GetTotalAbilityValue(Constants.AbilityType.BonusAccuracy)) / 100f);

		if(ZoomNoise <= 0) ZoomNoise = 0;
		if(KickPower <= 0) KickPower = 0;

		//Zoom
	
		MaxZoomFactor = equippedWeapon.GetStatValue(Constants.WeaponUpgrade.Zoom);

		// Capped by the stored "MaxZoom" preference, which defaults to 8 when unset.
		MaxZoomFactor = Mathf.Min(MaxZoomFactor, PlayerPrefs.GetInt("MaxZoom", 8));

		MinFOV = weapon.ZoomMinFOV;
		// Example: zoom factor 4 gives MaxFOV floor(64 / 4) = 16. With MinFOV 40, ZoomStep is (40
		// - 16) / 3 = 8, so zoom levels 1 to 4 map to FOVs 40, 32, 24 and 16.
		MaxFOV = Mathf.FloorToInt(64.0f / MaxZoomFactor);
		ZoomStep = (MinFOV - MaxFOV) / (MaxZoomFactor - 1);

		//Clip

		ClipSize = SmartFoxConnection.LoggedInUser.GetClipSize();
		// One round is held as AmmoIn, matching ResetToIdleState, so the clip starts one short of
		// ClipSize.
		Clip = ClipSize -1;

		//Sound

		soundGroupFire = weapon.SoundFire;
	}

	public void DisplayCharmCamouflage() {
		GetComponent<GunCharmModel>().DisplayLocalUserCharm();
		GetComponent<GunCamouflageTexture>().DisplayLocalUser();
	}
	
	public override void UpdateGun(){

		// The gun model is only hidden while zoomed if the normal camera is the active view.
		if(HideGunWhileZooming){
			if(FPSmotor){
				if(NormalCamera.enabled){
					FPSmotor.HideGun(!Zooming);
				}
			}
		};

		if(animator == null) return;
		if(!Active || playerHUD.roundOver) return;
		
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
		// Sends a shaking talisman back to idle once the player is neither zooming nor in the
		// Reload state.
		if(!Zooming && talismanAnimator && talismanAnimator.gameObject.activeInHierarchy && !state.IsName("Reload")) {
			if(talismanAnimator.GetCurrentAnimatorStateInfo(0).IsName("Shaking_loop")) {
				talismanAnimator.SetTrigger("t_GoToIdle");
			}
		}
		
		switch(gunState) {
			case 0: //Normal
				animator.speed = 1.0f;
				// Reload starts automatically when both the chambered round and the clip are
				// empty. It waits until the shoot pose has finished so the firing animation is not
				// cut off.
				if(AmmoIn <= 0 && Clip <= 0){//auto reload
					if(!state.IsName(ShootPose)){
						gunState = 3;
					}
				};
			break;
			
			case 1: //Cooldown
				
				if(Time.time >= cooldowntime + CooldownTime){
					gunState = 0;
				}
				
				break;
			
			case 2: //Fire animation with bolt
				
				// The bolt cycle ends on whichever comes first: FireRate seconds after firing, or
				// the bolt animation passing 90%. Either way a round is chambered.
				if(Time.time >= timefire + FireRate){
					gunState = 0;
					AmmoIn = 1;
					
					if(SoundBoltEnd && audiosource != null){
						audiosource.PlayOneShot(SoundBoltEnd);
					}
				}
				else{

					if(state.IsName(BoltPose)){
					
						if(state.normalizedTime > BoltTime){
							
							// boltout ensures only one casing is ejected per bolt cycle. While
							// zoomed, the ejection also rolls the camera and briefly stuns the
							// player.
							if(Shell && ShellSpawn && !boltout){
								GameObject casing = Instantiate(Shell, ShellSpawn.position, ShellSpawn.rotation);
								
								Rigidbody rigidcasing = casing.GetComponent<Rigidbody>();
								rigidcasing.AddForce(ShellSpawn.transform.right * 2.0f);
								rigidcasing.AddTorque(Random.rotation.eulerAngles * 10f);
								
								Destroy(casing, 5.0f);
								
								boltout = true;

								if(FPSmotor && Zooming){
									FPSmotor.CameraForceRotation(new Vector3(0.0f, 0.0f, -5.0f));
									FPSmotor.Stun(0.1f);
								}
							}
						}

						if(state.normalizedTime > 0.9f){
							gunState = 0;
							AmmoIn = 1;
							
							if(SoundBoltEnd && audiosource != null){
								audiosource.PlayOneShot(SoundBoltEnd);
							}
						}
					}
				}
				
				break;
			
			case 3: //Reload
				
				// With no spare ammo and no infinite ammo the reload is abandoned and the gun
				// returns to normal.
				if((AmmoPack > 0 || InfinityAmmo)){

					if(talismanAnimator && talismanAnimator.gameObject.activeInHierarchy) {
						talismanAnimator.SetTrigger("t_Shaking");
					}

					animator.SetTrigger("Reload");
					playerHUD.StartReloadingMinigame();
					timeReloadClip = Time.time;
					gunState = 4;
					
					// Reloading forces zoom off and makes the gun and the thermal-vision gun view
					// visible again.
					Zooming = false;
					
					FPSmotor.ShowGun();
					ThermoVisionController.Instance.SwitchToGun();
					
					if (SoundReloadStart && audiosource != null) {
						audiosource.PlayOneShot (SoundReloadStart);
					}
				}
				else{
					gunState = 0;
				}
				
				break;
			
			case 4: //Reload animation
				
				// Keeps firing the Reload trigger until the Animator has actually entered the
				// reload or bolt pose.
				if(!state.IsName(ReloadPose) && !state.IsName(BoltPose)){
					animator.SetTrigger("Reload");
				}else{

					// ReloadSpeed is applied only near the start of the animation, so a later
					// minigame speed-up is not overwritten.
					if(state.normalizedTime <= 0.1f) {
						animator.speed = 1.0f * ReloadSpeed;
					}
					
					if(state.normalizedTime > 0.95f){
						if(InfinityAmmo){
							Clip = ClipSize - 1;
							if(reloadingMinigameSuccess) {
								// On minigame success infinite ammo adds a quarter clip, and at
								// least 1 round. For example, ClipSize 10 gives 9 + 2 = 11, and
								// ClipSize 3 gives 2 + 1 = 3.
								int extraBonusClipSize = Mathf.FloorToInt(ClipSize / 4);
								Clip += extraBonusClipSize == 0 ? 1 : extraBonusClipSize;
							}
							AmmoIn = 1;
						}
						else if(AmmoPack >= ClipSize){
							Clip = ClipSize;
							AmmoPack -= ClipSize;
						}
						else{
							Clip = AmmoPack;
							AmmoPack = 0;
						}
						isBoltStuck = false;
						reloadingMinigameSuccess = false;
						animator.speed = 1.0f;
						gunState = 0;

						animator.ResetTrigger("Reload");
						
						if(SoundReloadEnd && audiosource != null){
							audiosource.PlayOneShot(SoundReloadEnd);
						}
					}
				}
				
				break;
		}
		
		if(FPSmotor){
			if(Zooming){
				FPSmotor.sensitivityXMult = MouseSensitiveZoom;
				FPSmotor.sensitivityYMult = MouseSensitiveZoom;
				FPSmotor.Noise = true;
			}
			else{
				FPSmotor.sensitivityXMult = MouseSensitive;
				FPSmotor.sensitivityYMult = MouseSensitive;
				FPSmotor.Noise = false;
			}
		}
		
		if(Zooming){
			// Zoom level 1 gives MinFOV, and each further level narrows the view by ZoomStep.
			// Mouse sensitivity is scaled by that FOV, so it drops as the view narrows.
			float finalZoomFOV = MinFOV - ZoomStep * (ZoomFactor - 1);
			MouseSensitiveZoom = (MouseSensitive * 0.1600f / 10.0f) * finalZoomFOV;
			// Each frame closes a fraction of the remaining FOV gap, which gives an eased rather
			// than linear zoom. Zooming in uses ZoomSpeed / 50; zooming out uses 1 / 7.5 toward
			// fovTemp.
			NormalCamera.fieldOfView += (finalZoomFOV - NormalCamera.fieldOfView) / 50.0f * ZoomSpeed;
		}
		else {
			NormalCamera.fieldOfView +=  (fovTemp - NormalCamera.fieldOfView) / 7.5f;
		}
		
		if(ReplacementCamera != null){
			ReplacementCamera.fieldOfView = NormalCamera.fieldOfView;
		}
		
		if(PowerupDisplayCamera != null){
			PowerupDisplayCamera.fieldOfView = NormalCamera.fieldOfView;
		}
		
		if(audiosource != null){
			// Audio pitch follows slow motion but never drops below 0.5.
			audiosource.pitch = Time.timeScale;
			if(audiosource.pitch < 0.5f){
				audiosource.pitch = 0.5f;
			}
		}
	}

	public void BoltStuckCheck() {
		if(minigameState != ReloadingMinigameState.FAILURE) {
			// Unless the minigame failed, the reload animation jumps past the stuck-bolt section.
			// A success also doubles its speed.
			animator.Play(ReloadPose, 0, ReloadMinigamePastBoltStuckTime);

			if(minigameState == ReloadingMinigameState.SUCCESS) {
				animator.speed = 2.0f * ReloadSpeed;
			}
		}
		else {
			animator.speed = 1.0f;
			// On failure the animation plays through at normal speed, and isBoltStuck makes
			// GetReloadPercentage report the raw animation time.
			isBoltStuck = true;
		}

		minigameState = ReloadingMinigameState.NOT_PLAYED;
	}
	
	public override bool IsIdle() {
		
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

		return state.IsName(IdlePose);

	}
	
	public override void ShootAnimation() {
		if(animator){
			animator.SetTrigger("Shoot");
			if(talismanAnimator && talismanAnimator.gameObject.activeInHierarchy) {
				talismanAnimator.SetTrigger("t_Fire");
			}
		}
	}
	
	public void ResetReloadMinigameState(){
		minigameState = ReloadingMinigameState.NOT_PLAYED;
	}

	public override void ReloadMinigameSuccess(){
		minigameState = ReloadingMinigameState.SUCCESS;
		animator.speed = 2.0f * ReloadSpeed;
		reloadingMinigameSuccess = true;
	}

	public override void ReloadMinigameFailure(){
		minigameState = ReloadingMinigameState.FAILURE;
	}

	public bool isReloading(){
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);

		return (state.IsName(ReloadPose) || state.IsName(BoltPose));
	}

	public int GetReloadTimeRemaining(){
		// Example: a 3-second state at ReloadSpeed 1.5 rounds to 2 seconds. At 40% done that
		// leaves 1.2, which is reported as 2.
		return Mathf.CeilToInt(Mathf.Round(animator.GetCurrentAnimatorStateInfo(0).length / ReloadSpeed) * (1.0f - GetReloadPercentage()));
	}

	public float GetReloadPercentage(){
		if(isBoltStuck) {
			return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		}
		else {
			if(animator.GetCurrentAnimatorStateInfo(0).normalizedTime < ReloadMinigamePastBoltStuckTime) {
				// Adds back the span that BoltStuckCheck skips, so the reported percentage lines
				// up with the position after the jump.
				return animator.GetCurrentAnimatorStateInfo(0).normalizedTime + (ReloadMinigamePastBoltStuckTime - ReloadMinigameBoltStuckTime);
			}
			else {
				return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			}	
		}
	}

	public void ResetToIdleState(){
		gunState = 0;
		Clip = ClipSize -1;
		AmmoIn = 1;
		animator.speed = 1.0f;
		animator.ResetTrigger("Reload");
		animator.SetTrigger("Idle");
	}

	public void ResetIdleStateTriggers(){
		animator.ResetTrigger("Idle");
	}
}
