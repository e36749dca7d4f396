/*
 * Plays baked clips by swapping whole meshes and posing tracked bones frame by frame. Play builds
 * a key from unitAnimaitonPrefix and the clip name and looks the clip's layers up in
 * AnimationManager.animations. It then starts a repeating routine that calls SwapMeshAnimate once
 * per frame interval. Each tick handles end-of-clip wrapping and key-frame events. Then, unless
 * culled, it poses bones, assigns each layer's mesh and advances currentFrame. PlaybackSpeed and
 * GetCurrentAnimationProgress read the same animKeyName and currentFrame, so they follow whichever
 * clip Play last started.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a part's prefab and mesh object with the bones SwapMeshAnimate drives; the bone-assigning
/// methods fill bones only on the first part.
/// </summary>
[Serializable]
public class AnimationRenderingInfo
{
    public GameObject animPrefab;
    public GameObject animMesh;
    public TrackBone[] bonesToTrack;
}

public class AnimationBaker : MonoBehaviour
{
    private const int ForwardDirection = 1;
    private const int BackwardDirection = -1;

    public AnimationRenderingInfo[] unitAnimationParts;

    [HideInInspector]
    public bool isPlaying;
    /// <summary>
    /// Multiplies the frame interval, so values above 1 slow playback. For example, frameSpeed 1/30
    /// with speed 2 gives one frame every 1/15 s.
    /// </summary>
    [HideInNormalInspectorAttribute]
    public float playbackSpeed = 1f;

    /// <summary>
    /// Parallel to a clip's layers: layer i's mesh goes to entry i, and layers past the list's end
    /// are not shown.
    /// </summary>
    private List<MeshFilter> meshFilterList = new List<MeshFilter>();
    /// <summary>
    /// Clip names that Play and HasAnimation accept; Play returns 0 for any name not in it.
    /// </summary>
    private Dictionary<string, List<string>> animationList = new Dictionary<string, List<string>>();

	private WrapMode wrapMode = WrapMode.Loop;
	/// <summary>
	/// Set by the visibility callbacks; while true, each tick returns before drawing or advancing
	/// currentFrame, so the clip pauses where it was.
	/// </summary>
	private bool isCulled = false;
	/// <summary>
	/// Set once Play switches to an _alt clip; passed on to the key-frame event's CalculateFrame.
	/// </summary>
	private bool isVariant = false;

	public bool IsVariant { get { return isVariant; } }
    
    /// <summary>
    /// Kept so the PlaybackSpeed setter can stop this routine and start a new one.
    /// </summary>
    private Coroutine animRoutine;

    public string unitAnimaitonPrefix;
    private int currentFrame;
    private string currentAnimation;
    /// <summary>
    /// Full AnimationManager key: the prefix, "_" and the clip name, or the _alt key when the
    /// variant plays.
    /// </summary>
    private string animKeyName = string.Empty;
    private string animKeyNameVariant;
    /// <summary>
    /// Lets the key-frame event fire at most once per pass; cleared when a clip loops or restarts.
    /// </summary>
    private bool eventAlreadyExecuted;
    private KeyFrameEvent eventToProcess;

    /// <summary>
    /// While playing, restarts the routine with the new interval; currentFrame is kept, so the clip
    /// continues from the same frame.
    /// </summary>
    public float PlaybackSpeed {
        set { 
            playbackSpeed = value;

            if (isPlaying) {
				if( animRoutine != null ) {
					StopCoroutine(animRoutine);
					animRoutine = null;
				}

                List<AKAnimation> anim;
                if (!AnimationManager.animations.TryGetValue(animKeyName, out anim)) {
                    Debug.Log(animKeyName);
                    return;
                }
                animRoutine = this.InvokeRepeatingAsCoroutine(SwapMeshAnimate, 0.1f, anim[0].frameSpeed * playbackSpeed);
            }
        }
    }

    public string CurrentAnimation { get { return currentAnimation; } }

    private void OnEnable()
    {
        // We need to reset the positions of the emitters when reinstantiate
        for (int i = 0, imax = unitAnimationParts.Length; i < imax; i++)
	    {
            unitAnimationParts[i].animPrefab.transform.position = Vector3.zero;
            unitAnimationParts[i].animPrefab.transform.rotation = Quaternion.identity;
            unitAnimationParts[i].animPrefab.transform.localScale = Vector3.one;
	    }
    }

    private void Start()
    {
        // Loop through all the tracked bones, spawn their attached objects
        // and re-parent them to the tracked bones. 
        for (int i = 0; i < unitAnimationParts.Length; i++) // Loop through all available attachment positions
        {
            for (int j = 0; j < unitAnimationParts[i].bonesToTrack.Length; j++)
            {
                if (unitAnimationParts[i].bonesToTrack[j].objectToSpawn != null)
                {
                    // Each attachment follows its bone once parented, because Unity moves children
                    // with their parent.
                    var go = ObjectPool.Spawn(unitAnimationParts[i].bonesToTrack[j].objectToSpawn);
                    Transform goTransform = go.transform;
                    goTransform.parent = unitAnimationParts[i].bonesToTrack[j].gameObject.transform;

                    // Reset the postion of the spawned object
                    goTransform.localPosition = Vector3.zero;
                    goTransform.localRotation = Quaternion.identity;
                }
            }
        }

    }

    public bool HasAnimation(string animationName)
    {
        return animationList.ContainsKey(animationName);
    }

    /// <summary>
    /// Returns the clip length in seconds at 30 frames per second, so 45 frames give 1.5. Unknown
    /// names, a missing AnimationManager entry, or a call for the clip already playing return 0,
    /// and the last case does not restart it.
    /// </summary>
    public float Play(string animName, WrapMode mode = WrapMode.Loop, KeyFrameEvent keyFrameEvent = null, bool playVariant = false) {
        if (animationList.ContainsKey(animName)) {
			if( animationList[animName].Count == 0 ) {
				Debug.Log( "Animation: " + animName + " has no frames in it." );
			}
        }
        else {
            return 0f;
        }

        if (currentAnimation != animName) {
            StopAllCoroutines();
            animKeyName = unitAnimaitonPrefix + "_" + animName;
            animKeyNameVariant = unitAnimaitonPrefix + "_" + animName + "_alt";
            eventToProcess = null;
            eventAlreadyExecuted = false;
            currentAnimation = animName;
            wrapMode = mode;
            currentFrame = 0;
            isPlaying = true;

                List<AKAnimation> anim;
                if (!AnimationManager.animations.TryGetValue(animKeyName, out anim)) {
                    Debug.Log("Animation not found!!! Ensure Game Asset Tool is correctly set to current Game");
                    return 0f;
                }

                List<AKAnimation> animAlt;
                // The _alt clip replaces the normal one only when it exists and playVariant is
                // set.
                if (AnimationManager.animations.TryGetValue(animKeyNameVariant, out animAlt)){
                    if (playVariant) {
                        isVariant = true;
                        anim = animAlt;
                        animKeyName = animKeyNameVariant;
                    }
                }


            eventToProcess = keyFrameEvent;
            if (keyFrameEvent != null) {
                // Gives the event the clip's frame count and the variant flag before any tick
                // compares its _frameToFireEvent with currentFrame.
                eventToProcess.CalculateFrame(anim[0].frames.Count, isVariant);
            }

            StopAllCoroutines(); //just in case the last animation was looping through and this is not a looping animation

            // Clips of five frames or fewer play once, whatever mode was requested.
            if (anim[0].frames.Count <= 5)
                wrapMode = WrapMode.Once;

            float s = anim[0].frameSpeed;
            // An infinite frame speed falls back to a 1/30 s interval.
            if( float.IsInfinity(s) ) {
                s = 1f/30f;
            }

            // First tick after 0.1 s, then one tick every s * playbackSpeed seconds.
            animRoutine = this.InvokeRepeatingAsCoroutine(SwapMeshAnimate, 0.1f, s * playbackSpeed);


            return anim[0].frames.Count / 30f;
        }

        return 0f;
    }


    /// <summary>
    /// The layers are looked up again on every tick, so a missing key just skips that tick.
    /// </summary>
    public void SwapMeshAnimate() {

		List<AKAnimation> anims;
		if( !AnimationManager.animations.TryGetValue(animKeyName, out anims) ) {
			return;
		}

        // When the end of the animation has been reached do one of the following
        // things depending on the wrap mode.
        if (currentFrame >= anims[0].frames.Count) {
            // Execute an end-of-animation event if one was assigned and has not been executed already
            if (eventToProcess != null && !eventAlreadyExecuted && eventToProcess._onNotify != null && eventToProcess._frameToFireEvent < 0)
            {
                // A negative _frameToFireEvent marks an end-of-clip event; non-negative values
                // fire further down, on the tick whose currentFrame matches.
                eventAlreadyExecuted = true;
                eventToProcess._onNotify.Execute();
            }

            // Once also clears currentAnimation, so a later Play of the same name restarts the
            // clip. ClampForever leaves currentFrame past the end, so nothing is drawn again. Once
            // and the looping default both reset to 0, so this same call still draws frame 0.
            switch (wrapMode) {
                case WrapMode.Once: {
                        isPlaying = false;
                        StopAllCoroutines();
                        currentFrame = 0;
                        currentAnimation = string.Empty;
                        eventAlreadyExecuted = false;
                        break;
                    }
                case WrapMode.ClampForever: {
                        StopAllCoroutines();
                        break;
                    }
                default: {
                        currentFrame = 0;
                        eventAlreadyExecuted = false;
                        break;
                    }
            }
        }
        // Execute the event if one was assigned and has not been executed already
        else if (eventToProcess != null && !eventAlreadyExecuted && eventToProcess._onNotify != null && eventToProcess._frameToFireEvent == currentFrame) {
            eventAlreadyExecuted = true;
            eventToProcess._onNotify.Execute();
        }

        if (isCulled) {
            return;
        }

        

        // Loop through all the animations that are currently playing
        for (int i = 0, max = anims.Count; i < max; i++)
        {
            var anim = anims[i];
            if (currentFrame < anim.frames.Count)
            {
                var animFrame = anim.frames[currentFrame];

                // Check if we have bone position
                if (animFrame.bonePosition != null || animFrame.boneRotation != null)
                {
                    for (int x = 0; x < unitAnimationParts.Length; x++)
                    {
                        for (int y = 0; y < unitAnimationParts[x].bonesToTrack.Length; y++)
                        {
                            // Each tracked bone is looked up by BoneName; a bone missing from a
                            // dictionary keeps its previous pose.
                            var animPartTransform = unitAnimationParts[x].bonesToTrack[y].gameObject.transform;

                            // Move the bone to the position and rotation stored in the frame
                            Vector3 newBonePosition;
                            if (animFrame.bonePosition != null && animFrame.bonePosition.TryGetValue(unitAnimationParts[x].bonesToTrack[y].BoneName, out newBonePosition)) {
                                animPartTransform.localPosition = newBonePosition;
                            }

                            Quaternion newBoneRotation;
                            if (animFrame.boneRotation != null && animFrame.boneRotation.TryGetValue(unitAnimationParts[x].bonesToTrack[y].BoneName, out newBoneRotation)) {
                                animPartTransform.localRotation = newBoneRotation;

                            }
                        }
                    }
                }

                if (i >= meshFilterList.Count) {
                    continue;
                }

                // Assign the mesh to the mesh filter
                meshFilterList[i].sharedMesh = animFrame.mesh;
            }
        }

        // Advanced only after drawing, so currentFrame counts frames already shown.
        currentFrame += 1;
    }

    /// <summary>
    /// Fraction of frames shown, so 15 of 30 gives 0.5. Returns 0 when nothing plays, and also when
    /// the key is missing, after logging the exception.
    /// </summary>
    public float GetCurrentAnimationProgress() {
        if (isPlaying) {
            try {
                List<AKAnimation> anim = AnimationManager.animations[animKeyName];
                return (float)currentFrame / (float)anim[0].frames.Count;
            }catch(Exception e ) {
                Debug.Log("BAKER: Cannot find the animation. Looking for: " + animKeyName + " we have  [" + e.Message);
            }
        }
        return 0f;
    }

    /// <summary>
    /// Builds one part per animPrefab, paired with the meshPrefabs entry at the same index, so
    /// meshPrefabs needs at least as many entries. Bones found among the children go only to the
    /// first part.
    /// </summary>
    [ExecuteInEditMode]
    public void AssignRenderingPrefabs(List<GameObject> animPrefabs, List<GameObject> meshPrefabs)
    {
        // Create an array of animations based on the supplied prefabs
        unitAnimationParts = new AnimationRenderingInfo[animPrefabs.Count];
        for (int i = 0; i < unitAnimationParts.Length; i++)
        {
            unitAnimationParts[i] = new AnimationRenderingInfo();
        }

        // Assign the values from the supplied list of prefabs
        for (int i = 0; i < unitAnimationParts.Length; i++)
        {
            // Assign the mesh and prefab information
            unitAnimationParts[i].animMesh = meshPrefabs[i];
            unitAnimationParts[i].animPrefab = animPrefabs[i];
        }

        if (unitAnimationParts.Length > 0) {
            unitAnimationParts[0].bonesToTrack = GetComponentsInChildren<TrackBone>();
        }
    }

    /// <summary>
    /// Replaces the first part's bones with boneList's contents; unitAnimationParts needs at least
    /// one entry.
    /// </summary>
    public void AssignTrackedBones( List<TrackBone> boneList ) {
		unitAnimationParts[0].bonesToTrack = new TrackBone[ boneList.Count ];
        for( int i = 0; i < boneList.Count; i++ ) {
			unitAnimationParts[0].bonesToTrack[i] = boneList[i];
        }
    }

	/// <summary>
	/// Unity calls these when a renderer on this object enters or leaves every camera's view; they
	/// toggle the pause in SwapMeshAnimate.
	/// </summary>
	void OnBecameVisible() {
		isCulled = false;
	}

	void OnBecameInvisible() {
		isCulled = true;
	}
}
