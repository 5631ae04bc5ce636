using System.Collections;
using System.Collections.Generic;
using Zallelia.Mynos;
using Zallelia.Mynos.EventData;
using UnityEngine;
using Zallelia.Mynos.Systems.LipSync;
using System.Xml;

/// <summary>Lip sync system.</summary>
public class LipSyncSystem : MynosSystem
{

    //!!! Use this variable if you want to see more messages in console (for debugging!)
    [SerializeField]
    private bool enableDebugging = false;

    private static string emergencyVisemeXMLFile = "RandomLipSync";
    private static string modelFileExtension = ".fbx";

    private List<LipSyncComponent> speakingEntities = new List<LipSyncComponent>(); // store all entities with LipSyncComponent and show them in inspector

    private List<LipSyncComponent> currentlySpeaking = new List<LipSyncComponent>(); // store all entities which are currently speaking

    private List<LipSyncComponent> entitiesWithChangedEmotion = new List<LipSyncComponent>(); // store all entities which have changed their emotion in the current update loop

    [SerializeField]
    private BlendWeights blendWeight = BlendWeights.FourBones; // select blend weight for shape key animation

    private List<LipSyncComponent> noChangedEmotionAnymore = new List<LipSyncComponent>(); // store all entities which have finished emotion animation

    private List<LipSyncComponent> noSpeakerAnymore = new List<LipSyncComponent>(); // store all entities which have finished their speech

    /// <summary>
    /// Gets the emergency viseme xml file.
    /// </summary>
    /// <value>The emergency viseme xml file.</value>
    public static string EmergencyVisemeXMLFile
    {
        get { return emergencyVisemeXMLFile; }
    }

