using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Zallelia.Mynos.Systems.LipSync;

/// <summary>
/// A character's lip sync for LipSyncSystem: its viseme and emotion poses, the viseme timeline it is speaking,
/// and the values that tune the mouth and emotion movements.
/// </summary>
public class LipSyncComponent : MynosComponent
{
    /// <summary>
    /// Direction of a movement, shared by the mouth (AnimationState) and the emotion
    /// (EmotionState).
    /// </summary>
    public enum MoveState
    {
        Forward,
        Back,
        ToAverage
    }

    // bone names of the mixamo rig
    public const string SpineName = "mixamorig:Spine";
    public const string JawJointName = "mixamorig:Jaw";

    // recording poses: the bone deltas between the Source and the Target mesh
    public GameObject Source;
    public GameObject Target;
    public bool DontStoreMicroMovement = true;
    public float MicroMovementFilterValuePosition = 0.00001f;
    public float MicroMovementFilterValueAngle = 0.1f;
    public List<DifferenceTransform> DiffList = new List<DifferenceTransform>();
    public List<Transform> RelevantBones = new List<Transform>();

    // the poses: one Visem per viseme name, the last name being the closed mouth ("rest")
    public List<string> VisemeNames = new List<string>(VisemeXML.VisemeSets.PrestonBlair.PrestonSet);
    public List<Visem> VisemeInfos = new List<Visem>();
    public List<Emotion> Emotions = new List<Emotion>();

    // speaking along the viseme timeline of the sound
    public TextAsset XMLsource;
    public bool UsePhonemeBasedXMLFile = true;
    public bool UseCurrentlyAttachedXMLFile;
    public XmlDocument XmlDoc = new XmlDocument();
    public XmlNode CurNode;
    public Viseme CurVis;
    public Viseme CurViseme;
    public bool LastViseme;
    public bool Speak;
    public bool IsSpeaking;
    public MoveState AnimationState;
    /// <summary>
    /// Both indices start at -1, which is no valid list index, so neither points at a viseme until
    /// one is assigned.
    /// </summary>
    public int IndexOfVisemeToMorph = -1;
    public int PreviousVisemeIndex = -1;
    public float LastUpdate;
    public float UpdateFrequency;

    public bool DynamicLipSyncSpeed = true;
    public float MoveSpeed = 50f;
    public float MoveSpeedIfTooFast = 50f;
    public float MinVisemeDuration = 0.05f;
    public float AverageMoveValue = 0.3f;
    public float JawAmplifier = 1f;
    public bool UseConstantVisemeIntensity;
    public float VisemeIntensity = 1f;
    public float VisemeIntensityBaseValue = 0.5f;
    public float VisemeIntensityDynamicRange = 2f;
    public float VisemeIntensityMultiplyer = 1f;

    public int EmotionValue;
    public MoveState EmotionState;
    public float EmotionMoveSpeed;
    public float EmotionIntensity = 1f;
    public float EmotionDuration;
    public float EmotionTimer;
    public bool AnimateToEmotion;
}
