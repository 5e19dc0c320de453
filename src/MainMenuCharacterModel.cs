/*
 * Shows a main-menu character for either the logged-in user or a room player, built from meshes
 * and materials loaded from Resources. Each build swaps the mesh and material of the helmet, head,
 * body, hands and legs renderers. It puts the helmet's model or the face's model on the head,
 * depending on whether the helmet hides the head, and turns the blink on or off to match. Update
 * animates that blink on the head's first blend shape. The weapon prefab is placed under one of
 * two dummy hands. The Show... methods tween the model toward preview transforms, and the rotation
 * methods turn spinning on or off.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class MainMenuCharacterModel : MonoBehaviour
{
	public MeshRenderer MeshHelmet;
	public SkinnedMeshRenderer MeshHead;
	public SkinnedMeshRenderer MeshBody;
	public SkinnedMeshRenderer MeshHands;
	public SkinnedMeshRenderer MeshLegs;

	/// <summary>
	/// curBlinkValue is how far the current blink has progressed, and blinkWaitTimer is the pause
	/// in seconds before the next blink starts.
	/// </summary>
	private bool blinkingActive = false;
	float curBlinkValue = 0f;
	float blinkWaitTimer = 0f;

	public GameObject LeftDummyHand;
	public GameObject RightDummyHand;

	GameObject currentWeapon;

	[Header("Preview positions")]
	public Transform facePreviewTransform;
	public Transform armorPreviewTransform;
	public Transform handsPreviewTransform;
	public Transform legsPreviewTransform;
	public Transform fullBodyPreviewTransform;
	Rotator rotator;
	TouchControlModelRotator touchRotator;
	Vector3 startPosition;
	Vector3 startScale;
	Quaternion startRotation;

	public bool UsesStanceDPosition = false;

	/// <summary>
	/// Position, rotation and scale are saved here so ShowFullModel and StopRotation can return the
	/// model to them.
	/// </summary>
	public void Start()
	{
		rotator = GetComponent<Rotator>();
		touchRotator = GetComponent<TouchControlModelRotator>();

		startPosition = transform.position;
		startRotation = transform.rotation;
		startScale = transform.localScale;
	}

	private void Update()
	{
		if (blinkingActive)
		{
			if (blinkWaitTimer <= 0)
			{
				// At 600 per second, a blink runs from 0 to 250 in about 0.42 seconds, and then a
				// 3 second pause follows.
				curBlinkValue += Time.deltaTime * 600;
				if (curBlinkValue >= 250)
				{
					blinkWaitTimer = 3;
					curBlinkValue = 0;
				}
				float finalBlinkValue = curBlinkValue;
				// The weight rises with curBlinkValue up to 125, then falls, capped at 100. For
				// example, 150 gives 250-150=100 and 200 gives 50. On the frame the value passes
				// 250 it is reset to 0, which gives weight 0.
				if (curBlinkValue >= 125)
				{
					finalBlinkValue = 250 - curBlinkValue;
				}
				finalBlinkValue = Mathf.Min(finalBlinkValue, 100);
				MeshHead.SetBlendShapeWeight(0, finalBlinkValue);
			}
			else
			{
				blinkWaitTimer -= Time.deltaTime;
			}
		}
	}

	public void ShowFace()
	{
		transform.DOMove(facePreviewTransform.position, 1.0f);
		transform.DOScale(facePreviewTransform.localScale, 1.0f);
	}

	/// <summary>
	/// Uses the face preview target, the same as ShowFace.
	/// </summary>
	public void ShowHelmet()
	{
		transform.DOMove(facePreviewTransform.position, 1.0f);
		transform.DOScale(facePreviewTransform.localScale, 1.0f);
	}

	public void ShowArmor()
	{
		transform.DOMove(armorPreviewTransform.position, 1.0f);
		transform.DOScale(armorPreviewTransform.localScale, 1.0f);
	}

	public void ShowHands()
	{
		transform.DOMove(handsPreviewTransform.position, 1.0f);
		transform.DOScale(handsPreviewTransform.localScale, 1.0f);
	}

	public void ShowLegs()
	{
		transform.DOMove(legsPreviewTransform.position, 1.0f);
		transform.DOScale(legsPreviewTransform.localScale, 1.0f);
	}

	/// <summary>
	/// Returns to the position and scale saved in Start rather than to a preview transform.
	/// </summary>
	public void ShowFullModel()
	{
		transform.DOMove(startPosition, 1.0f);
		transform.DOScale(startScale, 1.0f);
	}

	public void ShowFulBodyPreview()
	{
		transform.DOMove(fullBodyPreviewTransform.position, 1.0f);
		transform.DOScale(fullBodyPreviewTransform.localScale, 1.0f);

	}

	public void BuildCharacterModelFromLocalUser()
	{

		if (SmartFoxConnection.LoggedInUser.HasActiveHelmet)
		{
			MeshHelmet.gameObject.SetActive(true);
			LoadBodyPartMesh(MeshHelmet, SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Head].ArmorDefinition.ModelName);
		}
		else
		{
			MeshHelmet.gameObject.SetActive(false);
		}

		// When the helmet hides the head, the helmet's model replaces the head mesh and the
		// separate helmet renderer is hidden, so blinking is turned off.
		if (SmartFoxConnection.LoggedInUser.HelmetHidesHead)
		{
			MeshHelmet.gameObject.SetActive(false);
			LoadBodyPartMesh(MeshHead, SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Head].ArmorDefinition.ModelName);
			blinkingActive = false;
		}
		else
		{
			LoadBodyPartMesh(MeshHead, SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Face].ArmorDefinition.ModelName);
			blinkingActive = true;
			curBlinkValue = 0;
		}

		LoadBodyPartMesh(MeshBody, SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Body].ArmorDefinition.ModelName);
		LoadBodyPartMesh(MeshHands, SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Arms].ArmorDefinition.ModelName);
		LoadBodyPartMesh(MeshLegs, SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Legs].ArmorDefinition.ModelName);

		DisplayWeaponModel(SmartFoxConnection.ServerData.Weapons[SmartFoxConnection.LoggedInUser.ActiveWeapon.WeaponId].PrefabName, null, true);
	}

	/// <summary>
	/// A Head value of -1 means no helmet. Any other value indexes the server's head armor table,
	/// and Face, Body, Arms, Legs and Weapon index their own tables the same way.
	/// </summary>
	public void BuildCharacterModelFromGameRoomPlayer(GameRoomPlayer player)
	{

		if (player.Head > -1)
		{
			MeshHelmet.gameObject.SetActive(true);
			LoadBodyPartMesh(MeshHelmet, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][player.Head].ModelName);
		}
		else
		{
			MeshHelmet.gameObject.SetActive(false);
		}

		if (player.Head == -1 || !SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][player.Head].HideHead)
		{
			LoadBodyPartMesh(MeshHead, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Face][player.Face].ModelName);
			blinkingActive = true;
			curBlinkValue = 0;
		}
		else
		{
			MeshHelmet.gameObject.SetActive(false);
			LoadBodyPartMesh(MeshHead, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][player.Head].ModelName);
			blinkingActive = false;
		}

		LoadBodyPartMesh(MeshBody, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Body][player.Body].ModelName);
		LoadBodyPartMesh(MeshHands, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Arms][player.Arms].ModelName);
		LoadBodyPartMesh(MeshLegs, SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Legs][player.Legs].ModelName);

		DisplayWeaponModel(SmartFoxConnection.ServerData.Weapons[player.Weapon].PrefabName, player, false);
	}

	public void DisplayArmorItem(ArmorItem item)
	{

		// An item with an empty model name leaves the model unchanged.
		if (item.ModelName == "")
		{
			return;
		}

		switch (item.Slot)
		{
			case Constants.ArmorSlot.Head:
				// A helmet that hides the head is not drawn on the helmet renderer; its model
				// becomes the head mesh instead. A visible helmet puts the user's equipped face
				// back underneath it.
				MeshHelmet.gameObject.SetActive(!item.HideHead);

				if (!item.HideHead)
				{
					//currently displayed head has to have its blending active again
					blinkingActive = true;

					//if helmet doesnt hide head, then display actual head
					LoadBodyPartMesh(MeshHead, SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Face].ArmorDefinition.ModelName);

					//display actual helmet
					LoadBodyPartMesh(MeshHelmet, item.ModelName);
				}
				else
				{
					blinkingActive = false;
					LoadBodyPartMesh(MeshHead, item.ModelName);
				}
				break;
			case Constants.ArmorSlot.Face:
				// Unlike the Head case, blinkingActive is left as it was.
				LoadBodyPartMesh(MeshHead, item.ModelName);
				break;
			case Constants.ArmorSlot.Body:
				LoadBodyPartMesh(MeshBody, item.ModelName);
				break;
			case Constants.ArmorSlot.Arms:
				LoadBodyPartMesh(MeshHands, item.ModelName);
				break;
			case Constants.ArmorSlot.Legs:
				LoadBodyPartMesh(MeshLegs, item.ModelName);
				break;
		}

	}

	/// <summary>
	/// Loads the prefab named resourceName plus "_mesh" and a material with the same base name. If
	/// the prefab is missing, the renderer is left unchanged. Only the mesh of the prefab's first
	/// SkinnedMeshRenderer is copied onto the target.
	/// </summary>
	private void LoadBodyPartMesh(SkinnedMeshRenderer target, string resourceName)
	{

		GameObject modelObj = Resources.Load<GameObject>("Prefabs/CharacterParts/" + resourceName + "_mesh");

		if (modelObj != null)
		{
			target.sharedMesh = modelObj.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
			target.gameObject.GetComponent<Renderer>().material = Resources.Load<Material>("Materials/CharacterBodyParts/" + resourceName);
		}
	}

	/// <summary>
	/// This overload serves the rigid helmet renderer. It takes the prefab's MeshFilter mesh if
	/// there is one, otherwise its skinned mesh, and writes it into the target's MeshFilter.
	/// </summary>
	private void LoadBodyPartMesh(MeshRenderer target, string resourceName)
	{

		GameObject modelObj = Resources.Load<GameObject>("Prefabs/CharacterParts/" + resourceName + "_mesh");

		if (modelObj != null)
		{
			Mesh sharedMesh = modelObj.GetComponentInChildren<MeshFilter>() != null ? modelObj.GetComponentInChildren<MeshFilter>().sharedMesh : modelObj.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh;
			target.gameObject.GetComponent<MeshFilter>().sharedMesh = sharedMesh;
			target.material = Resources.Load<Material>("Materials/CharacterBodyParts/" + resourceName);
		}
	}

	public void DisplayWeaponModel(string prefabName, GameRoomPlayer player, bool isLocal)
	{
		// Destroy takes effect at the end of the frame, so childCount does not drop during these
		// loops and every old weapon gets removed.
		for (int i = 0; i < LeftDummyHand.transform.childCount; i++)
		{
			Destroy(LeftDummyHand.transform.GetChild(i).gameObject);
		}

		for (int i = 0; i < RightDummyHand.transform.childCount; i++)
		{
			Destroy(RightDummyHand.transform.GetChild(i).gameObject);
		}  

		Weapon weaponInfo = SmartFoxConnection.ServerData.Weapons[SmartFoxConnection.LoggedInUser.ActiveWeapon.WeaponId];

		GameObject resource = Resources.Load<GameObject>("Prefabs/Guns/MainMenu/" + prefabName + "_MainMenu");
		GameObject instance = null;

		if (resource != null)
		{
			// The prefab's MainMenuWeaponModel decides which dummy hand holds the weapon.
			MainMenuWeaponModel.Hand dummyHand = resource.GetComponent<MainMenuWeaponModel>().HoldingDummyHand;

			switch (dummyHand)
			{
				case MainMenuWeaponModel.Hand.Left:
					instance = Instantiate(resource, LeftDummyHand.transform);
					break;
				case MainMenuWeaponModel.Hand.Right:
					instance = Instantiate(resource, RightDummyHand.transform);
					break;
			}

			currentWeapon = instance;

			// The local user's charm and camouflage come from their own loadout. A room player's
			// are looked up by id, and an id missing from the server tables passes null.
			if (isLocal)
			{
				instance.GetComponent<GunCharmModel>().DisplayLocalUserCharm();
				instance.GetComponent<GunCamouflageTexture>().DisplayLocalUser();
			}
			else
			{

				Accessory charm = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Charm].ContainsKey(player.Charm) ? SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Charm][player.Charm] : null;

				instance.GetComponent<GunCharmModel>().DisplayCharm(charm);

				Accessory camo = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Camouflage].ContainsKey(player.Camouflage) ? SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Camouflage][player.Camouflage] : null;

				instance.GetComponent<GunCamouflageTexture>().DisplayCamouflage(camo);
			}

		}

		// Only a weapon placed by this call is moved; with no prefab there is none.
		if (UsesStanceDPosition && instance != null)
		{
			PositionWeaponStanceD();
		}
	}

	/// <summary>
	/// Acts on the weapon placed by the most recent DisplayWeaponModel call.
	/// </summary>
	public void PositionWeaponStanceD()
	{
		currentWeapon.GetComponentInChildren<MainMenuWeaponModel>().MoveToStanceD();
	}

	public void StartRotation()
	{
		rotator.enabled = true;
		touchRotator.ShouldRotateNormally = true;
	}

	/// <summary>
	/// Disables both rotators and tweens back to the rotation saved in Start over 0.4 seconds.
	/// </summary>
	public void StopRotation()
	{
		rotator.enabled = false;
		touchRotator.ShouldRotateNormally = false;
		transform.DORotateQuaternion(startRotation, .4f);
	}
}