    /// <summary>
    /// Gets the model file extension.
    /// </summary>
    /// <value>The model file extension.</value>
    public static string ModelFileExtension
    {
        get { return modelFileExtension; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to enable debugging.
    /// </summary>
    /// <value><c>true</c> if enable debugging; otherwise, <c>false</c>.</value>
    public bool EnableDebugging
    {
        get { return enableDebugging; }
        set { enableDebugging = value; }
    }

    /// <summary>
    /// Gets or sets the blend weight.
    /// </summary>
    /// <value>The blend weight.</value>
    public BlendWeights BlendWeight
    {
        get
        {
            return blendWeight;
        }
        set
        {
            blendWeight = value;
        }
    }

    #region LIP SYNC SPECIFIC STUFF
    /// <summary>
    /// Calculates the x axis angle.
    /// </summary>
    /// <returns>The x axis angle.</returns>
    /// <param name="fromTrans">From trans.</param>
    /// <param name="toTrans">To trans.</param>
    public static float CalculateXAxisAngle(Transform fromTrans, Transform toTrans)
    {
        # region PREVIOUS SUOLUTION
        // This is toTrans.up in fromTrans's local space; atan2(z, y) gives its tilt about local X
        // in degrees, from -180 to 180. Example: a 30 degree turn about X makes up (0, 0.866,
        // 0.5), giving 30.
        Vector3 referenceVector = fromTrans.InverseTransformDirection(toTrans.up);
        float angle = Mathf.Atan2(referenceVector.z, referenceVector.y);
        angle *= Mathf.Rad2Deg;
        return angle;
        # endregion
    }

    /// <summary>
    /// Calculates the y axis angle.
    /// </summary>
    /// <returns>The y axis angle.</returns>
    /// <param name="fromTrans">From trans.</param>
    /// <param name="toTrans">To trans.</param>
    public static float CalculateYAxisAngle(Transform fromTrans, Transform toTrans)
    {
        # region PREVIOUS SUOLUTION
        // This is the same measure about local Y, taken from the forward axis. Turning 30 degrees
        // about Y makes forward (0.5, 0, 0.866), giving 30.
        Vector3 referenceVector = fromTrans.InverseTransformDirection(toTrans.forward);
        float angle = Mathf.Atan2(referenceVector.x, referenceVector.z);
        angle *= Mathf.Rad2Deg;
        return angle;
        # endregion

    }

    /// <summary>
    /// Calculates the z axis angle.
    /// </summary>
    /// <returns>The z axis angle.</returns>
    /// <param name="fromTrans">From trans.</param>
    /// <param name="toTrans">To trans.</param>
    public static float CalculateZAxisAngle(Transform fromTrans, Transform toTrans)
    {
        # region PREVIOUS SUOLUTION
        Vector3 referenceVector = fromTrans.InverseTransformDirection(toTrans.up);
        // x is negated so that a positive turn about Z, which tips up toward -x, gives a positive
        // angle.
        float angle = Mathf.Atan2(-referenceVector.x, referenceVector.y);
        angle *= Mathf.Rad2Deg;
        return angle;
        # endregion
    }

    /// <summary>
    /// Calculates the relative euler rotation.
    /// </summary>
    /// <returns>The relative euler rotation.</returns>
    /// <param name="fromTrans">From trans.</param>
    /// <param name="toTrans">To trans.</param>
    public static Vector3 CalculateRelativeEulerRotation(Transform fromTrans, Transform toTrans)
    {
        // Each axis is measured separately from one direction vector, so the three values are
        // independent tilts, not a decomposition in any Euler order.
        Vector3 outVector = Vector3.zero;
        outVector.x = CalculateXAxisAngle(fromTrans, toTrans);
        outVector.y = CalculateYAxisAngle(fromTrans, toTrans);
        outVector.z = CalculateZAxisAngle(fromTrans, toTrans);
        return outVector;
    }

    /// <summary>
    /// Deletes the viseme.
    /// </summary>
    /// <param name="i">The index.</param>
    /// <param name="lsComp">Ls comp.</param>
    public static void DeleteViseme(int i, LipSyncComponent lsComp)
    {
        // i must be within 0 and VisemeInfos.Count - 1.
        lsComp.VisemeInfos.RemoveAt(i);
    }

    /// <summary>
    /// Gets the names of visemes.
    /// </summary>
    /// <returns>The names of visemes.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public static string[] GetNamesOfVisemes(LipSyncComponent lsComp)
    {
        string[] names = new string[lsComp.VisemeNames.Count];
        for (int i = 0; i < lsComp.VisemeNames.Count; i++)
        {
            names[i] = lsComp.VisemeNames[i];
        }
        return names;
    }

    /// <summary>
    /// Adds a new emotion.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="lsComp">Ls comp.</param>
    public static void AddNewEmotion(string name, LipSyncComponent lsComp)
    {
        List<DifferenceTransform> transes = GetBoneDeltas(lsComp);
        Emotion vis = new Emotion(transes, name);
        lsComp.Emotions.Add(vis);
    }

    /// <summary>
    /// Deletes the most recently added emotion.
    /// </summary>
    /// <param name="lsComp">Ls comp.</param>
    public static void DeleteLastEmotion(LipSyncComponent lsComp)
    {
        // At least one emotion is required; on an empty list RemoveAt(-1) throws.
        lsComp.Emotions.RemoveAt(lsComp.Emotions.Count - 1);
    }

    /// <summary>
    /// Deletes an emotion
    /// </summary>
    /// <param name="lsComp">Ls comp.</param>
    /// <param name="index">index of emotion to delete</param>
    public static void DeleteEmotion(LipSyncComponent lsComp, int index)
    {
        lsComp.Emotions.RemoveAt(index);
    }

    /// <summary>
    /// Clears the emotions.
    /// </summary>
    /// <param name="lsComp">Ls comp.</param>
    public static void ClearEmotions(LipSyncComponent lsComp)
    {
        lsComp.Emotions.Clear();
    }

    /// <summary>
    /// Gets the bone deltas.
    /// </summary>
    /// <returns>The bone deltas.</returns>
    /// <param name="comp">Comp.</param>
    public static List<DifferenceTransform> GetBoneDeltas(LipSyncComponent comp) // returns the complete set of differences between "target" and "source"
    {
        Transform[] bonesSource = comp.Source.GetComponent<SkinnedMeshRenderer>().bones;
        Transform[] bonesTarget = comp.Target.GetComponent<SkinnedMeshRenderer>().bones;
        List<DifferenceTransform> outlist = new List<DifferenceTransform>();
        // Only target indices below the shorter bone count are visited. Each target bone is
        // matched to a source bone by name, and unmatched ones are skipped.
        for (int i = 0; i < Mathf.Min(bonesSource.Length, bonesTarget.Length); i++)
        {

            int idx = ContainsBoneOfNameAtIndex(bonesSource, bonesTarget[i].name);
            if (idx != -1)
            {

                Vector3 posDelta = bonesSource[idx].position - bonesTarget[i].position; // was -=
                Vector3 relativeEulerRotation = CalculateRelativeEulerRotation(bonesSource[idx], bonesTarget[i]);

                if (comp.DontStoreMicroMovement) // cuts off the smallest movements - only store bigger movements - should always be set!
                {
                    // Both filter values are compared with squared magnitudes. A position filter
                    // of 0.0001 keeps moves over 0.01 units, and the angle filter applies to the
                    // summed squares of the three degree values.
                    if (posDelta.sqrMagnitude > comp.MicroMovementFilterValuePosition || relativeEulerRotation.sqrMagnitude > comp.MicroMovementFilterValueAngle) // only update if the difference is bigger than certain values
                    {
                        DifferenceTransform transMapping = new DifferenceTransform(bonesSource[idx], posDelta, bonesTarget[i].rotation, relativeEulerRotation);
                        outlist.Add(transMapping);
                    }
                }
                else
                {
                    DifferenceTransform transMapping = new DifferenceTransform(bonesSource[idx], posDelta, bonesTarget[i].rotation, relativeEulerRotation);
                    outlist.Add(transMapping);
                }
            }
        }
        return outlist;
    }

    /// <summary>
    /// Determines if the current DifferenceTransform object contains a bone by name.
    /// </summary>
    /// <param name="bones">Bones.</param>
    /// <param name="name">Name.</param>
    /// <returns>If it contains it returns the index else it returns -1</returns>
    public static int ContainsBoneOfNameAtIndex(List<Transform> bones, string name)
    {
        // This returns the first match, so with duplicate names the later bones are never found.
        for (int i = 0; i < bones.Count; i++)
        {
            Transform bone = bones[i];
            if (bone.name == name)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Determines if the current DifferenceTransform object contains a bone by name.
    /// </summary>
    /// <param name="bones">Bones.</param>
    /// <param name="name">Name.</param>
    /// <returns>If it contains it returns the index else it returns -1</returns>
    public static int ContainsBoneOfNameAtIndex(Transform[] bones, string name)
    {
        // The array is copied into a new list on every call, and GetBoneDeltas calls this once per
        // bone.
        List<Transform> boneList = new List<Transform>(bones);
        return ContainsBoneOfNameAtIndex(boneList, name);
    }

    /// <summary>
    /// Copies the game object.
    /// </summary>
    /// <param name="copyMesh">Mesh to copy.</param>
    /// <param name="lsComponent">Target to copy to.</param>
    public static void CopyGameObject(Object copyMesh, LipSyncComponent lsComponent)
    {
        GameObject go = copyMesh as GameObject;
        if (go == null || go.GetComponent<LipSyncComponent>() == null) // checks if copyMesh is null and if this object has an lsComponent
        {
            Debug.LogWarning("Invalid input - unable to copy lipsync information");
            return; // stop function
        }
        else
        {
            // The target's lists are emptied first, so the copy replaces its visemes and emotions
            // rather than adding to them.
            lsComponent.VisemeInfos.Clear(); // clear the target mesh's visemes
            lsComponent.Emotions.Clear();
            if (go.GetComponent<LipSyncComponent>() != null) // checks if the source object has a LipSyncComponent
            {
                List<Visem> toCopy = go.GetComponent<LipSyncComponent>().VisemeInfos;
                List<Emotion> toCopyEmo = go.GetComponent<LipSyncComponent>().Emotions;

                for (int i = 0; i < toCopy.Count; i++)
                {
                    // Each entry is rebound by bone name to lsComponent's own skeleton.
                    lsComponent.VisemeInfos.Add(TranslateVisemeInfoToGO(toCopy[i], lsComponent));
                }

                for (int i = 0; i < toCopyEmo.Count; i++)
                {
                    lsComponent.Emotions.Add(TranslateEmotionToGO(toCopyEmo[i], lsComponent));
                }
            }
        }
    }

    /// <summary>
    /// Translates the viseme info to game object.
    /// </summary>
    /// <returns>The viseme info to go.</returns>
    /// <param name="infoToTranslate">Info to translate.</param>
    /// <param name="lsComp">Ls comp.</param>
    public static Visem TranslateVisemeInfoToGO(Visem infoToTranslate, LipSyncComponent lsComp)
    {
        string name = infoToTranslate.Name;
        List<DifferenceTransform> trans = new List<DifferenceTransform>();

        foreach (DifferenceTransform item in infoToTranslate.Transforms)
        {
            float angleX = item.DeltaAngleX;
            // This is null when lsComponent has no bone of that name, or no spine with a
            // SkinnedMeshRenderer.
            Transform origin = FindBoneOfSameName(item.Origin.name, lsComp);
            Vector3 posDelta = item.PositionDelta;
            Quaternion rotDelta = item.RotationDelta;

            // Visemes carry only the X angle across and Y and Z become 0, while
            // TranslateEmotionToGO copies all three.
            DifferenceTransform dif = new DifferenceTransform(origin, posDelta, rotDelta, new Vector3(angleX, 0, 0));
            trans.Add(dif);
        }
        Visem vis = new Visem(trans, name);
        return vis;
    }

    /// <summary>
    /// Translates the emotion to game object.
    /// </summary>
    /// <returns>The emotion to go.</returns>
    /// <param name="emoToTranslate">Emotion to translate.</param>
    /// <param name="lsComp">Ls comp.</param>
    public static Emotion TranslateEmotionToGO(Emotion emoToTranslate, LipSyncComponent lsComp)
    {
        string name = emoToTranslate.Name;
        List<DifferenceTransform> trans = new List<DifferenceTransform>();

        foreach (DifferenceTransform item in emoToTranslate.Transforms)
        {
            float angleX = item.DeltaAngleX;
            float angleY = item.DeltaAngleY;
            float angleZ = item.DeltaAngleZ;
            Transform origin = FindBoneOfSameName(item.Origin.name, lsComp);
            Vector3 posDelta = item.PositionDelta;
            Quaternion rotDelta = item.RotationDelta;

            DifferenceTransform dif = new DifferenceTransform(origin, posDelta, rotDelta, new Vector3(angleX, angleY, angleZ));
            trans.Add(dif);
        }
        Emotion vis = new Emotion(trans, name);
        return vis;
    }

    /// <summary>
    /// Finds the bone of same name.
    /// </summary>
    /// <returns>The bone of same name.</returns>
    /// <param name="targetBoneName">Target bone name.</param>
    /// <param name="lsComp">Ls comp.</param>
    public static Transform FindBoneOfSameName(string targetBoneName, LipSyncComponent lsComp) // needed when a viseme set should be copied to another
    {
        // The SkinnedMeshRenderer must sit on the transform named SpineName; its bones array is
        // searched, not the hierarchy.
        Transform targetSpine = GetTransformOfBaseMeshObject(lsComp.gameObject, LipSyncComponent.SpineName);
        if (targetSpine == null)
        {
            Debug.Log("source GameObject not found not found");
            return null;
        }
        SkinnedMeshRenderer renderer = targetSpine.GetComponent<SkinnedMeshRenderer>();
        if (renderer == null)
        {
            Debug.Log("Skinned Mesh renderer Component not found");
            return null;
        }
        List<Transform> bones = new List<Transform>(renderer.bones);
        for (int i = 0; i < bones.Count; i++)
        {
            if (bones[i].name == targetBoneName)
            {
                return bones[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the name of the model name root.
    /// </summary>
    /// <returns>The model name root.</returns>
    /// <param name="go">Go.</param>
    public static string GetModelNameRoot(GameObject go) // get the name of the go exluding the mesh at the end (only for estitimating where to find the mesh gameobject when searching target)
    {
        string outstr = string.Empty;
        string originStr = go.name;
        // This takes the text before the first underscore, so Hero_Mesh gives Hero. A name without
        // an underscore yields an empty string.
        if (originStr.Contains("_"))
        {
            string[] parts = originStr.Split('_');
            outstr = parts[0];
        }
        return outstr;
    }

    /// <summary>
    /// Gets the transform of base mesh object.
    /// </summary>
    /// <returns>The transform of base mesh object.</returns>
    /// <param name="go">Go.</param>
    /// <param name="spineName">Spine name.</param>
    public static Transform GetTransformOfBaseMeshObject(GameObject go, string spineName) // find the spine of the base mesh (spine must be equal to the mixamorig bone structure)
    {
        Transform target = null;

        // The search includes go itself, and the first transform named spineName in hierarchy
        // order is returned.
        Transform[] transforms = go.GetComponentsInChildren<Transform>();
        foreach (Transform trans in transforms)
        {
            if (trans.name == spineName)
            {
                target = trans;
                break;
            }
        }
        return target;
    }

    /// <summary>
    /// Sets the source.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="lsComp">Ls comp.</param>
    public static void SetSource(GameObject go, LipSyncComponent lsComp)
    {
        lsComp.Source = go;
    }

    /// <summary>
    /// Sets the target.
    /// </summary>
    /// <param name="go">Go.</param>
    /// <param name="lsComp">Ls comp.</param>
    public static void SetTarget(GameObject go, LipSyncComponent lsComp)
    {
        lsComp.Target = go;
    }

    /// <summary>
    /// Inserts a viseme at the given index.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="lsComp">Ls comp.</param>
    /// <remarks>Through this the lip sync system does not work smoothly anymore</remarks>
    public static void InsertVisemeAtIndex(int index, LipSyncComponent lsComp)
    {
        if (index >= 0 && index < lsComp.VisemeInfos.Count)
        {
            List<DifferenceTransform> transes = GetBoneDeltas(lsComp);
            Visem vis = new Visem(transes, VisemeXML.VisemeSets.PrestonBlair.PrestonSet[index]);
            // Insert followed by RemoveAt(index + 1) replaces the entry at index with a fresh
            // capture and leaves the count unchanged. The name comes from PrestonSet[index], so
            // index must be valid there too.
            lsComp.VisemeInfos.Insert(index, vis);
            lsComp.VisemeInfos.RemoveAt(index + 1);
        }
        else
        {
            Debug.Log("could not insert Viseme, because inedex is out of range");
        }

    }

    /// <summary>
    /// Inserts an emotion at the given index.
    /// </summary>
    /// <param name="index">Index.</param>
    /// <param name="lsComp">Ls comp.</param>
    /// <remarks>Through this the lip sync system does not work smoothly anymore</remarks>
    public static void InsertEmotionAtIndex(int index, LipSyncComponent lsComp)
    {
        if (index >= 0 && index < lsComp.Emotions.Count)
        {
            List<DifferenceTransform> transes = GetBoneDeltas(lsComp);
            Emotion vis = new Emotion(transes, "new emotion");
            // This is the same replace-in-place as InsertVisemeAtIndex; the old name is not kept.
            lsComp.Emotions.Insert(index, vis);
            lsComp.Emotions.RemoveAt(index + 1);
        }
        else
        {
            Debug.LogWarning("could not insert emotion, because inedex is out of range");
        }

    }

    /// <summary>
    /// Adds a new viseme.
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="lsComp">Ls comp.</param>
    public static void AddNewViseme(string name, LipSyncComponent lsComp)
    {
        List<DifferenceTransform> transes = GetBoneDeltas(lsComp);
        Visem vis = new Visem(transes, name);
        lsComp.VisemeInfos.Add(vis);

    }

    /// <summary>
    /// Gets the number of visemes.
    /// </summary>
    /// <returns>The number of visemes.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public static int GetNumberOfVisemes(LipSyncComponent lsComp)
    {
        return lsComp.VisemeInfos.Count;
    }

    /// <summary>
    /// Gets the values of visemes.
    /// </summary>
    /// <returns>The values of visemes.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public static int[] GetValuesOfVisemes(LipSyncComponent lsComp)
    {
        int[] values = new int[lsComp.VisemeNames.Count];
        for (int i = 0; i < lsComp.VisemeNames.Count; i++)
        {
            // The values are plain indices that match GetNamesOfVisemes position by position.
            values[i] = i;
        }
        return values;
    }

    /// <summary>
    /// Clears the viseme informations.
    /// </summary>
    /// <param name="lsComp">Ls comp.</param>
    public static void ClearVisemeInformations(LipSyncComponent lsComp)
    {
        lsComp.DiffList.Clear();
        lsComp.RelevantBones.Clear();
        lsComp.VisemeInfos.Clear();
    }

    /// <summary>
    /// Gets the names of emotions.
    /// </summary>
    /// <returns>The names of emotions.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public static string[] GetNamesOfEmotions(LipSyncComponent lsComp)
    {
        string[] names;
        if (lsComp.Emotions.Count > 0)
        {
            names = new string[lsComp.Emotions.Count];
            for (int i = 0; i < lsComp.Emotions.Count; i++)
            {
                names[i] = lsComp.Emotions[i].Name;
            }
        }
        else
        {
            // A single placeholder keeps the names array non-empty, while GetValuesOfEmotions
            // still returns zero values in that case.
            names = new string[1];
            names[0] = "NO EMOTIONS AVAILABLE";
        }
        return names;
    }

    /// <summary>
    /// Gets the values of emotions.
    /// </summary>
    /// <returns>The values of emotions.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public static int[] GetValuesOfEmotions(LipSyncComponent lsComp)
    {
        int[] values = new int[lsComp.Emotions.Count];
        for (int i = 0; i < lsComp.Emotions.Count; i++)
        {
            values[i] = i;
        }
        return values;
    }

    #endregion

    #region LIP SYNC SYSTEM UTILITY FUNCTIONS

    /// <summary>
    /// Updates the system.
    /// </summary>
    /// <param name="dt">Dt.</param>
    public override void UpdateSystem(float dt)
    {
        base.UpdateSystem(dt);
    }

    /// <summary>
    /// Inits the system.
    /// </summary>
    public override void InitSystem(IGame game)
    {
        base.InitSystem(game);
        Game.EventManager.RegisterListener(MynosActionType.SpeakText, OnSpeakText);
        // Both speech actions share one handler and are treated the same.
        Game.EventManager.RegisterListener(MynosActionType.SpeakTextLipSynced, OnSpeakText);
        Game.EventManager.RegisterListener(MynosActionType.SetEmotion, OnEmotionSet);

        // store all entities which have the lip sync component
        foreach (LipSyncComponent comp in FindObjectsOfType(typeof(LipSyncComponent)))
        {
            // FindObjectsOfType finds only components active when the system starts; later ones
            // are added in OnSpeakText.
            speakingEntities.Add(comp);
        }
        // Invoke finds the method by name, so renaming SetBlendWeights silently stops this call.
        Invoke("SetBlendWeights", 0.1f); // due to a bug self assigning of blendweights does not work! - so new values have to be assigned after first start!!
    }

    /// <summary>
    /// Sets the blend weights.
    /// </summary>
    public void SetBlendWeights()
    {
        // QualitySettings.blendWeights is global, so this applies to every skinned mesh, not only
        // lip-synced ones.
        QualitySettings.blendWeights = BlendWeight;
    }

    /// <summary>
    /// Curs the viseme is first viseme.
    /// </summary>
    /// <returns><c>true</c>, if viseme is first viseme, <c>false</c> otherwise.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public bool CurVisemeIsFirstViseme(LipSyncComponent lsComp)
    {
        // This assumes the root element is the document's first child and the first viseme is its
        // first child. Anything before them, such as an XML declaration, makes this false even on
        // the first viseme.
        if (lsComp.CurNode == lsComp.XmlDoc.FirstChild.FirstChild)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Restarts the process.
    /// </summary>
    /// <param name="lsComp">Ls comp.</param>
    public void RestartProcess(LipSyncComponent lsComp)
    {
        SetCurVisemeToFirst(lsComp);
        lsComp.LastViseme = false;
    }


    /// <summary>
    /// Sets the current viseme to first.
    /// </summary>
    /// <param name="lsComp">Ls comp.</param>
    public void SetCurVisemeToFirst(LipSyncComponent lsComp)
    {
        // This selects the first child named VISEMENODE_NAME under the root named ROOTNODE_NAME;
        // if either is missing, this line throws.
        lsComp.CurNode = lsComp.XmlDoc.SelectSingleNode(VisemeXML.ROOTNODE_NAME).SelectSingleNode(VisemeXML.VISEMENODE_NAME);
        XMLnodeToViseme(lsComp.CurNode, out lsComp.CurVis);
    }


    /// <summary>
    /// Sets the next viseme.
    /// </summary>
    /// <param name="lsComp">Ls comp.</param>
    public void SetNextViseme(LipSyncComponent lsComp)
    {
        SelectNextNode(lsComp); // moved this to GetCurViseme from Update because it returnes first if not tested
        XMLnodeToViseme(lsComp.CurNode, out lsComp.CurVis);
    }

    /// <summary>
    /// Selects the next node.
    /// </summary>
    /// <param name="lsComp">Ls comp.</param>
    public void SelectNextNode(LipSyncComponent lsComp)
    {
        if (!IsLastViseme(lsComp))
        {
            // At the last node CurNode stays put, so SetNextViseme then re-reads the same viseme.
            lsComp.CurNode = lsComp.CurNode.NextSibling;
        }
    }

    /// <summary>
    /// Gets the current viseme.
    /// </summary>
    /// <returns>The current viseme.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public Viseme GetCurVis(LipSyncComponent lsComp)
    {
        return lsComp.CurVis;
    }

    /// <summary>
    /// Gets the next viseme.
    /// </summary>
    /// <returns>The next viseme.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public Viseme GetNextViseme(LipSyncComponent lsComp)
    {
        // CurNode must have a next sibling, because XMLnodeToViseme reads the attributes of the
        // node it is given.
        XmlNode nextNode = lsComp.CurNode.NextSibling;
        Viseme nextVis = new Viseme(0, 0, "EMPTY");
        XMLnodeToViseme(nextNode, out nextVis);
        return nextVis;
    }

    /// <summary>
    /// Determines whether the current viseme is the last viseme.
    /// </summary>
    /// <returns><c>true</c> if this instance is last viseme the specified lsComp; otherwise, <c>false</c>.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public bool IsLastViseme(LipSyncComponent lsComp)
    {
        if (lsComp.CurNode.NextSibling == null)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Converts an XMLnode to a viseme struct
    /// </summary>
    /// <param name="node">current phoneme</param>
    /// <param name="vis">viseme</param>
    public void XMLnodeToViseme(XmlNode node, out Viseme vis)
    {
        // InvariantCulture makes a value such as 0.25 parse the same under any locale, including
        // those that use a comma as the decimal separator. Both attributes must exist.
        double start = System.Convert.ToDouble(node.Attributes[VisemeXML.ATTRIBUTE_STARTINGPOINT_NAME].InnerText, System.Globalization.CultureInfo.InvariantCulture);
        double end = System.Convert.ToDouble(node.Attributes[VisemeXML.ATTRIBUTE_ENDPOINT_NAME].InnerText, System.Globalization.CultureInfo.InvariantCulture);

        // The viseme name is the node's text content.
        string name = node.InnerText;
        vis = new Viseme(start, end, name);
    }

    /// <summary>
    /// Loads the file containing timed visemes.
    /// </summary>
    /// <param name="lsComp">Ls comp.</param>
    public void LoadXMLFile(LipSyncComponent lsComp)
    {
        if (lsComp.XMLsource == null)
        {
            // A missing XMLsource falls back to the Resources asset named by
            // EmergencyVisemeXMLFile, and that asset stays assigned to the component.
            lsComp.XMLsource = Resources.Load(emergencyVisemeXMLFile) as TextAsset;
        }
        if (lsComp.XMLsource == null)
        {
            Game.LogSystem.Warn("No xml source for lip syncing found!");
            return;
        }

        string language = string.Empty;
        if (!string.IsNullOrEmpty(Game.SelectedLanguage))
        {
            language = Game.SelectedLanguage + "/";
        }

        // This replaces the content of the existing XmlDoc, which must not be null;
        // HandlePassedFile swaps the document itself instead.
        lsComp.XmlDoc.LoadXml(lsComp.XMLsource.text);

        lsComp.CurNode = lsComp.XmlDoc.SelectSingleNode(VisemeXML.ROOTNODE_NAME).SelectSingleNode(VisemeXML.VISEMENODE_NAME);
        XMLnodeToViseme(lsComp.CurNode, out lsComp.CurVis);
        lsComp.LastViseme = false;
    }

    /// <summary>
    /// Handles the passed file.
    /// </summary>
    /// <param name="doc">Document.</param>
    /// <param name="lsComp">Ls comp.</param>
    public void HandlePassedFile(XmlDocument doc, LipSyncComponent lsComp)
    {
        lsComp.XmlDoc = doc;

        lsComp.CurNode = lsComp.XmlDoc.SelectSingleNode(VisemeXML.ROOTNODE_NAME).SelectSingleNode(VisemeXML.VISEMENODE_NAME);
        XMLnodeToViseme(lsComp.CurNode, out lsComp.CurVis);
        lsComp.LastViseme = false;
    }

    /// <summary>
    /// Gets the viseme list.
    /// </summary>
    /// <returns>The viseme list.</returns>
    /// <param name="lsComp">Ls comp.</param>
    public List<Viseme> GetVisemeList(LipSyncComponent lsComp)
    {
        List<Viseme> outlist = new List<Viseme>();
        // This reloads XMLsource and walks to the last node, collecting each viseme. It then
        // rewinds, so CurNode ends at the first viseme and LastViseme is false.
        LoadXMLFile(lsComp);
        do
        {
            outlist.Add(lsComp.CurVis);
            SetNextViseme(lsComp);
        } while (!IsLastViseme(lsComp));
        outlist.Add(lsComp.CurVis);
        RestartProcess(lsComp);
        return outlist;
    }

    /// <summary>
    /// Moves to the specified bones.
    /// </summary>
    /// <param name="syncComponent">Sync component.</param>
    /// <param name="bones">Bones.</param>
    /// <param name="newTrans">New trans.</param>
    /// <param name="state">State.</param>
    /// <param name="moveValue">Move value.</param>
    /// <param name="intens">Intens.</param>
    private void MoveTo(LipSyncComponent syncComponent, List<Transform> bones, List<DifferenceTransform> newTrans, LipSyncComponent.MoveState state, ref float moveValue, float intens = 1)
    {
        // This uses the component's MoveSpeed; emotions pass EmotionMoveSpeed through the longer
        // overload instead.
        MoveTo(syncComponent, bones, newTrans, state, ref moveValue, syncComponent.MoveSpeed, intens);
    }

    /// <summary>
    /// Moves to the specified bones.
    /// </summary>
    /// <param name="syncComponent">Sync component.</param>
    /// <param name="bones">Bones.</param>
    /// <param name="newTrans">New trans.</param>
    /// <param name="state">State.</param>
    /// <param name="mValue">M value.</param>
    /// <param name="moveSpeed">Move speed.</param>
    /// <param name="intens">Intens.</param>
    private void MoveTo(LipSyncComponent syncComponent, List<Transform> bones, List<DifferenceTransform> newTrans, LipSyncComponent.MoveState state, ref float mValue, float moveSpeed, float intens)
    {
        float searchDirection = syncComponent.AverageMoveValue; // the direction we end in
        switch (state)
        {
            case LipSyncComponent.MoveState.Forward: // needed when a new viseme progress starts
                if (mValue < 1)
                {
                    // The step per second is moveSpeed / 10. With the dynamic speed from
                    // AnimateVisemes, moveSpeed = 10 / (Peak - Start), so progress climbs from 0
                    // to 1 in Peak - Start seconds. Example: 0.1 s gives moveSpeed 100 and a step
                    // of 10 per second.
                    mValue += (moveSpeed / 10f) * Time.deltaTime; // * Time.deltaTime moveSpeed is a multiplicator which is bigger the shorter the viseme is - if viseme is shorter - the movement happens faster - so that last viseme is viually reached - garanties compatibility with lip syn.pro
                }
                else if (mValue > 1)
                {
                    // Progress pushed over 1 by the previous step is clamped here, one call after
                    // the step that produced it.
                    mValue = 1;
                }
                break;
            case LipSyncComponent.MoveState.Back: // used when character is not speaking anymore
                if (mValue > 0)
                {
                    mValue -= (moveSpeed / 10f) * Time.deltaTime;
                }
                else if (mValue <= 0.0f)
                {
                    // At or below zero the bones are left untouched this frame, so a finished Back
                    // move applies no offset at all.
                    mValue = 0.0f;
                    return;
                }
                break;
            case LipSyncComponent.MoveState.ToAverage: // prevent IK bug with bad interpolation when viseme go too fast to "zero" - so that values always have at least the average viseme movement
                if (mValue > syncComponent.AverageMoveValue)
                {
                    mValue -= (moveSpeed / 10f) * Time.deltaTime;
                }
                else if (mValue < searchDirection)
                {
                    // ToAverage never lets progress fall below AverageMoveValue; a lower value is
                    // lifted straight to it.
                    mValue = searchDirection;
                }
                break;
        }
        // bones and newTrans are walked in parallel by index, so both lists must have the same
        // length and bone order.
        for (int i = 0; i < bones.Count; i++)
        {
            float ampl = 0;

            if (bones[i].name != LipSyncComponent.JawJointName)
            {

                // This runs in LateUpdate on top of the pose the playing Animation writes each
                // frame; without that reset these subtractions would add up frame after frame.
                // Because GetBoneDeltas stores source minus target, a progress of 1 shifts a bone
                // by target minus source.
                bones[i].localPosition -= newTrans[i].PositionDelta * mValue * intens; // was bones[i].transform.localPosition;
                // Delta angles are stored in degrees and RotateAroundLocal takes radians, so
                // progress and the degree conversion share one factor. Example: DeltaAngleX 20 at
                // progress 0.5 gives 10 degrees, about 0.1745 radians. Non-jaw rotation ignores
                // intens; only the position offset uses it.
                ampl = mValue * Mathf.Deg2Rad;
            }
            else
            {
                // The jaw gets no position offset; its rotation alone carries intens and
                // JawAmplifier.
                ampl = mValue * intens * syncComponent.JawAmplifier * Mathf.Deg2Rad;
            }

            // Only the X and Y delta angles are applied; DeltaAngleZ is never used here.
            bones[i].RotateAroundLocal(Vector3.right, newTrans[i].DeltaAngleX * ampl);
            bones[i].RotateAroundLocal(Vector3.up, newTrans[i].DeltaAngleY * ampl);
        }
    }

    /// <summary>
    /// Moves to the specified vsemes.
    /// </summary>
    /// <param name="syncComponent">Sync component.</param>
    /// <param name="vsemes">Vsemes.</param>
    private void MoveTo(LipSyncComponent syncComponent, Visem vsemes, LipSyncComponent.MoveState state, float intens = 1)
    {
        MoveTo(syncComponent, vsemes.OriginalTransforms, vsemes.Transforms, state, ref vsemes.Progress, intens);
    }

    /// <summary>
    /// Moves to the specified vsemes.
    /// </summary>
    /// <param name="syncComponent">Sync component.</param>
    /// <param name="vsemes">Vsemes.</param>
    private void MoveToViseme(LipSyncComponent syncComponent, Visem vsemes, LipSyncComponent.MoveState state, float intens = 1)
    {
        // if pitch is changed change sync speed as well
        MoveTo(syncComponent, vsemes.OriginalTransforms, vsemes.Transforms, state, ref vsemes.Progress, syncComponent.MoveSpeed * syncComponent.audio.pitch, intens);
    }

    /// <summary>
    /// Adds the emotion to current expression.
    /// </summary>
    /// <param name="syncComponent">Sync component.</param>
    private void AddEmotionToCurrentExpression(LipSyncComponent syncComponent)
    {
        // An out-of-range EmotionValue skips the move and only logs.
        if (syncComponent.EmotionValue >= 0 && syncComponent.EmotionValue < syncComponent.Emotions.Count)
        {
            Emotion emo = syncComponent.Emotions[syncComponent.EmotionValue];

            MoveTo(syncComponent, emo.OriginalTransforms, emo.Transforms, syncComponent.EmotionState, ref emo.Progress, syncComponent.EmotionMoveSpeed, syncComponent.EmotionIntensity);
        }
        else
        {
            Game.LogSystem.Debug("Emotion, or Viseme not valid");
        }
    }

    /// <summary>
    /// Moves to the specified emotion.
    /// </summary>
    /// <param name="syncComponent">Sync component.</param>
    /// <param name="emotionNumber">Emotion number.</param>
    /// <param name="intens">Intens.</param>
    private void MoveEmotionBack(LipSyncComponent syncComponent, int emotionNumber, float intens = 1)
    {
        // This steps with MoveSpeed, not EmotionMoveSpeed, because it goes through the shorter
        // overload.
        MoveTo(syncComponent, syncComponent.Emotions[emotionNumber].OriginalTransforms, syncComponent.Emotions[emotionNumber].Transforms, LipSyncComponent.MoveState.Back, ref syncComponent.Emotions[emotionNumber].Progress, intens);
    }

    /// <summary>
    /// Moves all back to initial.
    /// </summary>
    /// <param name="syncComponent">Sync component.</param>
    /// <param name="emos">Emos.</param>
    /// <param name="intens">Intens.</param>
    private void MoveAllBackToInitial(LipSyncComponent syncComponent, List<Emotion> emos, float intens = 1)
    {
        foreach (Emotion boneChanges in emos)
        {
            if (boneChanges.Progress > 0)
            {
                MoveTo(syncComponent, boneChanges.OriginalTransforms, boneChanges.Transforms, LipSyncComponent.MoveState.Back, ref boneChanges.Progress, intens);
            }
            else if (boneChanges.Progress < 0)
            {
                // Negative progress is set to 0 without moving any bones.
                boneChanges.Progress = 0;
            }
        }
    }

    /// <summary>
    /// Debugs the message.
    /// </summary>
    /// <param name="message">Message.</param>
    private void DebugMessage(string message)
    {
        if (EnableDebugging)
        {
            Game.LogSystem.Debug(message);
        }
    }

    /// <summary>
    /// Determines whether this instance is at initial emotion the specified lc.
    /// </summary>
    /// <returns><c>true</c> if this instance is at initial emotion the specified lc; otherwise, <c>false</c>.</returns>
    /// <param name="lc">Lc.</param>
    private bool IsAtInitialEmotion(LipSyncComponent lc)
    {
        // The exact comparison works because a Back move clamps progress to exactly 0.0.
        if ((lc.Emotions[lc.EmotionValue].Progress == 0) && (lc.EmotionState == LipSyncComponent.MoveState.Back))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the done emotion entities.
    /// </summary>
    private void RemoveDoneEmotionEntities()
    {
        foreach (LipSyncComponent lsc in noChangedEmotionAnymore)
        {
            // These are reset so the next SetEmotion starts with a fresh timer and duration.
            lsc.EmotionDuration = 0;
            lsc.EmotionTimer = 0;
            entitiesWithChangedEmotion.Remove(lsc);
        }
        noChangedEmotionAnymore.Clear();
    }

    #endregion

    /// <summary>
    /// Animates the visemes.
    /// </summary>
    /// <returns>The visemes.</returns>
    /// <param name="syncComponent">Sync component.</param>
    IEnumerator AnimateVisemes(LipSyncComponent syncComponent)
    {
        // test version for jitter bug FIX!!! - prevent jitters when morphs are not updated each frame
        if (syncComponent.LastUpdate < syncComponent.UpdateFrequency)
        {
            // LateUpdate adds Time.deltaTime to LastUpdate, and the logic below runs only once
            // UpdateFrequency seconds have gathered. Example: 0.03 at 60 fps runs about every
            // second frame.
            yield break;
        }
        else
        {
            syncComponent.LastUpdate = 0;
        }

        // The viseme at the last index of VisemeNames is treated as the rest shape and never
        // becomes CurViseme here. CurViseme keeps the last spoken viseme while the rest shape is
        // current.
        if (GetCurVis(syncComponent).Index != syncComponent.VisemeNames.Count - 1)
        {
            syncComponent.CurViseme = GetCurVis(syncComponent);
        }
        else if (!(syncComponent.audio.time > syncComponent.CurViseme.End) || IsLastViseme(syncComponent))
        {
            yield break;
        }

        Viseme previousViseme = new Viseme(0, 0, "EMPTY");

        previousViseme = syncComponent.CurViseme;

        // volume in correspondance of certain timeframe of the audio clip - the volume represents the "jump speed" to current viseme (max. jump speed = 1)
        if (!syncComponent.UseConstantVisemeIntensity)
        {
            // Example: base 0.3, dynamic range 1 and an average volume of 0.5 give 0.8. A volume
            // of 0.9 would give 1.2 and is capped to 1. No lower bound is applied.
            syncComponent.VisemeIntensity = syncComponent.VisemeIntensityBaseValue + syncComponent.VisemeIntensityDynamicRange * VisemeXML.GetAverageVolumeOfViseme(syncComponent.CurViseme, syncComponent.audio.clip);
            if (syncComponent.VisemeIntensity > 1)
            {
                syncComponent.VisemeIntensity = 1;
            }
        }

        if (!CurVisemeIsFirstViseme(syncComponent) && syncComponent.audio.time >= syncComponent.CurViseme.End)
        {
            syncComponent.PreviousVisemeIndex = syncComponent.CurViseme.Index;
        }

        // considered cases
        if (IsLastViseme(syncComponent) || syncComponent.audio.clip.length - syncComponent.audio.time <= .2f)
        {
            // The last node, or less than 0.2 s of clip left, always ends in Back, whatever the
            // timing of the current viseme.
            DebugMessage("IN CASE LAST VISEME");
            DebugMessage("LAST VISEME IS: " + syncComponent.CurViseme.Index.ToString());
            // move speed is adjusted automatically (only at end of speaking) in case of last viseme
            if (syncComponent.DynamicLipSyncSpeed)
            {
                // Example: a last viseme from 1.0 to 1.25 s gives MoveSpeed 40, a step of 4 per
                // second, so progress falls from 1 to 0 over its 0.25 s.
                syncComponent.MoveSpeed = (float)(1 / (syncComponent.CurViseme.End - syncComponent.CurViseme.Start) * 10);
            }

            syncComponent.AnimationState = LipSyncComponent.MoveState.Back;
        }
        else // all other cases
        {
            DebugMessage("IN BIG ELSE CASE - SO NOT LAST VISEME");
            if (syncComponent.audio.time >= syncComponent.CurViseme.End) // beginns the viseme animation - so morph the last viseme one time to zero - only if new viseme begins - not with first viseme
            {
                DebugMessage("IN audio.time >= curViseme.End");
                if (!IsLastViseme(syncComponent))
                {
                    DebugMessage("IN IS NOT LAST VISEME CASE");
                    // here is one animation only for ending one viseme animation
                    syncComponent.VisemeInfos[syncComponent.CurViseme.Index].Progress = 0; // restart progress of next viseme to start at zero again

                    // begin next viseme animation
                    SetNextViseme(syncComponent);
                    // The progress reset above applies to the viseme just finished, before
                    // SetNextViseme advances. If that finished viseme was the rest shape, the new
                    // one starts Forward.
                    if (previousViseme.Index == syncComponent.VisemeNames.Count - 1)
                    {
                        syncComponent.AnimationState = LipSyncComponent.MoveState.Forward;
                    }
                    if (GetCurVis(syncComponent).Index != syncComponent.VisemeNames.Count - 1)
                    {
                        syncComponent.CurViseme = GetCurVis(syncComponent);
                        yield break; // prevent for last viseme set in current frame to highlight new current frame values - visemes should only morph to current value and end not to the values of the new frame (must be done in the next frame)
                    }
                    DebugMessage("END IS NOT LAST VISEME CASE");
                }
            }
            else // viseme animation
            {
                DebugMessage("ELSE CASE: audio.time < curViseme.End");
                // This branch is reached only when CurNode is not the last node, so GetNextViseme
                // has a sibling to read.
                Viseme nextViseme = new Viseme(0, 0, "EMPTY");
                if (GetNextViseme(syncComponent) != null)
                {
                    nextViseme = GetNextViseme(syncComponent);
                }
                if (syncComponent.audio.time > syncComponent.CurViseme.Start && syncComponent.audio.time < syncComponent.CurViseme.Peak) // zero to current
                {
                    DebugMessage("IN CASE audio.time BETWEEN START AND PEAK");
                    if (syncComponent.DynamicLipSyncSpeed)
                    {
                        syncComponent.MoveSpeed = (float)(1 / (syncComponent.CurViseme.Peak - syncComponent.CurViseme.Start) * 10); // time between two animations - viseme start until viseme peak
                    }
                    if (syncComponent.CurViseme.Index == syncComponent.VisemeNames.Count - 1)
                    {
                        yield break; // prevent for last viseme set in current frame to highlight new current frame values - visemes shoul only morph to current value and end not to the values of the new frame (must be done in the next frame)
                    }
                    syncComponent.AnimationState = LipSyncComponent.MoveState.Forward;
                    DebugMessage("END CASE audio.time BETWEEN START AND PEAK");
                }
                else if (syncComponent.audio.time >= syncComponent.CurViseme.Peak && syncComponent.audio.time < syncComponent.CurViseme.End) // current to next
                {
                    DebugMessage("IN CASE audio.time BETWEEN PEAK AND END");
                    if (nextViseme.Index == syncComponent.VisemeNames.Count - 1) // if next viseme is last viseme - move values back to "0"
                    {
                        syncComponent.AnimationState = LipSyncComponent.MoveState.Back;
                        if (syncComponent.DynamicLipSyncSpeed)
                        {
                            syncComponent.MoveSpeed = (float)(1 / (syncComponent.CurViseme.End - syncComponent.CurViseme.Peak) * 10); // moveSpeed is given in animation rate manipulation (speed per frame) - duration between viseme peak until viseme end
                        }
                    }
                    else
                    {
                        syncComponent.AnimationState = LipSyncComponent.MoveState.ToAverage;
                        if (syncComponent.DynamicLipSyncSpeed)
                        {
                            // Example: End - Peak of 0.1 s and an AverageMoveValue of 0.5 give
                            // MoveSpeed 40, a step of 4 per second. Progress then drops from 1 to
                            // 0.5 in 0.125 s.
                            syncComponent.MoveSpeed = (float)(1 / (syncComponent.CurViseme.End - syncComponent.CurViseme.Peak) * (1f / syncComponent.AverageMoveValue) * 2); // 2 because only average is used - so add some speed to be "closer" to other viseme
                        }
                    }
                    DebugMessage("END CASE audio.time BETWEEN PEAK AND END");
                }
            }
            DebugMessage("END BIG ELSE CASE");
        }



        // LateUpdate morphs only while this is above -1, so nothing moves until AnimateVisemes has
        // run once past its throttle.
        syncComponent.IndexOfVisemeToMorph = syncComponent.CurViseme.Index;


        // This is applied last, so it overrides every dynamic speed set above when the viseme is
        // shorter than MinVisemeDuration.
        if (syncComponent.CurViseme.Duration < syncComponent.MinVisemeDuration && syncComponent.DynamicLipSyncSpeed) // dynamic adjustment of moveSpeed is turned of if the viseme is too short - and the move spped will then never use faster speeds than the defined ones (if the dynamicLipSyncSpeed varibale is true)
        {
            syncComponent.MoveSpeed = syncComponent.MoveSpeedIfTooFast;
        }

        // All work above has already run when StartCoroutine was called; this yield only finishes
        // the coroutine on the next frame.
        yield return null; // secures the execution of code within a Unity Co-Routine
    }


    #region EVENT LISTENERS

    void OnSpeakText(MynosEvent e)
    {
        Zallelia.Mynos.EventData.SpeechActionData data = (SpeechActionData)e.EventData;
        // only compute stuff if the entity has a lip sync component
        if (Game.EntitySystem.GetMynosComponent<LipSyncComponent>(data.EntityId) == null)
        {
            Game.LogSystem.Warn("Character " + data.EntityId + " has no lip sync component");
            return;
        }
        LipSyncComponent lsComp = Game.EntitySystem.GetMynosComponent<LipSyncComponent>(data.EntityId);

        // LateUpdate indexes VisemeInfos by CurViseme.Index, so every viseme name needs a captured
        // entry first.
        if (lsComp.VisemeInfos.Count < lsComp.VisemeNames.Count)
        {
            Game.LogSystem.Warn("Visemes for " + lsComp.gameObject.name + " have not been set correctly\nthis is essential for this system to work properly");
            return;
        }

        Animation lsAnim = lsComp.GetComponent<Animation>();
        if (lsAnim == null)
        {
            lsAnim = lsComp.GetComponentInChildren<Animation>();
        }

        if (lsAnim == null || !lsAnim.isPlaying) // is testing if there is an animation at least - without it the system won't work
        {
            Debug.LogWarning("There must be an animation playing for the lip sync system to work - for further information please check the documentation");
            return;
        }

        // Entities that appear after InitSystem join the inspector list here.
        if (!speakingEntities.Contains(lsComp))
        {
            speakingEntities.Add(lsComp);
        }
        if (!currentlySpeaking.Contains(lsComp)) // if is not already speaking
        {
            currentlySpeaking.Add(lsComp);
        }

        lsComp.Speak = true; // start speaking
        lsComp.IsSpeaking = true;

        string visemeName = string.Empty;
        string folderName = string.Empty;

        if (!string.IsNullOrEmpty(Game.SelectedLanguage))
        {
            folderName = Game.SelectedLanguage + "/";
        }

        if (lsComp.UsePhonemeBasedXMLFile)
        {
            // The Resources path is the language folder, the sound name and a suffix. Example:
            // language de and sound hello try de/hello_viseme, then de/hello_random.
            visemeName = "_viseme";
            if (Resources.Load(folderName + data.SoundName + visemeName) == null)
            {
                visemeName = "_random";
            }
        }
        else
        {
            visemeName = "_random";
        }

        if (!lsComp.UseCurrentlyAttachedXMLFile)
        {
            // With UseCurrentlyAttachedXMLFile the assigned XMLsource is kept. A null result here
            // falls back to the emergency file in LoadXMLFile.
            lsComp.XMLsource = Resources.Load(folderName + data.SoundName + visemeName) as TextAsset; // get right xml file
        }

        LoadXMLFile(lsComp);
        lsComp.CurViseme = GetCurVis(lsComp);
        lsComp.LastViseme = false;
    }

    void OnEmotionSet(MynosEvent e)
    {
        var actionData = e.EventData as EmotionData;

        LipSyncComponent lsComp = Game.EntitySystem.GetMynosComponent<LipSyncComponent>(actionData.EntityId);

        if (lsComp == null)
        {
            Game.LogSystem.Warn("The entity " + actionData.EntityId + " either has no LipSyncComponent or does not exist at all");
            return;
        }

        // Speed and duration are stored before the index check, so they stay changed even when the
        // index is rejected.
        lsComp.EmotionMoveSpeed = actionData.EmotionMoveSpeed;
        lsComp.EmotionDuration = actionData.Duration;

        if (actionData.EmotionIndex < 0 || actionData.EmotionIndex >= lsComp.Emotions.Count)
        {
            // An invalid index keeps the previous EmotionValue and only turns AnimateToEmotion
            // off.
            lsComp.AnimateToEmotion = false;
            Game.LogSystem.Warn("Emotion index value is not valid");
            return;
        }
        else
        {
            lsComp.EmotionValue = actionData.EmotionIndex;
        }

        lsComp.AnimateToEmotion = true;

        Animation lsAnim = lsComp.GetComponent<Animation>();
        if (lsAnim == null)
        {
            lsAnim = lsComp.GetComponentInChildren<Animation>();
        }
        if (lsAnim == null || !lsAnim.isPlaying)
        {
            Debug.LogWarning("There must be an animation playing for the Emotion System to work - for further information please check the documentation");
            return;
        }

        // LateUpdate animates emotions only for entities in this list; an entity without a playing
        // Animation is never added.
        if (!entitiesWithChangedEmotion.Contains(lsComp))
        {
            entitiesWithChangedEmotion.Add(lsComp);
        }
    }

    /// <summary>
    /// Lates the update.
    /// </summary>
    void LateUpdate()
    {
        foreach (LipSyncComponent entity in currentlySpeaking)
        {

            if (entity.audio.clip == null || entity.VisemeInfos.Count <= 0)
            {
                entity.IsSpeaking = false;
                noSpeakerAnymore.Add(entity);
                continue;
            }

            entity.LastUpdate += Time.deltaTime;

            if (entity.IndexOfVisemeToMorph > -1) // do only if index is not -1
            {
                if (entity.audio.isPlaying)
                {
                    // The morph uses the AnimationState and MoveSpeed chosen by the previous
                    // AnimateVisemes run.
                    MoveToViseme(entity, entity.VisemeInfos[entity.CurViseme.Index], entity.AnimationState, entity.VisemeIntensity * entity.VisemeIntensityMultiplyer);
                }
                else if (entity.VisemeInfos[entity.CurViseme.Index].Progress > 0)
                {
                    MoveToViseme(entity, entity.VisemeInfos[entity.CurViseme.Index], LipSyncComponent.MoveState.Back, entity.VisemeIntensity * entity.VisemeIntensityMultiplyer);
                }
            }

            if (entity.audio.isPlaying)
            {
                // StartCoroutine runs AnimateVisemes at once, up to its first yield. The state and
                // speed it sets are therefore used by the morph above on the next LateUpdate.
                this.StartCoroutine(AnimateVisemes(entity));
            }
            else // if not playing anymore then restart to the first viseme as given in the xml sheet
            {
                entity.IsSpeaking = false;
                VisemeXML.ClearXmlDoc();
                noSpeakerAnymore.Add(entity);
            }
        }


        // Removal happens after the loop because changing currentlySpeaking inside its own foreach
        // would throw.
        foreach (LipSyncComponent speakingEnt in noSpeakerAnymore)
        {
            if (currentlySpeaking.Remove(speakingEnt)) // prevent list from crashing for some reason
            {
                speakingEnt.IsSpeaking = false;
            }
        }
        noSpeakerAnymore.Clear();

        // An EmotionDuration above 0 holds the emotion Forward until EmotionTimer reaches it, then
        // moves it Back. A duration of 0 holds it Forward until another emotion is set. A negative
        // value leaves EmotionState as it was.
        foreach (LipSyncComponent entity in entitiesWithChangedEmotion)
        {
            // handle different cases
            if (entity.EmotionDuration > 0)
            {
                entity.EmotionTimer += Time.deltaTime;
                if (entity.EmotionTimer >= entity.EmotionDuration)
                {
                    entity.EmotionState = LipSyncComponent.MoveState.Back;
                }
                else
                {
                    entity.EmotionState = LipSyncComponent.MoveState.Forward;
                }
            }
            else if (entity.EmotionDuration == 0)
            {
                entity.EmotionState = LipSyncComponent.MoveState.Forward;
            }
            // This check runs before this frame's move, so it sees the progress left by the
            // previous frame. Emotions[EmotionValue] must be a valid index, which OnEmotionSet
            // ensures before adding the entity.
            if (IsAtInitialEmotion(entity) && !noChangedEmotionAnymore.Contains(entity))
            {
                noChangedEmotionAnymore.Add(entity);
            }
            AddEmotionToCurrentExpression(entity); // do the rest	
        }

        // this must be done here to avoid "list operation while in use"
        RemoveDoneEmotionEntities();
    }

    #endregion
}
