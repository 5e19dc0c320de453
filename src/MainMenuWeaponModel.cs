using UnityEngine;


/**
 *  @file MainMenuWeaponModel.cs
 *  @brief Contains MainMenuWeaponModel class
 **/

/**
 *  @class MainMenuWeaponModel
 *  @brief Contains references to arm objects
 **/
public class MainMenuWeaponModel : MonoBehaviour
{
    ///<summary>Defines possible hands</summary>
    public enum Hand { Left, Right }
    ///<summary>Currently selected hand</summary>
    public Hand HoldingDummyHand;

    /// <summary>
    /// StanceD coordinates
    /// </summary>
    public Vector3 StanceDPosition;

    /// <summary>
    /// StanceD rotation
    /// </summary>
    public Vector3 StanceDRotation;

    /// <summary>
    /// Move weapon to StanceD
    /// </summary>
    public void MoveToStanceD()
    {
        transform.localPosition = StanceDPosition;
        transform.localRotation = Quaternion.Euler(StanceDRotation);
    }
}
