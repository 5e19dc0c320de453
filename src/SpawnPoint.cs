/*
 * Describes a place where a character can appear: its camouflage level and which of the standing,
 * crouching and lying poses are allowed. The pose flags become a cached list on first use, random
 * poses are drawn from that list, and the flags can also be written out as quoted names.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public enum CamouflageLevel
    {
        Low,
        Medium,
        High
    };

    public CamouflageLevel Camouflage;

    public bool Standing;
    public bool Crouching;
    public bool Lying;
    public bool ShowSittingAnimation;

    public GameObject CustomTrackerPosition;

    // List of available poses for this spawnpoint.
    public List<Constants.SpawnPose> PoseList
    {
        get { return _poseList; }
    }

    private List<Constants.SpawnPose> _poseList = new List<Constants.SpawnPose>();

    private void Awake()
    {
		InitPoseList ();
    }

	/// <summary>
	/// The list is built only while it is empty, so later flag changes are ignored; the getters
	/// call this too, so they work before Awake.
	/// </summary>
	void InitPoseList(){
		if(_poseList.Count == 0){
	        if (Standing)
	            _poseList.Add(Constants.SpawnPose.Standing);
	        if (Crouching)
	            _poseList.Add(Constants.SpawnPose.Crouching);
	        if (Lying)
	            _poseList.Add(Constants.SpawnPose.Lying);
		}
	}

    public int GetCamouflageValue()
    {
        switch (Camouflage)
        {
            case CamouflageLevel.Low:
                return 40;
            case CamouflageLevel.Medium:
                return 20;
            case CamouflageLevel.High:
                return 10;
            // if by mistake camouflage isn't setup for this object, we fallback to the high level
            default:
                return 10;
        }
    }

    public Constants.SpawnPose GetRandomPose()
    {
		InitPoseList ();
        // Needs at least one pose flag set; with none, the list is empty and indexing it throws.
        return _poseList[Random.Range(0, _poseList.Count)];
    }

    public Constants.SpawnPose GetRandomPoseOtherThan(Constants.SpawnPose otherPose)
    {
		InitPoseList ();
        // A single pose is returned even if it equals otherPose; with two or more poses, the loop
        // redraws until it gets a different one.
        if (_poseList.Count == 1)
            return _poseList[0];

        Constants.SpawnPose randomPose = _poseList[Random.Range(0, _poseList.Count)];
        while (randomPose == otherPose)
            randomPose = _poseList[Random.Range(0, _poseList.Count)];

        return randomPose;
    }

	/// <summary>
	/// Reads the flags directly, not the cached list, and returns quoted names without brackets:
	/// Standing and Lying give "standing", "lying", and no flags give an empty string.
	/// </summary>
	public string GetJSONPosesList(){
		// Amount of poses
		int length = (Standing ? 1 : 0) + (Crouching ? 1 : 0) + (Lying ? 1 : 0);
		// Iterator
		int _i = 0;
		// Return json string
		string _json = "";
		if (Standing){
			_i++;
			_json += "\"standing\"";
			if(_i < length) _json += ", ";
		}
		if (Crouching){
			_i++;
			_json += "\"crouching\"";
			if(_i < length) _json += ", ";
		}
		if (Lying){
			_i++;
			_json += "\"lying\"";
			if(_i < length) _json += ", ";
		}
		return _json;
	}
}
