/*
 * Bakes skinned animation clips into one mesh per sampled frame at battle start. Initialize asks
 * BattleManager for each player's entity prefabs, gathers the distinct animation prefabs
 * referenced by their AnimationBaker parts, bakes each one, then resets their child transforms.
 * Baking samples each listed clip at 30 frames per second and stores a mesh, plus any tracked bone
 * poses, for each frame. The results go into the static animations dictionary under a key built
 * from the prefab name. That dictionary is shared by all instances and is cleared when this
 * component is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    public const int FramePerSecond = 30;
    /// <summary>
    /// Baked clips keyed by the first two underscore-separated parts of the prefab name plus a clip
    /// base name; null until Initialize runs and again after OnDestroy.
    /// </summary>
    public static Dictionary<string, List<AKAnimation>> animations;
    /// <summary>
    /// Animation prefabs waiting to be baked, filled by FindAllAnimPrefabs; the Contains check
    /// keeps each prefab once even when several entities share it.
    /// </summary>
    readonly List<GameObject> m_AnimPrefabs = new List<GameObject>();

    /// <summary>
    /// Clip base names to bake. Each is suffixed with "_" and the third underscore-separated part
    /// of the prefab name to find the clip, and clips a prefab lacks are skipped.
    /// </summary>
    static string[] animationNames = new string[]
    {
        "Idle",
        "ReactThreeHitCombo",// Give the name of each animation clip to bake
        "AbilityA",
        "Crawl",
        "Walk", "Run", "Attack", "ReactionThreeHit", "Die"
    };

    public void Start()
    {

    }

    protected void OnDestroy()
    {
        // Dropping the static dictionary releases its references to the baked meshes and leaves
        // animations null until the next Initialize.
        animations = null;
    }

    /// <summary>
    /// Adds the non-null animPrefab of every part on prefabs that carry an AnimationBaker, skipping
    /// duplicates; prefabs without one are ignored.
    /// </summary>
    void FindAllAnimPrefabs(List<EntityPrefabData> allPrefabs)
    {
        for (int i = 0; i < allPrefabs.Count; ++i)
        {
            var animBaker = allPrefabs[i].prefab.GetComponent<AnimationBaker>();
            if (animBaker != null)
            {
                for (int u = 0; u < animBaker.unitAnimationParts.Length; u++)
                {

                    var part = animBaker.unitAnimationParts[u].animPrefab;
                    if (part != null && !m_AnimPrefabs.Contains(part))
                    {
                        m_AnimPrefabs.Add(part);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same collection as the overload above, but for plain GameObject lists.
    /// </summary>
    void FindAllAnimPrefabs(List<GameObject> allPrefabs)
    {
        for (int i = 0; i < allPrefabs.Count; ++i)
        {
            var animBaker = allPrefabs[i].GetComponent<AnimationBaker>();
            if (animBaker != null)
            {
                for (int u = 0; u < animBaker.unitAnimationParts.Length; u++)
                {

                    var part = animBaker.unitAnimationParts[u].animPrefab;
                    if (part != null && !m_AnimPrefabs.Contains(part))
                    {
                        m_AnimPrefabs.Add(part);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requires an Animation on the prefab and an AnimationBaker on its parent, and throws if
    /// either is missing; the prefab name needs at least three underscore-separated parts. Example:
    /// prefab "A_B_C" looks up clip "Walk_C" and stores it under key "A_B_Walk".
    /// </summary>
    void BakeAnimationIntoMesh(GameObject currentPrefab)
    {
        var animation = currentPrefab.GetComponent<Animation>();
        var parent = currentPrefab.transform.parent.GetComponent<AnimationBaker>();

        if (animation == null)
        {
            throw new ArgumentNullException("ERROR.ANIMATION.ANIMATORISNULL");
        }

        if (parent == null)
        {
            throw new ArgumentNullException("ERROR.ANIMATION.ANIMATORISNULL");
        }

        var renderingInfo = default(AnimationRenderingInfo);
        // Picks the parent's part whose prefab name matches case-insensitively. If several match,
        // the last one wins; if none does, the default value is kept.
        foreach (var info in parent.unitAnimationParts)
        {
            if (string.Equals(info.animPrefab.name, currentPrefab.name, StringComparison.OrdinalIgnoreCase))
            {
                renderingInfo = info;
            }
        }
        var name = currentPrefab.name.Split('_');
        var skinnedMeshRenderer = currentPrefab.GetComponent<SkinnedMeshRenderer>();

        // Falls back to the first direct child that has a SkinnedMeshRenderer; deeper descendants
        // are not searched.
        if (skinnedMeshRenderer == null)
        {
            foreach (Transform child in currentPrefab.transform)
            {
                if (skinnedMeshRenderer == null)
                    skinnedMeshRenderer = child.GetComponent<SkinnedMeshRenderer>();
            }
        }

        if (skinnedMeshRenderer != null)
        {
            // The renderer is moved to the origin with identity rotation and unit scale, so baked
            // vertices are relative to that pose.
            skinnedMeshRenderer.quality = SkinQuality.Bone4;
            skinnedMeshRenderer.transform.position = Vector3.zero;
            skinnedMeshRenderer.transform.rotation = Quaternion.identity;
            skinnedMeshRenderer.transform.localScale = Vector3.one;
            for (var j = 0; j < animationNames.Length; j++)
            {
                var animationName = animationNames[j] + "_" + name[2];
                var state = animation[animationName];

                if (state == null)
                {
                    continue;
                }

                // Example: a 1.0 s clip gives 30 frames and a step of 1/29 s, so the 30 samples
                // run from time 0 to exactly the clip end.
                var frameCount = (int)(FramePerSecond * (state.length));
                var animationKey = name[0] + "_" + name[1] + "_" + animationNames[j];
                var frameRate = state.length / (frameCount - 1f);
                List<AKAnimation> animList;
                // The list is created on first use of a key, so prefabs that share the first two
                // name parts also share one list.
                if (!animations.TryGetValue(animationKey, out animList))
                {
                    animations.Add(animationKey, new List<AKAnimation>());
                    animList = animations[animationKey];
                }

                // A clip already stored under this key with the same name is not baked again, so
                // prefabs that resolve to the same clip bake it only once.
                var animClipExists = animations[animationKey].Exists((x) => x.name == state.name);
                if (animClipExists)
                {
                    continue;
                }

                if (state == null)
                {
                    Debug.LogError(string.Format("ERROR.ANIMATION.ANIMATIONSTATEISNULL", animationName), this);
                }
                var animIntoMesh = new AKAnimation
                {
                    frames = new List<AnimationFrame>(),
                    frameSpeed = frameRate,
                    name = state.name
                };

                // Playing and then setting time to 0 makes the first Sample pose the rig at the
                // clip start.
                animation.Play(animationName, PlayMode.StopAll);
                state.time = 0;

                for (var i = 0; i < frameCount; i++)
                {
                    var animationFrame = new AnimationFrame();
                    var mesh = new Mesh();
                    animationFrame.mesh = mesh;
                    // Sample applies the current state time to the rig, and BakeMesh captures the
                    // skinned result into this frame's new mesh.
                    animation.Sample();
                    skinnedMeshRenderer.BakeMesh(mesh);
                    animationFrame.mesh.Optimize();
                    // Each tracked bone stores its world position and rotation for this frame,
                    // keyed by bone name.
                    if (renderingInfo.bonesToTrack.Length > 0)
                    {
                        animationFrame.bonePosition = new Dictionary<string, Vector3>();
                        animationFrame.boneRotation = new Dictionary<string, Quaternion>();
                        for (var boneToTrackIdx = 0; boneToTrackIdx < renderingInfo.bonesToTrack.Length; ++boneToTrackIdx)
                        {
                            var trackingBone = renderingInfo.bonesToTrack[boneToTrackIdx];
                            if (trackingBone != null)
                            {
                                // BoneTransform and BoneName are refreshed from boneToTrack, so
                                // later readers of this TrackBone see the values used for baking.
                                trackingBone.BoneTransform = trackingBone.boneToTrack.gameObject.transform;
                                trackingBone.BoneName = trackingBone.BoneTransform.name;
                                StoreJustOneBone(trackingBone.BoneTransform, ref animationFrame);
                            }
                        }
                    }

                    animIntoMesh.frames.Add(animationFrame);
                    // The clamp keeps the sample time from going past the clip end through
                    // accumulated rounding.
                    state.time = Mathf.Min(state.time + frameRate, state.length);
                }

                animation.Stop();
                animations[animationKey].Add(animIntoMesh);
            }
            // The skinned renderer is hidden once all of its clips are baked.
            skinnedMeshRenderer.enabled = false;
        }
        else
        {
            Debug.Log(string.Format("ERROR.ANIMATION.SKINNEDMESHNOTFOUND", currentPrefab.name));
        }
    }

    /// <summary>
    /// Records the world pose of every transform under the renderer's root bone, including the root
    /// itself. Dictionary.Add throws if two bones share a name or the frame already holds one.
    /// </summary>
    void StoreAllBones(Transform root, ref AnimationFrame frame)
    {
        var skinnedMeshRenderer = root.GetComponent<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer != null)
        {
            var bones = skinnedMeshRenderer.rootBone.GetComponentsInChildren<Transform>(true);
            foreach (var bone in bones)
            {
                frame.bonePosition.Add(bone.name, bone.position);
                frame.boneRotation.Add(bone.name, bone.rotation);
            }
        }
    }

    /// <summary>
    /// Walks up from boneToTrack through its parents and stores the world position and rotation of
    /// each name not yet recorded. The walk stops before rootBone, which is not stored, or at the
    /// hierarchy top. A null frame or position dictionary ends the walk with nothing stored.
    /// </summary>
    public void StoreRelativeBoneData(Transform rootBone, Transform boneToTrack, ref AnimationFrame frame)
    {
        var currParent = boneToTrack;
        while (currParent != null)
        {
            if (frame == null)
            {
                break;
            }
            if (frame.bonePosition == null)
            {
                break;
            }
            Vector3 temp;
            if (!frame.bonePosition.TryGetValue(currParent.name, out temp))
            {
                frame.bonePosition.Add(currParent.name, currParent.position);
            }
            Quaternion temp1;
            if (!frame.boneRotation.TryGetValue(currParent.name, out temp1))
            {
                frame.boneRotation.Add(currParent.name, currParent.rotation);
            }

            currParent = currParent.parent;
            if (currParent == rootBone)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Uses the same checks as StoreRelativeBoneData, but the loop ends after one pass, so only
    /// boneToTrack itself is recorded.
    /// </summary>
    public void StoreJustOneBone(Transform boneToTrack, ref AnimationFrame frame)
    {
        var currParent = boneToTrack;
        while (currParent != null)
        {
            if (frame == null)
            {
                break;
            }
            if (frame.bonePosition == null)
            {
                break;
            }
            Vector3 temp;
            if (!frame.bonePosition.TryGetValue(currParent.name, out temp))
            {
                frame.bonePosition.Add(currParent.name, currParent.position);
            }
            Quaternion temp1;
            if (!frame.boneRotation.TryGetValue(currParent.name, out temp1))
            {
                frame.boneRotation.Add(currParent.name, currParent.rotation);
            }

            currParent = null;
        }
    }

    public void Initialize()
    {
        // Creates the dictionary that BakeAnimationIntoMesh writes to, so this must run before any
        // baking.
        animations = new Dictionary<string, List<AKAnimation>>();

        var playerCount = SingletonMonobehavior<BattleManager>.Instance.GetPlayerCount();
        for (var i = 0; i < playerCount; ++i)
        {
            var playerFactionPrefabs = SingletonMonobehavior<BattleManager>.Instance.GetPlayerEntityPrefabs(i);
            FindAllAnimPrefabs(playerFactionPrefabs);
        }

        var allPrefabs = m_AnimPrefabs;
        foreach (var t in allPrefabs)
        {
            BakeAnimationIntoMesh(t);
        }
        // Transforms are reset only after every prefab has been baked.
        foreach (var prefab in allPrefabs)
        {
            Utils.ResetChildrenTransforms(prefab, false);
        }
    }

    /// <summary>
    /// Coroutine that bakes one prefab per frame. It needs the dictionary created by Initialize,
    /// and clips already stored are skipped.
    /// </summary>
    public IEnumerator DebugBakeAnimations()
    {
        foreach (var prefab in m_AnimPrefabs)
        {
            BakeAnimationIntoMesh(prefab);
            yield return null;
        }
    }

    /// <summary>
    /// Recursively draws a line for each parent-child link, spanning from 10% to 90% of the way
    /// between the two positions.
    /// </summary>
    public void DebugDrawBakedBones(Transform t)
    {
        var boneDebugLength = .05f;
        foreach (Transform t2 in t)
        {
            var x = new Vector3(boneDebugLength, 0, 0);
            var y = new Vector3(0, boneDebugLength, 0);
            var z = new Vector3(0, 0, boneDebugLength);

            x = t2.rotation * x;
            y = t2.rotation * y;
            z = t2.rotation * z;

            UnityEngine.Debug.DrawLine(t.position * .1f + t2.position * .9f, t.position * .9f + t2.position * .1f);

            DebugDrawBakedBones(t2);
        }
    }
}
